/*
 * Camera controller reporting model number 236 that adjusts the Model207CamController flow with
 * fixed waits and its own file transfer steps. The firmware-update and reboot waits are plain
 * sleeps: the update wait delays before handing off to the base polling, and the reboot wait
 * returns success without contacting the camera. DownloadFile_S2 picks a download kind from nType,
 * fetches it over HTTP or HTTPS and writes the bytes to a file whose extension depends on that
 * kind. SDCardChangeCameraS2 first copies the saved settings file into an SD\SETTINGS folder, then
 * asks the camera to back up its settings to the SD card, using credentials and port held in
 * instance fields. Errors raised inside the try blocks are logged and returned as DLL codes.
 */
using System;
using System.Net;
using System.Runtime.InteropServices.ComTypes;
using System.Diagnostics;
using System.Globalization;
using System.Xml.XPath;
using System.Threading;
using System.IO;
using Lorvolin.Bus.AdminConsole.AcCommon;
using Lorvolin.Bus.AdminConsole.AcProtocol;
using Lorvolin.Bus.AdminConsole.AcFileIO;
using Lorvolin.Bus.AdminConsole.AcCamCtrl;
using Lorvolin.Bus.AdminConsole.AcRecCamCtrl;

namespace Lorvolin.Bus.AdminConsole.AcCamCtrl
{
    public class CamCtrlX6531 : Model207CamController
    {
        /// <summary>
        /// Evaluates to 0 + 236 = 236; CamCtrlX6533L derives from this class and overrides the
        /// value again.
        /// </summary>
        public override int ModelNo
        {
            get
            {
                const int RET_OK = 0;
                return (RET_OK + 236);
            }
        }

        public CamCtrlX6531()
        {
        }

        /// <summary>
        /// リブート終了待ち（ファームアップ時）
        /// </summary>
        /// <param name="iPAddress">接続先のカメラのＩＰアドレス</param>
        /// <param name="httpPortNo">接続先のカメラのＨＴＴＰポート番号</param>
        /// <param name="userName">ユーザ名</param>
        /// <param name="password">パスワード</param>
        /// <param name="bHttps">https使用フラグ</param>
        /// <returns>DLL戻り値：エラーコード/0xFFFF:ファームVer変更不可/0x1001:ファームVer変更なし/0x0000:OK(ファームVer変更あり)(0xFFFF/0xFFFE以外で戻り)</returns>
        protected override int WaitForEndofUpdateFirmware(IPAddress iPAddress, int httpPortNo, string userName, string password, bool bHttps)
        {
            // The base wait starts only after this fixed delay, so a firmware update here takes at
            // least 660000 ms plus whatever the base polling needs.
            Thread.Sleep(660000);       // 11min

            return base.WaitForEndofUpdateFirmware(iPAddress, httpPortNo, userName, password, bHttps);
        }

        /// <summary>
        /// リブート（レスポンスが無くなるまで待つ）
        /// </summary>
        /// <returns>エラーコード</returns>
        protected override int WaitForReboot()
        {
            // Waits a fixed 120000 ms (two minutes) and reports success without checking whether
            // the camera stopped responding.
            Thread.Sleep(120000);
            return DeviceCtrl.MakeDllRetCode(DeviceCtrl.RetTypes.RET_OK, DeviceCtrl.RetDetail.OK);
        }

