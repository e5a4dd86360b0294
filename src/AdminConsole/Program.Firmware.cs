/*
 * Selects and applies camera and recorder firmware. JobFirmSelect and JobFirmUp both build a
 * TargetDeviceInfo, either identified from the device at --ip or filled in from options. They pass
 * it to SelectFirmware, which asks DeviceCtrl.SelectCameraFirmware to pick a file from --dir and
 * prints the choice as key=value lines. The selection leaves its outcome on the device object
 * (Result, CheckBox, AfterVersion, FirmwarePath2), which SelectFirmware prints and JobFirmUp
 * checks. JobFirmUp hands recorders to FirmUpRecorder, and sends either --file or the selected
 * firmware to other devices through the model's UpdateFirmware.
 */
using System;
using System.IO;
using Lorvolin.Bus.AdminConsole.AcCommon;
using Lorvolin.Bus.AdminConsole.AcFileIO;
using Lorvolin.Bus.AdminConsole.AcForms;
using Lorvolin.Bus.AdminConsole.AcRecCamCtrl;
using Lorvolin.Bus.AdminConsole.AcSettingCtrl;

namespace Lorvolin.Bus.AdminConsole
{
    public static partial class Program
    {
        /// <summary>
        /// J26: --dir のファームから、機器 (--ip の getinfo、または --model/--version) に当てるファームを選ぶ
        /// </summary>
        private static bool JobFirmSelect()
        {
            // Without --ip no identification call is made: the camera kind, model number and
            // version come only from --model and --version.
            TargetDeviceInfo dev = new TargetDeviceInfo();
            if (null != Opt("ip"))
            {
                dev = Device();
                DeviceCtrl.StGetInfo info;
                // Identify fills dev from the device; if it fails, its code is printed and no
                // selection is attempted.
                int result = Identify(dev, out info);
                if (!DeviceCtrl.IsSuccess(result))
                {
                    return PrintResult(result);
                }
            }
            else
            {
                dev.DevType = (int)SystemAdmin.eSaDeviceKinds.Camera;
                dev.ModelName = RequiredOpt("model");
                // ChangeModelNo maps the model name to a number; a negative number makes
                // SelectFirmware throw ArgumentException.
                dev.ModelNo = DeviceInfoBasic.ChangeModelNo(SystemAdmin.eSaDeviceKinds.Camera, dev.ModelName);
                dev.Version = RequiredOpt("version");
            }
            FirmVerUpInfo firm = SelectFirmware(dev);
            // A null selection reports the code left in dev.Result; a found file reports the fixed
            // MakeDllRetCode value instead.
            return PrintResult(null == firm ? dev.Result : DeviceCtrl.MakeDllRetCode(5000, 5000));
        }

        /// <summary>
        /// J27: ファーム更新。カメラには --file (なければ --dir から選んだファーム) を機種の UpdateFirmware で送り、終了を待つ
        /// </summary>
        private static bool JobFirmUp()
        {
            // dev.DevType, filled by identification, decides between the recorder path and the
            // camera path.
            TargetDeviceInfo dev = IdentifiedDevice(out DeviceCtrl.StGetInfo info);
            int result;
            if ((int)SystemAdmin.eSaDeviceKinds.Recorder == dev.DevType)
            {
                // Recorders need --file only when neither --os nor --extend is given, so an
                // OS-only or extension-only update can leave the system file null.
                return FirmUpRecorder(dev, null == Opt("os") && null == Opt("extend") ? RequiredOpt("file") : Opt("file"));
            }
            // An explicit --file skips selection entirely, so --dir and the CheckBox rule are not
            // consulted.
            string file = Opt("file");
            if (null == file)
            {
                FirmVerUpInfo firm = SelectFirmware(dev);
                if (null == firm || !dev.CheckBox)
                {
                    // 規則が更新対象から外した機器には送らない (ControlFirmwareTargetCheckBox がファームなしの機器に付ける対象外の結果)
                    return PrintResult(327945163);
                }
                file = firm.m_fullPath;
            }
            DeviceCtrl ctrl = null;
            // The control class is looked up by kind, model number and version under the
            // IsMatchOrLater rule; a lookup failure is printed and nothing is sent.
            result = DeviceCtrl.CreateInstance((SystemAdmin.eSaDeviceKinds)dev.DevType, dev.ModelNo, DeviceCtrl.FindVersion.IsMatchOrLater, dev.Version, ref ctrl);
            if (!DeviceCtrl.IsSuccess(result))
            {
                return PrintResult(result);
            }
            // ChkBoxPing is set on the DeviceCtrl type, not on this instance, so --no-ping carries
            // over to later DeviceCtrl work in the process.
            DeviceCtrl.ChkBoxPing = !Flag("no-ping");
            s_out.WriteLine("model={0} version={1} file={2}", dev.ModelName, dev.Version, Path.GetFullPath(file));
            return PrintResult(ctrl.UpdateFirmware(dev.IpAddress, dev.HttpPort, dev.UserName, dev.Password, dev.Version, file, string.Empty, dev.ModelName, dev.Https, true));
        }

