/*
 * Handles settings-data upload and file download for a model 207 camera over HTTP, on top of
 * CamCtrlSetdataS2. UploadPropertyS2 checks that the file is .dat and reads the current settings.
 * It uses UAUTH, UAUTHMTD and, if needed, /cgi-bin/reg_user to decide whether to post user=1
 * first. It then calls UpdateSetdataS2, which posts the file to /cgi-bin/data_upload and waits for
 * the camera through WaitForEndofUpdateSetdata or the polling loop in WaitForRebootSetdataNotPing.
 * Afterwards the saved settings text goes to UploadSetdata3, and a finally block posts user=0 if
 * the upload did not finish; each new ProtocolHttp is also stored in HttpCtrl, which
 * UpdateSetdataS2 reads when logging a failed post.
 */
#define DEBUG
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Runtime.InteropServices;
using System.Text;

using Lorvolin.Bus.AdminConsole.AcCommon;
using Lorvolin.Bus.AdminConsole.AcFileIO;
using Lorvolin.Bus.AdminConsole.AcProtocol;
using Lorvolin.Bus.AdminConsole.AcRecCamCtrl;

namespace Lorvolin.Bus.AdminConsole.AcCamCtrl
{

    public class Model207CamController : CamCtrlSetdataS2
    {
        /// <summary>
        /// Model number reported by this controller; Model253CamController overrides it with 253.
        /// </summary>
        public override int ModelNo
        {
            get { return 207; }
        }

        /// <summary>
        /// Wait used after a settings upload when DeviceCtrl.ChkBoxPing is set: a fixed 90 s sleep,
        /// then the base class's firmware-end check. It calls base directly, so neither this
        /// class's 1020 s WaitForEndofUpdateFirmware override nor a subclass override such as
        /// Model253's adds to this wait.
        /// </summary>
        protected int WaitForEndofUpdateSetdata(
            IPAddress iPAddress,
            int httpPortNo,
            string userName,
            string password,
            [MarshalAs(UnmanagedType.U1)] bool bHttps)
        {
            System.Threading.Thread.Sleep(90000);
            return base.WaitForEndofUpdateFirmware(iPAddress, httpPortNo, userName, password, bHttps);
        }
        /// <summary>
        /// Sleeps 1020 s (17 minutes) before handing over to the base class's check; a subclass
        /// that calls base here adds its own sleep on top of this one.
        /// </summary>
        protected override int WaitForEndofUpdateFirmware(
            IPAddress iPAddress,
            int httpPortNo,
            string userName,
            string password,
            [MarshalAs(UnmanagedType.U1)] bool bHttps)
        {
            System.Threading.Thread.Sleep(1020000);
            return base.WaitForEndofUpdateFirmware(iPAddress, httpPortNo, userName, password, bHttps);
        }

        /// <summary>
        /// Reboot wait without any device check: blocks the calling thread for 1020 s and then
        /// returns the same code the success paths in this class return.
        /// </summary>
        protected override int WaitForReboot()
        {
            System.Threading.Thread.Sleep(1020000);
            return DeviceCtrl.MakeDllRetCode(5000, 5000);
        }

