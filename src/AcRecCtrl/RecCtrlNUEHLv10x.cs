/*
 * Manages one recorder model by extending RecCtrlNX100v40x with setup file transfer and log
 * collection. The constructor fills the setup folder and file name fields. Subclasses overwrite
 * those names and the binary model id, and the transfer methods read them later. DownloadProperty
 * stores the credentials and ports on the instance, fetches the recorder's setup file into a save
 * folder and converts that binary file to text. UploadProperty hands most uploads to the base
 * class, but for CGI-capable devices and .bin files it logs in, posts the file as multipart form
 * data, asks the device to reload its setup and logs out. CreateCGILogInformation extends the base
 * log list with fixed CGI requests whose responses are saved as files.
 */
using System;
using System.IO;
using System.Net;
using System.Diagnostics;
using System.Collections.Generic;
using System.Collections.ObjectModel;

using Lorvolin.Bus.AdminConsole.AcCommon;
using Lorvolin.Bus.AdminConsole.AcForms;
using Lorvolin.Bus.AdminConsole.AcProtocol;
using Lorvolin.Bus.AdminConsole.AcRecCamCtrl;

namespace Lorvolin.Bus.AdminConsole.AcRecCtrl
{
    /// <summary>
    /// レコーダ NUEHL Ver1.00x 系管理クラス。
    /// </summary>
    public class RecCtrlNUEHLv10x : RecCtrlNX100v40x
    {
        /// <summary>バイナリ変換モデル番号</summary>
        protected int m_BinaryModelId;
        /// <summary>カメラ設定保存フォルダ名</summary>
        protected string m_SetupFolerName;
        /// <summary>カメラ設定情報ファイル名 (録画機用)</summary>
        protected string m_CurSetupFileName;
        /// <summary>カメラ書き込みファイル名</summary>
        protected string m_NewSetupFileName;
        /// <summary>カメラ書き込みファイル名(multipart時)</summary>
        protected string m_NewSetupContentName;

        /// <summary>
        /// プロパティ。カメラ設定保存フォルダ名
        /// </summary>
        public string SetupFolerName { get { return m_SetupFolerName; } set { m_SetupFolerName = value; } }
        /// <summary>
        /// プロパティ。カメラ設定情報ファイル名 (録画機用)。
        /// </summary>
        public string CurSetupFileName { get { return m_CurSetupFileName; } set { m_CurSetupFileName = value; } }
        /// <summary>
        /// プロパティ。カメラ書き込みファイル名
        /// </summary>
        public string NewSetupFileName { get { return m_NewSetupFileName; } set { m_NewSetupFileName = value; } }
        /// <summary>
        /// プロパティ。カメラ書き込みファイル名(multipart時)
        /// </summary>
        public string NewpContentFileName { get { return m_NewSetupContentName; } set { m_NewSetupContentName = value; } }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public RecCtrlNUEHLv10x()
        {
            // The flag becomes true only after every assignment in the try finishes; if anything
            // throws first, the finally block sees it false and disposes the half-built instance
            // while the exception still propagates to the caller.
            bool bDisposable = false;
            try
            {
                // The shown subclasses all derive through RecCtrlNXADLv10x, which overwrites these
                // names after this constructor runs, so these values stay in effect only for
                // instances of this class itself; the last two become the multipart part name and
                // file name in UploadProperty.
                this.m_SetupFolerName = "/user/HDR/USER_DATA";
                this.m_CurSetupFileName = "nuehlset.bin";
                this.m_NewSetupFileName = "nuehlsave.bin";
                this.m_NewSetupContentName = "NUEHLSAVE_BIN";

                bDisposable = true;
            }
            finally
            {
                if (!bDisposable)
                {
                    this.Dispose(true);
                }

            }
        }

        #region DeviceCtrl オーバーライドメンバ

