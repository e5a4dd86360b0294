/*
 * These are the jobs that identify a device and drive its model-specific controller. getinfo
 * prints the identity fields only after identification succeeds. reboot first validates
 * --port-type. It then either reads the serial number through a static call, or creates the
 * controller matched to the device kind, model and version and runs the chosen action. Each path
 * ends in PrintResult, which prints the result code and turns it into the job's success flag.
 */
using System;
using Lorvolin.Bus.AdminConsole.AcCommon;
using Lorvolin.Bus.AdminConsole.AcRecCamCtrl;

namespace Lorvolin.Bus.AdminConsole
{
    public static partial class Program
    {
        /// <summary>
        /// getinfo: 機器の機種名・機種番号・種別・版数・MAC・シリアルを表示する
        /// </summary>
        private static bool JobGetInfo()
        {
            TargetDeviceInfo dev = Device();
            DeviceCtrl.StGetInfo info;
            int result = Identify(dev, out info);
            // The identity lines are printed only on success. The result code itself is always
            // printed.
            if (DeviceCtrl.IsSuccess(result))
            {
                s_out.WriteLine("name={0}", info.name);
                s_out.WriteLine("modelno={0}", dev.ModelNo);
                s_out.WriteLine("kind={0}", (SystemAdmin.eSaDeviceKinds)dev.DevType);
                s_out.WriteLine("version={0}", info.ver);
                s_out.WriteLine("mac={0}", info.mac);
                s_out.WriteLine("serial={0}", info.serialNo);
            }
            return PrintResult(result);
        }

        /// <summary>
        /// reboot: 機種の制御クラスで再起動する。--action serial (シリアル番号)、openport|closeport (--port-type ftp|telnet)
        /// </summary>
        private static bool JobReboot()
        {
            // --port-type is validated before the device is contacted, even for actions that do
            // not use it.
            string portType = Opt("port-type", "ftp");
            if ("ftp" != portType && "telnet" != portType)
            {
                throw new ArgumentException("--port-type takes ftp|telnet: " + portType);
            }
            TargetDeviceInfo dev = IdentifiedDevice(out DeviceCtrl.StGetInfo info);
            int result;
            SystemAdmin.eSaDeviceKinds kind = (SystemAdmin.eSaDeviceKinds)dev.DevType;
            string action = Opt("action", "reboot");
            // The serial action needs no controller instance, so it returns before CreateInstance
            // is called.
            if ("serial" == action)
            {
                string serial = null;
                result = DeviceCtrl.GetSerialNo(kind, dev.ModelNo, dev.Version, dev.IpAddress, dev.HttpPort, dev.UserName, dev.Password, ref serial, dev.Https);
                s_out.WriteLine("serial={0}", serial);
                return PrintResult(result);
            }
            DeviceCtrl ctrl = null;
            // IsMatchOrLater lets a controller registered for an equal or earlier version serve
            // this device's version.
            result = DeviceCtrl.CreateInstance(kind, dev.ModelNo, DeviceCtrl.FindVersion.IsMatchOrLater, dev.Version, ref ctrl);
            if (!DeviceCtrl.IsSuccess(result))
            {
                return PrintResult(result);
            }
            s_out.WriteLine("controller={0}", ctrl.GetType().Name);
            // Reboot takes no arguments, so the connection details must be set on the controller
            // first.
            ctrl.IPAddr = dev.IpAddress;
            ctrl.HttpPortNo = dev.HttpPort;
            ctrl.AdminUserName = dev.UserName;
            ctrl.AdminPassword = dev.Password;
            // Any value other than telnet reaching this line is ftp, because the check at the top
            // of the job rejects everything else.
            DeviceCtrl.UriSchemes port = "telnet" == portType ? DeviceCtrl.UriSchemes.Telnet : DeviceCtrl.UriSchemes.Ftp;
            switch (action)
            {
                case "reboot":
                    result = ctrl.Reboot();
                    break;
                case "openport":
                    result = ctrl.OpenPort(port, dev.IpAddress, dev.HttpPort, dev.UserName, dev.Password, string.Empty, dev.Https);
                    break;
                case "closeport":
                    result = ctrl.ClosePort(port, dev.IpAddress, dev.HttpPort, dev.UserName, dev.Password, string.Empty, dev.Https);
                    break;
                default:
                    throw new ArgumentException("--action takes reboot|serial|openport|closeport: " + action);
            }
            return PrintResult(result);
        }
    }
}