        /// <summary>
        /// Flow: read current settings, work out the auth state, post user=1 when authorization is
        /// off, upload and wait in UpdateSetdataS2, then pass the settings read at the start to
        /// UploadSetdata3. Errors come back as codes: early failures are returned directly, an
        /// AdminConsoleException yields its ErrorCode, and any other exception yields
        /// MakeDllRetCode(7021, 5002).
        /// </summary>
        protected override int UploadPropertyS2(
            IPAddress iPAddr,
            int nHttpPortNo,
            String strUserName,
            String strPassword,
            String strExtentionFile,
            String modelName,
            [MarshalAs(UnmanagedType.U1)] bool bHttps
            )
        {
            int nRet;
            // sw counts how many of the two settings keys gave no usable value; it stays at 2,
            // which triggers the reg_user query, only when UAUTH is neither 0 nor 1 and UAUTHMTD
            // is empty.
            int sw = 2;
            bool bAuthType = true;      //認可認証実施可否
            bool bAuthMethod = true;    //RADIUS認証実施可否
            // Set only after UpdateSetdataS2 succeeds; while it is false and bAuthType is false,
            // the finally block posts user=0.
            bool bRestore = false;

            AdminConsoleException expObject = null;
            Exception expAll = null;
            ProtocolHttp phttpP = null;
            ProtocolHttp phttpP2 = null;       //認証情報取得用

            string strResHttp = null;
            string strResHttps = null;
            string head = null;
            byte[] res_byte = null;

            DeviceCtrl.StGetInfo stInfo = null;

            string regUser_AUTH_TYPE = null;
            string regUser_AUTH_METHOD = null;

            CamNetworkInfo tStNetInfo = null;
            string responseHttp = null;
            string strRes = null;

            string szFromItsCGI_Auth = null;

            string strIPAdr = null;     //デバックログ表示に使用する文字列

            // Stored in fields before any check, so later calls on this instance use the same
            // credentials and port.
            m_strAdminUserName = strUserName;
            m_strAdminPassword = strPassword;
            m_nHttpPortNo = nHttpPortNo;

            //拡張子チェック
            if (String.Compare(Path.GetExtension(strExtentionFile), ".dat", true, System.Globalization.CultureInfo.CurrentCulture) != 0)
            {
                // The comparison ignores case, so .DAT also passes; any other extension throws
                // before any network access, and because this is outside the try the caller gets
                // the exception rather than a code.
                nRet = DeviceCtrl.MakeDllRetCode(7021, 5034);
                throw new AdminConsoleException(nRet);
            }

            strIPAdr = ConvertIp.ToString(iPAddr.GetAddressBytes());


            try
            {
                res_byte = null;
                // res_byte holds the camera's current settings; it is decoded here for the key
                // lookups and again before UploadSetdata3.
                nRet = GetSetdata(iPAddr, ref res_byte, bHttps);
                if (!DeviceCtrl.IsSuccess(nRet))
                {
                    return nRet;
                }
                //カメラの設定値（HTML）
                responseHttp = Encoding.UTF8.GetString(res_byte);
                strResHttp = string.Empty;
                strResHttps = string.Empty;
                head = AUTH_TYPE;
                //認証方式取得母体（認可認証）
                strResHttps = GetKeywordString2(head, responseHttp);

                // Example: UAUTH=1 with UAUTHMTD=2 gives sw 0 and no reg_user query; UAUTH=0 with
                // an empty UAUTHMTD gives sw 1 with both flags false; an unrecognized UAUTH with
                // an empty UAUTHMTD keeps sw at 2.
                if (strResHttps == "0")     //認可認証を行わない場合
                {
                    bAuthType = false;  //認可認証 認証不要
                    sw = 1;
                }
                else if (strResHttps == "1") //認可認証を行う場合
                {
                    sw = 1;             //認可認証 認証必要
                }

                //認証方式取得母体（RADIUS認証）
                head = AUTH_METHOD;
                strResHttp = GetKeywordString2(head, responseHttp);

                if (strResHttp == "2")   //RADIUS認証を行わない場合
                {
                    bAuthMethod = false;  //RADIUS認証 認証不要
                    sw = sw - 1;
                }
                else if (strResHttp == string.Empty)
                {
                    bAuthMethod = false;    //RADIUS認証不可
                }
                else      //RADIUS認証を行う場合
                {
                    sw = sw - 1;             //認証必要
                }

                // Only when the settings text gave no usable answer is /cgi-bin/reg_user posted
                // with an empty body; its reply then overrides both flags.
                if (sw == 2)             //認証情報取得必要
                {
                    phttpP2 = new ProtocolHttp(iPAddr, nHttpPortNo, strUserName, strPassword);
                    HttpCtrl = phttpP2;
                    // For HTTPS the host address is set from the dotted IP text; every
                    // ProtocolHttp built in this file repeats this setup.
                    if (true == bHttps)
                    {
                        phttpP2.HostAddressHttps = ConvertIp.ToString(iPAddr.GetAddressBytes());
                    }

                    int nStatusCode = -1;
                    strResHttp = string.Empty;

                    szFromItsCGI_Auth = string.Empty;

                    nRet = phttpP2.HttpPost(
                        "/cgi-bin/reg_user", "application/x-www-form-urlencoded", szFromItsCGI_Auth,
                        ref nStatusCode, ref strResHttp, bHttps);

                    if (!phttpP2.IsSuccess(nRet))
                    {
                        // A 404 return from the post is not treated as an error: both flags go
                        // false, the upload continues, and the user=1 post below runs. Any other
                        // failure returns here while bAuthType is still true, so the finally block
                        // posts nothing.
                        if (404 == nRet)
                        {
                            //認証方式は利用不可能、動作は通常のカメラの場合と変わらない
                            bAuthType = false;
                            bAuthMethod = false;
                        }
                        else
                        {
                            return nRet;
                        }
                    }
                    else
                    {
                        //通信成功の場合
                        bAuthType = true;
                        bAuthMethod = true;

                        //認証方式取得母体（認可認証）
                        head = REGUSER_AUTH_TYPE;
                        // Spaces are removed before comparing, so a value such as " 1" still
                        // counts; only exactly 1 keeps authorization on.
                        regUser_AUTH_TYPE = GetKeywordString(head, strResHttp);

                        regUser_AUTH_TYPE = regUser_AUTH_TYPE.Replace(" ", "");

                        if (regUser_AUTH_TYPE != "1")   //認可認証を行わない場合
                        {
                            bAuthType = false;  //認可認証 認証不要
                        }

                        //認証方式取得母体（RADIUS認証）
                        head = REGUSER_AUTH_METHOD;
                        regUser_AUTH_METHOD = GetKeywordString(head, strResHttp);

                        regUser_AUTH_METHOD = regUser_AUTH_METHOD.Replace(" ", "");

                        // Method 2 or an empty value turns RADIUS off; any other value keeps it
                        // on, and the flag reaches UpdateSetdataS2 as bAuth.
                        if (regUser_AUTH_METHOD == "2")   //RADIUS認証を行わない場合
                        {
                            bAuthMethod = false;  //RADIUS認証 認証不要
                        }
                        else if (regUser_AUTH_METHOD == string.Empty)
                        {
                            bAuthMethod = false;    //RADIUS認証不可
                        }
                    }
                }
                // When authorization is off, user=1 is posted to reg_user before the upload and
                // DeviceCtrl.GetInfo is called; until bRestore is set, the finally block will post
                // user=0.
                if (!bAuthType)
                {
                    phttpP = new ProtocolHttp(iPAddr, nHttpPortNo, strUserName, strPassword);
                    HttpCtrl = phttpP;
                    if (true == bHttps)
                    {
                        phttpP.HostAddressHttps = ConvertIp.ToString(iPAddr.GetAddressBytes());
                    }

                    int nStatusCode = -1;
                    strRes = string.Empty;

                    szFromItsCGI_Auth = "user=1";

                    nRet = phttpP.HttpPost(
                        "/cgi-bin/reg_user", "application/x-www-form-urlencoded", szFromItsCGI_Auth,
                        ref nStatusCode, ref strRes, bHttps);

                    nRet = DeviceCtrl.MakeDllRetCode(5000, 5000);

                    stInfo = null;

                    DeviceCtrl.GetInfo(iPAddr, nHttpPortNo, strUserName, strPassword, modelName, ref stInfo, bHttps);
                }

                // bAuthMethod is passed as the RADIUS flag for the upload post; UpdateSetdataS2
                // also waits for the camera to come back before it returns.
                nRet = UpdateSetdataS2(iPAddr, nHttpPortNo, strUserName, strPassword, strExtentionFile, modelName, bHttps, bAuthMethod);
                if (!DeviceCtrl.IsSuccess(nRet))
                {
                    return nRet;
                }
                // Once the upload has finished, user=0 is no longer posted, even if UploadSetdata3
                // below fails.
                bRestore = true;

                tStNetInfo = null;
                responseHttp = string.Empty;
                long timeout = 1;
                // The settings text read before the upload is decoded again and handed to
                // UploadSetdata3 with null network info and a timeout of 1.
                responseHttp = Encoding.UTF8.GetString(res_byte);
                nRet = UploadSetdata3(iPAddr, responseHttp, tStNetInfo, timeout, bHttps);

                if (!DeviceCtrl.IsSuccess(nRet))
                {
                    return nRet;
                }
            }
            catch (AdminConsoleException ExpNew)
            {
                expObject = ExpNew;
                nRet = expObject.ErrorCode;
                Debug.WriteLine(string.Format("IP:{0} UpdateSetdataPics:{1}", strIPAdr, expObject.ToString()));
                SharedInstance.AppLog.WriteOld(expObject.ToString());
            }
            catch (Exception ExpOld)
            {
                expAll = ExpOld;
                nRet = DeviceCtrl.MakeDllRetCode(7021, 5002);
                Debug.WriteLine(string.Format("IP:{0} UpdateSetdataPicsError:{1}", strIPAdr, expAll.ToString()));
                SharedInstance.AppLog.WriteOld(expAll.ToString());
            }
            finally
            {
                // Runs only when user=1 may have been posted (bAuthType false) and the upload did
                // not complete. It posts user=0 and sets nRet to success unless an exception was caught.
                if (!bAuthType && !bRestore)
                {
                    ProtocolHttp phttpPostDefaultAuth = new ProtocolHttp(iPAddr, nHttpPortNo, strUserName, strPassword);
                    HttpCtrl = phttpPostDefaultAuth;
                    if (true == bHttps)
                    {
                        phttpPostDefaultAuth.HostAddressHttps = ConvertIp.ToString(iPAddr.GetAddressBytes());
                    }
                    int nStatusCode;
                    nStatusCode = -1;
                    strRes = string.Empty;
                    szFromItsCGI_Auth = "user=0";
                    phttpPostDefaultAuth.HttpPost(
                        "/cgi-bin/reg_user", "application/x-www-form-urlencoded", szFromItsCGI_Auth,
                        ref nStatusCode, ref strRes, bHttps);
                    if (expObject == null && expAll == null)
                    {
                        nRet = DeviceCtrl.MakeDllRetCode(5000, 5000);
                    }
                }
            }
            return nRet;
        }

