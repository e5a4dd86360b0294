/*
 * Queries networked cameras and recorders over HTTP or HTTPS for identity and configuration data.
 * Every public method is static, builds its own ProtocolHttp client through CreateHttpCtrl, sends
 * one or more CGI requests and reports a composite code built with CommonDef.SetResult. Model
 * identification falls back in stages. It tries getinfo?FILE=1 first, then getinfo.cgi, then the
 * older Get?Func=Model query, and it switches from digest to basic authentication on a 401. The
 * array overloads run one worker thread per device, with at most m_ExecutiveParallelCount running
 * at once. Each worker gets its own two-slot object array, and its result is collected from that
 * array after all threads have stopped.
 */
namespace Lorvolin.Bus.AdminConsole.AcRecCamCtrl
{
    #region using
    using System;
    using System.Collections;
    using System.Net;
    using System.Text;
    using System.Text.RegularExpressions;
    using System.Threading;
    using System.Web.Script.Serialization;
    using System.Web.Security;
    using AcCommon;
    using AcDocument;
    using AcFileIO;
    using AcProtocol;
    using AcRecCamCtrl;
    using Ionic.Zip;
    using WebResult = AcProtocol.WebResult;
    #endregion

    /// <summary>
    /// DeviceCtrlクラス
    /// </summary>
    public partial class DeviceCtrl
    {
        #region 機種毎外部処理振り分け
        #region 個体識別
        /// <summary>
        /// HTTPS自己証明書発行済み確認
        /// </summary>
        /// <param name="ipAddr">デバイスIPアドレス</param>
        /// <param name="macAddress">デバイスMACアドレス</param>
        /// <param name="httpPortNo">HTTPポート番号</param>
        /// <param name="userName">ユーザ名</param>
        /// <param name="password">パスワード</param>
        public static bool ConfirmationInstallPrivateKeyByHttps(System.Net.IPAddress ipAddr, string macAddress
            , int httpPortNo, string userName, string password, bool isHttps)
        {
            // Starts as false, so every failure path reports that no certificate is installed
            // unless a response line proves otherwise.
            bool ret = false;

            // A new client is built for each call from the address, port, credentials and HTTPS
            // flag, so no connection state is kept between calls.
            ProtocolHttp protocolHttp = CreateHttpCtrl(ipAddr, httpPortNo, userName, password, isHttps);


            //Web準拠証明書発行状態確認──CGI(コマンド実行あり)
            WebResult webResult = protocolHttp.HttpGet("/cgi-bin/renewal?cgi_name=ca_install"
                                        , StdProtocolCommon.ResponseTypes.String, isHttps);
            // Status 11 is asked again after half a second and gives the answer of that retry,
            // while 404 and every other failure return false without reading the body.
            if (!protocolHttp.IsSuccess(webResult.StatusCode))
            {
                if (webResult.StatusCode == 11)
                {
                    System.Threading.Thread.Sleep(500);
                    return ConfirmationInstallPrivateKeyByHttps(ipAddr, macAddress
                    , httpPortNo, userName, password, isHttps);
                }
                else if (404 == webResult.StatusCode)
                {

                    return false;
                }
                return ret;
            }

            // The body is split on carriage returns only, so each following line keeps a leading
            // line feed. This is harmless because the check below uses Contains rather than an
            // exact match.
            string[] responseLineArray = webResult.ResponseString.Split(new char[] { '\r' });
            for (int index = 0; index < responseLineArray.Length; index++)
            {
                // *スペース再度除去
                if (Regex.Replace(responseLineArray[index], " ", "").ToLower().Contains("istate=2"))
                {
                    // Spaces are stripped and the text is lowercased before matching. For example,
                    // a line reading "iState = 2" becomes "istate=2" and sets the result to true.
                    // Scanning stops at the first matching line.
                    ret = true;
                    break;
                }
            }

            return ret;
        }

        /// <summary>
        /// バージョン番号を分解する
        /// </summary>
        /// <param name="strVer">バージョン文字列</param>
        /// <param name="major">メジャー</param>
        /// <param name="minor">マイナー</param>
        public static bool SplitVersion(string strVer, ref int major, ref int minor)
        {
            bool ret = false;
            // Splitting is delegated to VersionUpFile. This wrapper only turns any exception into
            // a false return after logging it, so callers should use major and minor only when
            // true comes back.
            VersionUpFile accessor = new VersionUpFile();
            try
            {
                accessor.SplitVersion(strVer, ref major, ref minor);
                ret = true;
            }
            catch (Exception ex)
            {
                // The full exception text, including its stack trace, goes to the old-style log,
                // and the method returns normally.
                SharedInstance.AppLog.WriteOld(ex.ToString());
                ret = false;
            }

            return ret;
        }

        /// <summary>
        /// METC：バージョン番号を分解する
        /// </summary>
        /// <param name="strVer">バージョン文字列</param>
        /// <param name="major">メジャー</param>
        /// <param name="minor">マイナー</param>
        public static bool SplitVersionMno(string strVer, ref int major, ref int minor)
        {
            bool ret = false;
            VersionUpFile accessor = new VersionUpFile();
            try
            {
                // Same contract as SplitVersion, but it uses the accessor's SplitVersionMno
                // parsing. Exceptions are logged, and false is returned instead of the exception
                // propagating.
                accessor.SplitVersionMno(strVer, ref major, ref minor);
                ret = true;
            }
            catch (Exception ex)
            {
                SharedInstance.AppLog.WriteOld(ex.ToString());
                ret = false;
            }

            return ret;
        }

        /// <summary>
        /// GetInfo
        /// </summary>
        /// <param name="devInfo">機器情報</param>
        /// <param name="info">情報</param>
        public static int GetInfo(
            TargetDeviceInfo devInfo,
            ref StGetInfo info)
        {
            // A null device record is rejected with BadParam before any network access.
            if (devInfo == null) return CommonDef.SetResult(SubModuleId.RecCamCtrlDevCtrl, DetailedCause.BadParam);
            // Unpacks the device record into the address-based overload, carrying its HTTPS flag
            // through.
            return GetInfo(devInfo.IpAddress,
                devInfo.HttpPort,
                devInfo.UserName,
                devInfo.Password,
                devInfo.ModelName,
                ref info,
                devInfo.Https);
        }

