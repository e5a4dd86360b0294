//
// RecCtrlNX300.cs
//

namespace Lorvolin.Bus.AdminConsole.AcRecCtrl
{
    using Lorvolin.Bus.AdminConsole.AcRecCamCtrl;
    using Lorvolin.Bus.AdminConsole.AcProtocol;
    using Lorvolin.Bus.AdminConsole.AcCommon;
    using System.Web.Script.Serialization;
    using System;
    using System.Runtime.InteropServices;
    using System.Net;
    using System.IO;
    using Lorvolin.Bus.AdminConsole.AcForms;

    /// <summary>
    /// Downloads a device's setup data and converts it to viewing text, overriding DownloadProperty
    /// inherited from RecCtrlNX200. The call stores the credentials and ports on the instance,
    /// builds two file names from the device name, IP text and version, and hands both names to
    /// DownloadSetupFile_Https. If the download succeeds, it converts the main file into a
    /// ViewingData folder under the save root. It reports every outcome as an integer code instead
    /// of throwing.
    /// </summary>
    public class RecCtrlNX300 : RecCtrlNX200
    {
        public RecCtrlNX300()
        {
        }

        public override int DownloadProperty(System.Net.IPAddress iPAddr, int httpPortNo, int ftpPortNo, string userName, string password, string rootSavePath, string modelName, ref string fileName, ref DeviceCtrl.StGetInfo getInfo, [MarshalAs(UnmanagedType.U1)] bool bHttps, int httpsPortNo)
        {
            int result;

            string[] savefilePath = null;
            string filename = null;
            AdminConsoleException adminConsoleException = null;
            Lorvolin.Bus.AdminConsole.AcForms.BinaryConvert binaryConvert = null;
            string strUnBinaryPath = null;
            Exception ex = null;
            string savePath = null;

            try
            {
                // Saved on the instance, so these values are still there after the call returns.
                this.m_strAdminUserName = userName;
                this.m_strAdminPassword = password;
                this.m_nFtpPortNo = ftpPortNo;
                this.m_nHttpPortNo = httpPortNo;

                // ファイルパスを作成する
                filename = string.Empty;

                // The extension depends on the global failover state. Slave1Only gives .nsb and
                // every other state gives .bin, so a device named R1 at version 2.1 saves as
                // R1_<ip text>_v2.1.bin.
                if (Lorvolin.Bus.AdminConsole.AcRecCamCtrl.DeviceCtrl.DeviceCtrlFailOverState == (int)Lorvolin.Bus.AdminConsole.AcRecCamCtrl.DeviceCtrl.FailOverState.Slave1Only)
                {
                    filename = "{0:s}_{1:s}_v{2:s}.nsb";
                }
                else
                {
                    filename = "{0:s}_{1:s}_v{2:s}.bin";
                }

                string savefileName = string.Format(filename, getInfo.name, Lorvolin.Bus.AdminConsole.AcCommon.ConvertIp.ToString(iPAddr.GetAddressBytes()), getInfo.ver);
                string savegrpfileName = string.Format("{0:s}_{1:s}_v{2:s}.grp", getInfo.name, Lorvolin.Bus.AdminConsole.AcCommon.ConvertIp.ToString(iPAddr.GetAddressBytes()), getInfo.ver);

                // The main file comes first and the .grp file second. Both names are relative to
                // rootSavePath.
                savefilePath = new string[] { savefileName, savegrpfileName };
                result = DownloadSetupFile_Https(iPAddr, rootSavePath, savefilePath, bHttps, getInfo.cgiLogDownload, httpsPortNo);
                // A failed download throws here. The handler below returns that code, so no
                // conversion is attempted.
                if (DeviceCtrl.IsSuccess(result) == false)
                {
                    throw new Lorvolin.Bus.AdminConsole.AcCommon.AdminConsoleException(result);
                }

                // データ変換 
                binaryConvert = new Lorvolin.Bus.AdminConsole.AcForms.BinaryConvert();
                // Only the main file is converted. The .grp file is downloaded but not read here.
                savePath = System.IO.Path.Combine(rootSavePath, savefileName);
                strUnBinaryPath = System.IO.Path.Combine(rootSavePath, "ViewingData");
                const int CAMERA_DATA_TYPE_NX300 = 8;
                binaryConvert.BinaryConvertText(savePath, strUnBinaryPath, CAMERA_DATA_TYPE_NX300, -1);
                // On this path the method returns the code derived from the converter's message,
                // not the download code.
                result = DeviceCtrl.BinaryConvertResultChange(binaryConvert.ResultMessage);
            }
            catch (Lorvolin.Bus.AdminConsole.AcCommon.AdminConsoleException aceex)
            {
                adminConsoleException = aceex;
                System.Diagnostics.Debug.WriteLine(adminConsoleException.ToString());
                result = adminConsoleException.ErrorCode;
            }
            catch (System.Exception exc)
            {
                ex = exc;
                System.Diagnostics.Debug.WriteLine(ex.ToString());
                result = DeviceCtrl.MakeDllRetCode((int)DeviceCtrl.errProc.errPrefix.EPROC, (int)DeviceCtrl.errProc.errCode.ERR_FILE);
            }

            return result;
        }
    }
}
