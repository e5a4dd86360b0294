/*
 * Controls one recorder model by reusing its parent class, pointing it at model-specific setup
 * file names and replacing how the settings file is downloaded. DownloadProperty stores the
 * credentials and ports on the instance, builds one file name from the device info and the IP
 * address, and passes it to the inherited HTTPS download. Every failure comes back as an integer
 * result code rather than as a thrown exception.
 */
using System;
using System.Net;


using Lorvolin.Bus.AdminConsole.AcCommon;
using Lorvolin.Bus.AdminConsole.AcRecCamCtrl;

namespace Lorvolin.Bus.AdminConsole.AcRecCtrl
{
    public class RecCtrlEX310v10x : RecCtrlEUEHLv10x
    {
        /// <summary>
        /// Sets the setup folder and the current and new setup file names; if the body does not
        /// finish, the finally block disposes the partly built instance.
        /// </summary>
        public RecCtrlEX310v10x()
        {
            bool isSuccess = false;
            try
            {
                m_SetupFolerName = "/user/HDR/USER_DATA";
                //現状fileName
                m_CurSetupFileName = "exadlset.bin";
                m_NewSetupFileName = "exadlsave.bin";
                m_NewSetupContentName = "EXADLSAVE_BIN";
                isSuccess = true;
            }
            finally
            {
                if (!isSuccess)
                {
                    Dispose(true);
                }
            }
        }

        /// <summary>設定ファイルのダウンロード</summary>
        /// <remarks>指定のファイルをダウンロードする</remarks>
        /// <returns>処理結果</returns>
        public override int DownloadProperty(
                                IPAddress iPAddr, 
                                int httpPortNo, 
                                int ftpPortNo, 
                                string userName, 
                                string password,
                                string rootSavePath, 
                                string modelName, 
                                ref string fileName,
                                ref DeviceCtrl.StGetInfo getInfo,
                                bool bHttps,
                                int httpsPortNo)
        {
            int nRet = 0;
            string sFormat = null;
            AdminConsoleException sDevException = null;
            Exception sException = null;
            string iHttpfileName = null;

            try
            {
                //通信パスワード
                m_strAdminUserName = userName;
                // These values stay on the instance even when the download later fails.
                m_strAdminPassword = password;
                m_nFtpPortNo = ftpPortNo;
                m_nHttpPortNo = httpPortNo;

                sFormat = string.Empty;
                // A fail-over state of 0 selects the .nsb extension; any other value selects .bin.
                if(DeviceCtrl.DeviceCtrlFailOverState == 0)
                {
                    sFormat = "{0:s}_{1:s}_v{2:s}.nsb";
                }
                else
                {
                    sFormat = "{0:s}_{1:s}_v{2:s}.bin";
                }

                // For example, name "X" and ver "2" with fail-over state 0 give
                // "X_<address>_v2.nsb", where the address text comes from ConvertIp.
                iHttpfileName = string.Format(
                        sFormat,
                        getInfo.name,
                        ConvertIp.ToString(iPAddr.GetAddressBytes()),
                        getInfo.ver);

                nRet = DownloadSetupFile_Https(iPAddr, rootSavePath, new[] { iHttpfileName }, bHttps, getInfo.cgiLogDownload, httpsPortNo);
                // A failing code is thrown so that the first catch returns it through ErrorCode,
                // and all results leave by the same return.
                if (!DeviceCtrl.IsSuccess(nRet))
                {
                    throw new AdminConsoleException(nRet);
                }
            }
            catch (AdminConsoleException dEx)
            {
                sDevException = dEx;
                System.Diagnostics.Debug.WriteLine(sDevException.ToString());
                nRet = sDevException.ErrorCode;
            }
            catch (Exception ex)
            {
                sException = ex;
                System.Diagnostics.Debug.WriteLine(sException.ToString());
                // Any exception other than AdminConsoleException is reduced to this one fixed
                // result code.
                nRet = DeviceCtrl.MakeDllRetCode(5006, 5002);
            }

            return nRet;
        }
    }
}