        /// <summary>
        /// プロパティ Download
        /// </summary>
        /// <param name="iPAddr">IPアドレス</param>
        /// <param name="ftpPortNo">ポート番号</param>
        /// <param name="userName">コマンド発行権限名</param>
        /// <param name="password">コマンド発行パスワード</param>
        /// <param name="rootSavePath">保存ルートパス</param>
        /// <param name="modelName">機種名</param>
        /// <param name="fileName">相手先fileName</param>
        /// <param name="getInfo">Getしたバージョン情報</param>
        /// <returns>
        /// ＜正常時＞ ０<br />
        /// ＜異常時＞ AdminConsoleException.ErrorCode返却
        /// </returns>

        public override int DownloadProperty(IPAddress iPAddr, int httpPortNo, int ftpPortNo, string userName, string password, string rootSavePath, string modelName, ref string fileName, ref DeviceCtrl.StGetInfo getInfo, bool bHttps, int httpsPortNo)
        {

            // Compared with the isUxFlg field below; a true flag adds a UX suffix to the model
            // name in the saved file name.
            bool BIsUx;
            BIsUx = true;

            int nRet;
            string strFormat = null;
            string saveFileName = null;

            AdminConsoleException exc = null;
            BinaryConvert biconv = null;


            try
            {
                // Copied into instance fields, so they remain on this object for later calls even
                // if the download below fails.
                m_strAdminUserName = userName;
                m_strAdminPassword = password;
                m_nFtpPortNo = ftpPortNo;
                m_nHttpPortNo = httpPortNo;

                strFormat = string.Empty;

                // The fail-over state only chooses the extension: 0 gives .nsb and any other value
                // gives .bin, while the name pattern stays the same.
                if (DeviceCtrl.DeviceCtrlFailOverState == 0)
                {
                    //<機種名>_<機種番号>_v<x.xxのxの部分を4桁で表記（先頭の制御文字は除外する）>
                    strFormat = "{0:s}_{1:s}_v{2:s}.nsb";
                }
                else
                {
                    //<機種名>_<機種番号>_v<x.xxのxの部分を4桁で表記（先頭の制御文字は除外する）>
                    strFormat = "{0:s}_{1:s}_v{2:s}.bin";
                }
                // For example, a model name of ABC, an address string S from ConvertIp and a
                // version of 0100 give ABC_S_v0100.nsb when the fail-over state is 0.
                saveFileName = string.Format(strFormat, getInfo.name, ConvertIp.ToString(iPAddr.GetAddressBytes()), getInfo.ver);

                //UX 対応 設定ファイル名
                DeviceCtrl.StGetInfo info = getInfo;
                if (info.isUxFlg == BIsUx)
                {
                    // UX devices get the same pattern with UX appended to the name, so the example
                    // above becomes ABCUX_S_v0100.nsb; info.ver and getInfo.ver hold the same
                    // value here.
                    saveFileName = string.Format(strFormat, getInfo.name + "UX", ConvertIp.ToString(iPAddr.GetAddressBytes()), info.ver);
                }


                // 設定ファイルダウンロード
                nRet = DownloadSetupFile_Https(iPAddr, rootSavePath, new[] { saveFileName }, bHttps, getInfo.cgiLogDownload, httpsPortNo);
                // A failed download is thrown and caught by the AdminConsoleException handler
                // below, so the method returns the download's own error code and skips the
                // conversion.
                if (!DeviceCtrl.IsSuccess(nRet))
                {
                    throw new AdminConsoleException(nRet);
                }

                // バイナリ --> テキスト変換
                biconv = new BinaryConvert();
                // The converter reads the file where the download saved it, so this path has to
                // match the single name passed in the array above; the text output goes to a
                // ViewingData folder under the same root.
                string binFullName = Path.Combine(rootSavePath, saveFileName);
                string toRootSavePath = Path.Combine(rootSavePath, "ViewingData");
                // m_BinaryModelId selects the conversion for the model; this class's constructor
                // leaves it alone, and the shown subclasses assign their own values in their
                // constructors.
                biconv.BinaryConvertText(binFullName, toRootSavePath, this.m_BinaryModelId, -1);
                // The converter reports through a message rather than a return code, and
                // BinaryConvertResultChange maps that message to the method's result, so a
                // completed download can still end in a conversion error code.
                nRet = DeviceCtrl.BinaryConvertResultChange(biconv.ResultMessage);

            }
            catch (AdminConsoleException ex)
            {
                // Errors raised above keep their own code; only the exception's ErrorCode is
                // returned.
                exc = ex;
                Debug.WriteLine(exc.ToString());
                nRet = exc.ErrorCode;
            }
            catch (Exception ex)
            {
                // Any other exception, from path building or conversion for example, is collapsed
                // into one fixed code from MakeDllRetCode.
                Debug.WriteLine(ex.ToString());
                nRet = DeviceCtrl.MakeDllRetCode(5006, 5002);
            }

            return nRet;

        }

