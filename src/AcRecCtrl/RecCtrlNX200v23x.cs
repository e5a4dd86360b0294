/*
 * Extends the base recorder control so that uploading a .GRP file follows its own path. The
 * device's setup file is downloaded into the application data folder, the chosen file is copied
 * beside it, and both go back through UploadProperties under the name "recgroup.bin". Any other
 * extension goes unchanged to the base UploadProperty.
 */
using System;
using System.IO;
using System.Net;
using Lorvolin.Bus.AdminConsole.AcCommon;
using Lorvolin.Bus.AdminConsole.AcProtocol;
using Lorvolin.Bus.AdminConsole.AcRecCamCtrl;

namespace Lorvolin.Bus.AdminConsole.AcRecCtrl
{
    public class RecCtrlNX200v23x : RecCtrlNX200v10x
    {
        public RecCtrlNX200v23x()
        {
        }

        public override int UploadProperty(IPAddress iPAddr, int httpPortNo, int ftpPortNo, string userName, string password, string uploadFileName, string modelName, ref DeviceCtrl.StGetInfo getInfo, bool bHttps, int httpsPortNo)
        {
            bool flag = true;
            string[] array = null;
            int num;
            if (null == iPAddr)
            {
                throw new ArgumentNullException("ipAddr");
            }
            // ToUpper makes the extension check case-insensitive, so "site.grp" takes this branch
            // too.
            if (Path.GetExtension(uploadFileName).ToUpper() == ".GRP")
            {
                // Credentials and ports are kept in instance fields before the download, for later
                // calls on this instance to use.
                this.m_strAdminUserName = userName;
                this.m_strAdminPassword = password;
                this.m_nFtpPortNo = ftpPortNo;
                this.m_nHttpPortNo = httpPortNo;
                // Each temporary name is the device address plus 12 random characters, so names
                // stay distinct per device and per call.
                string text = ConvertIp.ToString(iPAddr.GetAddressBytes()) + StdProtocolCommon.CreateRandString(12U) + ".tmp";
                array = new string[]
                {
                    text
                };
                string text2 = ConvertIp.ToString(iPAddr.GetAddressBytes()) + StdProtocolCommon.CreateRandString(12U) + ".bin";
                if (flag == SharedInstance.EnableLog)
                {
                    SharedInstance.AppLog.WriteOldDebug(string.Format(null, "NX200 download temporary file name : {0:s}", text));
                }
                string text3 = null;
                num = this.DownloadSetupFile(iPAddr, SharedInstance.AppDataPath, array, true, ref text3, bHttps);
                // A failed download returns here, before any file is copied, so nothing is left to
                // delete.
                if (!DeviceCtrl.IsSuccess(num))
                {
                    return num;
                }
                text = Path.Combine(SharedInstance.AppDataPath, text);
                text2 = Path.Combine(SharedInstance.AppDataPath, text2);
                if (text2 != null)
                {
                    File.Copy(uploadFileName, text2, true);
                }
                string newSetupFileName = this.m_NewSetupFileName;
                this.m_NewSetupFileName = "recgroup.bin";
                num = this.UploadProperties(iPAddr, text3, text2, false, bHttps);
                // Both temporary files are removed whatever the upload result, and that result is
                // returned as is.
                AcFileIO.FileCtrl.RemoveFile(text2);
                AcFileIO.FileCtrl.RemoveFile(text);
                this.m_NewSetupFileName = newSetupFileName;
            }
            else
            {
                num = base.UploadProperty(iPAddr, httpPortNo, ftpPortNo, userName, password, uploadFileName, modelName, ref getInfo, bHttps, httpsPortNo);
            }
            return num;
        }
    }
}