        /// <summary>
        /// GetInfo
        /// </summary>
        /// <param name="iPAddr">IPアドレス</param>
        /// <param name="httpPortNo">HTTPポート番号</param>
        /// <param name="userName">認証用ユーザ名</param>
        /// <param name="password">認証用パスワード</param>
        /// <param name="strModel">デバイスモデル名</param>
        /// <param name="info">取得したデバイス情報</param>
        public static int GetInfo(
            System.Net.IPAddress iPAddr,
            int httpPortNo,
            string userName,
            string password,
            string strModel,
            ref StGetInfo info,
            bool bHttps)
        {
            DeviceCtrl __this = new DeviceCtrl();

            int ret;
            // The first attempt uses the getinfo?FILE=1 path (the Getinfo kind), with a 60-second
            // send and receive timeout and no retries.
            ret = GetInfo(SystemAdmin.eSaDeviceKinds.Getinfo,
                iPAddr,
                httpPortNo,
                userName,
                password,
                60000,
                0,
                0,
                strModel,
                ref info,
                bHttps);

            // 200, 3000, 5000, 13000
            int httpStatusCode = ret >> 16;
            // The upper 16 bits of the result are compared against a fixed set of codes, and any
            // member of the set counts as a successful query. The same set is checked again after
            // each fallback attempt.
            if (httpStatusCode == 5000 || httpStatusCode == 200 || httpStatusCode == 3000 || httpStatusCode == 13000
                || httpStatusCode == 18000 || httpStatusCode == 19000 || httpStatusCode == 25000 || httpStatusCode == 28000)
            {
                // If a success code arrives but nothing was parsed into info, 404 is placed in the
                // low bits so the caller sees a not-found style failure.
                if (info == null)
                {
                    return (404 | CommonDef.SetResult(SubModuleId.RecCamCtrlDevCtrl, DetailedCause.HttpNot200));
                }
                // For this one model name, a successful getinfo is followed by a second query
                // through getinfo.cgi that overwrites info. If that second query fails, its result
                // falls through to the low-bit check below.
                if (info.name == "WJ-GXD300")
                {

                    ret = GetInfo(SystemAdmin.eSaDeviceKinds.GetInfoCgi,
                        iPAddr,
                        httpPortNo,
                        userName,
                        password,
                        60000,
                        0,
                        0,
                        strModel,
                        ref info,
                        bHttps);

                    // 200, 3000, 5000
                    int httpStatusCode2 = ret >> 16;
                    if (httpStatusCode2 == 5000 || httpStatusCode2 == 200 || httpStatusCode2 == 3000 || httpStatusCode2 == 13000
                        || httpStatusCode2 == 18000 || httpStatusCode2 == 19000 || httpStatusCode2 == 25000 || httpStatusCode2 == 28000)
                    {
                        // Success is reported only when the getinfo.cgi re-query also returns a
                        // code from the accepted set.
                        return CommonDef.SetResult(SubModuleId.RecCamCtrlDevCtrl, DetailedCause.Success);
                    }
                }
                else
                {
                    return CommonDef.SetResult(SubModuleId.RecCamCtrlDevCtrl, DetailedCause.Success);
                }
            }

            // 404
            int cause = ret & 0x00FFFF;
            if (cause != 404)
            {
                return (cause | CommonDef.SetResult(SubModuleId.RecCamCtrlDevCtrl, DetailedCause.HttpNot200));
            }

            // RecCam用のCGIで404だった場合
            ret = GetInfo(SystemAdmin.eSaDeviceKinds.GetInfoCgi,
                iPAddr,
                httpPortNo,
                userName,
                password,
                60000,
                0,
                0,
                strModel,
                ref info,
                bHttps);

            // 200, 3000, 5000
            httpStatusCode = ret >> 16;
            if (httpStatusCode == 5000 || httpStatusCode == 200 || httpStatusCode == 3000 || httpStatusCode == 13000
                || httpStatusCode == 18000 || httpStatusCode == 19000 || httpStatusCode == 25000 || httpStatusCode == 28000)
            {
                // If this fallback also fails, the line below returns its low-bit cause combined
                // with HttpNot200.
                return CommonDef.SetResult(SubModuleId.RecCamCtrlDevCtrl, DetailedCause.Success);
            }

            // その他の場合
            return ((ret & 0x00FFFF) | CommonDef.SetResult(SubModuleId.RecCamCtrlDevCtrl, DetailedCause.HttpNot200));
        }

        /// <summary>
        /// GetInfo
        /// </summary>
        /// <param name="iPAddr">IPアドレス</param>
        /// <param name="httpPortNo">HTTPポート番号</param>
        /// <param name="userName">認証用ユーザ名</param>
        /// <param name="password">認証用パスワード</param>
        /// <param name="strModel">デバイスモデル名</param>
        /// <param name="info">取得したデバイス情報</param>
        public static int GetInfo(
             System.Net.IPAddress iPAddr,
             int httpPortNo,
             string userName,
             string password,
             string strModel,
             ref StGetInfo info)
        {
            // Convenience overload that always uses plain HTTP.
            return GetInfo(iPAddr, httpPortNo, userName, password, strModel, ref info, false);
        }