        //SUDXX8用のリブートチェック
        protected int WaitForRebootSetdataNotPing(
            System.Net.IPAddress ipAddr,
            int httpPort,
            string userName,
            string password,
            int maxWaitTime,
            int pollingTime,
            [MarshalAs(UnmanagedType.U1)] bool bHttps)
        {
            int nRet = 0;
            DeviceCtrl.StGetInfo stInfo = null;

            // The first 210 s are slept without polling and do not count toward maxWaitTime,
            // because nTimeStart is taken afterwards.
            System.Threading.Thread.Sleep(210000);

            DateTime nTimeStart = DateTime.Now;
            #region Set_data
            ProtocolIcmp phIcmp = new ProtocolIcmp();
            stInfo = null;
            string szDigestMD5Current = string.Empty;
            // GetInfo is called with an empty digest; if the first call succeeds, the method
            // returns at once without entering the loop.
            nRet = DeviceCtrl.GetInfo(DeviceType, ipAddr, httpPort, userName, password, szDigestMD5Current, ref stInfo, bHttps);
            if (true != DeviceCtrl.IsSuccess(nRet))
            {
                do
                {
                    // A detail code from 400 to 599 (d1 of 4 or 5) ends the wait with the same
                    // code a successful GetInfo produces.
                    int d1 = DeviceCtrl.GetDllErrDetail(nRet) / 100;
                    if (4 == d1 || d1 == 5)
                    {
                        return DeviceCtrl.MakeDllRetCode(5000, 5000);
                    }
                    TimeSpan wait_timespan = DateTime.Now - nTimeStart;
                    // Elapsed time is cut to whole seconds before scaling to ms, and the test is
                    // strict. With UpdateSetdataS2's 1200000 and 60000, GetInfo runs about once a
                    // minute, and the loop gives up only after more than 1200 s have passed since
                    // the initial sleep.
                    if (maxWaitTime < (int)wait_timespan.TotalSeconds * 1000)
                    {
                        // 遅延待ちタイマーオーバー
                        return DeviceCtrl.MakeDllRetCode(5017, 2018);
                    }
                    System.Threading.Thread.Sleep(pollingTime);

                    szDigestMD5Current = string.Empty;
                    nRet = DeviceCtrl.GetInfo(DeviceType, ipAddr, httpPort, userName, password, szDigestMD5Current, ref stInfo, bHttps);
                } while (true != DeviceCtrl.IsSuccess(nRet));
            }
            #endregion
            return DeviceCtrl.MakeDllRetCode(5000, 5000);
        }