        /// <summary>
        /// プロパティ UploadProperty
        /// </summary>
        /// <param name="iPAddr">IPアドレス</param>
        /// <param name="ftpPortNo">ポート番号</param>
        /// <param name="userName">コマンド発行権限名</param>
        /// <param name="password">コマンド発行パスワード</param>
        /// <param name="uploadFileName">アップロードファイル名</param>
        /// <param name="modelName">機種名</param>
        /// <param name="getInfo">Getしたバージョン情報</param>
        /// <returns>
        ///    0   : 成功 <br />
        ///    else: エラー
        /// </returns>
        public override int UploadProperty(IPAddress iPAddr, int httpPortNo, int ftpPortNo, string userName, string password, string uploadFileName, string modelName, ref DeviceCtrl.StGetInfo getInfo, bool bHttps, int httpsPortNo)
        {
            int nRet;

            // Devices without CGI log download go straight to the base upload, whose result is
            // returned unchanged; only the remaining path checks the address and looks at the file
            // extension.
            if (getInfo.cgiLogDownload == false)
            {
                nRet = base.UploadProperty(iPAddr, httpPortNo, ftpPortNo, userName, password, uploadFileName, modelName, ref getInfo, bHttps, httpsPortNo);
                return nRet;
            }
            // Only the CGI path reaches this check, and a null address throws here instead of
            // being turned into an error code.
            if (true == (null == iPAddr))
            {
                throw new ArgumentNullException("ipAddr");
            }

            // 拡張子BINはHTTP CGIアップデートを利用する。
            if (Path.GetExtension(uploadFileName).ToUpper() == ".BIN")
            {
                // The extension is upper-cased before comparison, so a.bin and A.BIN both take
                // this branch; any other extension falls through to the base upload at the end.
                this.m_IPAddress = iPAddr;

                WebResult ret;

                string cyfer = null;
                ProtocolHttp req;                // http要求クラスのインスタンス

                List<HttpContent> contentList;
                int ipAdd;
                int logout;
                object[] args;
                int httpPort = httpPortNo;
                // A nonzero HTTPS port forces HTTPS and becomes the login port, even when the
                // caller passed bHttps as false.
                if (httpsPortNo != 0)
                {
                    bHttps = true;
                    httpPort = httpsPortNo;
                }

                //ログイン
                cyfer = null;
                // The login returns the session value in cyfer, which the reload request and each
                // logout below reuse.
                nRet = this.DLogin(iPAddr, httpPort, userName, password, ref cyfer, bHttps);
                if (false == DeviceCtrl.IsSuccess(nRet))
                {
                    // If the first login fails, one retry is made over plain HTTP on httpPortNo,
                    // and bHttps is cleared so the request, reload and logout below also use HTTP;
                    // a second failure throws out of the method.
                    bHttps = false;
                    nRet = this.DLogin(iPAddr, httpPortNo, userName, password, ref cyfer, false);

                    if ((false == DeviceCtrl.IsSuccess(nRet)))
                    {
                        throw new AdminConsoleException(nRet);
                    }
                }

                // The request follows the protocol the login ended on: HTTPS uses httpsPortNo and
                // also sets HostAddressHttps to the address string.
                if (true == bHttps)
                {
                    req = new ProtocolHttp(iPAddr, httpsPortNo, userName, password);
                    req.HostAddressHttps = ConvertIp.ToString(iPAddr.GetAddressBytes());
                }
                else
                {
                    req = new ProtocolHttp(iPAddr, httpPortNo, userName, password);
                }

                // The send timeout is derived from the upload file by
                // CalculateVersionUpSendTimeout, and the receive timeout copies the same value.
                req.TimeoutSend = CalculateVersionUpSendTimeout(uploadFileName);
                req.TimeoutRecv = req.TimeoutSend;                                  // 受信タイムアウト値
                
                // setupファイル上書用URL
                contentList = new List<HttpContent>();

                //  書き込みファイル名
                contentList.Add(new HttpContent(ProtocolHttp.ContentType.FILE, m_NewSetupContentName, m_NewSetupFileName, ProtocolHttp.EncryptType.NONE));

                // BINファイル添付のための引数はセットしない
                ret = req.HttpPostOld("/cgi-bin/fileupload.cgi", new ReadOnlyCollection<HttpContent>(contentList), uploadFileName, StdProtocolCommon.ResponseTypes.ByteArray, false, ProtocolHttp.PostType.MULTIPART_FORMDATA, 0);
                // The post above sends one multipart part named by m_NewSetupContentName, with
                // m_NewSetupFileName as its file name and the contents of uploadFileName as its
                // body; any status the request object does not accept as success takes the error
                // branch.
                if ((false == req.IsSuccess(ret.StatusCode)))
                {
                    SharedInstance.AppLog.WriteOld(string.Format("Error : Upload {0:s}. ip:{1:s} HttpState:{2:d}",
                                                                Path.GetFileName(uploadFileName),
                                                                ConvertIp.ToString(iPAddr.GetAddressBytes()),
                                                                ret.StatusCode));

                    // An HTTP failure is logged, the session is closed, then it is wrapped together
                    // with its status code. When it is thrown here it propagates to the caller,
                    // because this method has no catch block.
                    logout = Logout(iPAddr, (true == bHttps) ? httpsPortNo : httpPortNo, cyfer, bHttps);
                    throw new AdminConsoleException(DeviceCtrl.MakeDllRetCode(6019, ret.StatusCode));
                }
                else
                {
                    // args carries the login session value and a flag copied from
                    // DeviceCtrl.UploadCam[2] into the reload request.
                    args = new object[2];
                    args[0] = cyfer;

                    if (!DeviceCtrl.UploadCam[2])
                    {
                        args[1] = false;  //  相手先がMX登録以前
                    }
                    else
                    {
                        args[1] = true;  //  相手先がMX登録済み
                    }

                    // The reload call takes the address as an integer from ConvertIp.ToInt instead
                    // of the IPAddress.
                    ipAdd = ConvertIp.ToInt(iPAddr);

                    // Reload and logout go over the protocol the login used, with the matching
                    // port.
                    if (false == bHttps)
                    {
                        nRet = ReloadSetupFile(ipAdd, httpPortNo, userName, password, args, false);
                        logout = Logout(iPAddr, httpPortNo, cyfer, false);
                    }
                    else
                    {
                        nRet = ReloadSetupFile(ipAdd, httpsPortNo, userName, password, args, bHttps);
                        logout = Logout(iPAddr, httpsPortNo, cyfer, bHttps);
                    }

                    // A reload failure is returned as is and the logout result is ignored; the
                    // logout has already been sent in both branches above.
                    if (false == DeviceCtrl.IsSuccess(nRet))
                    {
                        SharedInstance.AppLog.WriteOld(string.Format("Err: Reload request for setup file. IP:{0:s} ret:={1:d}", ConvertIp.ToString(iPAddr.GetAddressBytes()), nRet));

                        //サーバ上の設定ファイルリロード要求エラーを返却する
                        return nRet;
                    }
                    else
                    {
                        // After a successful reload, a logout failure is returned only when
                        // UploadCam[2] is false; when it is true, the logout result is dropped and
                        // the success code is returned.
                        if (!DeviceCtrl.UploadCam[2])
                        {
                            //  ログアウトのエラーコードを返却する
                            if (false == DeviceCtrl.IsSuccess(logout))   // ログアウトエラー
                            {
                                return logout;
                            }
                        }
                    }
                }

                //  成功時のリターンコードをセットする。
                nRet = DeviceCtrl.MakeDllRetCode(5000, 5000);
            }
            else
            {
                nRet = base.UploadProperty(iPAddr, httpPortNo, ftpPortNo, userName, password, uploadFileName, modelName, ref getInfo, bHttps, httpsPortNo);
            }

            // Holds the base result for other extensions, or the success code set after the reload
            // and logout checks.
            return nRet;
        }