        /// <summary>
        /// GetInfo
        /// </summary>
        /// <param name="deviceType">対象装置種別(GETINFO.CGI / GETINFO)</param>
        /// <param name="ipAddr">IPアドレス</param>
        /// <param name="nHttpPortNo">HTTPポート番号</param>
        /// <param name="strUser">認証用ユーザ名</param>
        /// <param name="strPass">認証用パスワード</param>
        /// <param name="nTimeout">HTTPのタイムアウト時間</param>
        /// <param name="nRetryCnt">リトライ数</param>
        /// <param name="nRetryInterval">リトライ間隔</param>
        /// <param name="strModel">デバイスモデル名</param>
        /// <param name="info">取得したデバイス情報</param>
        public static int GetInfo(
            SystemAdmin.eSaDeviceKinds deviceType,
            IPAddress ipAddr,
            int nHttpPortNo,
            string strUser,
            string strPass,
            int nTimeout,
            int nRetryCnt,
            int nRetryInterval,
            string strModel,
            ref StGetInfo info,
            bool bHttps)
        {
            int nHttpState = default(Int32);
            string strResCgi = null;
            string strCgiInfo = null;
            string strCgiGetInfo = string.Empty;
            string getInfoGetModel = null;
            object[] logParam;

            // The client is built here, and the timeout and retry fields below are set on it
            // before any request.
            ProtocolHttp protocolHttp = CreateHttpCtrl(ipAddr, nHttpPortNo, strUser, strPass, bHttps);
           
            // タイムアウト設定
            protocolHttp.TimeoutSend = nTimeout;
            // Send and receive share the caller's timeout value. The retry count and interval are
            // passed through unchanged, and the public overloads pass zero for both.
            protocolHttp.TimeoutRecv = nTimeout;
            protocolHttp.RetryCnt = nRetryCnt;
            protocolHttp.RetryInterval = nRetryInterval;

            // CGI名設定
            strCgiGetInfo = string.Empty;
            // Only the GetInfoCgi kind uses getinfo.cgi. Every other device kind queries
            // getinfo?FILE=1.
            if (SystemAdmin.eSaDeviceKinds.GetInfoCgi == deviceType)
            {
                strCgiInfo = "/cgi-bin/getinfo.cgi";
            }
            else
            {
                strCgiInfo = "/cgi-bin/getinfo?FILE=1";
            }

            DeviceCtrl __this = new DeviceCtrl();

            strResCgi = null;
            // Digest authentication is tried first. Basic authentication is used only after a 401,
            // in the branches below.
            int ret = protocolHttp.HttpGetDigest(strCgiInfo, out nHttpState, out strResCgi, bHttps);
            if (!protocolHttp.IsSuccess(ret))
            {
                // Each failed first attempt is logged at error level with the path, the HTTP
                // state, the raw response, the HTTPS flag and the return code, keyed by the device
                // address.
                logParam = new object[] { strCgiInfo, nHttpState, strResCgi, bHttps, ret };
                string strLogMessage = string.Format("strCgiGetInfo:{0} nHttpState:{1} strResCgi:{2} bHttps:{3} nRet:{4}", logParam);

                SharedInstance.AppLog.Write(AppLogCtrl.LogLevel.Error, "", ipAddr.ToString(), "DeviceCtrl::GetInfo", strLogMessage, "", "", "");
                // This compares the whole return value, not the low bits, with 404. A 404 moves to
                // the older model query, whose response is parsed by AnalyzeGetInfoBB instead of
                // the IPRO parser.
                if (404 == ret)
                {
                    System.Diagnostics.Debug.WriteLine(string.Format("DeviceCtrl::GetInfo【GETINFO】: usrName:{0}", strUser.ToString()));
                    // The path is relative, with no leading slash, and it is first tried with
                    // digest authentication.
                    ret = protocolHttp.HttpGetDigest("Get?Func=Model&Kind=1", out nHttpState, out strResCgi, bHttps);

                    // 内部処理で判断できない為、404エラーとディジェストエラーは同時に確認しておく
                    if (!protocolHttp.IsSuccess(ret))
                    {
                        // Digest and not-found errors cannot be told apart earlier, so a 401 in
                        // the low bits of the fallback result triggers one more try with basic
                        // authentication. Any other failure ends identification.
                        if (401 == (ret & 0x00FFFF))
                        {
                            ret = protocolHttp.HttpGetBasic("Get?Func=Model&Kind=1", out nHttpState, out strResCgi, bHttps);
                            if (!protocolHttp.IsSuccess(ret))
                            {
                                // Basic authentication also failed, so the raw result is returned
                                // combined with HttpNot200 and info is left unparsed.
                                return (ret | CommonDef.SetResult(SubModuleId.RecCamCtrlDevCtrl, DetailedCause.HttpNot200)); // 機種判定失敗
                            }
                        }
                        else
                        {
                            // Any failure other than 401 on the older model query ends here
                            // without a basic-authentication retry.
                            return (ret | CommonDef.SetResult(SubModuleId.RecCamCtrlDevCtrl, DetailedCause.HttpNot200)); // 機種判定失敗
                        }
                    }

                    //──残念データ取得結果解析処理──
                    __this.AnalyzeGetInfoBB(strResCgi, ref info);
                }
                else
                {
                    // Masks off the low 16 bits so that 401 is recognised whatever the upper bits
                    // hold.
                    int cause = ret & 0x00FFFF;
                    if (401 == cause)
                    {
                        // Basic認証に切り替えて再取得リトライ
                        ret = protocolHttp.HttpGetBasic(strCgiInfo, out nHttpState, out strResCgi, bHttps);
                        // Basic authentication on the same CGI path also failed, so the combined
                        // failure code is returned and info is left unparsed.
                        if (!protocolHttp.IsSuccess(ret))
                        {
                            return (ret | CommonDef.SetResult(SubModuleId.RecCamCtrlDevCtrl, DetailedCause.HttpNot200));
                        }

                        // 数値以降を切捨て
                        string valFormat = "0123456789";
                        int index;
                        int wk = strModel.Length;
                        getInfoGetModel = string.Empty;
                        // Scans the stored model name backwards for its last digit. The text after
                        // that digit becomes a suffix hint for the parser. For "AB-123XY" the scan
                        // stops at index 5 and yields "XY". A name ending in a digit yields an
                        // empty suffix. A null model name throws at the Length read.
                        for (index = wk - 1; index != -1; index--)
                        {
                            string ret2;
                            ret2 = strModel.Substring(index, 1);
                            if (-1 != valFormat.IndexOf(ret2))
                            {
                                break;
                            }
                        }
                        // When no digit exists anywhere, index reaches -1 and the suffix stays
                        // empty rather than taking the whole name.
                        if (index != -1)
                        {
                            int getInfoGetConPos = index + 1;
                            getInfoGetModel = strModel.Substring(getInfoGetConPos);
                        }

                        //──データ取得結果解析処理──
                        __this.AnalyzeGetInfoIPRO(strResCgi, getInfoGetModel, out info);
                    }
                    else
                    {
                        // For these two cause codes, the certificate expiry captured by the client
                        // is still stored in info even though the call fails, so callers can show
                        // it alongside the error.
                        if (cause == 28057 || cause == 28058)
                        {
                            if (protocolHttp.CertValidData != null)
                            {
                                // info may be null on entry because it is passed by ref, so one is
                                // created only if needed, keeping any earlier fields.
                                if (info == null)
                                {
                                    info = new StGetInfo();
                                }
                                DateTime retExpDate = protocolHttp.CertValidData.ServerExpirationDate;
                                info.certExpiratDate = retExpDate;
                            }
                        }
                        // Every remaining failure, whether or not expiry data was recorded,
                        // returns the raw result combined with HttpNot200.
                        return (ret | CommonDef.SetResult(SubModuleId.RecCamCtrlDevCtrl, DetailedCause.HttpNot200)); // IN側
                    }
                }
            }
            else
            {
                // 数値以降を切捨て
                string valFormat = "0123456789";
                int index;
                int wk = strModel.Length;
                getInfoGetModel = string.Empty;
                // Same suffix extraction as in the basic-authentication branch. It runs when the
                // first digest request succeeds, so the IPRO parser always receives the model
                // hint.
                for (index = wk - 1; index != -1; index--)
                {
                    string ret2;
                    ret2 = strModel.Substring(index, 1);
                    if (-1 != valFormat.IndexOf(ret2))
                    {
                        break;
                    }
                }
                if (index != -1)
                {
                    int getInfoGetConPos = index + 1;
                    getInfoGetModel = strModel.Substring(getInfoGetConPos);
                }

                //──データ取得結果解析処理──
                __this.AnalyzeGetInfoIPRO(strResCgi, getInfoGetModel, out info);
            }

            // 証明書の有効期限をセットする
            if (protocolHttp.CertValidData != null)
            {
                // Certificate expiry is attached on every successful path, including the older
                // model query. The parser may have left info null, so one is created here if
                // needed.
                if (info == null)
                {
                    info = new StGetInfo();
                }
                DateTime retExpDate = protocolHttp.CertValidData.ServerExpirationDate;
                info.certExpiratDate = retExpDate;
            }
            // Reaching this point means one of the requests succeeded and its body was parsed, so
            // Success is returned without inspecting what was parsed.
            return CommonDef.SetResult(SubModuleId.RecCamCtrlDevCtrl, DetailedCause.Success);
        }