        /// <summary>
        /// カメラのファームを --dir から選んで表示する (--bises、--type、--search、--state-transition)
        /// </summary>
        /// <returns>選んだファーム。なければ null (dev.Result に結果)</returns>
        private static FirmVerUpInfo SelectFirmware(TargetDeviceInfo dev)
        {
            // Only cameras with a non-negative model number are accepted; any other device ends in
            // an exception rather than a result code.
            if (dev.ModelNo < 0 || (int)SystemAdmin.eSaDeviceKinds.Camera != dev.DevType)
            {
                throw new ArgumentException("not a camera model: " + dev.ModelName);
            }
            // Enum.Parse throws ArgumentException for unknown --type or --search names; the
            // defaults are DoNotVersionUp and Normal.
            DevSettingData.eFirmUploadType type = (DevSettingData.eFirmUploadType)Enum.Parse(typeof(DevSettingData.eFirmUploadType), Opt("type", "DoNotVersionUp"));
            DeviceCtrl.eFimwareSearchType search = (DeviceCtrl.eFimwareSearchType)Enum.Parse(typeof(DeviceCtrl.eFimwareSearchType), Opt("search", "Normal"));
            // type is passed by ref, so the uploadType printed later is the value the selection
            // settled on, which can differ from --type.
            FirmVerUpInfo firm = DeviceCtrl.SelectCameraFirmware(RequiredOpt("dir"), dev, Flag("bises") ? SystemAdmin.eFirmVerUpKinds.BISES : SystemAdmin.eFirmVerUpKinds.BUSES,
                                                                 ref type, Flag("state-transition"), search);
            s_out.WriteLine("model={0} modelNo={1} version={2}", dev.ModelName, dev.ModelNo, dev.Version);
            // The two rework search modes also print the version cap that applied to the search.
            if (DeviceCtrl.eFimwareSearchType.ReworkIndiaFor1stNormal == search || DeviceCtrl.eFimwareSearchType.ReworkIndiaFor2ndNormal == search)
            {
                s_out.WriteLine("limit={0}", DeviceCtrl.eFimwareSearchType.ReworkIndiaFor1stNormal == search ? DeviceCtrl.REWORK_INDIA_1ST_NORMAL_LIMIT_MAX_VERSION : DeviceCtrl.REWORK_INDIA_2ND_NORMAL_LIMIT_MAX_VERSION);
            }
            if (null != firm)
            {
                ResultCheckFirmwareFileName name = null;
                // The chosen file is checked against the PTZ camera audio file format, and the
                // result returned through ref supplies the intermediate flag printed below.
                new VersionUpFile(firm.m_fullPath).CheckValidFormatVersionUpFile(VersionUpFile.VersionUpFileType.PTZ_CAMERA_AUDIO, ref name);
                s_out.WriteLine("firmware={0}", firm.m_fileName);
                s_out.WriteLine("firmwareVersion={0}", firm.m_Version);
                s_out.WriteLine("intermediate={0}", name.IsIntermediate);
                s_out.WriteLine("uploadType={0}", type);
                s_out.WriteLine("afterVersion={0}", dev.AfterVersion);
                s_out.WriteLine("update={0}", dev.CheckBox);
                // Prints the file name of the second firmware path when the selection set one, or
                // an empty value otherwise.
                s_out.WriteLine("other={0}", null == dev.FirmwarePath2 ? string.Empty : Path.GetFileName(dev.FirmwarePath2));
            }
            return firm;
        }
    }
}
