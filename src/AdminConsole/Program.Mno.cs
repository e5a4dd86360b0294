/*
 * Runs one operation, chosen by --action, against an MNO switch. The --user and --password values
 * first replace the SharedInstance MNO admin defaults. Those defaults are then copied onto the
 * control object for the instance calls (mac list, reboot), while the static FlashWrite and
 * FdbAgTimeWrite calls receive only the switch's IPv4 address. The outcome is printed as a result
 * code, preceded by mac lines for the mac action.
 */
using System;
using System.Collections.Generic;
using Lorvolin.Bus.AdminConsole.AcCommon;
using Lorvolin.Bus.AdminConsole.AcFileIO;
using Lorvolin.Bus.AdminConsole.AcRecCamCtrl;
using Lorvolin.Bus.AdminConsole.AcRecCamCtrl.MNOSwitch;

namespace Lorvolin.Bus.AdminConsole
{
    public static partial class Program
    {
        /// <summary>
        /// MNO スイッチ (MNOControl): --action mac|flash|aging|reboot (ログは logdownload が集める)。--model は SystemAdmin.ModelMNO の名前 (既定 MnoMc1NewFw)
        /// </summary>
        private static bool JobMno()
        {
            TargetDeviceInfo dev = Device();
            // スイッチは MNO 管理者で操作する (FlashWrite/FdbAgTimeWrite はこの既定値で接続する)
            SharedInstance.DefaultAdminUserNameMNO = Opt("user", SharedInstance.DefaultAdminUserNameMNO);
            SharedInstance.DefaultAdminPasswordMNO = Opt("password", SharedInstance.DefaultAdminPasswordMNO);
            string model = Opt("model", SystemAdmin.ModelMNO.MnoMc1NewFw.ToString());
            DeviceCtrl ctrl = null;
            // The model name is converted to a number with the Storage kind's mapping, while the
            // control is created for the MNOSwitch kind.
            int result = DeviceCtrl.CreateInstance(SystemAdmin.eSaDeviceKinds.MNOSwitch, DeviceInfoBasic.ChangeModelNo(SystemAdmin.eSaDeviceKinds.Storage, model), ref ctrl);
            if (!DeviceCtrl.IsSuccess(result))
            {
                return PrintResult(result);
            }
            // The cast requires CreateInstance to have produced an MNOControl for this kind; any
            // other type throws InvalidCastException.
            MNOControl mno = (MNOControl)ctrl;
            mno.IPAddr = dev.IpAddress;
            mno.HttpPortNo = dev.HttpPort;
            mno.AdminUserName = SharedInstance.DefaultAdminUserNameMNO;
            mno.AdminPassword = SharedInstance.DefaultAdminPasswordMNO;
            switch (RequiredOpt("action"))
            {
                case "mac":
                    List<MacAddressInformation> macList = null;
                    result = mno.DownloadShowMacAddressList(ref macList);
                    // A null list is treated as empty, so a failed download prints no mac lines,
                    // only the result code.
                    foreach (MacAddressInformation mac in macList ?? new List<MacAddressInformation>())
                    {
                        s_out.WriteLine("mac={0} port={1}", mac.MacAddress, mac.PortNo);
                    }
                    break;
                case "flash":
                    result = MNOControl.FlashWrite(mno.IPv4Addr);
                    break;
                case "aging":
                    // --value must parse as an int; otherwise int.Parse throws FormatException.
                    result = MNOControl.FdbAgTimeWrite(mno.IPv4Addr, int.Parse(RequiredOpt("value")));
                    break;
                case "reboot":
                    result = mno.Reboot();
                    break;
                default:
                    // An unknown action throws after the control was created, so no request of the
                    // switch section is made.
                    throw new ArgumentException("--action takes mac|flash|aging|reboot");
            }
            return PrintResult(result);
        }
    }
}