        /// <summary>
        /// GetInfo
        /// </summary>
        /// <param name="deviceType">対象装置種別(GETINFO.CGI / GETINFO)</param>
        /// <param name="ipAddr">IPアドレス</param>
        /// <param name="nHttpPortNo">HTTPポート番号</param>
        /// <param name="strUser">認証用ユーザ名</param>
        /// <param name="strPass">認証用パスワード</param>
        /// <param name="nTimeout">HTTPのタイムアウト時間</param>
        /// <param name="nRetryCnt">リトライ数</param>
        /// <param name="nRetryInterval">リトライ間隔</param>
        /// <param name="strModel">デバイスモデル名</param>
        /// <param name="info">取得したデバイス情報</param>
        public static int GetInfo(
            SystemAdmin.eSaDeviceKinds deviceType,
            IPAddress ipAddr,
            int nHttpPortNo,
            string strUser,
            string strPass,
            int nTimeout,
            int nRetryCnt,
            int nRetryInterval,
            string strModel,
            ref StGetInfo info)
        {
            // Plain-HTTP form of the full overload, with timeout and retries passed through.
            return GetInfo(deviceType, ipAddr, nHttpPortNo, strUser, strPass, nTimeout, nRetryCnt, nRetryInterval, strModel, ref info, false);
        }

        /// <summary>
        /// GetInfo
        /// </summary>
        /// <param name="deviceType">対象装置種別(GETINFO.CGI / GETINFO)</param>
        /// <param name="ipAddr">IPアドレス</param>
        /// <param name="nHttpPortNo">HTTPポート番号</param>
        /// <param name="strUser">認証用ユーザ名</param>
        /// <param name="strPass">認証用パスワード</param>
        /// <param name="strModel">デバイスモデル名</param>
        /// <param name="info">取得したデバイス情報</param>
        public static int GetInfo(
            Lorvolin.Bus.AdminConsole.AcCommon.SystemAdmin.eSaDeviceKinds deviceType,
            System.Net.IPAddress ipAddr,
            int nHttpPortNo,
            string strUser,
            string strPass,
            string strModel,
            ref StGetInfo info,
            bool bHttps)
        {
            // Fixes the timeout at 60 seconds and turns retries off.
            return GetInfo(deviceType, ipAddr, nHttpPortNo, strUser, strPass,
                60000, 0, 0, strModel, ref info, bHttps);
        }
        /// <summary>
        /// GetInfo
        /// </summary>
        /// <param name="deviceType">対象装置種別(GETINFO.CGI / GETINFO)</param>
        /// <param name="ipAddr">IPアドレス</param>
        /// <param name="nHttpPortNo">HTTPポート番号</param>
        /// <param name="strUser">認証用ユーザ名</param>
        /// <param name="strPass">認証用パスワード</param>
        /// <param name="strModel">デバイスモデル名</param>
        /// <param name="info">取得したデバイス情報</param>
        public static int GetInfo(
            Lorvolin.Bus.AdminConsole.AcCommon.SystemAdmin.eSaDeviceKinds deviceType,
            System.Net.IPAddress ipAddr,
            int nHttpPortNo,
            string strUser,
            string strPass,
            string strModel,
            ref StGetInfo info)
        {
            // Same defaults as above, over plain HTTP.
            return GetInfo(deviceType, ipAddr, nHttpPortNo, strUser, strPass,
                60000, 0, 0, strModel, ref info);
        }