        /// <summary>
        /// ファイルをカメラからＰＣへダウンロードする
        /// </summary>
        /// <param name="ipAddr">IPアドレス</param>
        /// <param name="nHttpPortNo">HTTPポート番号</param>
        /// <param name="strUserName">ID</param>
        /// <param name="strPassword">PW</param>
        /// <param name="strWinSavePath">PCの保存先パス</param>
        /// <param name="strWinSaveFileName">PCのファイル名</param>
        /// <param name="nType">データ種別</param>
        /// <param name="bHttps">https使用フラグ</param>
        /// <returns>DLL戻り値：エラーコード（0xFFFE/0x1003以外で戻り）</returns>
        protected override int DownloadFile_S2(IPAddress ipAddr, int nHttpPortNo, string strUserName, string strPassword, string strWinSavePath, string strWinSaveFileName, int nType, bool bHttps)
        {
            const bool RET_OK = true;
            string strFilePath = null;
            ProtocolHttp objHttp = new ProtocolHttp(ipAddr, nHttpPortNo, strUserName, strPassword);
            if (bHttps == RET_OK)
            {
                // For HTTPS the host address is also set to the text form of the IP produced by
                // ConvertIp, in addition to the address given to the constructor.
                objHttp.HostAddressHttps = ConvertIp.ToString(ipAddr.GetAddressBytes());
            }
            WebResult objHttpRet = null;
            strFilePath = string.Empty;
            AdminConsoleException objAcExpt = null;
            Exception objExpt = null;
            FileCtrl objFileCtrl = null;
            string strURL = null;
            int nFuncRet;
            try
            {
                // An empty path and a missing folder both return the same no-directory code, so
                // the caller cannot tell them apart from the return value.
                if ((RET_OK == string.IsNullOrEmpty(strWinSavePath)))
                {
                    throw new AdminConsoleException(DeviceCtrl.MakeDllRetCode(DeviceCtrl.RetTypes.RET_ERR_NO_FILE_FOLDER, DeviceCtrl.RetDetailFileAccess.NG_NO_DIRECTORY));
                }
                //ＰＣの指定フォルダがあるかチェック
                if (Directory.Exists(strWinSavePath) == false)
                {
                    throw new AdminConsoleException(DeviceCtrl.MakeDllRetCode(DeviceCtrl.RetTypes.RET_ERR_NO_FILE_FOLDER, DeviceCtrl.RetDetailFileAccess.NG_NO_DIRECTORY));
                }
                if (ipAddr == null)
                {
                    throw new AdminConsoleException(DeviceCtrl.MakeDllRetCode(DeviceCtrl.RetTypes.RET_ERR_NO_FILE_FOLDER, DeviceCtrl.RetDetailFileAccess.NG_NO_DIRECTORY));
                }
                // Stores the validated address in the m_IPAddress instance field before any
                // network traffic.
                m_IPAddress = ipAddr;

                objFileCtrl = new FileCtrl();
                // Send and receive timeouts are 180000 ms (three minutes each), with up to 3
                // retries spaced 3000 ms apart.
                objHttp.TimeoutSend = 180000;
                objHttp.TimeoutRecv = 180000;
                objHttp.RetryCnt = 3;
                objHttp.RetryInterval = 3000;
                nFuncRet = -1;

                strURL = string.Empty;
                // Each kind maps to a data_download query and a file extension. For a save name
                // Cam01 and folder C:\out, setup data goes to C:\out\Cam01.dat, the system log to
                // C:\out\Cam01.tgz and the scene file to C:\out\Cam01.txt.
                if (nType == (int)DownloadType.SETUPDATA)
                {
                    objHttpRet = objHttp.HttpGet("/cgi-bin/data_download?kind=setupdata", ProtocolHttp.ResponseTypes.ByteArray, bHttps);
                    strFilePath = string.Format("{0}.dat", strWinSaveFileName);
                    strFilePath = Path.Combine(strWinSavePath, strFilePath);
                }
                else if (nType == (int)DownloadType.SYSTEMLOG)
                {
                    objHttpRet = objHttp.HttpGet("/cgi-bin/data_download?kind=systemlog", ProtocolHttp.ResponseTypes.ByteArray, bHttps);
                    strFilePath = string.Format("{0}.tgz", strWinSaveFileName);
                    strFilePath = Path.Combine(strWinSavePath, strFilePath);
                }
                else if (nType == (int)DownloadType.SCENEFILE)
                {
                    objHttpRet = objHttp.HttpGet("/cgi-bin/data_download?kind=scenefile", ProtocolHttp.ResponseTypes.ByteArray, bHttps);
                    strFilePath = string.Format("{0}.txt", strWinSaveFileName);
                    strFilePath = Path.Combine(strWinSavePath, strFilePath);
                }

                // A non-success HTTP status becomes a connect-control error, and the raw status
                // code is passed as its detail part.
                if (objHttp.IsSuccess(objHttpRet.StatusCode) == false)
                {
                    throw new AdminConsoleException(DeviceCtrl.MakeDllRetCode(DeviceCtrl.RetTypes.RET_ERR_CONNECT_CTRL, objHttpRet.StatusCode));
                }

                // The file is written only when the response carries a byte array; a failed save
                // is translated through FileCtrl.GetDllErrDetail into a connect-control error.
                if (null != objHttpRet.ResponseByteArray)
                {
                    nFuncRet = objFileCtrl.Save(objHttpRet.ResponseByteArray, strFilePath);
                    if (!FileCtrl.IsSuccess(nFuncRet))
                    {
                        throw new AdminConsoleException(DeviceCtrl.MakeDllRetCode(DeviceCtrl.RetTypes.RET_ERR_CONNECT_CTRL, FileCtrl.GetDllErrDetail(nFuncRet)));
                    }
                }
                // Reaching this point means every step succeeded, so the -1 placeholder is
                // replaced by the OK code.
                nFuncRet = DeviceCtrl.MakeDllRetCode(DeviceCtrl.RetTypes.RET_OK, DeviceCtrl.RetDetail.OK);
            }
            catch (AdminConsoleException e)
            {
                // An AdminConsoleException already carries a finished DLL code from the checks
                // above and is returned as is; any other exception maps to the generic
                // connect-control exception code below.
                objAcExpt = e;
                SharedInstance.AppLog.WriteOld(objAcExpt.ToString());
                return objAcExpt.ErrorCode;
            }
            catch (Exception ex)
            {
                objExpt = ex;
                SharedInstance.AppLog.WriteOld(objExpt.ToString());
                return DeviceCtrl.MakeDllRetCode(DeviceCtrl.RetTypes.RET_ERR_CONNECT_CTRL, DeviceCtrl.RetDetailDeviceConnect.NG_EXCEPTION);
            }
            return nFuncRet;
        }

