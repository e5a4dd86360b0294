/*
 * Camera control for model number 202 that keeps the CamCtrlVP104W behaviour and replaces the
 * setup-file download, the settings upload and the reboot waits. A download fetches the setup data
 * over HTTP into a .pcs file. It then writes the camera's current setting data as CGI text into a
 * ViewingData subfolder. An upload reads the camera's setting data and uses its authentication
 * keywords, or the /cgi-bin/reg_user response when they are missing, to decide whether a
 * default-reference user must be registered and which authentication mode to post with. It then
 * posts the .pcs file as multipart form data, waits for the camera to restart, and sends the
 * earlier setting data through UploadSetdata3. Port and credentials are shared through
 * m_nHttpPortNo, m_strAdminUserName and m_strAdminPassword: UploadPropertyS2 writes them and
 * DownloadSetupFile reads them.
 */
using Lorvolin.Bus.AdminConsole.AcCommon;
using Lorvolin.Bus.AdminConsole.AcFileIO;
using Lorvolin.Bus.AdminConsole.AcForms;
using Lorvolin.Bus.AdminConsole.AcProtocol;
using Lorvolin.Bus.AdminConsole.AcRecCamCtrl;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using static Lorvolin.Bus.AdminConsole.AcRecCamCtrl.DeviceCtrl;

namespace Lorvolin.Bus.AdminConsole.AcCamCtrl
{
    /// <summary>
    /// カメラ制御クラスです。
    /// </summary>
    public class CamCtrlSP104Wv42 : CamCtrlVP104W
    {
        /// <summary>
        /// Keywords looked up in the camera's setting data with GetKeywordString2. The UAUTH value
        /// decides whether a default-reference user is needed, and the UAUTHMTD value decides
        /// compatibility and whether /cgi-bin/reg_user is queried.
        /// </summary>
        private static string AUTH_TYPE = "UAUTH";
        private static string AUTH_METHOD = "UAUTHMTD";

        /// <summary>
        /// Keywords looked up with GetKeywordString in the /cgi-bin/reg_user response; spaces are
        /// stripped from their values before comparison.
        /// </summary>
        private static string REGUSER_AUTH_TYPE = "var iUser";
        private static string REGUSER_AUTH_METHOD = "var giAuth";