        /// <summary>
        ///  GetInfo
        /// </summary>
        /// <param name="targetDevInfoCollection">機器情報の配列</param>
        /// <param name="destCollection">取得結果の配列</param>
        public static int GetInfo(
            TargetDeviceInfo[] targetDevInfoCollection,
            ref StGetInfo[] destCollection)
        {
            DeviceCtrl __this = new DeviceCtrl();
            if (targetDevInfoCollection == null)
            {
                // A null array is rejected before any thread is created.
                return CommonDef.SetResult(SubModuleId.RecCamCtrlDevCtrl, DetailedCause.BadParam);
            }

            int targetDevInfoCnt = targetDevInfoCollection.Length;
            // An empty array is also rejected with BadParam, so at least one entry is needed.
            if (targetDevInfoCnt <= 0)
            {
                return CommonDef.SetResult(SubModuleId.RecCamCtrlDevCtrl, DetailedCause.BadParam);
            }

            // threads holds one slot per allowed concurrent worker. objs holds one two-element
            // array per device, indexed like the input, so results keep their positions.
            Thread[] threads = new Thread[m_ExecutiveParallelCount];
            object[][] objs = new object[targetDevInfoCnt][];

            int i = 0;
            // Dispatch and wait share one polling loop. While devices remain, free slots receive
            // new workers. After that, the loop keeps polling until every slot's thread has
            // stopped.
            while (true)
            {
                if (i < targetDevInfoCollection.Length)
                {
                    for (int j = 0; j < m_ExecutiveParallelCount; j++)
                    {
                        if (targetDevInfoCollection.Length <= i)
                        {
                            break;
                        }
                        // A null device entry is skipped without using a slot. Its objs entry
                        // stays null, so the output holds null at that position.
                        if (targetDevInfoCollection[i] == null)
                        {
                            i++;
                            continue;
                        }

                        Thread thread = threads[j];
                        // A slot is reused only when it was never used or its thread has stopped.
                        // When all slots are busy, this pass starts nothing, and the outer loop
                        // checks again. For example, with two slots and five devices, devices 0
                        // and 1 start first and device 2 waits for a slot to free up.
                        if (thread == null || thread.ThreadState == ThreadState.Stopped)
                        {
                            threads[j] = new Thread(new ParameterizedThreadStart(__this.ThreadGetInfo));
                            // Element 0 carries the device record to the worker, and element 1 is
                            // where the result is read from after the thread stops.
                            objs[i] = new object[2];
                            objs[i][0] = targetDevInfoCollection[i];
                            threads[j].Start(objs[i]);
                            i++;
                        }
                    }
                }
                else
                {
                    bool isRunning = false;
                    // Reached only after every device has been handed to a worker. The loop ends
                    // on the first pass that finds no thread in a non-stopped state.
                    for (int j = 0; j < m_ExecutiveParallelCount; j++)
                    {
                        Thread thread = threads[j];
                        if (thread != null && thread.ThreadState != ThreadState.Stopped)
                        {
                            isRunning = true;
                            break;
                        }
                    }
                    if (!isRunning)
                    {
                        break;
                    }
                }
            }

            // The output array is allocated only after all workers have finished, so callers never
            // see a partly filled result.
            destCollection = new StGetInfo[targetDevInfoCnt];
            for (i = 0; i < targetDevInfoCnt; i++)
            {
                // An entry is null both for skipped null inputs and when the worker stored nothing
                // in element 1.
                destCollection[i] = (objs[i] == null) ? null : (StGetInfo)objs[i][1];
            }

            // Always reports Success once dispatch completes. Per-device outcomes must be read
            // from the entries themselves.
            return CommonDef.SetResult(SubModuleId.RecCamCtrlDevCtrl, DetailedCause.Success);
        }

        /// <summary>
        /// 拡張アプリが一杯の状態であるかを調べる
        /// </summary>
        /// <param name="devInfo">機器情報</param>
        /// <param name="isMaxApp">true：一杯…拡張アプリがインストールできない false：空きあり…拡張アプリがインストールできる</param>
        public static int IsInstalledMaxAppNumber(
            System.Net.IPAddress ipAddr,
            int httpPortNo,
            string userName,
            string password,
            bool bHttps,
            ref bool isMaxApp)
        {
            // This check needs only the getinfo?FILE=1 listing, so no model detection or
            // authentication fallback is done here.
            ProtocolHttp protocolHttp = CreateHttpCtrl(ipAddr, httpPortNo, userName, password, bHttps);

            // デバイスGETINFO
            WebResult webResult = protocolHttp.HttpGet("/cgi-bin/getinfo?FILE=1", StdProtocolCommon.ResponseTypes.String);
            if (!protocolHttp.IsSuccess(webResult.StatusCode))
            {
                // A 404 returns early with CamCgiGetinfo404. Any other failure returns its status
                // combined with HttpNot200.
                if (404 == webResult.StatusCode)
                {
                    return CommonDef.SetResult(SubModuleId.RecCamCtrlDevCtrl, DetailedCause.CamCgiGetinfo404);
                }
                return (webResult.StatusCode | CommonDef.SetResult(SubModuleId.RecCamCtrlDevCtrl, DetailedCause.HttpNot200));
            }

            // CGIの値取得
            ArrayList retCgi = SaCamStdafx2.get_ItemList(webResult.ResponseString, "MSC_EXTAPP");
            // The MSC_EXTAPP field is preferred, and EXTAPP is read only when that field is
            // missing or empty.
            if (retCgi == null || retCgi.Count == 0)
            {
                retCgi = SaCamStdafx2.get_ItemList(webResult.ResponseString, "EXTAPP");
            }

            // Assumes the app slots are full until an empty entry is found. For example, entries
            // "a", "" and "b" give false because the second slot is free. An absent or empty list
            // leaves the result true.
            isMaxApp = true;
            if (retCgi != null && 0 < retCgi.Count)
            {
                for (int i = 0; i < retCgi.Count; i++)
                {
                    // Each entry is converted with ToString, so any entry whose text is empty
                    // marks a free slot and stops the scan.
                    if (string.IsNullOrEmpty(retCgi[i].ToString()))
                    {
                        isMaxApp = false;
                        break;
                    }
                }
            }
            return CommonDef.SetResult(SubModuleId.RecCamCtrlDevCtrl, DetailedCause.Success);
        }


        /// <summary>
        /// EXTAPPフィールドに値が入っているかを調べる
        /// </summary>
        /// <param name="devInfo">機器情報</param>
        /// <param name="isResponsed">true：EXTAPPフィールドに値が入っている false：EXTAPPフィールドに値が入っていない</param>
        public static int IsIncludeExtAppResponse(
            System.Net.IPAddress ipAddr,
            int httpPortNo,
            string userName,
            string password,
            bool bHttps,
            ref bool isResponsed)
        {
            ProtocolHttp protocolHttp = CreateHttpCtrl(ipAddr, httpPortNo, userName, password, bHttps);

            // デバイスGETINFO
            WebResult webResult = protocolHttp.HttpGet("/cgi-bin/getinfo?FILE=1", StdProtocolCommon.ResponseTypes.String);
            if (!protocolHttp.IsSuccess(webResult.StatusCode))
            {
                if (404 == webResult.StatusCode)
                {
                    // As in the app-slot check, a 404 returns CamCgiGetinfo404.
                    return CommonDef.SetResult(SubModuleId.RecCamCtrlDevCtrl, DetailedCause.CamCgiGetinfo404);
                }
                return (webResult.StatusCode | CommonDef.SetResult(SubModuleId.RecCamCtrlDevCtrl, DetailedCause.HttpNot200));
            }

            // CGIの値取得
            ArrayList retCgi = SaCamStdafx2.get_ItemList(webResult.ResponseString, "MSC_EXTAPP");
            // Uses the same field preference as IsInstalledMaxAppNumber: MSC_EXTAPP first, then
            // EXTAPP.
            if (retCgi == null || retCgi.Count == 0)
            {
                retCgi = SaCamStdafx2.get_ItemList(webResult.ResponseString, "EXTAPP");
            }

            // The flag reflects only whether either field produced at least one entry, even if
            // every entry is empty. The return code is Success either way.
            if (retCgi != null && retCgi.Count != 0)
            {
                isResponsed = true;
                return CommonDef.SetResult(SubModuleId.RecCamCtrlDevCtrl, DetailedCause.Success);
            }

            isResponsed = false;
            return CommonDef.SetResult(SubModuleId.RecCamCtrlDevCtrl, DetailedCause.Success);
        }