        /// <summary>
        /// SD Card変更要求処理(ツール連携)
        /// </summary>
        /// <param name="ipAddr">IPアドレス</param>
        /// <param name="strWinSavePath">PCの保存先パス</param>
        /// <param name="strWinSaveFileName">グループ名 + カメラ名</param>
        /// <param name="bHttps">https使用フラグ</param>
        /// <returns>エラーコード</returns>
        public override int SDCardChangeCameraS2(IPAddress ipAddr, string strWinSavePath, string strWinSaveFileName, bool bHttps)
        {
            const bool RET_OK = true;
            int nFuncRet = 0;
            ProtocolHttp objHttp = null;
            WebResult objHttpRet = null;
            AdminConsoleException objAcExpt = null;
            Exception objExpt = null;

            // Makes sure <save path>\SD\SETTINGS exists. This step and the copy below run outside
            // the try, so an I/O exception here reaches the caller instead of becoming a return
            // code.
            string strSdAdmSettingsFolderPath = Path.Combine(strWinSavePath, "SD", "SETTINGS");
            if (Directory.Exists(strSdAdmSettingsFolderPath) == false)
            {
                Directory.CreateDirectory(strSdAdmSettingsFolderPath);
            }

            string strSdAdmRecmdModel = string.Empty;
            string strRecvSetDataName = string.Empty;
            int iModelNo = -1;
            string strSetDataOfSdAdm = string.Empty;
            strSetDataOfSdAdm = string.Format("{0}.dat", strWinSaveFileName);
            strSetDataOfSdAdm = Path.Combine(strWinSavePath, strSetDataOfSdAdm);
            // ChangeModelNoName derives a model name from strWinSaveFileName. Only when it
            // succeeds is <save path>\<save name>.dat copied, overwriting any existing file, into
            // SETTINGS under the lowercased model name; for example, a model name XYZ gives
            // SETTINGS\xyz.dat. If the source file is missing, nothing is copied and no error is
            // raised.
            if (RET_OK == DeviceInfoBasic.ChangeModelNoName(SystemAdmin.eSaDeviceKinds.Camera, strWinSaveFileName, ref iModelNo, ref strRecvSetDataName))
            {
                strSdAdmRecmdModel = string.Format("{0}.dat", strRecvSetDataName.ToLower(CultureInfo.CurrentCulture));
                strSdAdmRecmdModel = Path.Combine(strSdAdmSettingsFolderPath, strSdAdmRecmdModel);
                if (!string.IsNullOrEmpty(strSetDataOfSdAdm) && File.Exists(strSetDataOfSdAdm))
                {
                    File.Copy(strSetDataOfSdAdm, strSdAdmRecmdModel, true);
                }
            }

            // The timestamp is taken after the file copy, so the elapsed time reported in finally
            // covers only the camera request.
            DateTime onetime = DateTime.Now;
            try
            {
                objHttpRet = null;
                // Credentials and port come from instance fields, not from parameters, so they
                // must be set on this controller before the call.
                string strCameraAdmPassword = m_strAdminPassword;
                string strCameraAdmUserName = m_strAdminUserName;
                int nHttpPortNo = m_nHttpPortNo;
                objHttp = new ProtocolHttp(ipAddr, nHttpPortNo, strCameraAdmUserName, strCameraAdmPassword);
                if (bHttps == RET_OK)
                {
                    objHttp.HostAddressHttps = ConvertIp.ToString(ipAddr.GetAddressBytes());
                }
                objHttp.TimeoutSend = 180000;
                objHttp.TimeoutRecv = 180000;
                objHttpRet = objHttp.HttpGet("/cgi-bin/sdcard?cmd=bkup_settings", ProtocolHttp.ResponseTypes.ByteArray, bHttps);
                // A non-success status is only written to the debug log; the method still returns
                // OK in that case.
                if (objHttp.IsSuccess(objHttpRet.StatusCode) == false)
                {
                    SharedInstance.AppLog.WriteOldDebug(string.Format("sdcard?cmd=bkup_settings {0}", objHttpRet.StatusCode));
                }
                nFuncRet = DeviceCtrl.MakeDllRetCode(DeviceCtrl.RetTypes.RET_OK, DeviceCtrl.RetDetail.OK);
            }
            catch (AdminConsoleException e)
            {
                objAcExpt = e;
                WriteAppLog(objAcExpt);
                nFuncRet = objAcExpt.ErrorCode;
            }
            catch (Exception ex)
            {
                objExpt = ex;
                WriteAppLog(objExpt);
                // Unexpected exceptions map to the SD-card-change exception code, not to the
                // connect-control code that DownloadFile_S2 uses.
                nFuncRet = DeviceCtrl.MakeDllRetCode(DeviceCtrl.RetTypes.RET_ERR_SD_CARD_CHG_CTRL, DeviceCtrl.RetDetailSDCardChange.NG_EXCEPTION);
            }
            finally
            {
                string strTestTitlerst;
                // Writes OK or NG with the elapsed seconds to Debug output only; nFuncRet is left
                // unchanged.
                if (DeviceCtrl.IsSuccess(nFuncRet))
                {
                    strTestTitlerst = "OK";
                }
                else
                {
                    strTestTitlerst = "NG";
                }
                TimeSpan onetime1 = DateTime.Now - onetime;
                Debug.WriteLine(string.Format("【所要時間】sdcard?cmd=bkup_settings: {0}秒 IPv4Address:{1} 結果:{2}", onetime1.TotalSeconds, ConvertIp.ToString(ipAddr.GetAddressBytes()), strTestTitlerst));
            }

            return nFuncRet;
        }
    }
}