        /// <summary>
        /// Downloads one kind of file and saves it under strWinSavePath as strWinSaveFileName plus
        /// an extension. It returns the success code, the caught exception's ErrorCode, or
        /// MakeDllRetCode(7020, 5002) for any other exception.
        /// </summary>
        protected override int DownloadFile_S2(
            IPAddress ipAddr,
            int nHttpPortNo,
            string strUserName,
            string strPassword,
            string strWinSavePath,
            string strWinSaveFileName,
            int nType,
            [MarshalAs(UnmanagedType.U1)] bool bHttps)
        {
            bool bFlag = true;

            string szPath = null;
            #region InstanceVariables
            AdminConsoleException expObject = null;
            Exception expAll = null;
            ProtocolHttp phttp = null;
            WebResult webResult = null;

            FileCtrl fileCtrl = null;
            int nRet;
            #endregion
            fileCtrl = null;
            expObject = null;
            expAll = null;
            phttp = new ProtocolHttp(ipAddr, nHttpPortNo, strUserName, strPassword);
            webResult = null;

            szPath = string.Empty;

            if (true == bHttps)
            {
                phttp.HostAddressHttps = ConvertIp.ToString(ipAddr.GetAddressBytes());
            }

            try
            {
                //　セットデータ ログ保存	
                if (bFlag == string.IsNullOrEmpty(strWinSavePath))
                {
                    // bFlag is true, so this throws when the save path is null or empty; a missing
                    // directory or a null address throws the same code, and the catch turns it
                    // into the return value.
                    throw new AdminConsoleException(DeviceCtrl.MakeDllRetCode(7020, 5001));
                }

                if (!System.IO.Directory.Exists(strWinSavePath))
                {
                    throw new AdminConsoleException(DeviceCtrl.MakeDllRetCode(7020, 5001));
                }
                if(ipAddr == null)
                {
                    throw new AdminConsoleException(DeviceCtrl.MakeDllRetCode(7020, 5001));
                }

                m_IPAddress = ipAddr;
                fileCtrl = new FileCtrl();

                // Send and receive timeouts are seven times the defaults, with three retries 3000
                // ms apart.
                phttp.TimeoutSend = DeviceCtrl.HttpSendTimeout * 7;
                phttp.TimeoutRecv = DeviceCtrl.HttpRecvTimeout * 7;
                phttp.RetryCnt = 3;
                phttp.RetryInterval = 3000;

                //nType:DL種別 0:セットデータ 1:システムログ 2:シーンファイル
                if (nType == 0)
                {
                    // nType selects the download kind and extension: 0 gives setupdata and .dat, 1
                    // gives systemlog and .tgz, 2 gives scenefile and .txt. Any other value leaves
                    // webResult null, so reading StatusCode below throws and the method returns
                    // MakeDllRetCode(7020, 5002).
                    webResult = phttp.HttpGet(
                        "/cgi-bin/data_download?kind=setupdata",
                        ProtocolHttp.ResponseTypes.ByteArray, bHttps);

                    szPath = string.Format("{0}.dat", strWinSaveFileName);
                    szPath = Path.Combine(strWinSavePath, szPath);
                }
                else if (nType == 1)
                {
                    webResult = phttp.HttpGet(
                        "/cgi-bin/data_download?kind=systemlog",
                        ProtocolHttp.ResponseTypes.ByteArray, bHttps);

                    szPath = string.Format("{0}.tgz", strWinSaveFileName);
                    szPath = Path.Combine(strWinSavePath, szPath);
                }
                //シーンファイルのダウンロード
                else if (nType == 2)
                {
                    webResult = phttp.HttpGet(
                        "/cgi-bin/data_download?kind=scenefile",
                        ProtocolHttp.ResponseTypes.ByteArray, bHttps);

                    szPath = string.Format("{0}.txt", strWinSaveFileName);
                    szPath = Path.Combine(strWinSavePath, szPath);
                }
                if (!phttp.IsSuccess(webResult.StatusCode))
                {
                    // The HTTP status code becomes the detail part of the returned code.
                    throw new AdminConsoleException(DeviceCtrl.MakeDllRetCode(7020, webResult.StatusCode));
                }

                // A null body is not saved, and the method still returns the success code.
                if (webResult.ResponseByteArray != null)
                {
                    // A save failure keeps FileCtrl's detail code under the 7020 prefix.
                    nRet = fileCtrl.Save(webResult.ResponseByteArray, szPath);
                    if (!FileCtrl.IsSuccess(nRet))
                    {
                        throw new AdminConsoleException(DeviceCtrl.MakeDllRetCode(
                            7020, FileCtrl.GetDllErrDetail(nRet)));
                    }
                }

                nRet = DeviceCtrl.MakeDllRetCode(5000, 5000); // 正常終了
            }
            catch (AdminConsoleException ExpNew)
            {
                expObject = ExpNew;
                SharedInstance.AppLog.WriteOld(expObject.ToString());
                nRet = expObject.ErrorCode;
            }
            catch (Exception ExpOld)
            {
                expAll = ExpOld;
                SharedInstance.AppLog.WriteOld(expAll.ToString());
                nRet = DeviceCtrl.MakeDllRetCode(7020, 5002);
            }

            return nRet;
        }