        /// <summary>
        ///  getdataからHTTPS_PORTを取得する
        /// </summary>
        /// <param name="devInfo">機器情報</param>
        /// <param name="httpsPortNo">HTTPSのポート番号</param>
        public static int GetHttpsPortNo(TargetDeviceInfo devInfo,
            ref int httpsPortNo)
        {
            bool isSuccess = true;
            // Cleared first, so every failure leaves zero in the output.
            httpsPortNo = 0;
            // A null device returns the same CamCgiGetdataHttps code as a failed query, so callers
            // cannot tell the two apart.
            if (devInfo == null) return CommonDef.SetResult(SubModuleId.RecCamCtrlDevCtrl, DetailedCause.CamCgiGetdataHttps);
            ProtocolHttp protocolHttp = CreateHttpCtrl(devInfo.IpAddress, devInfo.HttpPort, devInfo.UserName, devInfo.Password, devInfo.Https);

            string queryParam = "HTTPS_PORT";

            // デバイスGETDATA
            WebResult webResult = protocolHttp.HttpGet(CGI_BIN_GETDATA_REQ + queryParam, StdProtocolCommon.ResponseTypes.String, devInfo.Https);
            // The body is accepted only on a success status when its lowercased text does not
            // contain "not support", which filters out devices that reject the key.
            if (protocolHttp.IsSuccess(webResult.StatusCode) == isSuccess
                && !webResult.ResponseString.ToLower().Contains("not support"))
            {
                DeviceCtrl __this = new DeviceCtrl();
                string key = "HTTPS_PORT";
                // The HTTPS_PORT value is parsed out of the getdata response as an integer.
                int ret = __this.GetKeywordIntValueForGetData(key, webResult.ResponseString);
                // Unsigned wraparound turns this into one range check for 1 to 65535. Port 443
                // gives 442 and is accepted. Zero becomes 4294967295 and is rejected, as are
                // negatives and 65536.
                if ((uint)(ret - 1) <= 65534U)
                {
                    httpsPortNo = ret;
                    return CommonDef.SetResult(SubModuleId.RecCamCtrlDevCtrl, DetailedCause.Success);
                }
            }
            // Out-of-range values, unsupported keys and failed requests all end with this same
            // code, and the port stays zero.
            return CommonDef.SetResult(SubModuleId.RecCamCtrlDevCtrl, DetailedCause.CamCgiGetdataHttps);
        }

        /// <summary>
        ///  getdataから機器の値を任意で取得する
        /// </summary>
        /// <param name="devInfo">機器情報</param>
        /// <param name="queryParams">機器の値</param>
        /// <param name="response">取得結果</param>
        public static int GetDataByKey(TargetDeviceInfo devInfo,
            string[] queryParams,
            ref string response)
        {
            bool isSuccess = true;
            // Cleared first, so callers receive null whenever the query fails.
            response = null;
            if (devInfo == null) return CommonDef.SetResult(SubModuleId.RecCamCtrlDevCtrl, DetailedCause.CamCgiGetdataHttps);
            ProtocolHttp protocolHttp = CreateHttpCtrl(devInfo.IpAddress, devInfo.HttpPort, devInfo.UserName, devInfo.Password, devInfo.Https);
            // Allows three retries with no wait between them. This makes arbitrary getdata reads
            // more tolerant than the single-shot queries elsewhere in this class.
            protocolHttp.RetryCnt = 3;
            protocolHttp.RetryInterval = 0;

            // The getdata request prefix is extended with the requested keys.
            StringBuilder queryParam = new StringBuilder(CGI_BIN_GETDATA_REQ);
            if (queryParams != null)
            {
                int wkquerycnt = queryParams.Length;
                if (wkquerycnt > 0)
                {
                    // Keys are joined with commas and no trailing separator. For example, "A", "B"
                    // and "C" give the prefix followed by "A,B,C". A null or empty array sends the
                    // bare prefix.
                    for (int i = 0; i < wkquerycnt; i++)
                    {
                        queryParam.Append(queryParams[i]);
                        if (i < queryParams.Length - 1)
                        {
                            queryParam.Append(",");
                        }
                    }
                }
            }

            // デバイスGETDATA
            WebResult webResult = protocolHttp.HttpGet(
                queryParam.ToString(),
                StdProtocolCommon.ResponseTypes.String,
                devInfo.Https);
            // The raw response text is returned unparsed. Any non-success status ends with
            // CamCgiGetdataHttps.
            if (protocolHttp.IsSuccess(webResult.StatusCode) == isSuccess)
            {
                response = webResult.ResponseString;
                return CommonDef.SetResult(SubModuleId.RecCamCtrlDevCtrl, DetailedCause.Success);
            }
            return CommonDef.SetResult(SubModuleId.RecCamCtrlDevCtrl, DetailedCause.CamCgiGetdataHttps);
        }
        #endregion // 個体識別

