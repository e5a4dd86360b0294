/*
 * Drives a camera model that takes its settings as a .pcs file sent over HTTP CGIs. Downloading
 * fetches the setup data from data_download into <name>.pcs, and also saves the device's current
 * set data as text in a ViewingData subfolder; scene downloads are refused. Uploading reads the
 * current set data and uses its auth keys, and in one case the reg_user CGI, to decide whether
 * user auth is switched on with user=1 and which flag UpdateSetdataS2 passes to its post. It then
 * posts the file, waits for the reboot and sends the earlier set data back through UploadSetdata3.
 * The port, the credentials and the active ProtocolHttp (HttpCtrl) are instance state, and each
 * step overwrites them.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Net;
using System.Diagnostics;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Xml.Serialization;
using System.IO;
using System.Xml.XPath;
using System.Web;
using System.Threading;
using System.Net.Sockets;

using Lorvolin.Bus.AdminConsole.AcCommon;
using Lorvolin.Bus.AdminConsole.AcProtocol;
using Lorvolin.Bus.AdminConsole.AcFileIO;
using Lorvolin.Bus.AdminConsole.AcForms;
using Lorvolin.Bus.AdminConsole.AcRecCamCtrl;

namespace Lorvolin.Bus.AdminConsole.AcCamCtrl
{
    public class CamCtrlSC384v42 : CamCtrlSC384v18
    {

        /// <summary>
        /// The first two keys are read from the current set data and the last two from the reg_user
        /// CGI response. Their values set nStep, isFtp and isUserDelete in UploadPropertyS2.
        /// </summary>
        private static String AUTH_TYPE = "UAUTH";
        private static String AUTH_METHOD = "UAUTHMTD";
        private static String REGUSER_AUTH_TYPE = "var iUser";
        private static String REGUSER_AUTH_METHOD = "var giAuth";


        public override Int32 ModelNo { get { return 55; } }

        /// <summary>
        /// 設定ファイルのダウンロード
        /// </summary>
        /// <param name="ipAddr">サーバーまたは，ローカルコンピュータのI以下PAアドレス</param>
        /// <param name="strWinSavePath">ファイルの保存先パス</param>
        /// <param name="strWinSaveFileName">ファイルの保存名</param>
        /// <param name="bHttps">accessする可能性あり : https : 有効 true : 無効 false</param>
        /// <returns>int = 0は成功</returns>
        public override Int32 DownloadSetupFile(IPAddress ipAddr, string strWinSavePath, string strWinSaveFileName, bool bHttps)
        {
            string strWinSaveDir;

            // Uses the stored port and admin credentials rather than passed-in values; these are
            // the same fields that UploadPropertyS2 overwrites.
            Int32 nHttpPortNo = m_nHttpPortNo;
            String strUserName = m_strAdminUserName;
            String strPassword = m_strAdminPassword;
            Int32 nRet;
            Byte[] tmpData = null;

            //setupファイルのダウンロード
            nRet = DownloadFile_S2(ipAddr, nHttpPortNo, strUserName, strPassword, strWinSavePath, strWinSaveFileName, 0, bHttps);
            if (!DeviceCtrl.IsSuccess(nRet))
                return nRet;

            //setdataの取得
            nRet = (this.GetSetdata(ipAddr, ref tmpData, bHttps));
            if (!DeviceCtrl.IsSuccess(nRet))
                return nRet;

            // CGI取得データをファイルに保存
            strWinSaveDir = Path.Combine(strWinSavePath, "ViewingData");
            if (!Directory.Exists(strWinSaveDir))
                Directory.CreateDirectory(strWinSaveDir);

            // CGI取得データ
            String strCGIData = System.Text.Encoding.UTF8.GetString(tmpData);
            DiffControl m_DiffControl = new DiffControl();
            bool bRet = m_DiffControl.SaveCGIFile(strCGIData, strWinSaveDir, strWinSaveFileName);
            // The returned code is the GetSetdata result; the outcome of SaveCGIFile does not
            // change it.
            return nRet;
        }

        /// <summary>
        /// シーンファイルのダウンロード
        /// </summary>
        /// <param name="ipAddr">サーバーまたは，ローカルコンピュータのI以下PAアドレス</param>
        /// <param name="strWinSavePath">ファイルの保存先パス</param>
        /// <param name="strWinSaveFileName">ファイルの保存名</param>
        /// <param name="bHttps">accessする可能性あり : https : 有効 true : 無効 false</param>
        /// <returns>int = 0は成功</returns>
        public override Int32 DownloadSceneFile(IPAddress ipAddr, string strWinSavePath, string strWinSaveFileName, bool bHttps)
        {
            // Returns FTPD_MODE NOT_SUPPORTED without contacting the device.
            return DeviceCtrl.MakeDllRetCode(DeviceCtrl.ApplicationName.FTPD_MODE, DeviceCtrl.DetailCode.NOT_SUPPORTED);
        }

        /// <summary>
        /// 自動リブートした後、Firmware更新が完了するまで待つ（delay1分 + ping）
        /// </summary>
        /// <param name="iPAddress">接続先IP</param>
        /// <param name="userName">unitID</param>
        /// <param name="password">password</param>
        /// <param name="httpPortNo">httpPortNo</param>
        protected override Int32 WaitForEndofUpdateFirmware(IPAddress iPAddress, Int32 httpPortNo, string userName, string password, bool bHttps)
        {
            // Blocks the calling thread for 60,000 ms before handing over to the base class's
            // wait.
            Thread.Sleep(60000);
            return base.WaitForEndofUpdateFirmware(iPAddress, httpPortNo, userName, password, bHttps);
        }

        /// <summary>
        /// ファームウェア、そのほかファイルをアップロードする
        /// </summary>
        /// <param name="iPAddr">本体のIP</param>
        /// <param name="nHttpPortNo">Webモニターポートナンバー</param>
        /// <param name="strUserName">abcadminのユーザ名</param>
        /// <param name="strPassword">abcadminのパスワード</param>
        /// <param name="strExtentionFile">アップロードするファイル</param>
        /// <param name="modelName">C029P1JS のような かたち（ ModelNoではない）</param>
        /// <param name="bHttps">accessする可能性あり : https : 有効 true : 無効 false</param>
        /// <returns>DLLの戻り値</returns>
        protected override Int32 UploadPropertyS2(IPAddress iPAddr,
            Int32 nHttpPortNo, String strUserName, String strPassword,
            String strExtentionFile, string modelName, bool bHttps)
        {
            // WebMonitorパスワードを初期化
            m_strAdminUserName = strUserName;
            m_strAdminPassword = strPassword;
            m_nHttpPortNo = nHttpPortNo;

            // ファイルアップロード処理変数
            bool isFtp = true;
            bool isUserDelete = true;

            int result;

            string strIpAddress = ConvertIp.ToString(iPAddr.GetAddressBytes());

            // nStep starts at 2 and is lowered by each auth key that has a recognised value. Only
            // when it stays at 2 is the reg_user CGI queried below.
            int nStep = 2;
            bool isDeviceSettingSet = false;
            string extention = Path.GetExtension(strExtentionFile);
            // Only .pcs files are accepted, and the extension is compared case-insensitively. This
            // exception is thrown before the try, so it reaches the caller instead of becoming a
            // return code, and the restore in finally does not run.
            if (0 != String.Compare(extention, ".pcs", true, CultureInfo.CurrentCulture))
            {
                result = DeviceCtrl.MakeDllRetCode(DeviceCtrl.ApplicationName.STC_MODE, DeviceCtrl.DetailCode.ILLEGAL_CAM_INFO);
                throw new AdminConsoleException(result);
            }

            byte[] byttmpData = null;
            string strtmpData = null;
            string strAuth = null;
            string strAuthmtd = null;
            string strRequest = null;
            string strRegUserRequest = null;
            string strRegUserAuth = null;
            string strRegUserAuthmtd = null;
            AdminConsoleException ace = null;
            Exception ex = null;
            ProtocolHttp http = null;
            ProtocolHttp httpReg = null;
            DeviceCtrl.StGetInfo pGetinfo = null;
            CamNetworkInfo pNetworkInfo = null;
            string air = null;
            string strCGI = null;
            string sercureData = null;

            try
            {
                // 現在のセットアップデータ取得
                byttmpData = null;
                // The current set data is read first because it drives the auth decisions below
                // and is later passed to UploadSetdata3 as air.
                result = GetSetdata(iPAddr, ref byttmpData, bHttps);

                if (!DeviceCtrl.IsSuccess(result))
                {
                    return result;
                }

                strtmpData = System.Text.Encoding.UTF8.GetString(byttmpData);

                // セットアップデータから取得
                strAuth = string.Empty;
                strAuthmtd = string.Empty;
                strRequest = AUTH_TYPE;
                // A UAUTH value of "0" clears isFtp, which later leads to the user=1 post and arms
                // the user=0 restore in finally. Either "0" or "1" drops nStep to 1.
                strAuth = GetKeywordString2(strRequest, strtmpData);
                if (strAuth == "0")
                {
                    isFtp = false;
                    nStep = 1;
                }
                else if (strAuth == "1")
                    nStep = 1;

                strRequest = AUTH_METHOD;
                // Trace: UAUTH "1" with UAUTHMTD "1" gives nStep 2→1→0 with both flags still true,
                // so there is no reg_user traffic. A UAUTHMTD of "2" or empty clears isUserDelete,
                // but only "2" lowers nStep, so an unrecognised UAUTH with an empty UAUTHMTD
                // leaves nStep at 2.
                strAuthmtd = GetKeywordString2(strRequest, strtmpData);
                if (strAuthmtd == "2")
                {
                    isUserDelete = false;
                    nStep--;
                }
                else if (strAuthmtd == "")
                {
                    isUserDelete = false;
                }
                else
                    nStep--;

                // bug NP-502MH,C029P1J&S
                // NP-502MHとC029P1J&Sがお互いにUser authをそれぞれ別のメソッドに保存している。
                // 今回の対応を行うためには、この製品についてはユーザの削除を処理から削除

                // 現在カメラに登録されたユーザ数が ０なら ユーザ認証なし
                // 現在カメラに登録されたユーザ数が ２なら ダイジェスト認証
                string str_path = "/cgi-bin/reg_user";

                // Reached only when the set data gave neither a UAUTH of "0"/"1" nor a non-empty
                // UAUTHMTD; in that case the reg_user CGI is asked directly.
                if (nStep == 2)
                {
                    // AUTH_METHODが存在しないデバイスについて対応
                    httpReg = new ProtocolHttp(iPAddr, nHttpPortNo, strUserName, strPassword);
                    http = httpReg;
                    HttpCtrl = httpReg;

                    if (bHttps == true)
                        http.HostAddressHttps = ConvertIp.ToString(iPAddr.GetAddressBytes());

                    Int32 itmpData = -1;
                    strRegUserAuthmtd = string.Empty;
                    sercureData = string.Empty;
                    // Posts an empty body; the response text is then searched below for the iUser
                    // and giAuth values.
                    result = http.HttpPost(str_path, "application/x-www-form-urlencoded", sercureData, ref itmpData, ref strRegUserAuthmtd, bHttps);
                    if (!http.IsSuccess(result))
                    {
                        // A 404 is tolerated and clears both flags. Any other failure is returned
                        // at once, before user auth has been changed.
                        if (404 != result)
                        {
                            return result;
                        }
                        isFtp = false;
                        isUserDelete = false;
                    }
                    else
                    {
                        isFtp = true;
                        isUserDelete = true;
                        strRegUserRequest = string.Empty;
                        strRegUserAuth = string.Empty;
                        strRequest = REGUSER_AUTH_TYPE;
                        strRegUserRequest = GetKeywordString(strRequest, strRegUserAuthmtd);
                        // All spaces are stripped before comparing. After that, any iUser value
                        // other than "1" clears isFtp, and a giAuth of "2" or empty clears
                        // isUserDelete.
                        strRegUserRequest = strRegUserRequest.Replace(" ", "");
                        if (strRegUserRequest != "1")
                        {
                            isFtp = false;
                        }
                        strRequest = REGUSER_AUTH_METHOD;
                        strRegUserAuth = GetKeywordString(strRequest, strRegUserAuthmtd);
                        strRegUserAuth = strRegUserAuth.Replace(" ", "");
                        if ((strRegUserAuth == "2") || (strRegUserAuth == string.Empty))//bug NP-502MH,C029P1J&S
                        {
                            isUserDelete = false;
                        }
                    }
                }

                // add NP-502MH for C029P1J&S
                if (false == isFtp)//NG
                {
                    httpReg = new ProtocolHttp(iPAddr, nHttpPortNo, strUserName, strPassword);
                    http = httpReg;
                    HttpCtrl = httpReg;

                    if (bHttps == true)
                        http.HostAddressHttps = ConvertIp.ToString(iPAddr.GetAddressBytes());

                    Int32 itmpData = -1;
                    strRegUserAuthmtd = string.Empty;
                    strCGI = "user=1";
                    result = http.HttpPost(str_path, "application/x-www-form-urlencoded", strCGI, ref itmpData, ref strRegUserAuthmtd, bHttps);

                    result = DeviceCtrl.MakeDllRetCode(DeviceCtrl.ApplicationName.ASNP_MODE, DeviceCtrl.DetailCode.SUCCESS);
                    // 機種情報取得
                    pGetinfo = null;
                    DeviceCtrl.GetInfo(iPAddr, nHttpPortNo, strUserName, strPassword, modelName, ref pGetinfo, bHttps);

                }
                
                // isUserDelete is handed on as the bAuth flag that UpdateSetdataS2 passes to its
                // data_upload post.
                result = UpdateSetdataS2(iPAddr, nHttpPortNo, strUserName, strPassword, strExtentionFile, modelName, bHttps, isUserDelete);//bug NP-502MH,C029P1J&S
                if (!DeviceCtrl.IsSuccess(result))
                {
                    return result;
                }
                // Marks that the file upload and reboot wait have finished, which suppresses the
                // user=0 restore in finally.
                isDeviceSettingSet = true;

                pNetworkInfo = null;

                air = string.Empty;
                long filekbSize = 1;

                // デバイスから取得したクラスから値の設定
                air = Encoding.UTF8.GetString(byttmpData);

                //シーンデータ、設定ファイルの上書きに伴い、端末ネットワーク設定を呼ばないようにする。
                CamNetworkInfo target_info = null;
                result = base.UploadSetdata3(iPAddr, air, target_info, filekbSize, bHttps);
                if (!DeviceCtrl.IsSuccess(result))
                {
                    return result;
                }
            }
            catch (AdminConsoleException e)
            {
                // An AdminConsoleException keeps its own error code; any other exception below is
                // mapped to an FTP_MODE internal program error.
                ace = e;
                result = ace.ErrorCode;

                System.Diagnostics.Debug.WriteLine(String.Format("IP:{0} UpdateSetdataPics:{1}", strIpAddress, ace.ToString()));
                AcCommon.SharedInstance.AppLog.WriteOld(ace.ToString());
            }
            catch (Exception e)
            {
                ex = e;
                result = DeviceCtrl.MakeDllRetCode(DeviceCtrl.ApplicationName.FTP_MODE, DeviceCtrl.DetailCode.INTERNAL_PRG_ERROR);

                System.Diagnostics.Debug.WriteLine(String.Format("IP:{0} UpdateSetdataPicsError:{1}", strIpAddress, ex.ToString()));
                AcCommon.SharedInstance.AppLog.WriteOld(ex.ToString());
            }
            finally
            {
                // 設定を反映できなかった場合はユーザ認証設定を元に戻す
                if (!isFtp && !isDeviceSettingSet)
                {
                    // The finally also runs on the early returns inside the try. When isFtp is
                    // false and isDeviceSettingSet was never set, user=0 is posted to reg_user
                    // through a fresh client.
                    ProtocolHttp httpRestore = new ProtocolHttp(iPAddr, nHttpPortNo, strUserName, strPassword);
                    HttpCtrl = httpRestore;

                    if (bHttps == true)
                        httpRestore.HostAddressHttps = ConvertIp.ToString(iPAddr.GetAddressBytes());

                    Int32 nRestoreType = -1;
                    string strRestoreRes = string.Empty;
                    strCGI = "user=0";
                    HttpCtrl.HttpPost("/cgi-bin/reg_user", "application/x-www-form-urlencoded", strCGI, ref nRestoreType, ref strRestoreRes, bHttps);
                    // An error code caught from the try block is kept.
                    if (ace == null && ex == null)
                        result = DeviceCtrl.MakeDllRetCode(DeviceCtrl.ApplicationName.ASNP_MODE, DeviceCtrl.DetailCode.SUCCESS);
                }
            }

            return result;
        }

        protected override Int32 Setdata3ParamMergeFlgToUpload(string strSetData, List<int> iCGIhttpMethodList, List<string> strCGINameList, List<string> strCGIParmList, List<bool> brebootList, long mergeFlg)
        {
            // Passes all arguments straight to the base class.
            return base.Setdata3ParamMergeFlgToUpload(strSetData, iCGIhttpMethodList, strCGINameList, strCGIParmList, brebootList, mergeFlg);
        }

        /// <summary>
        /// ファイルダウンロード(S2)
        /// </summary>
        /// <param name="ipAddr">IPアドレスを指定します。</param>
        /// <param name="nHttpPortNo">ポート番号を指定します。</param>
        /// <param name="strUserName">ユーザー名を指定します。</param>
        /// <param name="strPassword">パスワードを指定します。</param>
        /// <param name="strWinSavePath">保存パスを指定します。</param>
        /// <param name="strWinSaveFileName">保存ファイル名を指定します。</param>
        /// <param name="nType">ダウンロードするファイルの種類を指定します。 SCテンプレートの指定を渡す</param>
        /// <param name="bHttps">accessする可能性あり : https : 有効 true : 無効 false</param>
        /// <returns>DLLの戻り値を返す。成功したら DLLSuccessを返す。</returns>
        protected Int32 DownloadFile_S2(IPAddress ipAddr, Int32 nHttpPortNo, String strUserName, String strPassword, String strWinSavePath, String strWinSaveFileName, int nType, bool bHttps)
        {
            ProtocolHttp http = new ProtocolHttp(ipAddr, nHttpPortNo, strUserName, strPassword);
            WebResult wtmp = null;
            int result;
            string strFileName = string.Empty;
            string sCGI = string.Empty;

            AdminConsoleException ace = null;
            Exception ex = null;
            FileCtrl fileCtrl = null;

            if (bHttps == true)
                http.HostAddressHttps = ConvertIp.ToString(ipAddr.GetAddressBytes());

            try
            {
                // Checks run in this order: save path present, directory exists, IP given. Each
                // failure becomes FTPD_MODE ILLEGAL_ARGUMENT through the catch.
                if (String.IsNullOrEmpty(strWinSavePath))
                    throw new AdminConsoleException(
                        DeviceCtrl.MakeDllRetCode(DeviceCtrl.ApplicationName.FTPD_MODE, DeviceCtrl.DetailCode.ILLEGAL_ARGUMENT));

                if (!Directory.Exists(strWinSavePath))
                    throw new AdminConsoleException(
                        DeviceCtrl.MakeDllRetCode(DeviceCtrl.ApplicationName.FTPD_MODE, DeviceCtrl.DetailCode.ILLEGAL_ARGUMENT));

                if (null == ipAddr)
                    throw new AdminConsoleException(DeviceCtrl.MakeDllRetCode(DeviceCtrl.ApplicationName.FTPD_MODE, DeviceCtrl.DetailCode.ILLEGAL_ARGUMENT));
                
                // Stores the target address on the instance.
                m_IPAddress = ipAddr;

                fileCtrl = new FileCtrl();

                http.TimeoutSend = DeviceCtrl.HttpSendTimeout;
                http.TimeoutRecv = DeviceCtrl.HttpRecvTimeout;
                // Adds three retries 3,000 ms apart on top of the shared send and receive
                // timeouts.
                http.RetryCnt = 3;
                http.RetryInterval = 3000;

                Int32 typdata = -1;
                strFileName = string.Empty;
                // Only type 0, the setup data, is requested. Example: a strWinSaveFileName of
                // "cam1" becomes strWinSavePath\cam1.pcs.
                if (nType == 0)
                {
                    wtmp = http.HttpGet("/cgi-bin/data_download?kind=setupdata", ProtocolHttp.ResponseTypes.StreamOrString, bHttps);
                    // 名前に拡張子を考慮するように変更
                    sCGI = string.Format("{0}.pcs", strWinSaveFileName);

                    strWinSaveFileName = Path.Combine(strWinSavePath,sCGI);
                }

                // A failed HTTP status code becomes the detail of an FTPD_MODE error code.
                if (!http.IsSuccess(wtmp.StatusCode))
                {
                    throw new AdminConsoleException(
                        DeviceCtrl.MakeDllRetCode(DeviceCtrl.ApplicationName.FTPD_MODE, wtmp.StatusCode));
                }

                // When the response has no byte array, nothing is written and success is still
                // returned.
                if (null != wtmp.ResponseByteArray)
                {
                    // A save failure is converted through FileCtrl.GetDllErrDetail into an
                    // FTPD_MODE error code.
                    result = fileCtrl.Save(wtmp.ResponseByteArray, strWinSaveFileName);
                    if (!FileCtrl.IsSuccess(result))
                    {
                        throw new AdminConsoleException(
                            DeviceCtrl.MakeDllRetCode(DeviceCtrl.ApplicationName.FTPD_MODE, FileCtrl.GetDllErrDetail(result)));
                    }
                }

                result = DeviceCtrl.MakeDllRetCode(DeviceCtrl.ApplicationName.ASNP_MODE, DeviceCtrl.DetailCode.SUCCESS);
            }
            catch (AdminConsoleException e)
            {
                ace = e;
                AcCommon.SharedInstance.AppLog.WriteOld(ace.ToString());

                result = ace.ErrorCode;
            }
            catch (Exception e)
            {
                ex = e;
                AcCommon.SharedInstance.AppLog.WriteOld(ex.ToString());

                result = DeviceCtrl.MakeDllRetCode(DeviceCtrl.ApplicationName.FTPD_MODE,
                    DeviceCtrl.DetailCode.INTERNAL_PRG_ERROR);
            }

            return result;
        }

        /// <summary>
        /// 設定ファイル登録(S2)
        /// </summary>
        /// <param name="iPAddr">登録先IPアドレスを指定します。</param>
        /// <param name="nHttpPortNo">ポート番号を指定します。</param>
        /// <param name="strUserName">ユーザー名を指定します</param>
        /// <param name="strPassword">パスワードを指定します</param>
        /// <param name="strExtentionFile">ファイルパスを指定します。</param>
        /// <param name="modelName">機種名を指定します。</param>
        /// <param name="bHttps">accessする可能性あり : https : 有効 true : 無効 false</param>
        /// <returns></returns>
        protected Int32 UpdateSetdataS2(IPAddress iPAddr, Int32 nHttpPortNo, String strUserName, String strPassword, String strExtentionFile, String modelName, bool bHttps, bool bAuth)
        {
            string strIpAddress = ConvertIp.ToString(iPAddr.GetAddressBytes());

            int result;

            ProtocolHttp http;
            String strRes;
            Int32 HttpRet;
            DateTime start;
            List<HttpContent> lstContent = null;
            Int32 iCGIhttpState;
            AdminConsoleException ace = null;
            Exception ex = null;

            try
            {
                start = DateTime.Now;

                http = new ProtocolHttp(iPAddr, nHttpPortNo, strUserName, strPassword);
                HttpCtrl = http;
                if (bHttps == true)
                    http.HostAddressHttps = ConvertIp.ToString(iPAddr.GetAddressBytes());

                iCGIhttpState = -1;
                strRes = string.Empty;

                // The send timeout is derived from the file by CalculateVersionUpSendTimeout,
                // truncated to Int32, and reused as the receive timeout.
                double val = CalculateVersionUpSendTimeout(strExtentionFile);
                http.TimeoutSend = (Int32)(val);

                http.TimeoutRecv = http.TimeoutSend;

                // デバイッスセットデータアップロードのリクエストheaderをheader情報を含みデバイスに送信する。
                lstContent = new List<HttpContent>();
                Debug.WriteLine(
                    String.Format("IP:{0} Now Sending... new setdata data! Send timeout:{1}",
                    strIpAddress, (Int32)(val)));
                
                // Multipart fields sent: the file under setdata_pics, datascorp 0, kind setupdata,
                // and a fixed Randomnum string.
                lstContent.Add(new HttpContent(ProtocolHttp.ContentType.FILE, "setdata_pics", Path.GetFileName(strExtentionFile), ProtocolHttp.EncryptType.NONE));
                lstContent.Add(new HttpContent(ProtocolHttp.ContentType.STRING, "datascorp", 0, ProtocolHttp.EncryptType.NONE));
                lstContent.Add(new HttpContent(ProtocolHttp.ContentType.STRING, "kind", "setupdata", ProtocolHttp.EncryptType.NONE));
                lstContent.Add(new HttpContent(ProtocolHttp.ContentType.STRING, "Randomnum", "9999999999999999", ProtocolHttp.EncryptType.NONE));

                // 認証ありの設定データアップロードに対応
                HttpRet = http.HttpPostOld("/cgi-bin/data_upload", new ReadOnlyCollection<HttpContent>(lstContent), strExtentionFile, ref iCGIhttpState, ref strRes, bAuth, ProtocolHttp.PostType.MULTIPART_FORMDATA, 1);
                if (!http.IsSuccess(HttpRet))
                {
                    // On failure, the URI, HTTP state, response text and last OS error are logged,
                    // and iCGIhttpState becomes the detail of an FTP_MODE error code.
                    Object[] oTmp = { HttpCtrl.UriText,
                            "upload",
                            iCGIhttpState,
                            strRes,
                            HttpCtrl.LastOsError};

                    AcCommon.SharedInstance.AppLog.WriteOld(string.Format("CGI Err: Uri:{0:s} cgi:{1:s} httpState:{2:d} httpRes:{3:s} .NetErrText{4:s}", oTmp));

                    throw new AdminConsoleException(
                                DeviceCtrl.MakeDllRetCode(DeviceCtrl.ApplicationName.FTP_MODE, iCGIhttpState));
                }

                TimeSpan timeupdate = DateTime.Now - start;
                DateTime start_now = DateTime.Now;
                Debug.WriteLine(
                  String.Format("{0} IP:{1} ファイル送信所要時間:{2}   Now waiting for reboot...", start_now, strIpAddress, timeupdate)
                  );

                // 設定のアップロードに伴うデバイスの再起動を待つ
                DateTime start2 = DateTime.Now;// 処理時間計測
                // ChkBoxPing selects how to wait for the reboot. When set,
                // WaitForEndofUpdateFirmware is used, which in this class first sleeps 60,000 ms;
                // otherwise WaitForRebootNotPing is called with the fixed values 1200000 and
                // 60000. A failed wait returns its code directly.
                if (DeviceCtrl.ChkBoxPing)
                {
                    // pingコマンドを利用して本体の死活状態を確認
                    result = this.WaitForEndofUpdateFirmware(iPAddr, nHttpPortNo, strUserName, strPassword, bHttps);
                    if (!DeviceCtrl.IsSuccess(result))
                    {
                        return result;
                    }
                }
                else
                {
                    // 死活状態を確認せず、待ち時間を待つ
                    result = this.WaitForRebootNotPing(iPAddr, nHttpPortNo, strUserName, strPassword,
                        1200000,
                        60000, bHttps);
                    if (!DeviceCtrl.IsSuccess(result))
                    {
                        return result;
                    }

                }

                // Only the reboot wait is timed and logged here; the file send time was already
                // written to debug output above.
                TimeSpan timeWait = DateTime.Now - start2;
                DateTime end = DateTime.Now;
                AcCommon.SharedInstance.AppLog.WriteOldDebug(string.Format("{0} IP:{1} 設定アップロードに伴う、カメラの自発的再起動待ち所要時間:{2}",
                        end, strIpAddress, timeWait));

                result = DeviceCtrl.MakeDllRetCode(DeviceCtrl.ApplicationName.ASNP_MODE, DeviceCtrl.DetailCode.SUCCESS);
            }
            catch (AdminConsoleException e)
            {
                // Uses the same error mapping as UploadPropertyS2: an AdminConsoleException keeps
                // its code, and anything else becomes an FTP_MODE internal program error.
                ace = e;
                result = ace.ErrorCode;

                System.Diagnostics.Debug.WriteLine(String.Format("IP:{0} UpdateSetdataPics:{1}", strIpAddress, ace.ToString()));
                AcCommon.SharedInstance.AppLog.WriteOld(ace.ToString());
            }
            catch (Exception e)
            {
                ex = e;
                result = DeviceCtrl.MakeDllRetCode(DeviceCtrl.ApplicationName.FTP_MODE, DeviceCtrl.DetailCode.INTERNAL_PRG_ERROR);

                System.Diagnostics.Debug.WriteLine(String.Format("IP:{0} UpdateSetdataPicsError:{1}", strIpAddress, ex.ToString()));
                AcCommon.SharedInstance.AppLog.WriteOld(ex.ToString());
            }
            return result;
        }
    }
}
