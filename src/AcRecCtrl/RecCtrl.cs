/*
 * Controls a recorder over an HTTP session: DLogin fetches a session UID from login.cgi and stores
 * the account, and the later port-control, FTP and logout requests reuse that stored account.
 * Setup files go out and come back by FTP, or by download CGIs when requested. Logs are collected
 * by HTTP, FTP and Telnet, and update files are posted to update.cgi. The usual order is: log in,
 * open the needed service port through portctrl.cgi, transfer, then CloseSession, which
 * disconnects FTP, closes whatever ports are recorded as open and logs out. Port, address and
 * account fields are shared state, so they must be set before the FTP helpers run.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using Lorvolin.Bus.AdminConsole.AcCommon;
using Lorvolin.Bus.AdminConsole.AcFileIO;
using Lorvolin.Bus.AdminConsole.AcProtocol;
using Lorvolin.Bus.AdminConsole.AcRecCamCtrl;
using Lorvolin.Bus.AdminConsole.AcSettingCtrl;

namespace Lorvolin.Bus.AdminConsole.AcRecCtrl
{
    /// <summary>
    /// レコーダ制御クラス　ベースクラス。
    /// 機器とは UID セッション(/cgi-bin/login.cgi ～ /cgi-bin/logout.cgi)で通信し、
    /// 設定ファイルはサービスポートを開けて FTP で送受信する。
    /// </summary>
    public class RecCtrl : DeviceCtrl
    {
        /// <summary>録画グループファイルの機器側ファイル名</summary>
        private const string RecGroupFileName = "recgroup.bin";

        /// <summary>ファーム更新中のHTTP通信(UpdateFirmware が作成する)</summary>
        protected ProtocolHttp rh;

        /// <summary>機器の現在の設定ファイル名</summary>
        protected string m_CurSetupFileName;

        /// <summary>機器へ書き込む設定ファイル名</summary>
        protected string m_NewSetupFileName;

        #region プロパティ
        /// <summary>
        /// HTTP送信タイムアウト(ミリ秒)。DeviceCtrl.HttpSendTimeout、未設定なら 60 秒
        /// </summary>
        protected static int HttpTimeoutSend
        {
            // A zero or negative HttpSendTimeout means "not set" and falls back to 60000 ms.
            get { return 0 < HttpSendTimeout ? HttpSendTimeout : 60000; }
        }

        /// <summary>
        /// FTPポートを開けてから FTP 接続するまでの待ち時間(ミリ秒)
        /// </summary>
        public virtual int WaitTimeExecuteAfterOpenFtpPort
        {
            // Passed straight to Thread.Sleep in ConnectFtp, so the base value of 0 means no wait
            // after opening the port.
            get { return 0; }
        }

        /// <summary>
        /// FTPポートを開ける要求にログインUIDを付けるか
        /// </summary>
        protected virtual bool UseStaticFtpPortOpenUID
        {
            // Decides whether the FTP port open and close requests carry the UID. CloseSession
            // applies the same choice when closing, but Telnet closes always carry the UID.
            get { return false; }
        }
        #endregion

        #region セッション
        /// <summary>
        /// ログインしてセッションUIDを取得する(アカウントは以降の要求のために覚えておく)
        /// </summary>
        /// <param name="uid">[O] セッションUID</param>
        /// <returns>戻り値(エラーコード上位2バイト、エラーコード下位2バイト)</returns>
        public int DLogin(IPAddress ipAddr, int httpPortNo, string userName, string password, ref string uid, bool bHttps)
        {
            // The account is stored before the request, so it is kept even when this login fails.
            // Logout, DownloadSetupFile_Https, DownloadSetupFile, UploadProperties and ConnectFtp
            // all read these fields.
            m_strAdminUserName = userName;
            m_strAdminPassword = password;
            WebResult res = CreateHttp(ipAddr, httpPortNo, userName, password, bHttps).HttpGet("/cgi-bin/login.cgi");
            if (!IsSuccess(res.StatusCode))
            {
                return MakeDllRetCode(RetValErr.DA_HTTP_STATE, GetDllErrDetail(res.StatusCode));
            }
            // Without a UID none of the later UID-based requests can be made, so an OK response
            // with no UID value is still reported as an internal error.
            uid = GetKeywordString("UID", res.ResponseString);
            if (string.IsNullOrEmpty(uid))
            {
                return MakeDllRetCode(RetValErr.DA_HTTP_STATE, RetValErr.DA_INTER);
            }
            return MakeDllRetCode(RetValErr.DA_SUCCESS, RetValErr.DA_SUCCESS);
        }

        /// <summary>
        /// セッションUIDをログアウトする(UIDが空なら何もしない)
        /// </summary>
        /// <returns>戻り値(エラーコード上位2バイト、エラーコード下位2バイト)</returns>
        public int Logout(IPAddress ipAddr, int httpPortNo, string uid, bool bHttps)
        {
            // Returning success on an empty UID lets cleanup paths call Logout without checking.
            // For example, DownloadSetupFile_Https calls it even when both logins failed and uid
            // is still null.
            if (string.IsNullOrEmpty(uid) || null == ipAddr)
            {
                return MakeDllRetCode(RetValErr.DA_SUCCESS, RetValErr.DA_SUCCESS);
            }
            // Uses the account stored by the last DLogin, not the caller's, so DLogin must have
            // run on this instance first.
            WebResult res = CreateHttp(ipAddr, httpPortNo, m_strAdminUserName, m_strAdminPassword, bHttps).HttpGet("/cgi-bin/logout.cgi?UID=" + uid);
            return IsSuccess(res.StatusCode) ? MakeDllRetCode(RetValErr.DA_SUCCESS, RetValErr.DA_SUCCESS)
                                             : MakeDllRetCode(RetValErr.DA_HTTP_STATE, GetDllErrDetail(res.StatusCode));
        }

        /// <summary>
        /// サービスポート(FTP/Telnet)を開ける。/cgi-bin/portctrl.cgi?PORT=FTP|TELNET&amp;MODE=ON[&amp;UID=uid]
        /// </summary>
        public override int OpenPort(UriSchemes typ, ProtocolHttp http, string uid, bool bHttps)
        {
            return ChangePort(typ, http, uid, bHttps, true);
        }

        /// <summary>
        /// サービスポート(FTP/Telnet)を閉じる。/cgi-bin/portctrl.cgi?PORT=FTP|TELNET&amp;MODE=OFF[&amp;UID=uid]
        /// </summary>
        public override int ClosePort(UriSchemes typ, ProtocolHttp http, string uid, bool bHttps)
        {
            return ChangePort(typ, http, uid, bHttps, false);
        }

        private int ChangePort(UriSchemes typ, ProtocolHttp http, string uid, bool bHttps, bool bOpen)
        {
            // Only FTP and Telnet can be switched. Http and Max are rejected with the same code
            // the argument checks elsewhere use.
            if (UriSchemes.Http == typ || UriSchemes.Max == typ)
            {
                return MakeDllRetCode(5006, 5001);
            }
            // Any scheme other than Ftp that gets this far is sent as TELNET.
            string cgi = string.Format("/cgi-bin/portctrl.cgi?PORT={0}&MODE={1}", UriSchemes.Ftp == typ ? "FTP" : "TELNET", bOpen ? "ON" : "OFF");
            if (!string.IsNullOrEmpty(uid))
            {
                cgi += "&UID=" + uid;
            }
            WebResult res = http.HttpGet(cgi, StdProtocolCommon.ResponseTypes.String, bHttps);
            if (!IsSuccess(res.StatusCode))
            {
                return MakeDllRetCode(RetValErr.DA_HTTP_STATE, GetDllErrDetail(res.StatusCode));
            }
            // The open or closed state is recorded per scheme, indexed by the enum value, and only
            // after the device accepted the request. A failed close therefore leaves the port
            // recorded as open.
            m_OpenedPortStateArry[(int)typ] = bOpen;
            return MakeDllRetCode(RetValErr.DA_SUCCESS, RetValErr.DA_SUCCESS);
        }

        /// <summary>
        /// HTTP通信オブジェクトを作成する(HTTPS なら接続先をIPアドレスの文字列にする)
        /// </summary>
        private static ProtocolHttp CreateHttp(IPAddress ipAddr, int httpPortNo, string userName, string password, bool bHttps)
        {
            ProtocolHttp http = new ProtocolHttp(ipAddr, httpPortNo, userName, password, HttpTimeoutSend);
            if (bHttps)
            {
                // For HTTPS the host is set to the IP address written as text through ConvertIp.
                http.HostAddressHttps = ConvertIp.ToString(ipAddr.GetAddressBytes());
            }
            return http;
        }
        #endregion

        #region 機器情報
        /// <summary>
        /// フェールオーバ状態を取得する。/cgi-bin/failover.cgi の FAILOVER=n
        /// </summary>
        /// <param name="failOverState">[IO] フェールオーバ状態(DeviceCtrl.FailOverState)。取得できなければ変えない</param>
        /// <returns>戻り値(エラーコード上位2バイト、エラーコード下位2バイト)</returns>
        public int FailOverStateGet(IPAddress ipAddr, int httpPortNo, string userName, string password, bool bHttps, ref int failOverState)
        {
            try
            {
                WebResult res = CreateHttp(ipAddr, httpPortNo, userName, password, bHttps).HttpGet("/cgi-bin/failover.cgi");
                if (!IsSuccess(res.StatusCode))
                {
                    return MakeDllRetCode(RetValErr.DA_HTTP_STATE, GetDllErrDetail(res.StatusCode));
                }
                // A negative result is treated as "FAILOVER not found" and reported as an internal
                // error.
                int state = GetKeywordValue("FAILOVER", res.ResponseString);
                if (0 > state)
                {
                    return MakeDllRetCode(RetValErr.DA_HTTP_STATE, RetValErr.DA_INTER);
                }
                // The ref argument is written only here, so on any failure the caller's value is
                // left as it was.
                failOverState = state;
                return MakeDllRetCode(RetValErr.DA_SUCCESS, RetValErr.DA_SUCCESS);
            }
            catch (Exception ex)
            {
                WriteAppLog(ex);
                // Any exception, including one from the HTTP layer, is logged and turned into an
                // error code instead of being thrown.
                return MakeDllRetCode(5006, 5002);
            }
        }

        /// <summary>
        /// シリアル番号を取得する(機種情報 getinfo の serial)
        /// </summary>
        /// <returns>戻り値(エラーコード上位2バイト、エラーコード下位2バイト)</returns>
        public int GetSerialNo(IPAddress ipAddr, int httpPortNo, string userName, string password, ref string serialNo, bool bHttps)
        {
            StGetInfo info = null;
            // Passes an empty UID; the serial number is read from the device information block.
            int ret = GetInfo(ipAddr, httpPortNo, userName, password, string.Empty, ref info, bHttps);
            if (IsSuccess(ret))
            {
                // serialNo is assigned only on success, so on failure the caller's value is left
                // as it was.
                serialNo = info.serialNo;
            }
            return ret;
        }

        /// <summary>
        /// 管理者の登録状態を取得する(/cgi-bin/reg_admin)。
        /// UserAuthState: 1 未登録、2 登録済み(503)、0 機能なし(404)
        /// </summary>
        /// <returns>戻り値(エラーコード上位2バイト、エラーコード下位2バイト)</returns>
        public int ResolveUserAuthConfiguration(IPAddress ipAddr, int httpPortNo, string userName, string password, DevSettingData recorder, bool bHttps)
        {
            // The empty body is what marks this as a query. PostRegAdmin uses the body length to
            // tell a query from a registration.
            return PostRegAdmin(ipAddr, httpPortNo, userName, password, recorder, bHttps, string.Empty);
        }

        /// <summary>
        /// 管理者(UserAuth_User / UserAuth_Password)を登録する(/cgi-bin/reg_admin)。成功時 UserAuthState は 2
        /// </summary>
        /// <returns>戻り値(エラーコード上位2バイト、エラーコード下位2バイト)</returns>
        public int UserAuthConfiguration(IPAddress ipAddr, int httpPortNo, string userName, string password, DevSettingData recorder, bool bHttps)
        {
            // Each field is URL-encoded for the form body, and a null user or password is sent as
            // an empty value.
            string body = "ID=" + Uri.EscapeDataString(recorder.UserAuth_User ?? string.Empty)
                        + "&Pass=" + Uri.EscapeDataString(recorder.UserAuth_Password ?? string.Empty);
            return PostRegAdmin(ipAddr, httpPortNo, userName, password, recorder, bHttps, body);
        }

        private int PostRegAdmin(IPAddress ipAddr, int httpPortNo, string userName, string password, DevSettingData recorder, bool bHttps, string body)
        {
            try
            {
                int status = 0;
                string response = null;
                int ret = CreateHttp(ipAddr, httpPortNo, userName, password, bHttps)
                              .HttpPost("/cgi-bin/reg_admin", "application/x-www-form-urlencoded", body, ref status, ref response, bHttps);
                if (IsSuccess(ret))
                {
                    // On success, an empty body (a query) means the admin is not registered yet
                    // (1), and a non-empty body (a registration) means it is now registered (2).
                    recorder.UserAuthState = (0 == body.Length) ? 1 : 2;
                }
                else if (ProtocolCommon.oo503_ServiceUnavailable == ret || ProtocolCommon.oo404_NotFound == ret)
                {
                    // A 503 reply is read as "already registered" (2) and a 404 as "no such
                    // function" (0). Both are still returned as success.
                    recorder.UserAuthState = (ProtocolCommon.oo503_ServiceUnavailable == ret) ? 2 : 0;
                }
                else
                {
                    // Every other HTTP failure is reported under class 7001, and UserAuthState is
                    // not changed.
                    return MakeDllRetCode(7001, GetDllErrDetail(ret));
                }
                return MakeDllRetCode(RetValErr.DA_SUCCESS, RetValErr.DA_SUCCESS);
            }
            catch (Exception ex)
            {
                WriteAppLog(ex);
                return MakeDllRetCode(7001, 5002);
            }
        }
        #endregion

        #region ログ
        /// <summary>
        /// CGIファイル名テーブル(ログ取得CGI)を作成する
        /// </summary>
        protected override void CreateCgiNameTable()
        {
            // The base table is built first so that only the two log CGIs below replace its
            // entries.
            base.CreateCgiNameTable();
            // The document-time and work log entries both point to loglist.cgi and differ only by
            // the KIND parameter.
            m_CgiNameTable[(int)LogInfoHttp.CGITypes.DocumentTime] = "/cgi-bin/loglist.cgi?KIND=TIME";
            m_CgiNameTable[(int)LogInfoHttp.CGITypes.Work] = "/cgi-bin/loglist.cgi?KIND=WORK";
        }

        /// <summary>
        /// ログ情報テーブル(HTTP/FTP/Telnet)の各項目を取得し、機種フォルダの Logs 以下に保存する。
        /// HTTP の CGI の {0} にはログインUIDが入る。同じ保存名の応答は追記する。
        /// </summary>
        /// <returns>戻り値(エラーコード上位2バイト、エラーコード下位2バイト)</returns>
        public override int DownloadLog(IPAddress iPAddr, int httpPortNo, int ftpPortNo, int telnetPortNo, string userName, string password,
                                        string savePath, string modelName, ref StGetInfo getInfo, bool bHttps)
        {
            int ret;
            string uid = null;
            ProtocolFtpExt ftp = null;
            ProtocolTelnet telnet = null;
            // A single HTTP object serves the log CGIs, the port control and the cleanup in
            // CloseSession.
            ProtocolHttp http = CreateHttp(iPAddr, httpPortNo, userName, password, bHttps);
            // Records every file path written during this call, so that later entries saving to
            // the same path append instead of overwrite.
            HashSet<string> saved = new HashSet<string>();
            // The FTP port and address fields must be set before ConnectFtp runs, because
            // ConnectFtp reads m_nFtpPortNo rather than taking the port as an argument.
            m_IPAddress = iPAddr;
            m_nFtpPortNo = ftpPortNo;
            m_nHttpPortNo = httpPortNo;
            try
            {
                // All logs go under a per-device folder built from the model name, IP address and
                // version, with a Logs subfolder inside it.
                string logDir = Path.Combine(savePath, CreateSaveLogFolderName(getInfo.name, iPAddr, getInfo.ver), "Logs");
                // The session comes first because the UID is substituted into the log CGIs and
                // used for the port requests.
                ret = DLogin(iPAddr, httpPortNo, userName, password, ref uid, bHttps);
                if (!IsSuccess(ret))
                {
                    throw new AdminConsoleException(ret);
                }

                string dir = Path.Combine(logDir, LogSaveRootFolder(UriSchemes.Http));
                foreach (DeviceLogInfo info in GetLogInfos((int)UriSchemes.Http))
                {
                    LogInfoHttp cgi = (LogInfoHttp)info;
                    // {0} in the entry's CGI text is replaced by the UID. A CGI text without {0}
                    // is sent as it is.
                    WebResult res = http.HttpGet(string.Format(cgi.CGIText, uid), cgi.ResponseType);
                    if (!IsSuccess(res.StatusCode))
                    {
                        // The error class comes from the log entry itself, so each CGI can report
                        // failures under its own class.
                        throw new AdminConsoleException(MakeDllRetCode((int)cgi.ErrorClass, GetDllErrDetail(res.StatusCode)));
                    }
                    // The byte response is preferred; otherwise the string response is saved as
                    // UTF-8, and a null string is saved as an empty file.
                    SaveLog(res.ResponseByteArray ?? Encoding.UTF8.GetBytes(res.ResponseString ?? string.Empty), Path.Combine(dir, cgi.SaveFileName), saved);
                }

                DeviceLogInfo[] ftpInfos = GetLogInfos((int)UriSchemes.Ftp);
                // The FTP port is opened and FTP connected only when at least one FTP log entry
                // exists.
                if (0 < ftpInfos.Length)
                {
                    ftp = ConnectFtp(iPAddr, uid, http, bHttps);
                    dir = Path.Combine(logDir, LogSaveRootFolder(UriSchemes.Ftp));
                    // A transfer whose error detail equals FtpIgnore is skipped rather than
                    // treated as a failure. The same array is passed to DownloadFtpFolder for
                    // folder entries.
                    int[] ignore = new int[] { (int)ServerErrCode.FtpIgnore };
                    foreach (DeviceLogInfo info in ftpInfos)
                    {
                        LogInfoFtp unit = (LogInfoFtp)info;
                        string localDir = string.IsNullOrEmpty(unit.SaveFolderName) ? dir : Path.Combine(dir, unit.SaveFolderName);
                        Directory.CreateDirectory(localDir);
                        // A folder entry downloads the whole remote folder; a file entry downloads
                        // one file into localDir under its own name.
                        ret = (LogInfoFtp.UnitTypes.Folder == unit.UnitType)
                            ? DownloadFtpFolder(ftp, unit.FolderName, localDir, ignore)
                            : ftp.DownloadFile(FtpPathCombine(unit.FolderName, unit.FileName), Path.Combine(localDir, unit.FileName));
                        if (!IsSuccess(ret) && ignore[0] != GetDllErrDetail(ret))
                        {
                            throw new AdminConsoleException(MakeDllRetCode(RetValErr.DA_CGI_NET, GetDllErrDetail(ret)));
                        }
                    }
                }

                DeviceLogInfo[] telnetInfos = GetLogInfos((int)UriSchemes.Telnet);
                if (0 < telnetInfos.Length)
                {
                    // The Telnet port is opened with the UID, matching CloseSession, which always
                    // passes the UID when closing Telnet.
                    ret = OpenPort(UriSchemes.Telnet, http, uid, bHttps);
                    if (!IsSuccess(ret))
                    {
                        throw new AdminConsoleException(ret);
                    }
                    dir = Path.Combine(logDir, LogSaveRootFolder(UriSchemes.Telnet));
                    telnet = new ProtocolTelnet();
                    string output = string.Empty;
                    // The connection is made with the log-in account and waits for the "#" prompt
                    // before commands are sent.
                    ret = telnet.Connect(iPAddr, telnetPortNo, SharedInstance.DefaultTimeoutTelnetConnValues, userName, password, "#", ref output);
                    if (!telnet.IsSuccess(ret))
                    {
                        throw new AdminConsoleException(MakeDllRetCode(RetValErr.DA_CGI_NET, GetDllErrDetail(ret)));
                    }
                    foreach (DeviceLogInfo info in telnetInfos)
                    {
                        LogInfoTelnet unit = (LogInfoTelnet)info;
                        string text;
                        ret = ExecuteTelnetLogCommands(telnet, unit, out text);
                        if (!telnet.IsSuccess(ret))
                        {
                            throw new AdminConsoleException(MakeDllRetCode(RetValErr.DA_CGI_NET, GetDllErrDetail(ret)));
                        }
                        string localDir = string.IsNullOrEmpty(unit.SaveFolderName) ? dir : Path.Combine(dir, unit.SaveFolderName);
                        // The command output is stored as UTF-8 text. A repeated save name appends
                        // through SaveLog.
                        SaveLog(Encoding.UTF8.GetBytes(text), Path.Combine(localDir, unit.SaveFileName), saved);
                    }
                }
                ret = MakeDllRetCode(RetValErr.DA_SUCCESS, RetValErr.DA_SUCCESS);
            }
            catch (AdminConsoleException ex)
            {
                // The AdminConsoleException already carries a complete return code, which is
                // passed back unchanged.
                WriteAppLog(ex);
                ret = ex.ErrorCode;
            }
            catch (Exception ex)
            {
                WriteAppLog(ex);
                ret = MakeDllRetCode(RetValErr.DA_CGI_NET, RetValErr.DA_INTER);
            }
            finally
            {
                // The Telnet session is released before CloseSession closes the Telnet port and
                // logs out.
                if (null != telnet)
                {
                    telnet.Dispose();
                }
                // bKeep is false, so every recorded open port is closed and the session is logged
                // out whether or not the download succeeded.
                CloseSession(iPAddr, http, ftp, uid, bHttps, false);
            }
            return ret;
        }

        /// <summary>
        /// ログを保存する(この取得で同じファイルに保存済みなら追記する)
        /// </summary>
        private static void SaveLog(byte[] data, string filePath, HashSet<string> saved)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(filePath));
            // HashSet.Add returns true only the first time a path is seen. So the first write to a
            // path creates or truncates the file, and any later write to the same path in this
            // call appends to it.
            using (FileStream fs = new FileStream(filePath, saved.Add(filePath) ? FileMode.Create : FileMode.Append))
            {
                fs.Write(data, 0, data.Length);
            }
        }
        #endregion

        #region 設定ファイル
        /// <summary>
        /// 設定ファイルを取得する。bCGIDownload なら CGI(setbindl.cgi / recgpdl.cgi)、それ以外は FTP。
        /// </summary>
        /// <param name="winSaveFileName">[0] 設定ファイルの保存名、[1] 録画グループファイルの保存名(空なら取得しない)</param>
        /// <param name="httpsPortNo">HTTPS ポート(0 以外なら HTTPS で、失敗すれば HTTP で)</param>
        /// <returns>戻り値(エラーコード上位2バイト、エラーコード下位2バイト)</returns>
        public virtual int DownloadSetupFile_Https(IPAddress ipAddr, string strWinSavePath, string[] winSaveFileName, bool bHttps, bool bCGIDownload, int httpsPortNo)
        {
            string uid = null;
            // When CGI download is not requested, the FTP path is used with bKeepOpenFtpPort
            // false, so the port is closed and the session logged out afterwards.
            if (!bCGIDownload)
            {
                return DownloadSetupFile(ipAddr, strWinSavePath, winSaveFileName, false, ref uid, bHttps);
            }
            int ret;
            // The port starts at the stored HTTP port and changes only when an HTTPS port is
            // given.
            int port = m_nHttpPortNo;
            try
            {
                // The save folder must already exist; no folder is created here.
                if (string.IsNullOrEmpty(strWinSavePath) || !Directory.Exists(strWinSavePath) || null == ipAddr)
                {
                    throw new AdminConsoleException(MakeDllRetCode(5006, 5001));
                }
                // A non-zero HTTPS port forces HTTPS, even if bHttps was false.
                if (0 != httpsPortNo)
                {
                    bHttps = true;
                    port = httpsPortNo;
                }
                // Logs in with the account stored by an earlier DLogin, not with parameters.
                ret = DLogin(ipAddr, port, m_strAdminUserName, m_strAdminPassword, ref uid, bHttps);
                if (!IsSuccess(ret))
                {
                    // HTTPS で失敗したら HTTP で再ログインする
                    bHttps = false;
                    port = m_nHttpPortNo;
                    // The retry is always plain HTTP on m_nHttpPortNo, even when the first attempt
                    // already used that port.
                    ret = DLogin(ipAddr, port, m_strAdminUserName, m_strAdminPassword, ref uid, bHttps);
                    if (!IsSuccess(ret))
                    {
                        throw new AdminConsoleException(ret);
                    }
                }
                // Built with the scheme and port that the successful login used, so the downloads
                // go the same way.
                ProtocolHttp http = CreateHttp(ipAddr, port, m_strAdminUserName, m_strAdminPassword, bHttps);
                // Path.GetFileName drops any directory in the given name, so the file always lands
                // directly in strWinSavePath.
                GetSetupFileByCgi(http, "/cgi-bin/setbindl.cgi", Path.Combine(strWinSavePath, Path.GetFileName(winSaveFileName[0])));
                // The recording group file is fetched only when a second, non-empty name is given.
                if (1 < winSaveFileName.Length && !string.IsNullOrEmpty(winSaveFileName[1]))
                {
                    GetSetupFileByCgi(http, "/cgi-bin/recgpdl.cgi", Path.Combine(strWinSavePath, Path.GetFileName(winSaveFileName[1])));
                }
                ret = MakeDllRetCode(RetValErr.DA_SUCCESS, RetValErr.DA_SUCCESS);
            }
            catch (AdminConsoleException ex)
            {
                WriteAppLog(ex);
                ret = ex.ErrorCode;
            }
            catch (Exception ex)
            {
                WriteAppLog(ex);
                ret = MakeDllRetCode(5006, 5002);
            }
            // Logout runs on every outcome, on the port and scheme finally in use. If no UID was
            // obtained it does nothing.
            Logout(ipAddr, port, uid, bHttps);
            return ret;
        }

        private static void GetSetupFileByCgi(ProtocolHttp http, string cgi, string filePath)
        {
            // The file is requested as raw bytes so the binary setup data is saved unchanged.
            WebResult res = http.HttpGet(cgi, StdProtocolCommon.ResponseTypes.ByteArray);
            if (!IsSuccess(res.StatusCode))
            {
                throw new AdminConsoleException(MakeDllRetCode(RetValErr.DA_CGI_NET, GetDllErrDetail(res.StatusCode)));
            }
            // A missing byte response is saved as an empty file.
            int ret = new FileCtrl().Save(res.ResponseByteArray ?? new byte[0], filePath);
            if (!FileCtrl.IsSuccess(ret))
            {
                throw new AdminConsoleException(MakeDllRetCode(RetValErr.DA_CGI_NET, FileCtrl.GetDllErrDetail(ret)));
            }
        }

        /// <summary>
        /// 設定ファイル(m_CurSetupFileName、[1] があれば録画グループファイル)を FTP で取得する。
        /// bKeepOpenFtpPort なら FTP ポートとセッションを開けたままにし、UID を返す。
        /// </summary>
        /// <param name="strUID">[O] セッションUID</param>
        /// <returns>戻り値(エラーコード上位2バイト、エラーコード下位2バイト)</returns>
        protected int DownloadSetupFile(IPAddress ipAddr, string strWinSavePath, string[] winSaveFileName, bool bKeepOpenFtpPort, ref string strUID, bool bHttps)
        {
            int ret;
            ProtocolFtpExt ftp = null;
            ProtocolHttp http = null;
            try
            {
                // m_CurSetupFileName must already be set, because it is the remote file name that
                // gets downloaded.
                if (string.IsNullOrEmpty(strWinSavePath) || !Directory.Exists(strWinSavePath) || null == ipAddr
                    || string.IsNullOrEmpty(m_CurSetupFileName))
                {
                    throw new AdminConsoleException(MakeDllRetCode(5006, 5001));
                }
                m_IPAddress = ipAddr;
                // This HTTP object is used for the port control and the logout in CloseSession, on
                // the stored HTTP port.
                http = CreateHttp(ipAddr, m_nHttpPortNo, m_strAdminUserName, m_strAdminPassword, bHttps);
                ret = DLogin(ipAddr, m_nHttpPortNo, m_strAdminUserName, m_strAdminPassword, ref strUID, bHttps);
                if (!IsSuccess(ret))
                {
                    throw new AdminConsoleException(ret);
                }
                // ConnectFtp opens the FTP port first when the model needs it.
                ftp = ConnectFtp(ipAddr, strUID, http, bHttps);
                // FtpTransfer throws on failure, so a failed setup file download skips the group
                // file.
                FtpTransfer(ftp.DownloadFile(m_CurSetupFileName, Path.Combine(strWinSavePath, Path.GetFileName(winSaveFileName[0]))));
                if (1 < winSaveFileName.Length && !string.IsNullOrEmpty(winSaveFileName[1]))
                {
                    // The group file always has the fixed device name recgroup.bin.
                    FtpTransfer(ftp.DownloadFile(RecGroupFileName, Path.Combine(strWinSavePath, Path.GetFileName(winSaveFileName[1]))));
                }
                ret = MakeDllRetCode(RetValErr.DA_SUCCESS, RetValErr.DA_SUCCESS);
            }
            catch (AdminConsoleException ex)
            {
                WriteAppLog(ex);
                ret = ex.ErrorCode;
            }
            catch (Exception ex)
            {
                WriteAppLog(ex);
                ret = MakeDllRetCode(5006, 5002);
            }
            // The port and session are kept only when requested and the download succeeded; on
            // failure everything is closed. The FTP connection itself is always disconnected.
            CloseSession(ipAddr, http, ftp, strUID, bHttps, bKeepOpenFtpPort && IsSuccess(ret));
            return ret;
        }

        /// <summary>
        /// 設定ファイルを書き込む(FTP の機器への送信と設定の再読込)。
        /// 既定では m_NewSetupFileName として送る(FTP ポートを開けて送り、閉じてログアウトする)。
        /// </summary>
        /// <returns>戻り値(エラーコード上位2バイト、エラーコード下位2バイト)</returns>
        public virtual int UploadProperty(IPAddress ipAddr, int httpPortNo, int ftpPortNo, string userName, string password,
                                          string uploadFileName, string modelName, ref StGetInfo getInfo, bool bHttps, int httpsPortNo)
        {
            string uid = null;
            // These fields are set before login because UploadProperties and ConnectFtp read the
            // ports from them.
            m_nHttpPortNo = httpPortNo;
            m_nFtpPortNo = ftpPortNo;
            // The local file is checked before logging in, so a missing file creates no session.
            if (string.IsNullOrEmpty(uploadFileName) || !File.Exists(uploadFileName))
            {
                return MakeDllRetCode(5006, 5001);
            }
            // DLogin also stores the account that UploadProperties uses for FTP and logout.
            int ret = DLogin(ipAddr, httpPortNo, userName, password, ref uid, bHttps);
            if (!IsSuccess(ret))
            {
                return ret;
            }
            // Passes false, so the FTP port is closed and the session logged out after the upload.
            return UploadProperties(ipAddr, uid, uploadFileName, false, bHttps);
        }

        /// <summary>
        /// ログイン済みのセッション(UID)で、ファイルを m_NewSetupFileName として FTP で送り、設定を再読込させる。
        /// グループファイル(.grp)は recgroup.bin として送り、再読込しない。
        /// bKeepOpenFtpPort でなければ最後に FTP ポートを閉じてログアウトする。
        /// </summary>
        /// <returns>戻り値(エラーコード上位2バイト、エラーコード下位2バイト)</returns>
        protected int UploadProperties(IPAddress ipAddr, string uid, string uploadFileName, bool bKeepOpenFtpPort, bool bHttps)
        {
            int ret;
            ProtocolFtpExt ftp = null;
            ProtocolHttp http = CreateHttp(ipAddr, m_nHttpPortNo, m_strAdminUserName, m_strAdminPassword, bHttps);
            try
            {
                // The extension is compared case-insensitively, so "a.GRP" goes to recgroup.bin.
                // Every other file is sent as m_NewSetupFileName.
                string deviceFileName = 0 == string.Compare(Path.GetExtension(uploadFileName), ".grp", true, CultureInfo.InvariantCulture) ? "recgroup.bin" : m_NewSetupFileName;
                // An unset m_NewSetupFileName stops the upload before any FTP connection is made.
                if (string.IsNullOrEmpty(deviceFileName))
                {
                    throw new AdminConsoleException(MakeDllRetCode(5006, 5001));
                }
                ftp = ConnectFtp(ipAddr, uid, http, bHttps);
                FtpTransfer(ftp.UploadFile(uploadFileName, deviceFileName));
                // FTP is disconnected before the device is asked to reload the setup.
                ftp.Disconnect();
                ret = MakeDllRetCode(RetValErr.DA_SUCCESS, RetValErr.DA_SUCCESS);
                // The group file skips the reload request, and the result stays success.
                if ("recgroup.bin" != deviceFileName)
                {
                    // With no UploadCam the flag is false, so the reload is sent with REBOOT=1.
                    WebResult res = http.HttpGet(GetLoadCgiText(uid, UploadCam != null && UploadCam[(int)UploadCamParam.MINIMUM_SETTING_CD]));
                    // A failed reload replaces the success code with an NX400_LOAD error, although
                    // the file was already sent.
                    ret = IsSuccess(res.StatusCode) ? ret : MakeDllRetCode((int)RetValErr.eErrClasses.NX400_LOAD, GetDllErrDetail(res.StatusCode));
                }
            }
            catch (AdminConsoleException ex)
            {
                WriteAppLog(ex);
                ret = ex.ErrorCode;
            }
            catch (Exception ex)
            {
                WriteAppLog(ex);
                // Unexpected upload errors use class 5005, while the download paths use 5006.
                ret = MakeDllRetCode(5005, 5002);
            }
            // Unlike DownloadSetupFile, the port and session are kept whenever bKeepOpenFtpPort is
            // true, even after a failure.
            CloseSession(ipAddr, http, ftp, uid, bHttps, bKeepOpenFtpPort);
            return ret;
        }

        /// <summary>
        /// 書き込んだ設定ファイルを再読込させるCGI
        /// </summary>
        /// <param name="keyWord">セッションUID</param>
        /// <param name="alarmList">true: 最小設定(nsb)なので再起動しない</param>
        protected virtual string GetLoadCgiText(string keyWord, bool alarmList)
        {
            // For example, UID "abc" with alarmList true gives
            // "/cgi-bin/setupload.cgi?UID=abc&REBOOT=0"; with false it gives REBOOT=1.
            return string.Format("/cgi-bin/setupload.cgi?UID={0:s}&REBOOT={1:d}", keyWord, alarmList ? 0 : 1);
        }

        /// <summary>
        /// FTP ポートを開け(NeedOpenFtpPort の機種)、FTP で接続する
        /// </summary>
        private ProtocolFtpExt ConnectFtp(IPAddress ipAddr, string uid, ProtocolHttp http, bool bHttps)
        {
            // A port already recorded as open, for example one kept by an earlier call, is reused
            // without another open request.
            if (NeedOpenFtpPort && !IsOpenedPort(UriSchemes.Ftp))
            {
                int ret = OpenPort(UriSchemes.Ftp, http, UseStaticFtpPortOpenUID ? uid : string.Empty, bHttps);
                if (!IsSuccess(ret))
                {
                    throw new AdminConsoleException(ret);
                }
                // Gives the device time to start its FTP service before the connect. The length
                // comes from the virtual property.
                Thread.Sleep(WaitTimeExecuteAfterOpenFtpPort);
            }
            // FTP logs in with the account stored by DLogin on m_nFtpPortNo, so both must be set
            // first.
            ProtocolFtpExt ftp = new ProtocolFtpExt(ipAddr, m_nFtpPortNo, m_strAdminUserName, m_strAdminPassword);
            int nRet = ftp.Connect();
            if (!ftp.IsSuccess(nRet))
            {
                throw new AdminConsoleException(MakeDllRetCode(RetValErr.DA_CGI_NET, GetDllErrDetail(nRet)));
            }
            return ftp;
        }

        /// <summary>
        /// Turns a failed transfer code into an exception under the DA_CGI_NET class, keeping its
        /// detail.
        /// </summary>
        private static void FtpTransfer(int ret)
        {
            if (!IsSuccess(ret))
            {
                throw new AdminConsoleException(MakeDllRetCode(RetValErr.DA_CGI_NET, GetDllErrDetail(ret)));
            }
        }

        /// <summary>
        /// FTP を切断し、開けたポートを閉じてログアウトする(bKeep なら FTP ポートとセッションは残す)
        /// </summary>
        private void CloseSession(IPAddress ipAddr, ProtocolHttp http, ProtocolFtpExt ftp, string uid, bool bHttps, bool bKeep)
        {
            // FTP is disconnected even when bKeep is set; only the port and the HTTP session are
            // kept.
            if (null != ftp)
            {
                ftp.Disconnect();
            }
            // Without an HTTP object no close or logout request can be sent, so only the FTP
            // disconnect happens.
            if (bKeep || null == http)
            {
                return;
            }
            foreach (UriSchemes typ in new[] { UriSchemes.Ftp, UriSchemes.Telnet })
            {
                if (IsOpenedPort(typ))
                {
                    // The UID is added the same way the port was opened: always for Telnet, and
                    // for FTP only when UseStaticFtpPortOpenUID is set.
                    ClosePort(typ, http, UseStaticFtpPortOpenUID || UriSchemes.Telnet == typ ? uid : string.Empty, bHttps);
                }
            }
            // Logs out on the HTTP object's own port, which may be the HTTPS port.
            Logout(ipAddr, http.PortNo, uid, bHttps);
        }
        #endregion

        #region ファーム更新
        /// <summary>
        /// ファームウェアを更新する(システム・OS・拡張)。この機種では未対応。
        /// </summary>
        /// <returns>戻り値(エラーコード上位2バイト、エラーコード下位2バイト)</returns>
        public virtual int UpdateFirmware(IPAddress iPAddr, int httpPortNo, string userName, string password,
            string fileNameSystem, string fileNameOS, string fileNameExtend, string modelName, ref StGetInfo getInfo, bool bHttps)
        {
            // The base class reports "not supported"; types that support updates override this
            // method.
            return MakeDllRetCode(5005, 3015);
        }

        /// <summary>
        /// OS(アップデータ)ファイルを送る
        /// </summary>
        protected int UpdateFirmwareOS(IPAddress iPAddr, int httpPortNo, string userName, string password, string fileNameOS)
        {
            return SendUpdateFile(iPAddr, httpPortNo, userName, password, fileNameOS, "OS");
        }

        /// <summary>
        /// 拡張ユニットのファイルを送る
        /// </summary>
        protected int UpdateFirmwareExtend(IPAddress iPAddr, int httpPortNo, string userName, string password, string fileNameExtend)
        {
            return SendUpdateFile(iPAddr, httpPortNo, userName, password, fileNameExtend, "EXTEND");
        }

        /// <summary>
        /// 更新ファイルを /cgi-bin/update.cgi に送る(KIND=OS|EXTEND、FILE)。
        /// 通信は UpdateFirmware の rh(HTTPS 設定込み)を使う。
        /// </summary>
        private int SendUpdateFile(IPAddress iPAddr, int httpPortNo, string userName, string password, string fileName, string kind)
        {
            try
            {
                // Uses rh when UpdateFirmware has set it. Otherwise a plain HTTP object with the
                // default timeout is created.
                ProtocolHttp http = rh ?? new ProtocolHttp(iPAddr, httpPortNo, userName, password);
                // The update page is read first, only to log the current system version.
                WebResult res = http.HttpGet("/cgi-bin/update.cgi");
                if (!IsSuccess(res.StatusCode))
                {
                    return MakeDllRetCode((int)RetValErr.eErrClasses.NX400_FWUP_INFO, GetDllErrDetail(res.StatusCode));
                }
                string curVer = string.Empty;
                // The result is not checked; curVer stays empty in the log if ver= is missing.
                GetCurrentFirmwareSystemVersion(res.ResponseString, ref curVer);
                SharedInstance.AppLog.WriteOldDebug(string.Format("IP:{0} Sending {1} update file (current system {2})", iPAddr, kind, curVer));

                // The send and receive timeouts are both set from CalculateVersionUpSendTimeout
                // for this file. When rh is used, this changes rh itself.
                http.TimeoutSend = CalculateVersionUpSendTimeout(fileName);
                http.TimeoutRecv = http.TimeoutSend;
                List<HttpContent> contents = new List<HttpContent>();
                contents.Add(new HttpContent(ProtocolHttp.ContentType.STRING, "KIND", kind));
                // Only the file name, without its directory, is sent in the FILE part; the content
                // is read from fileName.
                contents.Add(new HttpContent(ProtocolHttp.ContentType.FILE, "FILE", Path.GetFileName(fileName)));
                res = http.HttpPostFileDirect("/cgi-bin/update.cgi", new ReadOnlyCollection<HttpContent>(contents), fileName,
                    StdProtocolCommon.ResponseTypes.String, false, ProtocolHttp.PostType.MULTIPART_FORMDATA, null);
                if (!IsSuccess(res.StatusCode))
                {
                    return MakeDllRetCode((int)RetValErr.eErrClasses.NX400_FWUP_SEND, GetDllErrDetail(res.StatusCode));
                }
                // A success status with a body that fails the check is reported as a firmware
                // result mismatch.
                if (!IsSuccessVersionUpSystemSoftware(res.ResponseString))
                {
                    return MakeDllRetCode((int)RetValErr.eErrClasses.NX400_FWUP_RESULT, (int)RetValErr.eErrDetailFWup.MismatchResponseFW);
                }
                return MakeDllRetCode(RetValErr.DA_SUCCESS, RetValErr.DA_SUCCESS);
            }
            catch (Exception ex)
            {
                WriteAppLog(ex);
                return MakeDllRetCode((int)RetValErr.eErrClasses.NX400ex, (int)RetValErr.eErrDetail.Unknown);
            }
        }

        /// <summary>
        /// システムファイルと拡張ファイルを同時に更新できるか(両ファイル名のバージョンが同じ)
        /// </summary>
        protected bool IsSupportVersionUp(VersionUpKinds kind, string fileNameSystem, string fileNameExtend)
        {
            string verSystem = GetVersionUpFileVersion(fileNameSystem);
            // True only for VerUpExtend, and only when the system file name parses and both names
            // carry the same version.
            return VersionUpKinds.VerUpExtend == kind && null != verSystem && verSystem == GetVersionUpFileVersion(fileNameExtend);
        }

        /// <summary>
        /// 現在のバージョン(メジャー.マイナー)の機器にファイルを適用できるか。
        /// OS: メジャーが同じ、システム: メジャーが同じで現在以上、拡張: 現在と同じバージョン。
        /// </summary>
        protected bool IsSupportVersionUp(VersionUpKinds kind, int curMajor, int curMinor, string fileName)
        {
            // A file name that fails the format check is never accepted.
            string ver = GetVersionUpFileVersion(fileName);
            if (null == ver)
            {
                return false;
            }
            int major = 0;
            int minor = 0;
            new VersionUpFile().SplitVersion(ver, ref major, ref minor);
            // For example, with current 2 and 10 and a file splitting into 2 and 12: OS accepts
            // (same major), System accepts (12 >= 10), and any other kind rejects (12 != 10).
            switch (kind)
            {
                case VersionUpKinds.VerUpOS:
                    return major == curMajor;
                case VersionUpKinds.VerUpSystem:
                    return major == curMajor && minor >= curMinor;
                default:
                    return major == curMajor && minor == curMinor;
            }
        }

        /// <summary>
        /// 更新ファイル名のバージョン(名前_Vx.xx.拡張子)。形式が違えば null
        /// </summary>
        private static string GetVersionUpFileVersion(string fileName)
        {
            ResultCheckFirmwareFileName result = null;
            VersionUpFile file = new VersionUpFile(fileName);
            // The name is checked with the System file rules whatever the update kind, and null is
            // returned when the check fails.
            return file.IsSuccess(file.CheckValidFormatVersionUpFile(VersionUpFile.VersionUpFileType.System, ref result)) ? result.Version : null;
        }

        /// <summary>
        /// 更新ページの応答から現在のファームウェアバージョン(ver=)を取り出す
        /// </summary>
        /// <param name="firmwareVersion">[O] ファームウェアバージョン</param>
        /// <returns>true:取得成功</returns>
        protected virtual bool GetCurrentFirmwareSystemVersion(string httpCgiResponse, ref string firmwareVersion)
        {
            // A null response is treated as empty text, so the method returns false instead of
            // throwing.
            string ver = GetKeywordString("ver", httpCgiResponse ?? string.Empty);
            if (string.IsNullOrEmpty(ver))
            {
                return false;
            }
            firmwareVersion = ver;
            return true;
        }

        /// <summary>
        /// 更新ファイル送信の応答が成功か(応答本文があれば成功)
        /// </summary>
        protected virtual bool IsSuccessVersionUpSystemSoftware(string strHttpRes)
        {
            // Any non-empty body counts as success; a null or empty body counts as failure.
            return !string.IsNullOrEmpty(strHttpRes);
        }
        #endregion

        /// <summary>
        /// 通信オブジェクトとログ情報を手放す
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            // Only drops the references to the update HTTP object and the log list; no connection
            // is closed here.
            if (disposing)
            {
                rh = null;
                m_LogInfoList = null;
            }
        }
    }
}