        #region カメラ設定パッケージ向け処理
        /// <summary>
        /// GetInfoセグメント外端末用
        /// </summary>
        /// <param name="deviceType">対象装置種別(GETINFO.CGI / GETINFO)</param>
        /// <param name="ipAddr">IPアドレス</param>
        /// <param name="nHttpPortNo">HTTPポート番号</param>
        /// <param name="strUser">認証用ユーザ名</param>
        /// <param name="strPass">認証用パスワード</param>
        /// <param name="strModel">デバイスモデル名</param>
        /// <param name="info">取得したデバイス情報</param>
        public static int GetInfoOutSeg(
           SystemAdmin.eSaDeviceKinds deviceType,
           IPAddress ipAddr,
           int nHttpPortNo,
           string strUser,
           string strPass,
           string strModel,
           ref StGetInfoOutSeg info,
           bool bHttps)
        {
            int nHttpState = default(Int32);
            string strResCgi = null;
            string strCgiInfo = null;
            string strCgiGetInfo = string.Empty;
            string getInfoGetModel = null;
            string webResponse = null;

            // Same request cascade as GetInfo, but it fills StGetInfoOutSeg, whose flags record
            // disconnection, forbidden and authentication states. The fixed 60-second timeout and
            // zero retries are set below.
            ProtocolHttp protocolHttp = CreateHttpCtrl(ipAddr, nHttpPortNo, strUser, strPass, bHttps);

            // タイムアウト設定
            protocolHttp.TimeoutSend = 60000;
            // The timeouts are fixed at 60 seconds for both directions, and retries are off
            // regardless of caller.
            protocolHttp.TimeoutRecv = 60000;
            protocolHttp.RetryCnt = 0;
            protocolHttp.RetryInterval = 0;

            // CGI名設定
            strCgiGetInfo = string.Empty;
            if (SystemAdmin.eSaDeviceKinds.GetInfoCgi == deviceType)
            {
                strCgiInfo = "/cgi-bin/getinfo.cgi";
            }
            else
            {
                strCgiInfo = "/cgi-bin/getinfo?FILE=1";
            }

            DeviceCtrl __this = new DeviceCtrl();

            strResCgi = null;
            webResponse = null;
            // 切断対策によりResponseMessageを受け取るメソッドに変更
            int ret = protocolHttp.HttpGetDigestOutSeg(strCgiInfo, out nHttpState, out strResCgi, bHttps, out webResponse);
            // The OutSeg request variants also return the response message, so a refused
            // connection can be told apart from other failures below.
            if (!protocolHttp.IsSuccess(ret))
            {
                // A localized message is looked up and compared with the response message when the
                // result is 2.
                string ResponseMessageNotConnect = AcCommon.SharedInstance.Wording.GetWord(AcCommon.MsgLogFilter.Common.HttpsRequestOutSegAborted);
                // As in GetInfo, the whole result must equal 404 to fall back to the older model
                // query.
                if (404 == ret)
                {
                    System.Diagnostics.Debug.WriteLine(string.Format("DeviceCtrl::GetInfo【GETINFO】: usrName:{0}", strUser.ToString()));
                    AcCommon.SharedInstance.AppLog.WriteOldDebug("DeviceCtrl::GetInfo【GETINFO】");
                    // The older model query uses the ordinary digest call rather than the OutSeg
                    // variant. On success, its body goes to the BB parser along with the device
                    // kind.
                    ret = protocolHttp.HttpGetDigest("Get?Func=Model&Kind=1", out nHttpState, out strResCgi, bHttps);

                    // 内部処理で判断できない為、404エラーとディジェストエラーは同時に確認しておく
                    if (!protocolHttp.IsSuccess(ret))
                    {
                        // A 401 in the low bits retries with basic authentication. Any other
                        // failure ends identification with HttpNot200.
                        if (401 == (ret & 0x00FFFF))
                        {
                            ret = protocolHttp.HttpGetBasic("Get?Func=Model&Kind=1", out nHttpState, out strResCgi, bHttps);
                            if (!protocolHttp.IsSuccess(ret))
                            {
                                return (ret | CommonDef.SetResult(SubModuleId.RecCamCtrlDevCtrl, DetailedCause.HttpNot200)); // 機種判定失敗
                            }
                        }
                        else
                        {
                            return (ret | CommonDef.SetResult(SubModuleId.RecCamCtrlDevCtrl, DetailedCause.HttpNot200)); // 機種判定失敗
                        }
                    }

                    //──残念データ取得結果解析処理──
                    __this.AnalyzeGetInfoBBOutSeg(strResCgi, (int)deviceType, ref info);
                }
                else
                {
                    // For result 2, notConnect is set only when the response message differs from
                    // the localized text. When they match, info keeps whatever the caller passed
                    // in. Both cases still return Success.
                    if (ret == 2)
                    {
                        if (webResponse != ResponseMessageNotConnect)
                        {
                            info = new StGetInfoOutSeg();
                            info.notConnect = true;
                        }
                    }
                    else if (ret == 403)
                    {
                        // A 403 is reported through the forbidden flag instead of an error code,
                        // and the method then returns Success.
                        info = new StGetInfoOutSeg();
                        info.forbidden = true;
                    }
                    else
                    {
                        // On a 401, basic authentication is tried through the OutSeg variant,
                        // which again captures the response message.
                        if (401 == (ret & 0x00FFFF))
                        {
                            // Basic認証に切り替えて再取得リトライ
                            ret = protocolHttp.HttpGetBasicOutSeg(strCgiInfo, out nHttpState, out strResCgi, bHttps, out webResponse);
                            if (!protocolHttp.IsSuccess(ret))
                            {
                                // Failing basic authentication with 401 again sets the unauth flag
                                // and returns Success. Any other failure code is returned combined
                                // with HttpNot200.
                                if (401 == (ret & 0x00FFFF))
                                {
                                    info = new StGetInfoOutSeg();
                                    info.unauth = true;
                                }
                                else
                                {
                                    return (ret | CommonDef.SetResult(SubModuleId.RecCamCtrlDevCtrl, DetailedCause.HttpNot200));
                                }
                            }
                            else
                            {
                                // 数値以降を切捨て
                                string valFormat = "0123456789";
                                int index;
                                int wk = strModel.Length;
                                getInfoGetModel = string.Empty;
                                // Same backward digit scan as in GetInfo: "AB-123XY" gives "XY", a
                                // name with no digit gives "", and a null name throws.
                                for (index = wk - 1; index != -1; index--)
                                {
                                    string ret2;
                                    ret2 = strModel.Substring(index, 1);
                                    if (-1 != valFormat.IndexOf(ret2))
                                    {
                                        break;
                                    }
                                }
                                if (index != -1)
                                {
                                    int getInfoGetConPos = index + 1;
                                    getInfoGetModel = strModel.Substring(getInfoGetConPos);
                                }

                                //──データ取得結果解析処理──
                                __this.AnalyzeGetInfoIPROOutSeg(strResCgi, getInfoGetModel, (int)deviceType, out info);
                            }
                        }
                        else
                        {
                            // Failures other than 2, 403 and 401 return their raw code combined
                            // with HttpNot200.
                            return (ret | CommonDef.SetResult(SubModuleId.RecCamCtrlDevCtrl, DetailedCause.HttpNot200)); // IN側
                        }
                    }
                }
            }
            else
            {
                // 数値以降を切捨て
                string valFormat = "0123456789";
                int index;
                int wk = strModel.Length;
                getInfoGetModel = string.Empty;
                // Success on the first digest request takes the same suffix extraction before the
                // IPRO OutSeg parser, which also receives the device kind as an integer.
                for (index = wk - 1; index != -1; index--)
                {
                    string ret2;
                    ret2 = strModel.Substring(index, 1);
                    if (-1 != valFormat.IndexOf(ret2))
                    {
                        break;
                    }
                }
                if (index != -1)
                {
                    int getInfoGetConPos = index + 1;
                    getInfoGetModel = strModel.Substring(getInfoGetConPos);
                }
                //──データ取得結果解析処理──
                __this.AnalyzeGetInfoIPROOutSeg(strResCgi, getInfoGetModel, (int)deviceType, out info);
            }

            // Success here covers both parsed data and the flag-only outcomes, so callers must
            // check the notConnect, forbidden and unauth flags before trusting the other fields.
            return CommonDef.SetResult(SubModuleId.RecCamCtrlDevCtrl, DetailedCause.Success);
        }