        /// @brief	
        ///		設定データをアップロードする<br>
        /// @param[in]	iPAddr				HTTPアクセスするカメラのIPアドレス情報
        /// @param[in]	nHttpPortNo			HTTPポート番号
        /// @param[in]	strUserName			管理者権限のログインユーザ名
        /// @param[in]	strPassword			管理者権限のログインパスワード
        /// @param[in]	strExtentionFile	アップロードするファイルの取得先
        /// @param[in]	bHttps				https通信を行うならtrue。
        /// @param[in]	bAuth				radius認証通信を行うならtrue。
        /// @return	
        ///		呼び出し側へ返す返却値
        private int UpdateSetdataS2(
            System.Net.IPAddress iPAddr,
            int nHttpPortNo,
            string strUserName,
            string strPassword,
            string strExtentionFile,
            string modelName,
            [MarshalAs(UnmanagedType.U1)] bool bHttps,
            [MarshalAs(UnmanagedType.U1)] bool bAuth
        )
        {
            #region InstanceVariables
            // A successful return covers both the file transfer and the restart wait. A failed
            // post is logged with the URI, status, response and OS error, then thrown with the
            // status code as detail. The catch blocks turn every exception into a code, so this
            // method returns rather than throws.
            int nRet = 0;
            List<HttpContent> contentList = null;
            AdminConsoleException expObject = null;
            ProtocolHttp phttp = null;
            Exception expAll = null;
            #endregion
            contentList = null;
            expObject = null;
            expAll = null;

            //再起動所要時間把握ログ
            DateTime dtUpTime, dtRebootEnd, dtBeforeSend, dtAfterSend;
            string szIpAdr;
            szIpAdr = ConvertIp.ToString(iPAddr.GetAddressBytes());

            try
            {
                dtBeforeSend = DateTime.Now;
                phttp = new ProtocolHttp(iPAddr, nHttpPortNo, strUserName, strPassword);
                HttpCtrl = phttp;
                if (true == bHttps)
                {
                    phttp.HostAddressHttps = ConvertIp.ToString(iPAddr.GetAddressBytes());
                }
                int nStatusCode = -1;
                string strRes = string.Empty;

                int iFileLength;		//送信タイムアウト値を計算して決定するための値格納変数
                // Send and receive timeouts both use the value CalculateVersionUpSendTimeout
                // derives from the file; the debug line prints the same value.
                iFileLength = CalculateVersionUpSendTimeout(strExtentionFile);
                phttp.TimeoutSend = iFileLength;
                phttp.TimeoutRecv = phttp.TimeoutSend;

                // Form fields: the file under setdata_pics with its bare file name (no directory),
                // datascorp 0, and kind setupdata; HttpPostOld reads the file contents from
                // strExtentionFile.
                contentList = new List<HttpContent>();

                //Debug用
                Debug.WriteLine(string.Format("IP:{0} Now Sending... new setdata data! Send timeout:{1}", szIpAdr, iFileLength));
                //追加パラメータ設定
                contentList.Add(new HttpContent(ProtocolHttp.ContentType.FILE, "setdata_pics", Path.GetFileName(strExtentionFile), ProtocolHttp.EncryptType.NONE));
                contentList.Add(new HttpContent(ProtocolHttp.ContentType.STRING, "datascorp", 0, ProtocolHttp.EncryptType.NONE));
                contentList.Add(new HttpContent(ProtocolHttp.ContentType.STRING, "kind", "setupdata", ProtocolHttp.EncryptType.NONE));

                // bAuth, the RADIUS flag worked out by UploadPropertyS2, is passed through
                // unchanged.
                nRet = phttp.HttpPostOld(
                    "/cgi-bin/data_upload",
                    new System.Collections.ObjectModel.ReadOnlyCollection<HttpContent>(contentList),
                    strExtentionFile, ref nStatusCode, ref strRes, bAuth, ProtocolHttp.PostType.MULTIPART_FORMDATA, 1);
                if (!phttp.IsSuccess(nRet))
                {
                    SharedInstance.AppLog.WriteOld(
                        string.Format((IFormatProvider)null, "CGI Err: Uri:{0:s} cgi:{1:s} httpState:{2:d} httpRes:{3:s} .NetErrText{4:s}",
                        HttpCtrl.UriText, "upload", nStatusCode, strRes, HttpCtrl.LastOsError));
                    throw new AdminConsoleException(DeviceCtrl.MakeDllRetCode(7021, nStatusCode));
                }
                TimeSpan tsAfterSend = DateTime.Now - dtBeforeSend;
                dtAfterSend = DateTime.Now;
                //送信処理が終わった時間と、
                Debug.WriteLine(string.Format("{0} IP:{1} ファイル送信所要時間:{2}   Now waiting for reboot...", dtAfterSend.ToString(), szIpAdr, tsAfterSend.ToString()));
                // Reboot timing starts after the send, so the logged duration covers only the
                // wait.
                dtUpTime = DateTime.Now;
                // ChkBoxPing chooses the wait: true gives the fixed 90 s sleep plus the base
                // check, false the GetInfo polling loop with a 1200000 ms limit and a 60000 ms
                // interval.
                if (true == DeviceCtrl.ChkBoxPing)
                {
                    nRet = WaitForEndofUpdateSetdata(iPAddr, nHttpPortNo, strUserName, strPassword, bHttps);
                    if (!DeviceCtrl.IsSuccess(nRet))
                    {
                        return nRet;
                    }
                }
                else
                {
                    nRet = WaitForRebootSetdataNotPing(iPAddr, nHttpPortNo, strUserName, strPassword, 1200000,60000, bHttps);
                    if (!DeviceCtrl.IsSuccess(nRet))
                    {
                        return nRet;
                    }
                }
                //再起動所要時間把握ログ
                TimeSpan tsRebootTime = DateTime.Now - dtUpTime;
                dtRebootEnd = DateTime.Now;
                SharedInstance.AppLog.WriteOldDebug(string.Format("{0} IP:{1} 設定アップロードに伴う、カメラの自発的再起動待ち所要時間:{2}", dtRebootEnd.ToString(), szIpAdr, tsRebootTime.ToString()));

                nRet = DeviceCtrl.MakeDllRetCode(5000, 5000);
            }
            catch (AdminConsoleException ExpNew)
            {
                expObject = ExpNew;
                nRet = expObject.ErrorCode;
                Debug.WriteLine(string.Format("IP:{0} UpdateSetdataPics:{1}", szIpAdr, expObject.ToString()));
                SharedInstance.AppLog.WriteOld(expObject.ToString());
            }
            catch (Exception ExpOld)
            {
                expAll = ExpOld;
                nRet = DeviceCtrl.MakeDllRetCode(7021, 5002);
                Debug.WriteLine(string.Format("IP:{0} UpdateSetdataPicsError:{1}", szIpAdr, expAll.ToString()));
                SharedInstance.AppLog.WriteOld(expAll.ToString());
            }
            finally
            {
            }
            return nRet;
        }

        /// <summary>
        /// Keys looked up with GetKeywordString2 in the settings text returned by GetSetdata.
        /// </summary>
        private static string AUTH_TYPE = "UAUTH";
        private static string AUTH_METHOD = "UAUTHMTD";

        /// <summary>
        /// Keys looked up with GetKeywordString in the /cgi-bin/reg_user reply; values are compared
        /// after spaces are removed.
        /// </summary>
        private static string REGUSER_AUTH_TYPE = "var iUser";
        private static string REGUSER_AUTH_METHOD = "var giAuth";
    }
}