        /// <summary>
        /// 本クラスで制御する機種No.を取得
        /// </summary>
        public override int ModelNo
        {
            get { return 202; }
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public CamCtrlSP104Wv42()
        {
        }

        /// <summary>
        /// 設定ファイルのダウンロード
        /// </summary>
        /// <param name="ipAddr">IPアドレス</param>
        /// <param name="strWinSavePath">ダウンロード先パス</param>
        /// <param name="strWinSaveFileName">ダウンロードファイル名</param>
        /// <param name="bHttps">True:Https有効、False:Https無効</param>
        /// <returns>0:成功、0以外:失敗</returns>
        public override int DownloadSetupFile(IPAddress ipAddr, string strWinSavePath, string strWinSaveFileName, bool bHttps)
        {
            // Connection values come from the shared fields, not from parameters, so they hold
            // whatever UploadPropertyS2 or the base class stored last.
            int nHttpPortNo = m_nHttpPortNo;
            string userName = m_strAdminUserName;
            string password = m_strAdminPassword;

            int nRet;
            byte[] setdata = null;
            string htmlPath = string.Empty;

            // nType 0 selects the setupdata download, saved as strWinSaveFileName plus .pcs; any
            // failure returns before the camera is read a second time.
            nRet = DownloadFile_S2(ipAddr, nHttpPortNo,
                 userName, password, strWinSavePath, strWinSaveFileName, 0, bHttps);
            if (!DeviceCtrl.IsSuccess(nRet))
            {
                return nRet;
            }
            // Second request to the camera: the setting data, used here only to write the viewing
            // copy.
            nRet = GetSetdata(ipAddr, ref setdata, bHttps);
            if (!DeviceCtrl.IsSuccess(nRet))
            {
                return nRet;
            }

            // The viewing copy goes into a ViewingData subfolder of the save path, created on
            // demand.
            htmlPath = Path.Combine(strWinSavePath, "ViewingData");
            if (!Directory.Exists(htmlPath))
            {
                Directory.CreateDirectory(htmlPath);
            }
            // The setting data is decoded as UTF-8 and saved by DiffControl.SaveCGIFile under the
            // same base file name; the value returned is still the GetSetdata code.
            string getSetData = System.Text.Encoding.UTF8.GetString(setdata);
            DiffControl diffControl = new DiffControl();
            diffControl.SaveCGIFile(getSetData, htmlPath, strWinSaveFileName);

            return nRet;
        }

        /// <summary>
        /// シーン設定ファイルのダウンロード
        /// </summary>
        /// <param name="ipAddr">IPアドレス</param>
        /// <param name="strWinSavePath">ダウンロード先パス</param>
        /// <param name="strWinSaveFileName">ダウンロードファイル名</param>
        /// <param name="bHttps">True:Https有効、False:Https無効</param>
        /// <returns>0:成功、0以外:失敗</returns>
        public override int DownloadSceneFile(IPAddress ipAddr, string strWinSavePath, string strWinSaveFileName, bool bHttps)
        {
            // Scene files are not handled for this model: the camera is never contacted and this
            // fixed error code comes back on every call.
            return MakeDllRetCode(5006, 3015);
        }

        /// <summary>
        /// 更新モジュールファイル更新完了待ち
        /// </summary>
        /// <param name="iPAddress">IPアドレス</param>
        /// <param name="httpPortNo">HTTPポート番号</param>
        /// <param name="userName">更新用ユーザー名</param>
        /// <param name="password">更新用パスワード</param>
        /// <param name="bHttps">True:Https有効、False:Https無効</param>
        /// <returns>0:成功、0以外:失敗</returns>
        protected override int WaitForEndofUpdateFirmware(IPAddress iPAddress, int httpPortNo, string userName, string password, bool bHttps)
        {
            // Blocks the calling thread for 60000 ms before the base class's completion wait
            // starts.
            System.Threading.Thread.Sleep(60000);

            return base.WaitForEndofUpdateFirmware(iPAddress, httpPortNo, userName, password, bHttps);
        }

        /// <summary>
        /// カメラの再起動待ち
        /// </summary>
        /// <returns>処理結果(0:正常 0x0以外:異常)</returns>
        protected override int WaitForReboot()
        {
            // Blocks for 60000 ms and then reports the normal-end code without querying the
            // camera.
            System.Threading.Thread.Sleep(60000);

            return MakeDllRetCode(5000, 5000);
        }

        /// <summary>
        /// 設定アップロード(プロパティ対応機用)
        /// </summary>
        /// <param name="iPAddr">IPアドレス</param>
        /// <param name="nHttpPortNo">Httpポート番号</param>
        /// <param name="strUserName">AdminユーザID</param>
        /// <param name="strPassword">Adminパスワード</param>
        /// <param name="strExtentionFile">機種依存ファイルパス(PCフォルダ)</param>
        /// <param name="modelName">モデル名</param>
        /// <param name="bHttps">True:Https有効、False:Https無効</param>
        /// <returns>0:成功、0以外:失敗</returns>
        protected override int UploadPropertyS2(System.Net.IPAddress iPAddr,
               int nHttpPortNo,
               string strUserName,
               string strPassword,
               string strExtentionFile,
               string modelName,
               bool bHttps)
        {
            int nRet;

            // Stored in the shared fields before anything else, so DownloadSetupFile later uses
            // these values.
            m_strAdminUserName = strUserName;
            m_strAdminPassword = strPassword;
            m_nHttpPortNo = nHttpPortNo;

            // logKeepDefault false means a default-reference user is registered with user=1, and
            // isCompatible becomes the upload's authentication switch. authWithoutAddUser starts
            // at 2 and drops when a keyword settles the authentication; only a value still at 2
            // triggers the reg_user query.
            bool logKeepDefault = true;
            bool isCompatible = true;
            int authWithoutAddUser = 2;
            bool setdataUpdated = false;

            // Only .pcs files are accepted, compared case-insensitively. This check sits outside
            // the try, so the exception reaches the caller instead of becoming a return code.
            string ext = System.IO.Path.GetExtension(strExtentionFile);
            if (0 != string.Compare(ext, ".pcs", true, CultureInfo.CurrentCulture))
            {
                nRet = MakeDllRetCode(5005, 5034);
                throw new AdminConsoleException(nRet);
            }

            string iPAddrStr = ConvertIp.ToString(iPAddr.GetAddressBytes());

            string respText = null;
            byte[] readOutBuffer = null;

            string dummy = null;
            string strCGIParm = null;
            string grow = null;
            string gauth = null;
            string adduserMethod;
            ProtocolHttp p = null;

            try
            {
                readOutBuffer = null;

                // カメラ内設定データ取得
                nRet = GetSetdata(iPAddr, ref readOutBuffer, bHttps);
                if (!DeviceCtrl.IsSuccess(nRet))
                {
                    return nRet;
                }

                //テキスト変換
                respText = System.Text.Encoding.UTF8.GetString(readOutBuffer);

                // グループ情報取得
                gauth = string.Empty;
                grow = string.Empty;
                adduserMethod = AUTH_TYPE;
                // UAUTH 0 requires a default-reference user and UAUTH 1 does not; either value
                // sets the counter to 1. Any other result leaves it at 2.
                gauth = GetKeywordString2(adduserMethod, respText);
                if (gauth == "0")
                {
                    logKeepDefault = false;
                    authWithoutAddUser = 1;
                }
                else if (gauth == "1")
                {
                    authWithoutAddUser = 1;
                }

                adduserMethod = AUTH_METHOD;
                // Trace: UAUTH 1 and UAUTHMTD 1 give 1 - 1 = 0 and stay compatible. UAUTH 0 and
                // UAUTHMTD 2 give 0, incompatible, with a user registered. Any other UAUTH with an
                // empty UAUTHMTD keeps 2, which leads to the reg_user query.
                grow = GetKeywordString2(adduserMethod, respText);
                if (grow == "2")
                {
                    isCompatible = false;
                    authWithoutAddUser = authWithoutAddUser - 1;
                }
                else if (grow == string.Empty)
                {
                    //Digestのみ化したファームでは明示的にATUHMTDが記載されなくなった
                    //growが取得できなかった場合は非互換と判定
                    isCompatible = false;
                }
                else
                {
                    authWithoutAddUser = authWithoutAddUser - 1;
                }

                //Digest/Basic対応の機種 or 未登録ユーザーでの再アップロードの可能性
                if (authWithoutAddUser == 2)
                {
                    //ユーザー登録
                    p = new ProtocolHttp(iPAddr, nHttpPortNo, strUserName, strPassword);
                    // HttpCtrl is replaced each time a ProtocolHttp is created here, so later
                    // readers of HttpCtrl see the most recent connection.
                    HttpCtrl = p;
                    if (bHttps == true)
                    {
                        //https　ー　アドレス指定のみ　
                        p.HostAddressHttps = ConvertIp.ToString(iPAddr.GetAddressBytes());
                    }

                    int dummy1 = -1;
                    respText = string.Empty;
                    dummy = string.Empty;

                    // A POST with an empty body queries reg_user; the response text is parsed
                    // below for the user and authentication settings.
                    nRet = p.HttpPost("/cgi-bin/reg_user", "application/x-www-form-urlencoded", dummy, ref dummy1, ref respText, bHttps);

                    if (!p.IsSuccess(nRet))
                    {
                        // A 404 result still leads to a default-reference user and an incompatible
                        // upload. Any other failure ends the method; logKeepDefault is still true
                        // on this path, so the finally block sends nothing.
                        if (404 == nRet)
                        {
                            logKeepDefault = false;
                            isCompatible = false;
                        }
                        else
                        {
                            return nRet;
                        }
                    }
                    else
                    {
                        // After a successful query both flags start again from true and the
                        // response alone decides them.
                        logKeepDefault = true;
                        isCompatible = true;

                        //added user check
                        grow = string.Empty;
                        gauth = string.Empty;

                        adduserMethod = REGUSER_AUTH_TYPE;
                        // An iUser value other than 1, after removing spaces, means a
                        // default-reference user is registered below.
                        grow = GetKeywordString(adduserMethod, respText);
                        grow = grow.Replace(" ", "");
                        if (grow != "1")
                            logKeepDefault &= false;

                        //アップロード時のユーザー認証方式を取得
                        adduserMethod = REGUSER_AUTH_METHOD;
                        // A giAuth value of 2, or an empty one, switches the upload to
                        // incompatible mode; any other value keeps it compatible.
                        gauth = GetKeywordString(adduserMethod, respText);
                        gauth = gauth.Replace(" ", "");
                        if (gauth == "2" || gauth == string.Empty)
                            isCompatible = false;
                    }
                }

                if (!logKeepDefault)
                {
                    //default参照用のユーザー登録
                    p = new ProtocolHttp(iPAddr, nHttpPortNo, strUserName, strPassword);
                    HttpCtrl = p;
                    if (bHttps == true)
                    {
                        p.HostAddressHttps = ConvertIp.ToString(iPAddr.GetAddressBytes());
                    }

                    int dummy1 = -1;
                    string regResponse = string.Empty;
                    strCGIParm = "user=1";

                    // The registration result is discarded and nRet is reset to the normal-end
                    // code, so a failed registration does not stop the upload.
                    nRet = p.HttpPost("/cgi-bin/reg_user", "application/x-www-form-urlencoded", strCGIParm, ref dummy1, ref regResponse, bHttps);

                    nRet = MakeDllRetCode(5000, 5000);

                    //モデル名取得
                    DeviceCtrl.StGetInfo stGetinfo = null;
                    DeviceCtrl.GetInfo(iPAddr, nHttpPortNo, strUserName, strPassword, modelName, ref stGetinfo, bHttps);
                }

                // 新設定ファイルアップロード
                nRet = UpdateSetdataS2(iPAddr, nHttpPortNo, strUserName, strPassword, strExtentionFile, modelName, bHttps, isCompatible);
                if (!DeviceCtrl.IsSuccess(nRet))
                {
                    return nRet;
                }
                // From here on, the finally block no longer removes the default-reference user,
                // even if the following setdata step fails.
                setdataUpdated = true;
                CamNetworkInfo networkInfo = null;
                respText = string.Empty;
                long mergeFlg = 1L;

                // respText is rebuilt from the buffer read before the upload because the reg_user
                // query may have replaced it. It goes to UploadSetdata3 with merge flag 1 and no
                // network info.
                respText = Encoding.UTF8.GetString(readOutBuffer);

                nRet = UploadSetdata3(iPAddr, respText, networkInfo, mergeFlg, bHttps);
                if (!DeviceCtrl.IsSuccess(nRet))
                {
                    return nRet;
                }
            }
            catch (AdminConsoleException excep)
            {
                // AdminConsoleException keeps its own code; any other exception becomes
                // MakeDllRetCode(7021, 5002). Neither is rethrown.
                nRet = excep.ErrorCode;

                Debug.WriteLine(string.Format("IP:{0} UpdateSetdataPics:{1}", iPAddrStr, excep.ToString()));
                SharedInstance.AppLog.WriteOld(excep.ToString());
            }
            catch (Exception except)
            {
                nRet = MakeDllRetCode(7021, 5002);

                Debug.WriteLine(string.Format("IP:{0} UpdateSetdataPicsError:{1}", iPAddrStr, except.ToString()));
                SharedInstance.AppLog.WriteOld(except.ToString());
            }
            finally
            {
                // Sends user=0 only when a default-reference user was needed and the new setdata
                // was not applied. Its result is ignored, and the method still returns nRet.
                if (!logKeepDefault && !setdataUpdated)
                {
                    //default参照用のユーザー削除
                    p = new ProtocolHttp(iPAddr, nHttpPortNo, strUserName, strPassword);
                    HttpCtrl = p;
                    if (bHttps == true)
                    {
                        p.HostAddressHttps = ConvertIp.ToString(iPAddr.GetAddressBytes());
                    }

                    int dummy1 = -1;
                    string delResponse = string.Empty;
                    strCGIParm = "user=0";

                    p.HttpPost("/cgi-bin/reg_user", "application/x-www-form-urlencoded", strCGIParm, ref dummy1, ref delResponse, bHttps);

                }
            }
            return nRet;
        }


        /// <summary>
        /// setdata to CGIのパラメータ作成及び、mergeFlg判定を行う
        /// </summary>
        /// <param name="strSetData">カメラ内の設定データ</param>
        /// <param name="iCGIhttpMethodList">httpメソッドのリスト</param>
        /// <param name="strCGINameList">エンドポイントのリスト</param>
        /// <param name="strCGIParmList">パラメータのリスト</param>
        /// <param name="brebootList">リブートフラグのリスト</param>
        /// <param name="mergeFlg">アップロードする対象ファイルの種類を表す値</param>
        protected override int Setdata3ParamMergeFlgToUpload(string strSetData,
                    List<int> iCGIhttpMethodList,
                    List<string> strCGINameList,
                    List<string> strCGIParmList,
                    List<bool> brebootList,
                    long mergeFlg)
        {
            // Hands every argument to the base class unchanged; this model adds nothing to the
            // parameter building or the merge-flag handling.
            int nRet = base.Setdata3ParamMergeFlgToUpload(strSetData, iCGIhttpMethodList, strCGINameList,
                strCGIParmList, brebootList, mergeFlg);

            return nRet;
        }

        /// <summary>
        /// 機種情報ファイルをサーバからダウンロード(S2)
        /// </summary>
        /// <param name="ipAddr">IPアドレス</param>
        /// <param name="nHttpPortNo">HTTP通信を行う場合のポート番号(Default:80)</param>
        /// <param name="strUserName">HTTP認証を行う場合のユーザ名</param>
        /// <param name="strPassword">HTTP認証を行う場合のパスワード</param>
        /// <param name="strWinSavePath">保存先パス</param>
        /// <param name="strWinSaveFileName">保存ファイル名</param>
        /// <param name="nType">取得ファイル（０：Setdataファイル）</param>
        /// <param name="bHttps">True:Https有効、False:Https無効</param>
        /// <returns>処理結果</returns>
        private int DownloadFile_S2(
            IPAddress ipAddr,
            int nHttpPortNo,
            string strUserName,
            string strPassword,
            string strWinSavePath,
            string strWinSaveFileName,
            int nType,
            bool bHttps)
        {
            // 変数宣言
            int retCode;

            // デバイスアクセス用Http
            ProtocolHttp httpCtrl = new ProtocolHttp(ipAddr, nHttpPortNo, strUserName, strPassword);
            WebResult webResult = null;

            // 保存パス作成
            string winSaveFilePath = string.Empty;

            // 例外
            AdminConsoleException exception = null;
            Exception exc = null;

            // ファイルクラス
            FileCtrl fileCtl = null;

            // For HTTPS the host address is the dotted text form of the IP.
            if (bHttps)
            {
                // ドメイン指定対応フラグON
                httpCtrl.HostAddressHttps = ConvertIp.ToString(ipAddr.GetAddressBytes());
            }

            try
            {
                // 引数チェック
                if (string.IsNullOrEmpty(strWinSavePath))
                {
                    // 保存先引数異常
                    throw new AdminConsoleException(MakeDllRetCode(5006, 5001));
                }
                if (!Directory.Exists(strWinSavePath))
                {
                    // 保存先引数異常
                    throw new AdminConsoleException(MakeDllRetCode(5006, 5001));
                }
                if (null == ipAddr)
                {
                    // IPアドレス引数異常
                    throw new AdminConsoleException(MakeDllRetCode(5006, 5001));
                }

                // The address is kept in the shared m_IPAddress field only after the argument
                // checks pass.
                m_IPAddress = ipAddr;

                //  ファイルコントロール作成
                fileCtl = new FileCtrl();

                // タイムアウト値の設定
                httpCtrl.TimeoutSend = DeviceCtrl.HttpSendTimeout;
                httpCtrl.TimeoutRecv = DeviceCtrl.HttpRecvTimeout;
                httpCtrl.RetryCnt = 3;
                httpCtrl.RetryInterval = 3000;

                // Only type 0 is handled, the one DownloadSetupFile passes. The body is requested
                // as a byte array and saved under the save path as the file name plus .pcs; for
                // example, cam01 becomes cam01.pcs.
                if (nType == 0)
                {
                    // Setdataファイルの場合
                    webResult = httpCtrl.HttpGet("/cgi-bin/data_download?kind=setupdata", ProtocolHttp.ResponseTypes.ByteArray, bHttps);

                    // Setdataファイルの作成
                    winSaveFilePath = string.Format("{0}.pcs", strWinSaveFileName);
                    winSaveFilePath = Path.Combine(strWinSavePath, winSaveFilePath);
                }

                // Httpダウンロード
                if (!httpCtrl.IsSuccess(webResult.StatusCode))
                {
                    throw new AdminConsoleException(
                        DeviceCtrl.MakeDllRetCode(5006, webResult.StatusCode));
                }

                // ダウンロードデータの存在チェック
                if (null != webResult.ResponseByteArray)
                {
                    // ダウンロードファイルの保存
                    retCode = fileCtl.Save(webResult.ResponseByteArray, winSaveFilePath);

                    if (!FileCtrl.IsSuccess(retCode))
                    {
                        // The detail code from FileCtrl is carried into the returned error.
                        throw new AdminConsoleException(MakeDllRetCode(5006, FileCtrl.GetDllErrDetail(retCode)));
                    }
                }

                // 正常終了
                retCode = MakeDllRetCode(5000, 5000);

            }
            catch (AdminConsoleException excep)
            {
                // Both catches log and convert: AdminConsoleException keeps its code and anything
                // else becomes MakeDllRetCode(5006, 5002).
                exception = excep;
                SharedInstance.AppLog.WriteOld(exception.ToString());
                retCode = exception.ErrorCode;
            }
            catch (Exception excep)
            {
                exc = excep;
                SharedInstance.AppLog.WriteOld(exc.ToString());
                retCode = MakeDllRetCode(5006, 5002);
            }

            return retCode;
        }

        /// <summary>
        /// Setdataファイル更新(S2)
        /// </summary>
        /// <param name="iPAddr">IPアドレス</param>
        /// <param name="nHttpPortNo">HTTP通信を行う場合のポート番号(Default:80)</param>
        /// <param name="strUserName">HTTP認証を行う場合のユーザ名</param>
        /// <param name="strPassword">HTTP認証を行う場合のパスワード</param>
        /// <param name="strExtentionFile">Setdataファイル：会社依存
        /// メディアフォルダに存在する拡張フォルダを指定</param>
        /// <param name="bHttps">True:Https有効、False:Https無効</param>
        private int UpdateSetdataS2(System.Net.IPAddress iPAddr,
                                  int nHttpPortNo,
                                  string strUserName,
                                  string strPassword,
                                  string strExtentionFile,
                                  string modelName,
                                  bool bHttps,
                                  bool bAuth)
        {
            // 変数宣言
            int retCode;

            // アップロードコンテンツ
            List<HttpContent> uploadContent = null;

            string iPAddrStr = ConvertIp.ToString(iPAddr.GetAddressBytes());

            // 例外
            AdminConsoleException exception = null;
            Exception exc = null;

            try
            {
                // Start time for the transmission-time debug message after the POST.
                DateTime updateStartTime = DateTime.Now;

                // デバイスアクセス用Http
                ProtocolHttp httpCtrl = new ProtocolHttp(iPAddr, nHttpPortNo, strUserName, strPassword);
                // HttpCtrl must point at this connection because the failure log reads UriText and
                // LastOsError from HttpCtrl.
                HttpCtrl = httpCtrl;

                if (bHttps == true)
                {
                    //ドメイン指定対応フラグON
                    httpCtrl.HostAddressHttps = ConvertIp.ToString(iPAddr.GetAddressBytes());
                }

                // HTTPサーバへのリクエスト結果
                int httpStatus = -1;
                string httpResponse = string.Empty;

                // 送受信タイムアウト設定
                int sendTimeout = CalculateVersionUpSendTimeout(strExtentionFile);
                httpCtrl.TimeoutSend = sendTimeout;
                httpCtrl.TimeoutRecv = httpCtrl.TimeoutSend;

                // 機種依存ファイル送信
                uploadContent = new List<HttpContent>();
                Debug.WriteLine(string.Format("IP:{0} Now Sending... new setdata data! Send timeout:{1}", iPAddrStr, sendTimeout));

                // Multipart body: the setdata_pics file part carries the file name, and the other
                // three parts are plain string fields. strExtentionFile itself is passed to
                // HttpPostOld as the file path.
                uploadContent.Add(new HttpContent(ProtocolHttp.ContentType.FILE, "setdata_pics", Path.GetFileName(strExtentionFile), ProtocolHttp.EncryptType.NONE));
                uploadContent.Add(new HttpContent(ProtocolHttp.ContentType.STRING, "datascorp", 0, ProtocolHttp.EncryptType.NONE));
                uploadContent.Add(new HttpContent(ProtocolHttp.ContentType.STRING, "kind", "setupdata", ProtocolHttp.EncryptType.NONE));
                uploadContent.Add(new HttpContent(ProtocolHttp.ContentType.STRING, "Randomnum", "9999999999999999", ProtocolHttp.EncryptType.NONE));

                // bAuth carries isCompatible from UploadPropertyS2 into the request.
                retCode = httpCtrl.HttpPostOld("/cgi-bin/data_upload",
                                        uploadContent.AsReadOnly(),
                                        strExtentionFile,
                                        ref httpStatus,
                                        ref httpResponse,
                                        bAuth,
                                        ProtocolHttp.PostType.MULTIPART_FORMDATA,
                                        1);

                if (!httpCtrl.IsSuccess(retCode))
                {

                    SharedInstance.AppLog.WriteOld(string.Format("CGI Err: Uri:{0:s} cgi:{1:s} httpState:{2:d} httpRes:{3:s} .NetErrText{4:s}"
                        , HttpCtrl.UriText
                        , "upload"
                        , httpStatus
                        , httpResponse
                        , HttpCtrl.LastOsError));

                    // The error detail is the HTTP status, not retCode.
                    throw new AdminConsoleException(MakeDllRetCode(7021, httpStatus));
                }

                //送信に要した時間
                TimeSpan transmissionTimeOfSetupdata = DateTime.Now - updateStartTime;
                DateTime t1 = DateTime.Now;
                Debug.WriteLine(string.Format("{0} IP:{1} ファイル送信所要時間:{2}   Now waiting for reboot...", t1.ToString(), iPAddrStr, transmissionTimeOfSetupdata.ToString()));

                DateTime rebootTime = DateTime.Now;

                // ChkBoxPing picks the wait: the overridden WaitForEndofUpdateFirmware, which
                // sleeps 60000 ms before the base wait, or WaitForRebootNotPing with 1200000 and
                // 60000. A failed wait is returned as it is.
                if (ChkBoxPing == true)
                {
                    // 更新モジュール適用後のカメラ側完了通知待ち　（再起動完了待ち）
                    retCode = WaitForEndofUpdateFirmware(iPAddr, nHttpPortNo, strUserName, strPassword, bHttps);
                    if (!DeviceCtrl.IsSuccess(retCode))
                    {
                        return retCode;
                    }
                }
                else
                {
                    retCode = WaitForRebootNotPing(iPAddr, nHttpPortNo, strUserName, strPassword, 1200000, 60000, bHttps);
                    if (!DeviceCtrl.IsSuccess(retCode))
                    {
                        return retCode;
                    }
                }

                // The reboot wait time is written to the debug log only; the method then reports
                // the normal-end code.
                TimeSpan rebootRequestTime = DateTime.Now - rebootTime;
                DateTime t2 = DateTime.Now;
                SharedInstance.AppLog.WriteOldDebug(string.Format("{0} IP:{1} 設定アップロードに伴う、カメラの自発的再起動待ち所要時間:{2}", t2.ToString(), iPAddrStr, rebootRequestTime.ToString()));


                // 正常終了
                retCode = MakeDllRetCode(5000, 5000);

            }
            catch (AdminConsoleException excep)
            {
                // AdminConsoleException keeps its code, and any other exception becomes
                // MakeDllRetCode(7021, 5002); UploadPropertyS2 returns either one unchanged.
                exception = excep;
                retCode = exception.ErrorCode;

                Debug.WriteLine(string.Format("IP:{0} UpdateSetdataPics:{1}", iPAddrStr, exception.ToString()));
                SharedInstance.AppLog.WriteOld(exception.ToString());
            }
            catch (Exception excep)
            {
                exc = excep;
                retCode = MakeDllRetCode(7021, 5002);

                Debug.WriteLine(string.Format("IP:{0} UpdateSetdataPicsError:{1}", iPAddrStr, exc.ToString()));
                SharedInstance.AppLog.WriteOld(exc.ToString());
            }
            return retCode;
        }
    }
}