        /// <summary>
        ///  GetInfoセグメント外端末用 切断対策により要素追加
        /// </summary>
        /// <param name="targetDevInfoCollection">機器情報の配列</param>
        /// <param name="destCollection">取得結果の配列</param>
        public static int GetInfoOutSeg(
            TargetDeviceInfo[] targetDevInfoCollection,
            ref StGetInfoOutSeg[] destCollection)
        {
            // Same bounded thread dispatch as the batch GetInfo, but with ThreadGetInfoOutSeg
            // workers and StGetInfoOutSeg results.
            DeviceCtrl __this = new DeviceCtrl();

            if (targetDevInfoCollection == null)
            {
                return CommonDef.SetResult(SubModuleId.RecCamCtrlDevCtrl, DetailedCause.BadParam);
            }

            int targetDevInfoCnt = targetDevInfoCollection.Length;
            if (targetDevInfoCnt <= 0)
            {
                // Null and empty arrays are both rejected with BadParam.
                return CommonDef.SetResult(SubModuleId.RecCamCtrlDevCtrl, DetailedCause.BadParam);
            }

            Thread[] threads = new Thread[m_ExecutiveParallelCount];
            object[][] objs = new object[targetDevInfoCnt][];

            int i = 0;
            while (true)
            {
                if (i < targetDevInfoCollection.Length)
                {
                    for (int j = 0; j < m_ExecutiveParallelCount; j++)
                    {
                        if (targetDevInfoCollection.Length <= i)
                        {
                            break;
                        }
                        // Null device entries are skipped without a thread, which leaves a null
                        // result at their index.
                        if (targetDevInfoCollection[i] == null)
                        {
                            i++;
                            continue;
                        }

                        Thread thread = threads[j];
                        if (thread == null || thread.ThreadState == ThreadState.Stopped)
                        {
                            // Each started worker receives a two-element array with its device in
                            // element 0, and its result is read from element 1 after it stops.
                            threads[j] = new Thread(new ParameterizedThreadStart(__this.ThreadGetInfoOutSeg));
                            objs[i] = new object[2];
                            objs[i][0] = targetDevInfoCollection[i];
                            threads[j].Start(objs[i]);
                            i++;
                        }
                    }
                }
                else
                {
                    bool isRunning = false;
                    for (int j = 0; j < m_ExecutiveParallelCount; j++)
                    {
                        Thread thread = threads[j];
                        if (thread != null && thread.ThreadState != ThreadState.Stopped)
                        {
                            isRunning = true;
                            break;
                        }
                    }
                    if (!isRunning)
                    {
                        break;
                    }
                }
            }

            destCollection = new StGetInfoOutSeg[targetDevInfoCnt];
            for (i = 0; i < targetDevInfoCnt; i++)
            {
                // Results keep input order. An entry is null when the input was null or no result
                // was stored.
                destCollection[i] = (objs[i] == null) ? null : (StGetInfoOutSeg)objs[i][1];
            }

            // Returns Success once all workers have stopped, whatever the per-device outcome.
            return CommonDef.SetResult(SubModuleId.RecCamCtrlDevCtrl, DetailedCause.Success);
        }

        /// <summary>
        ///   応答を取得する。
        /// </summary>
        /// <param name="ipAddr">デバイスIPアドレス</param>
        /// <param name="nHttpPortNo">デバイスHTTPポート番号</param>
        /// <param name="strUser">ユーザ名</param>
        /// <param name="strPass">パスワード</param>
        /// <param name="strCapability">取得したcapability情報</param>
        public static int GetCapability(
            System.Net.IPAddress ipAddr,
            int nHttpPortNo,
            string strUser,
            string strPass,
            ref string strCapability,
            bool bHttps)
        {
            bool isSuccess = true;
            ProtocolHttp protocolHttp = CreateHttpCtrl(ipAddr, nHttpPortNo, strUser, strPass, bHttps);
            // For HTTPS, the client's host address is set to the text form of the address bytes
            // from ConvertIp, in addition to the settings from CreateHttpCtrl.
            if (bHttps == isSuccess)
            {
                protocolHttp.HostAddressHttps = ConvertIp.ToString(ipAddr.GetAddressBytes());
            }

            // リソースの初期化
            strCapability = "";

            // タイムアウト設定
            protocolHttp.TimeoutSend = 60000;
            // The timeouts are fixed at 60 seconds with no retries. Because the output is
            // initialized to an empty string just above, a failed call leaves it empty rather than
            // null.
            protocolHttp.TimeoutRecv = 60000;
            protocolHttp.RetryCnt = 0;
            protocolHttp.RetryInterval = 0;

            // GetCapabilityで取得
            int ret = 0;
            string strResCgi = null;
            DeviceCtrl __this = new DeviceCtrl();

            strResCgi = null;
            int nHttpState = default(Int32);
            // A single unauthenticated-style GET of get_capability is made, with no digest or
            // basic fallback as in GetInfo.
            ret = protocolHttp.HttpGet("/cgi-bin/get_capability", out nHttpState, out strResCgi, bHttps);
            if (!protocolHttp.IsSuccess(ret))
            {
                int retErr;
                // A 401 in the low bits maps to SaDevAuthenticationRetry. Every other failure maps
                // to SaCamGetCapabilityRetry, and the raw HTTP code is not returned.
                if (401 == (ret & 0x00FFFF))
                {
                    retErr = CommonDef.SetResult(SubModuleId.RecCamCtrlDevCtrl, DetailedCause.SaDevAuthenticationRetry); // 認証エラー
                }
                else
                {
                    retErr = CommonDef.SetResult(SubModuleId.RecCamCtrlDevCtrl, DetailedCause.SaCamGetCapabilityRetry); // capability取得のCGIがnot200
                }
                return retErr;
            }
            // The capability text is passed back exactly as received, with no parsing or
            // validation.
            strCapability = strResCgi;

            return CommonDef.SetResult(SubModuleId.RecCamCtrlDevCtrl, DetailedCause.Success);
        }
        #endregion
        #endregion
    }
}
