/*
 * Part of CamCtrl that reaches a camera over HTTP, FTP and Telnet to collect logs, save a
 * snapshot, write settings back, send setting or language files and update firmware. Many methods
 * share one shape: build a ProtocolHttp or ProtocolFtpExt for the address, set HostAddressHttps
 * when HTTPS is requested, and run steps that throw AdminConsoleException carrying a two-part code
 * from MakeDllRetCode. Those methods then turn every exception into a return code instead of
 * letting it escape. DownloadLog stores the credentials and the HTTP and FTP ports in fields that
 * SendCgiList, ConnectSetupFolder and WaitForRestart read instead of taking them as parameters.
 * CGI-based setting uploads go through SendCgiList, which can wait for a restart after a CGI. FTP
 * file uploads go through ConnectSetupFolder.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Net;
using System.Text;
using Lorvolin.Bus.AdminConsole.AcCommon;
using Lorvolin.Bus.AdminConsole.AcFileIO;
using Lorvolin.Bus.AdminConsole.AcProtocol;
using Lorvolin.Bus.AdminConsole.AcRecCamCtrl;

namespace Lorvolin.Bus.AdminConsole.AcCamCtrl
{
    /// <summary>
    /// カメラコントローラ(ログ収集、設定の書き戻し、ファーム更新、スナップショット)
    /// </summary>
    public partial class CamCtrl : DeviceCtrl
    {
        #region 列挙体
        /// <summary>ユーザー認証処理の戻り値の分類</summary>
        public enum eDllApiErrCode
        {
            Success = 5000,
            /// <summary>成功とみなす</summary>
            AssumeSuccessE5000 = 5000,
            /// <summary>カスタムAPIの実行失敗</summary>
            CstmApiExecFailD1 = 7001,
        }

        /// <summary>ユーザー認証処理の戻り値の詳細</summary>
        public enum ecResultCode
        {
            Success = 5000,
            AssumeSuccessE5000 = 5000,
            /// <summary>
            /// HttpForbidden is the HTTP status number itself, while Others (5002) is the same
            /// detail value this file pairs with a class code whenever an unexpected exception is
            /// caught.
            /// </summary>
            HttpTimeout = 2,
            HttpForbidden = 403,
            HttpResult = 5004,
            Others = 5002,
        }
        #endregion

        /// <summary>
        /// 書き戻すマルチキャスト設定の項目名(設定データのキーとCGIパラメータ名。0:アドレス、1:ポート)
        /// </summary>
        static CamCtrl()
        {
            // The tables pair up by index: element 0 of either stream table ("H264MLADD" or
            // "H264MLADD_2") maps to element 0 of CGI_MULTI_ADDR_TBL ("multicast_addr"), and
            // element 1 maps to the port. Both streams share the one CGI table.
            SET_H264_MULTI_ADDR_ST1_TBL = new string[] { "H264MLADD", "H264MLPORT" };
            SET_H264_MULTI_ADDR_ST2_TBL = new string[] { "H264MLADD_2", "H264MLPORT_2" };
            CGI_MULTI_ADDR_TBL = new string[] { "multicast_addr", "multicast_port" };
        }

        #region ログダウンロード
        /// <summary>
        /// ログ情報テーブル(HTTP/FTP/Telnet)の各項目を取得し、機種フォルダの Logs 以下に保存する。
        /// </summary>
        /// <returns>戻り値(エラーコード上位2バイト、エラーコード下位2バイト)</returns>
        public override int DownloadLog(IPAddress iPAddr, int httpPortNo, int ftpPortNo, int telnetPortNo, string userName, string password,
                                        string savePath, string modelName, ref DeviceCtrl.StGetInfo getInfo, bool bHttps)
        {
            int ret;
            // Set only after this call has itself switched the camera's FTP server on, so the
            // finally block switches it back off only in that case and leaves a camera whose FTP
            // was already on as it was.
            bool bFtpServerChanged = false;
            ProtocolFtpExt ftp = null;
            // These fields are read later by SendCgiList, ConnectSetupFolder and WaitForRestart.
            // The Telnet port is used only inside this method and is not stored.
            m_strAdminUserName = userName;
            m_strAdminPassword = password;
            m_nHttpPortNo = httpPortNo;
            m_nFtpPortNo = ftpPortNo;
            try
            {
                // Layout is savePath/<folder built from name, address and version>/Logs/<scheme
                // folder from LogSaveRootFolder>/..., with one scheme folder each for HTTP, FTP
                // and Telnet.
                string logDir = Path.Combine(savePath, CreateSaveLogFolderName(getInfo.name, iPAddr, getInfo.ver), "Logs");

                // HTTP: a range entry asks page by page until its checker reports the end.
                ProtocolHttp http = new ProtocolHttp(iPAddr, httpPortNo, userName, password);
                if (bHttps)
                {
                    http.HostAddressHttps = ConvertIp.ToString(iPAddr.GetAddressBytes());
                }
                // The retry settings apply to every HTTP log request below, including each page of
                // a range entry.
                http.RetryCnt = (int)eMaxValue.RetryCntCamGetLogsByHttp;
                http.RetryInterval = (int)eMaxValue.RetryIntervalCamGetLogsByHttp;
                string dir = Path.Combine(logDir, LogSaveRootFolder(UriSchemes.Http));
                foreach (DeviceLogInfo info in GetLogInfos((int)UriSchemes.Http))
                {
                    LogInfoHttp cgi = (LogInfoHttp)info;
                    // A Range1 entry runs i from RangeFrom up to RangeTo - 1 and formats i into
                    // both the CGI text and the file name. For example, 1 and 4 request pages 1, 2
                    // and 3 unless the checker stops earlier. Any other entry runs once with i =
                    // 0.
                    bool bRange = LogInfoHttp.CGITypes.Range1 == cgi.CGIType;
                    for (int i = bRange ? cgi.RangeFrom : 0; i < (bRange ? cgi.RangeTo : 1); i++)
                    {
                        WebResult res = http.HttpGet(string.Format(cgi.CGIText, i), cgi.ResponseType, bHttps);
                        // Without a checker the result is OK for a success status and Error
                        // otherwise. With a checker such as CheckCGIResultSystemLog, a 404 becomes
                        // EndRange instead of an error.
                        LogInfoHttp.CGIResults result = (null != cgi.CheckCGIResult) ? cgi.CheckCGIResult(http, res)
                            : (http.IsSuccess(res.StatusCode) ? LogInfoHttp.CGIResults.OK : LogInfoHttp.CGIResults.Error);
                        if (LogInfoHttp.CGIResults.Error == result)
                        {
                            throw new AdminConsoleException(MakeDllRetCode((int)cgi.ErrorClass, res.StatusCode));
                        }
                        // Data is saved whenever the status is a success, even when the checker
                        // reported EmptyContents. A 404 EndRange page is not a success, so it
                        // writes nothing.
                        if (http.IsSuccess(res.StatusCode))
                        {
                            // The byte array is preferred. Otherwise the string is encoded as
                            // UTF-8, and if both are null the empty array makes SaveLogFile skip
                            // the file.
                            byte[] data = res.ResponseByteArray ?? Encoding.UTF8.GetBytes(res.ResponseString ?? string.Empty);
                            SaveLogFile(data, Path.Combine(dir, string.Format(cgi.SaveFileName, i)), (int)cgi.ErrorClass);
                        }
                        // EndRange or EmptyContents ends only this entry's page loop; the
                        // remaining log entries are still fetched.
                        if (LogInfoHttp.CGIResults.OK != result)
                        {
                            break;
                        }
                    }
                }

                // FTP: the FTP server is switched on for the download when the camera has it off.
                DeviceLogInfo[] ftpInfos = GetLogInfos((int)UriSchemes.Ftp);
                if (IsExistFtpLog && 0 < ftpInfos.Length)
                {
                    CamNetworkInfo nwInfo = null;
                    // CheckedFTPpermission fills nwInfo, and its CanAccessFtp decides whether the
                    // server has to be switched on first.
                    ret = CheckedFTPpermission(iPAddr, ref nwInfo, bHttps);
                    if (!IsSuccess(ret))
                    {
                        throw new AdminConsoleException(ret);
                    }
                    if (!nwInfo.CanAccessFtp)
                    {
                        ret = SetFTPserver(iPAddr, 1, bHttps);
                        if (!IsSuccess(ret))
                        {
                            throw new AdminConsoleException(ret);
                        }
                        bFtpServerChanged = true;
                    }
                    ftp = new ProtocolFtpExt(iPAddr, ftpPortNo, userName, password);
                    ret = ftp.Connect();
                    if (!ftp.IsSuccess(ret))
                    {
                        // Class 5008 marks an FTP connect failure; ConnectSetupFolder uses the
                        // same class.
                        throw new AdminConsoleException(MakeDllRetCode(5008, ret));
                    }
                    // A drive, folder or file the camera does not have (550) is skipped.
                    int[] ignore = new int[] { (int)FtpStatusCode.ActionNotTakenFileUnavailable };
                    dir = Path.Combine(logDir, LogSaveRootFolder(UriSchemes.Ftp));
                    foreach (DeviceLogInfo info in ftpInfos)
                    {
                        LogInfoFtp unit = (LogInfoFtp)info;
                        string localDir = string.IsNullOrEmpty(unit.SaveFolderName) ? dir : Path.Combine(dir, unit.SaveFolderName);
                        if (!string.IsNullOrEmpty(unit.DriveName))
                        {
                            ret = ftp.ChangeDirectory(unit.DriveName);
                            if (!ftp.IsSuccess(ret))
                            {
                                // The code is compared both as it stands and through
                                // GetDllErrDetail. This matches 550 whether it arrives as a bare
                                // FTP status or as the detail half of a combined code, and the
                                // entry is then skipped.
                                if (ignore[0] == ret || ignore[0] == GetDllErrDetail(ret))
                                {
                                    continue;
                                }
                                // Class 5012 marks a failed change of directory, as in
                                // ConnectSetupFolder.
                                throw new AdminConsoleException(MakeDllRetCode(5012, ret));
                            }
                        }
                        if (LogInfoFtp.UnitTypes.Folder == unit.UnitType)
                        {
                            ret = DownloadFtpFolder(ftp, unit.FolderName, localDir, ignore);
                        }
                        else
                        {
                            // A single-file entry creates its local folder here before the
                            // download writes into it. The remote path joins the entry's folder
                            // and file name.
                            Directory.CreateDirectory(localDir);
                            ret = ftp.DownloadFile(FtpPathCombine(unit.FolderName, unit.FileName), Path.Combine(localDir, unit.FileName));
                        }
                        // Failure is raised only when ret is neither a DLL success nor an FTP
                        // success and is not 550 in either form. The detail, not the raw code,
                        // goes into the class 5007 result.
                        if (!IsSuccess(ret) && !ftp.IsSuccess(ret) && ignore[0] != ret && ignore[0] != GetDllErrDetail(ret))
                        {
                            throw new AdminConsoleException(MakeDllRetCode(5007, GetDllErrDetail(ret)));
                        }
                    }
                    // On the normal path the session closes here. After an exception, the finally
                    // block closes it if it is still connected.
                    ftp.Disconnect();
                }

                // Telnet: every command of an entry runs in one session and the output goes to one file.
                DeviceLogInfo[] telnetInfos = GetLogInfos((int)UriSchemes.Telnet);
                if (0 < telnetInfos.Length)
                {
                    dir = Path.Combine(logDir, LogSaveRootFolder(UriSchemes.Telnet));
                    ProtocolTelnet telnet = new ProtocolTelnet();
                    string output = string.Empty;
                    // Login waits for the "#" prompt. The text collected in output during login is
                    // not saved.
                    ret = telnet.Connect(iPAddr, telnetPortNo, SharedInstance.DefaultTimeoutTelnetConnValues, userName, password, "#", ref output);
                    if (!telnet.IsSuccess(ret))
                    {
                        throw new AdminConsoleException(ret);
                    }
                    // The inner finally closes the Telnet session even when a command or a file
                    // save throws. The exception then still reaches the outer catch.
                    try
                    {
                        foreach (DeviceLogInfo info in telnetInfos)
                        {
                            LogInfoTelnet unit = (LogInfoTelnet)info;
                            string text;
                            ret = ExecuteTelnetLogCommands(telnet, unit, out text);
                            if (!telnet.IsSuccess(ret))
                            {
                                throw new AdminConsoleException(ret);
                            }
                            string localDir = string.IsNullOrEmpty(unit.SaveFolderName) ? dir : Path.Combine(dir, unit.SaveFolderName);
                            // Each entry's command output is written as one UTF-8 file under class
                            // 5007. Empty output writes no file.
                            SaveLogFile(Encoding.UTF8.GetBytes(text), Path.Combine(localDir, unit.SaveFileName), 5007);
                        }
                    }
                    finally
                    {
                        telnet.Disconnect();
                    }
                }
                ret = MakeDllRetCode(5000, 5000);
            }
            catch (AdminConsoleException ex)
            {
                // An AdminConsoleException already carries its final code. Any other exception
                // becomes class 5007 with detail 5002.
                WriteAppLog(ex);
                ret = ex.ErrorCode;
            }
            catch (Exception ex)
            {
                WriteAppLog(ex);
                ret = MakeDllRetCode(5007, 5002);
            }
            finally
            {
                // Runs after success and failure alike: it first closes a still-open FTP session,
                // then turns the FTP server back off if this call turned it on. The result of that
                // SetFTPserver call is ignored, so ret keeps the outcome of the download.
                if (null != ftp && ftp.IsConnected)
                {
                    ftp.Disconnect();
                }
                if (bFtpServerChanged)
                {
                    SetFTPserver(iPAddr, 0, bHttps);
                }
            }
            return ret;
        }

        /// <summary>
        /// 取得したログをファイルに保存する(空のデータは保存しない)。
        /// </summary>
        private static void SaveLogFile(byte[] data, string filePath, int errClass)
        {
            // An empty array writes nothing and is not an error, so empty HTTP pages and empty
            // Telnet output leave no file behind.
            if (0 == data.Length)
            {
                return;
            }
            Directory.CreateDirectory(Path.GetDirectoryName(filePath));
            int ret = new FileCtrl().Save(data, filePath);
            if (!FileCtrl.IsSuccess(ret))
            {
                // The caller's error class is combined with FileCtrl's detail, so a failed save
                // reports the class of the step that produced the data.
                throw new AdminConsoleException(MakeDllRetCode(errClass, FileCtrl.GetDllErrDetail(ret)));
            }
        }

        /// <summary>
        /// システムログのページ取得結果を判定する(ページがなければ終了)。
        /// </summary>
        protected LogInfoHttp.CGIResults CheckCGIResultSystemLog(ProtocolHttp http, WebResult result)
        {
            // A missing page (404) marks the end of the system log pages. DownloadLog then leaves
            // the loop without saving, because 404 is not a success status.
            if (404 == result.StatusCode)
            {
                return LogInfoHttp.CGIResults.EndRange;
            }
            // Any other failing status is an Error, which makes DownloadLog throw with the entry's
            // error class.
            if (!http.IsSuccess(result.StatusCode))
            {
                return LogInfoHttp.CGIResults.Error;
            }
            // A page counts as empty only when the string is empty and the byte array is null or
            // zero length. DownloadLog then writes nothing and stops the range for this entry.
            bool bEmpty = string.IsNullOrEmpty(result.ResponseString) && (null == result.ResponseByteArray || 0 == result.ResponseByteArray.Length);
            return bEmpty ? LogInfoHttp.CGIResults.EmptyContents : LogInfoHttp.CGIResults.OK;
        }
        #endregion

        #region スナップショット
        /// <summary>
        /// スナップショットを1枚取得し「機種名_IPアドレス.jpg」で保存する。
        /// </summary>
        public override int GetSnapshotCameraImage(IPAddress iPAddr, int nHttpPortNo, string strUserName, string strPassword,
                                                   string rootSavePath, ref DeviceCtrl.StGetInfo getInfo, bool bHttps)
        {
            Bitmap image = null;
            // A width of 640 is requested when JPEGDownload640Fixed is set; otherwise 0 leaves the
            // size to the camera. Channel -1 omits the channel parameter.
            int ret = GetSnapshotCameraImage(iPAddr, nHttpPortNo, strUserName, strPassword, JPEGDownload640Fixed ? 640 : 0, ref image, bHttps, -1);
            // On failure the image is still null, so the method returns before reaching the Save
            // and Dispose calls below.
            if (!IsSuccess(ret))
            {
                return ret;
            }
            try
            {
                // The file name is the info name and the dotted address joined by "_" with ".jpg"
                // added. It is saved directly in rootSavePath, not in a subfolder.
                string fileName = string.Format("{0}_{1}.jpg", getInfo.name, ConvertIp.ToString(iPAddr.GetAddressBytes()));
                image.Save(Path.Combine(rootSavePath, fileName), ImageFormat.Jpeg);
                ret = MakeDllRetCode(5000, 5000);
            }
            catch (Exception ex)
            {
                WriteAppLog(ex);
                // Class 7007 with detail 5002 covers any failure while writing the JPEG.
                ret = MakeDllRetCode(7007, 5002);
            }
            finally
            {
                image.Dispose();
            }
            return ret;
        }

        /// <summary>
        /// 取得した画像を破棄する(null の要素は飛ばす)。
        /// </summary>
        protected static void DisposeBitmaps(Bitmap[] bitmaps)
        {
            foreach (Bitmap bmp in bitmaps)
            {
                if (bmp != null)
                {
                    bmp.Dispose();
                }
            }
        }

        /// <summary>
        /// スナップショット画像を取得する(/cgi-bin/camera)。
        /// </summary>
        /// <param name="nImageSize">横幅(0以下:カメラの既定)</param>
        /// <param name="image">[O] 取得した画像</param>
        /// <param name="nChannel">チャンネル(0始まり、負:チャンネル指定なし)</param>
        protected int GetSnapshotCameraImage(IPAddress iPAddr, int nHttpPortNo, string strUserName, string strPassword,
                                             int nImageSize, ref Bitmap image, bool bHttps, int nChannel)
        {
            try
            {
                ProtocolHttp http = new ProtocolHttp(iPAddr, nHttpPortNo, strUserName, strPassword);
                if (bHttps)
                {
                    http.HostAddressHttps = ConvertIp.ToString(iPAddr.GetAddressBytes());
                }
                List<string> query = new List<string>();
                // The width and channel parameters are added only when set, and the channel is
                // converted from 0-based to 1-based. For example, 640 and channel 0 give
                // /cgi-bin/camera?resolution=640&ch=1, while 0 and -1 give the bare
                // /cgi-bin/camera.
                if (0 < nImageSize)
                {
                    query.Add("resolution=" + nImageSize);
                }
                if (0 <= nChannel)
                {
                    query.Add("ch=" + (nChannel + 1));
                }
                string cgi = 0 < query.Count ? "/cgi-bin/camera?" + CombainCGIParms(query) : "/cgi-bin/camera";
                WebResult res = http.HttpGet(cgi, StdProtocolCommon.ResponseTypes.ByteArray, bHttps);
                // A success status with no body is also treated as a failure. The HTTP status
                // becomes the detail of class 7007.
                if (!http.IsSuccess(res.StatusCode) || null == res.ResponseByteArray)
                {
                    return MakeDllRetCode(7007, res.StatusCode);
                }
                // The MemoryStream is left open because GDI+ needs a Bitmap's source stream to
                // stay open for the Bitmap's lifetime. Data that is not a valid image throws and
                // ends in the catch as 7007/5002.
                image = new Bitmap(new MemoryStream(res.ResponseByteArray));
                return MakeDllRetCode(5000, 5000);
            }
            catch (Exception ex)
            {
                WriteAppLog(ex);
                return MakeDllRetCode(7007, 5002);
            }
        }
        #endregion

        #region 設定アップロード
        /// <summary>
        /// CGIパラメータを「&amp;」で連結する。
        /// </summary>
        protected string CombainCGIParms(List<string> parms)
        {
            return string.Join("&", parms);
        }

        /// <summary>
        /// 付加情報設定1のCGIを作成する。機種共通の項目はなく、機種別クラスが追加する。
        /// </summary>
        /// <returns>D_RETURN_SUCCESS:成功 D_RETURN_xxx:エラー</returns>
        protected virtual int Setdata1ParamToUpload(string strSetData, ref int[] iCGIhttpMethod, ref string[] strCGIName, ref string[] strCGIParm)
        {
            // The base adds no CGI and reports success, so UploadSetdata1 sends nothing unless a
            // model class overrides this method.
            return MakeDllRetCode(5000, 5000);
        }

        /// <summary>
        /// 付加情報設定1(画質調整など)をカメラへ送信する。
        /// </summary>
        public virtual int UploadSetdata1(IPAddress ipAddr, string strSetData, bool bHttps)
        {
            // The arrays start empty so that an override that adds nothing still leaves
            // SendCgiList with a zero-length loop.
            int[] methods = new int[0];
            string[] names = new string[0];
            string[] parms = new string[0];
            int ret = Setdata1ParamToUpload(strSetData, ref methods, ref names, ref parms);
            if (!IsSuccess(ret))
            {
                return ret;
            }
            // Class 7026 marks these failures. Passing null for the restart flags means no CGI in
            // this batch waits for a restart.
            return SendCgiList(ipAddr, methods, names, parms, null, 7026, bHttps);
        }

        /// <summary>
        /// アップロード前に読み出した設定(カメラタイトル、マルチキャスト等)を書き戻す。
        /// </summary>
        /// <param name="camNwInfo">アップロード前のFTP接続可否(機種別の書き戻しで使う)</param>
        /// <param name="mergeFlg">書き戻し項目の指定</param>
        public virtual int UploadSetdata3(IPAddress ipAddr, string strSetData, CamNetworkInfo camNwInfo, long mergeFlg, bool bHttps)
        {
            List<int> methods = new List<int>();
            List<string> names = new List<string>();
            List<string> parms = new List<string>();
            List<bool> reboots = new List<bool>();
            try
            {
                // Setdata3ParamMergeFlgToUpload fills four parallel lists, one entry per CGI. The
                // restart flag at the same index tells SendCgiList whether to wait after that CGI.
                Setdata3ParamMergeFlgToUpload(strSetData, methods, names, parms, reboots, mergeFlg);
            }
            catch (Exception ex)
            {
                WriteAppLog(ex);
                return MakeDllRetCode(7027, 5002);
            }
            return SendCgiList(ipAddr, methods, names, parms, reboots, 7027, bHttps);
        }

        /// <summary>
        /// カメラ部設定(EEPROMのアドレス・サイズ・データ)を cam_evr で書き込む。
        /// </summary>
        public virtual int UploadCamEvr(IPAddress ipAddr, ref int idataNum, ref string[] strEEPROM, ref string[] strByte, ref string[] strCamEvr, bool bHttps)
        {
            List<int> methods = new List<int>();
            List<string> names = new List<string>();
            List<string> parms = new List<string>();
            // Exactly idataNum POSTs are built, one per EEPROM entry, each with a body like
            // mode=we&add=<address>&size=<size>&data=<data>. Every array must hold at least
            // idataNum entries.
            for (int i = 0; i < idataNum; i++)
            {
                methods.Add((int)HttpMethods.Post);
                names.Add("/cgi-bin/cam_evr");
                parms.Add(string.Format("mode=we&add={0}&size={1}&data={2}", strEEPROM[i], strByte[i], strCamEvr[i]));
            }
            return SendCgiList(ipAddr, methods, names, parms, null, 5005, bHttps);
        }

        /// <summary>
        /// CGIを順に送信する(POST:本文にパラメータ、それ以外:クエリ)。再起動を伴うCGIの後は再起動を待つ。
        /// </summary>
        private int SendCgiList(IPAddress ipAddr, IList<int> methods, IList<string> names, IList<string> parms, IList<bool> reboots, int errClass, bool bHttps)
        {
            try
            {
                // Port and credentials come from the fields DownloadLog sets, not from parameters.
                ProtocolHttp http = new ProtocolHttp(ipAddr, m_nHttpPortNo, m_strAdminUserName, m_strAdminPassword);
                if (bHttps)
                {
                    http.HostAddressHttps = ConvertIp.ToString(ipAddr.GetAddressBytes());
                }
                http.TimeoutSend = GetTimeoutUploadCgi(eCommTyps.Send);
                http.TimeoutRecv = GetTimeoutUploadCgi(eCommTyps.Recv);
                // The loop count comes from names. methods, parms and, when given, reboots are
                // read at the same index, so each needs at least as many entries.
                for (int i = 0; i < names.Count; i++)
                {
                    int ret;
                    int status = -1;
                    string response = string.Empty;
                    if ((int)HttpMethods.Post == methods[i])
                    {
                        // POST sends the parameters as the body, and ret is the call's own return
                        // code.
                        ret = http.HttpPost(names[i], string.Empty, parms[i], ref status, ref response, bHttps);
                    }
                    else
                    {
                        // GET appends the parameters as a query, and the HTTP status doubles as
                        // ret, so IsSuccess is tested against the status code.
                        WebResult res = http.HttpGet(string.Format("{0}?{1}", names[i], parms[i]), StdProtocolCommon.ResponseTypes.String, bHttps);
                        ret = res.StatusCode;
                        status = res.StatusCode;
                        response = res.ResponseString;
                    }
                    // The first failing CGI stops the batch. Earlier CGIs stay applied on the
                    // camera and later ones are never sent. The class is errClass and the detail
                    // is ret.
                    if (!http.IsSuccess(ret))
                    {
                        SharedInstance.AppLog.WriteOld(string.Format("CGI Err: Uri:{0:s} cgi:{1:s} cgiParm:{2:s} httpState:{3:d} httpRes:{4:s} .NetErrText{5:s}",
                                                                     http.UriText, names[i], parms[i], status, response, http.LastOsError));
                        return MakeDllRetCode(errClass, ret);
                    }
                    // After a CGI flagged for restart, the next CGI is sent only once the camera
                    // is back. A failed wait is returned unchanged.
                    if (null != reboots && reboots[i])
                    {
                        ret = WaitForRestart(ipAddr, bHttps);
                        if (!IsSuccess(ret))
                        {
                            return ret;
                        }
                    }
                }
                return MakeDllRetCode(5000, 5000);
            }
            catch (Exception ex)
            {
                WriteAppLog(ex);
                return MakeDllRetCode(errClass, 5002);
            }
        }

        /// <summary>
        /// カメラの再起動を待つ(PING監視の設定に従う)。
        /// </summary>
        private int WaitForRestart(IPAddress ipAddr, bool bHttps)
        {
            // ChkBoxPing selects the ping-based wait used after firmware updates. Otherwise
            // WaitForRebootNotPing runs with the default camera wait time and 60 * 1000 = 60000 as
            // its other timing value.
            if (ChkBoxPing)
            {
                return WaitForEndofUpdateFirmware(ipAddr, m_nHttpPortNo, m_strAdminUserName, m_strAdminPassword, bHttps);
            }
            return WaitForRebootNotPing(ipAddr, m_nHttpPortNo, m_strAdminUserName, m_strAdminPassword,
                                        (int)eMaxValue.DefaultWaitRebootTimeCamera, 60 * 1000, bHttps);
        }

        /// <summary>
        /// FTPで設定ファイル(system.cfg 相当)と .conf ファイルをカメラへ送り、再起動を待つ。
        /// 送信先のファイル名・フォルダは SetFTPInfo で機種別に決める(既定: C:\system.cfg)。
        /// </summary>
        /// <param name="getsyscfgData">設定ファイルの内容</param>
        /// <param name="strFileDataAll">送信する .conf ファイル(フルパス、null可)</param>
        public virtual int UploadFTPInfo(IPAddress ipAddr, byte[] getsyscfgData, string[] strFileDataAll, CamNetworkInfo camNwInfo, bool bHttps)
        {
            int ret;
            ProtocolFtpExt ftp = null;
            string tmpFile = null;
            try
            {
                // Connect or change-directory failures arrive as AdminConsoleException with class
                // 5008 or 5012 and reach the catch below.
                ftp = ConnectSetupFolder(ipAddr);
                if (null != getsyscfgData)
                {
                    // The same name, "system.cfg" unless m_NewSetupFileName is set, is used for
                    // the local temporary file and for the remote file.
                    string setupName = string.IsNullOrEmpty(m_NewSetupFileName) ? "system.cfg" : m_NewSetupFileName;
                    // The temporary copy sits under AppDataPath in a folder named after the dotted
                    // address, which keeps files for different cameras apart.
                    tmpFile = Path.Combine(SharedInstance.AppDataPath, ConvertIp.ToString(ipAddr.GetAddressBytes()), setupName);
                    Directory.CreateDirectory(Path.GetDirectoryName(tmpFile));
                    File.WriteAllBytes(tmpFile, getsyscfgData);
                    ret = ftp.UploadFile(tmpFile, setupName);
                    if (!ftp.IsSuccess(ret))
                    {
                        throw new AdminConsoleException(MakeDllRetCode(7010, ret));
                    }
                }
                // A null list counts as empty. Only names ending in ".conf" in any letter case are
                // sent: "a.CONF" is uploaded and "a.txt" is skipped without error.
                foreach (string file in strFileDataAll ?? new string[0])
                {
                    if (0 != string.Compare(Path.GetExtension(file), ".conf", true, CultureInfo.InvariantCulture))
                    {
                        continue;
                    }
                    ret = ftp.UploadFile(file, Path.GetFileName(file));
                    if (!ftp.IsSuccess(ret))
                    {
                        throw new AdminConsoleException(MakeDllRetCode(7010, ret));
                    }
                }
                ftp.Disconnect();
                // The FTP session is closed before the restart wait, and the wait's result becomes
                // the method's result. The wait happens even when nothing was uploaded.
                ret = WaitForRestart(ipAddr, bHttps);
            }
            catch (AdminConsoleException ex)
            {
                WriteAppLog(ex);
                ret = ex.ErrorCode;
            }
            catch (Exception ex)
            {
                WriteAppLog(ex);
                ret = MakeDllRetCode(7010, 5002);
            }
            finally
            {
                if (null != ftp && ftp.IsConnected)
                {
                    ftp.Disconnect();
                }
                // The temporary settings file is removed on every path once it has been created.
                if (null != tmpFile && File.Exists(tmpFile))
                {
                    File.Delete(tmpFile);
                }
            }
            return ret;
        }

        /// <summary>
        /// FTPで言語ファイルをカメラの設定フォルダへ送る。
        /// </summary>
        protected int UploadFTPInfoLanguage(IPAddress ipAddr, string uploadFileName, CamNetworkInfo camNwInfo, bool bHttps)
        {
            int ret;
            ProtocolFtpExt ftp = null;
            try
            {
                ftp = ConnectSetupFolder(ipAddr);
                // The remote name is the local file name without its folder. Unlike UploadFTPInfo,
                // no restart wait follows.
                ret = ftp.UploadFile(uploadFileName, Path.GetFileName(uploadFileName));
                if (!ftp.IsSuccess(ret))
                {
                    throw new AdminConsoleException(MakeDllRetCode(7010, ret));
                }
                ret = MakeDllRetCode(5000, 5000);
            }
            catch (AdminConsoleException ex)
            {
                WriteAppLog(ex);
                ret = ex.ErrorCode;
            }
            catch (Exception ex)
            {
                WriteAppLog(ex);
                ret = MakeDllRetCode(7010, 5002);
            }
            finally
            {
                if (null != ftp && ftp.IsConnected)
                {
                    ftp.Disconnect();
                }
            }
            return ret;
        }

        /// <summary>
        /// FTPで接続し、設定ファイルの置き場所(SetFTPInfo の指定、既定 C:\)へ移動する。
        /// </summary>
        private ProtocolFtpExt ConnectSetupFolder(IPAddress ipAddr)
        {
            ProtocolFtpExt ftp = new ProtocolFtpExt(ipAddr, m_nFtpPortNo, m_strAdminUserName, m_strAdminPassword);
            int ret = ftp.Connect();
            if (!ftp.IsSuccess(ret))
            {
                throw new AdminConsoleException(MakeDllRetCode(5008, ret));
            }
            // "C:\\" is used when m_SetupFolerName is empty.
            ret = ftp.ChangeDirectory(string.IsNullOrEmpty(m_SetupFolerName) ? "C:\\" : m_SetupFolerName);
            if (!ftp.IsSuccess(ret))
            {
                // The session is closed here because, on this path, the caller never receives the
                // object and could not close it.
                ftp.Disconnect();
                throw new AdminConsoleException(MakeDllRetCode(5012, ret));
            }
            return ftp;
        }

        /// <summary>
        /// カメラ部設定のアドレス・サイズ表を作成する。機種共通の表はない。
        /// </summary>
        protected virtual void CamEvrAddrSizeSet()
        {
        }

        /// <summary>
        /// カメラ部設定のアドレスとサイズを取得する。機種共通の表はないため常に取得できない。
        /// </summary>
        /// <returns>ステータス（true:OK false:NG)</returns>
        protected virtual bool CamEvrAddrSizeGet(int GetCamEvrProcCnt, ref string Addr, ref string Size)
        {
            // The base returns false without touching Addr or Size.
            return false;
        }

        /// <summary>
        /// アップロードCGI実行時のタイムアウト(送信/受信)。
        /// </summary>
        protected virtual int GetTimeoutUploadCgi(eCommTyps commType)
        {
            // A model class may override this to give uploads timeouts other than the general HTTP
            // ones.
            return eCommTyps.Send == commType ? HttpSendTimeout : HttpRecvTimeout;
        }

        /// <summary>
        /// シーンファイルをアップロードする。この機種では未対応。
        /// </summary>
        public virtual int UploadPropertySceneFile(IPAddress ipAddr, int httpPortNo, string userName, string password, string uploadFileName, string modelName, bool bHttps)
        {
            // 5005 and 3015 are the values of ErrExFunction and ERR_EXTENSION_UNDEFFUNC in
            // ACAConstants, reporting an extension this model does not support.
            return MakeDllRetCode(5005, 3015);
        }

        /// <summary>
        /// 設定(.conf)ファイルをアップロードする。この機種では未対応。
        /// </summary>
        public virtual int UploadPropertyConf(IPAddress ipAddr, int httpPortNo, int ftpPortNo, string userName, string password, string uploadFileName,
                                              ref DeviceCtrl.StGetInfo getInfo, bool bHttps)
        {
            return MakeDllRetCode(5005, 3015);
        }

        /// <summary>
        /// 2つの日時文字列(ISO 8601 等)の差を秒で返す。
        /// </summary>
        protected static double GetTimeSpan(string startTime, string endTime)
        {
            // RoundtripKind keeps any "Z" or offset in the strings. The result is end minus start,
            // for example 10:00:00 to 10:01:30 gives 90, and it is negative when end comes first.
            // A string that cannot be parsed throws, and this method does not catch it.
            return (DateTime.Parse(endTime, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind)
                  - DateTime.Parse(startTime, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind)).TotalSeconds;
        }
        #endregion

        #region ポート制御
        /// <summary>
        /// FTPポートを開ける: カメラのFTPサーバーを使用する設定にする(SetFTPserver、ftpserver=1)。Telnet は基底の結果。
        /// </summary>
        public override int OpenPort(UriSchemes typ, ProtocolHttp http, string uid, bool bHttps)
        {
            // Only FTP is handled in this class; every other scheme, such as Telnet, goes to the
            // base class.
            return UriSchemes.Ftp == typ ? ChangeFtpServer(http, 1, bHttps) : base.OpenPort(typ, http, uid, bHttps);
        }

        /// <summary>
        /// FTPポートを閉じる: カメラのFTPサーバーを使用しない設定にする(SetFTPserver、ftpserver=0)。Telnet は基底の結果。
        /// </summary>
        public override int ClosePort(UriSchemes typ, ProtocolHttp http, string uid, bool bHttps)
        {
            return UriSchemes.Ftp == typ ? ChangeFtpServer(http, 0, bHttps) : base.ClosePort(typ, http, uid, bHttps);
        }

        /// <summary>
        /// The address is parsed from http.HostAddress, so that value must be an IP literal;
        /// IPAddress.Parse throws on a host name. The open-port state for FTP is recorded only when
        /// SetFTPserver succeeds, as true for 1 and false for 0.
        /// </summary>
        private int ChangeFtpServer(ProtocolHttp http, int setftpserver, bool bHttps)
        {
            int ret = SetFTPserver(IPAddress.Parse(http.HostAddress), setftpserver, bHttps);
            if (IsSuccess(ret))
            {
                m_OpenedPortStateArry[(int)UriSchemes.Ftp] = 1 == setftpserver;
            }
            return ret;
        }
        #endregion

        #region 機器情報
        /// <summary>
        /// 機器情報(getinfo)からシリアル番号を取得する。
        /// </summary>
        /// <param name="serialNo">[O] シリアル番号(取得できなければ変更しない)</param>
        public int GetSerialNo(IPAddress ipAddr, int httpPortNo, string userName, string password, ref string serialNo, bool bHttps)
        {
            StGetInfo info = null;
            // An empty model name is passed to GetInfo.
            int ret = GetInfo(ipAddr, httpPortNo, userName, password, string.Empty, ref info, bHttps);
            if (IsSuccess(ret))
            {
                // serialNo keeps its previous value when GetInfo fails.
                serialNo = info.serialNo;
            }
            return ret;
        }

        /// <summary>
        /// ファーム更新後に機器情報を取り直し、バージョンが更新前から変わったかを確認する。
        /// </summary>
        /// <param name="axing">[O] 更新後のバージョン</param>
        /// <param name="mainFirmVer">[O] 更新後のファームウェア情報</param>
        /// <param name="fwVerKind">[O] ファームバージョン種類</param>
        protected int CheckChangedFirmwareVersion(IPAddress iPAddr, int nHttpPortNo, string strUserName, string strPassword, string strCurFirmVer,
                                                  string modelName, bool bHttps, ref string axing, ref string mainFirmVer, ref SystemAdmin.eFirewareKind fwVerKind)
        {
            StGetInfo info = null;
            int ret = GetInfo(iPAddr, nHttpPortNo, strUserName, strPassword, modelName, ref info, bHttps);
            if (!IsSuccess(ret))
            {
                return ret;
            }
            // The outputs are filled before the version comparison, so the caller gets the new
            // values even when the result reports an unchanged version.
            axing = info.ver;
            mainFirmVer = info.firmware;
            fwVerKind = info.firewareKind;
            // The same version after the update means the camera did not take the new firmware.
            return IsSameVersion(info.ver, strCurFirmVer) ? MakeDllRetCode(5005, 5036) : MakeDllRetCode(5000, 5000);
        }
        #endregion

        #region ファーム更新
        /// <summary>
        /// ファームウェア(とバイナリデータ)を setup_verup で送信し、更新後の再起動を待つ。
        /// </summary>
        /// <param name="strCurFirmVer">更新前のバージョン(ログ用)</param>
        /// <param name="strBinDataFile">追加のバイナリデータ(空なら送らない)</param>
        /// <param name="bAuth">認証の有無</param>
        public override int UpdateFirmware(IPAddress iPAddr, int nHttpPortNo, string strUserName, string strPassword, string strCurFirmVer,
                                           string strFirmDataFile, string strBinDataFile, string modelName, bool bHttps, bool bAuth)
        {
            int ret;
            try
            {
                // The firmware file goes first and the optional binary second, each in its own
                // POST, with one restart wait after both.
                List<string> files = new List<string>() { strFirmDataFile };
                if (!string.IsNullOrEmpty(strBinDataFile))
                {
                    files.Add(strBinDataFile);
                }
                foreach (string file in files)
                {
                    // A missing file raises 5005/5001 before that file is sent. A missing binary
                    // is found only after the firmware has already been posted.
                    if (!File.Exists(file))
                    {
                        throw new AdminConsoleException(MakeDllRetCode(5005, 5001));
                    }
                    ProtocolHttp http = new ProtocolHttp(iPAddr, nHttpPortNo, strUserName, strPassword);
                    if (bHttps)
                    {
                        http.HostAddressHttps = ConvertIp.ToString(iPAddr.GetAddressBytes());
                    }
                    // Both timeouts are derived from the file being sent, via
                    // CalculateVersionUpSendTimeout.
                    http.TimeoutSend = CalculateVersionUpSendTimeout(file);
                    http.TimeoutRecv = http.TimeoutSend;
                    HttpCtrl = http;
                    List<HttpContent> contents = new List<HttpContent>();
                    // The file goes as a multipart form part named "verup_file", carrying the
                    // file's name without its folder.
                    contents.Add(new HttpContent(ProtocolHttp.ContentType.FILE, "verup_file", Path.GetFileName(file), ProtocolHttp.EncryptType.NONE));
                    int status = -1;
                    string response = string.Empty;
                    SharedInstance.AppLog.WriteOldDebug(string.Format("IP:{0} setup_verup {1} (current {2})", ConvertIp.ToString(iPAddr.GetAddressBytes()), Path.GetFileName(file), strCurFirmVer));
                    ret = http.HttpPostOld("/cgi-bin/setup_verup", new ReadOnlyCollection<HttpContent>(contents), file, ref status, ref response, bAuth, ProtocolHttp.PostType.MULTIPART_FORMDATA, 1);
                    if (!http.IsSuccess(ret))
                    {
                        SharedInstance.AppLog.WriteOld(string.Format("CGI Err: Uri:{0:s} cgi:{1:s} httpState:{2:d} httpRes:{3:s} .NetErrText{4:s}",
                                                                     http.UriText, "setup_verup", status, response, http.LastOsError));
                        // The HTTP status, not ret, becomes the detail of class 5005.
                        throw new AdminConsoleException(MakeDllRetCode(5005, status));
                    }
                }
                ret = WaitForEndofUpdateFirmware(iPAddr, nHttpPortNo, strUserName, strPassword, bHttps);
            }
            catch (AdminConsoleException ex)
            {
                WriteAppLog(ex);
                ret = ex.ErrorCode;
            }
            catch (Exception ex)
            {
                WriteAppLog(ex);
                ret = MakeDllRetCode(5005, 5002);
            }
            return ret;
        }

        /// <summary>
        /// ファーム更新(設定反映)後の再起動完了を待つ(PING と機器情報取得で確認)。
        /// </summary>
        protected virtual int WaitForEndofUpdateFirmware(IPAddress iPAddress, int httpPortNo, string userName, string password, bool bHttps)
        {
            // The default camera wait time and polling interval are passed to WaitForReboot, which
            // also backs WaitForRestart when ChkBoxPing is set.
            return WaitForReboot(iPAddress, httpPortNo, userName, password, (int)eMaxValue.DefaultWaitRebootTimeCamera,
                                 (int)eMaxValue.DefaultCheckRebootPollingTimeCamera, bHttps);
        }
        #endregion
    }
}