        /// <summary>
        /// ログ取得CGIレスポンス情報を生成する。
        /// </summary>
        protected override void CreateCGILogInformation()
        {

            // The base log list is filled first, and the CGI entries below are appended to it in
            // this order.
            base.CreateLogInformation();

            // Each entry pairs a fixed request path with a response type, the file name the
            // response is saved under and the error class tied to it; these four cv.cgi commands
            // all save to Response.txt.
            m_LogInfoList.Add(new LogInfoHttp(LogInfoHttp.CGITypes.Fixed, "/cgi-bin/cv.cgi?CMD=killallcv", StdProtocolCommon.ResponseTypes.String, "Response.txt", RetValErr.eErrClasses.ERROR_CAMCONTROL_CGILOG));
            m_LogInfoList.Add(new LogInfoHttp(LogInfoHttp.CGITypes.Fixed, "/cgi-bin/cv.cgi?CMD=dmesg", StdProtocolCommon.ResponseTypes.String, "Response.txt", RetValErr.eErrClasses.ERROR_CAMCONTROL_CGILOG));
            m_LogInfoList.Add(new LogInfoHttp(LogInfoHttp.CGITypes.Fixed, "/cgi-bin/cv.cgi?CMD=ps_al", StdProtocolCommon.ResponseTypes.String, "Response.txt", RetValErr.eErrClasses.ERROR_CAMCONTROL_CGILOG));
            m_LogInfoList.Add(new LogInfoHttp(LogInfoHttp.CGITypes.Fixed, "/cgi-bin/cv.cgi?CMD=dump", StdProtocolCommon.ResponseTypes.String, "Response.txt", RetValErr.eErrClasses.ERROR_CAMCONTROL_CGILOG));
            // Each filesdl.cgi entry requests one PATH value and saves it to a .bin file named
            // after that value.
            m_LogInfoList.Add(new LogInfoHttp(LogInfoHttp.CGITypes.Fixed, "/cgi-bin/filesdl.cgi?PATH=mntPatchEtc_files", StdProtocolCommon.ResponseTypes.String, "mntPatchEtc_files.bin", RetValErr.eErrClasses.ERROR_CAMCONTROL_CGILOG));
            m_LogInfoList.Add(new LogInfoHttp(LogInfoHttp.CGITypes.Fixed, "/cgi-bin/filesdl.cgi?PATH=mntPatchEtc_filesMaincore", StdProtocolCommon.ResponseTypes.String, "mntPatchEtc_filesMaincore.bin", RetValErr.eErrClasses.ERROR_CAMCONTROL_CGILOG));
            m_LogInfoList.Add(new LogInfoHttp(LogInfoHttp.CGITypes.Fixed, "/cgi-bin/filesdl.cgi?PATH=mntPatchEtc_filesShmto", StdProtocolCommon.ResponseTypes.String, "mntPatchEtc_filesShmto.bin", RetValErr.eErrClasses.ERROR_CAMCONTROL_CGILOG));
            m_LogInfoList.Add(new LogInfoHttp(LogInfoHttp.CGITypes.Fixed, "/cgi-bin/filesdl.cgi?PATH=mntPatchEtc_filesShmtoLog", StdProtocolCommon.ResponseTypes.String, "mntPatchEtc_filesShmtoLog.bin", RetValErr.eErrClasses.ERROR_CAMCONTROL_CGILOG));
            m_LogInfoList.Add(new LogInfoHttp(LogInfoHttp.CGITypes.Fixed, "/cgi-bin/filesdl.cgi?PATH=mntSetup", StdProtocolCommon.ResponseTypes.String, "mntSetup.bin", RetValErr.eErrClasses.ERROR_CAMCONTROL_CGILOG));
            m_LogInfoList.Add(new LogInfoHttp(LogInfoHttp.CGITypes.Fixed, "/cgi-bin/filesdl.cgi?PATH=varLog", StdProtocolCommon.ResponseTypes.String, "varLog.bin", RetValErr.eErrClasses.ERROR_CAMCONTROL_CGILOG));
            m_LogInfoList.Add(new LogInfoHttp(LogInfoHttp.CGITypes.Fixed, "/cgi-bin/filesdl.cgi?PATH=tmpDecdata", StdProtocolCommon.ResponseTypes.String, "tmpDecdata.bin", RetValErr.eErrClasses.ERROR_CAMCONTROL_CGILOG));
            m_LogInfoList.Add(new LogInfoHttp(LogInfoHttp.CGITypes.Fixed, "/cgi-bin/filesdl.cgi?PATH=tmp", StdProtocolCommon.ResponseTypes.String, "tmp.bin", RetValErr.eErrClasses.ERROR_CAMCONTROL_CGILOG));
            m_LogInfoList.Add(new LogInfoHttp(LogInfoHttp.CGITypes.Fixed, "/cgi-bin/filesdl.cgi?PATH=tmpResults", StdProtocolCommon.ResponseTypes.String, "tmpResults.bin", RetValErr.eErrClasses.ERROR_CAMCONTROL_CGILOG));
            // UID={0:s} is left as a format slot in these paths, while the time and random values
            // below are filled in when the list is built.
            m_LogInfoList.Add(new LogInfoHttp(LogInfoHttp.CGITypes.Fixed, "/cgi-bin/loglist.cgi?UID={0:s}&KIND=NW&HTML=as_exportlog.html", StdProtocolCommon.ResponseTypes.ByteArray, "as_exportlog.html", RetValErr.eErrClasses.ERROR_CAMCONTROL_ASEXPORTLOG_DOWNLOAD));

            // The statistics window runs from now to ten seconds later in yyMMddHHmmss form; a
            // clock reading ending in 12:00:00 gives an end stamp ending in 120010, and AddSeconds
            // carries past midnight into the next day.
            DateTime now = DateTime.Now;
            string strStartDate = now.ToString("yyMMddHHmmss");
            string strEndDate = now.AddSeconds(10).ToString("yyMMddHHmmss");
            // The saved file name starts with the start stamp, so lists built at different seconds
            // save to different CSV names.
            m_LogInfoList.Add(new LogInfoHttp(LogInfoHttp.CGITypes.Fixed, "/cgi-bin/statistics_csvdl.cgi?UID={0:s}&BASECH=0&STARTTIME=" + strStartDate + "&ENDTIME=" + strEndDate, StdProtocolCommon.ResponseTypes.ByteArray, strStartDate + "_statistics.csv", RetValErr.eErrClasses.ERROR_CAMCONTROL_STATISTICS_DOWNLOAD));

            m_LogInfoList.Add(new LogInfoHttp(LogInfoHttp.CGITypes.Fixed, "/cgi-bin/as_getinfo.cgi?FILE=2", StdProtocolCommon.ResponseTypes.String, "as_getinfo.html", RetValErr.eErrClasses.ERROR_CAMCONTROL_ASGETINFO_DOWNLOAD));
            m_LogInfoList.Add(new LogInfoHttp(LogInfoHttp.CGITypes.Fixed, "/cgi-bin/recordedtime.cgi", StdProtocolCommon.ResponseTypes.String, "recordedtime.html", RetValErr.eErrClasses.ERROR_CAMCONTROL_RECORDEDTIME_DOWNLOAD));

            // A new six-character random value goes into TEMP each time the list is built, so the
            // version.html request URL differs between builds.
            string strRandom = StdProtocolCommon.CreateRandString(6);
            m_LogInfoList.Add(new LogInfoHttp(LogInfoHttp.CGITypes.Fixed, "/cgi-bin/hdrctl.cgi?UID={0:s}&HTML=version.html&TEMP=" + strRandom, StdProtocolCommon.ResponseTypes.String, "version.html", RetValErr.eErrClasses.ERROR_CAMCONTROL_VERSIONHTML_DOWNLOAD));

        }

        #endregion
    }
}
