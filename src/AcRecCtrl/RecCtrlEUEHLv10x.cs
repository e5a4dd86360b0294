/*
 * Base for the EU EHL recorder classes. It holds the device-side setup folder and file names and
 * downloads the setup file, then converts it into a ViewingData folder. It uploads .bin setup
 * files through its own CGI sequence and lists the diagnostic CGI requests used for log
 * collection. Derived constructors run after this one and set m_BinaryModelId, and some derived
 * classes replace DownloadProperty outright. UploadProperty hands off to the inherited upload when
 * CGI log download is off or the file is not .bin. Otherwise it logs in, posts the file, asks the
 * device to reload it and logs out, in that order.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Diagnostics;
using System.Runtime.InteropServices;
using Lorvolin.Bus.AdminConsole.AcCommon;
using Lorvolin.Bus.AdminConsole.AcForms;
using Lorvolin.Bus.AdminConsole.AcProtocol;
using Lorvolin.Bus.AdminConsole.AcRecCamCtrl;

namespace Lorvolin.Bus.AdminConsole.AcRecCtrl
{
    /// <summary>
    /// クラス
    /// </summary>
    public class RecCtrlEUEHLv10x : RecCtrlEU100
    {

        /// <summary>
        /// バイナリ変換するための機種ID
        /// </summary>
        protected int m_BinaryModelId;

        /// <summary>
        /// フォルダ名
        /// </summary>
        protected string m_SetupFolerName;

        /// <summary>
        /// カレントセットアップファイル名
        /// </summary>
        protected string m_CurSetupFileName;

        /// <summary>
        /// NSB形式のセットアップファイル名
        /// </summary>
        protected string m_NewSetupFileName;

        /// <summary>
        /// POSTパラメーターに相当するコンテンツ名
        /// </summary>
        protected string m_NewSetupContentName;

        /// <summary>
        /// ファイル名取得
        /// </summary>
        public string SetupFolerName
        {
            get { return m_SetupFolerName; }
        }

        /// <summary>
        /// ファイル名取得
        /// </summary>
        public string CurSetupFileName
        {
            get { return m_CurSetupFileName; }
        }

        /// <summary>
        /// 保存ファイル名取得
        /// </summary>
        public string NewSetupFileName
        {
            // The same name UploadProperty puts on the posted file part.
            get { return m_NewSetupFileName; }
        }

        /// <summary>
        /// アップロード・ダウンロードに指定する、コンテンツ名
        /// </summary>
        public string NewpContentFileName
        {
            // Returns the content name, not a file name: the value UploadProperty uses as the name
            // of the posted part.
            get { return m_NewSetupContentName; }
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public RecCtrlEUEHLv10x()
        {
            bool bSuccess = false;
            try
            {
                // The EU101, EU201 and EU301 classes leave these values as set here and change
                // only m_BinaryModelId.
                m_SetupFolerName    = @"/user/HDR/USER_DATA";
                m_CurSetupFileName  = @"euehlset.bin";
                m_NewSetupFileName  = @"euehlsave.bin";
                // Paired with m_NewSetupFileName in the multipart post built by UploadProperty.
                m_NewSetupContentName = @"EUEHLSAVE_BIN";
                bSuccess = true;
            }
            finally
            {
                if (bSuccess == false)
                    base.Dispose(true);
            }
        }

        /// <summary>
        /// 共通ダウンロード
        /// </summary>
        /// <param name="iPAddr">IPAddress</param>
        /// <param name="httpPortNo">HTTPポート</param>
        /// <param name="ftpPortNo">FTPポート</param>
        /// <param name="userName">ユーザ名</param>
        /// <param name="password">パスワード</param>
        /// <param name="rootSavePath">用途別ルートフォルダパス</param>
        /// <param name="modelName">フォーマット中 or HDDのセット中を取得</param>
        /// <param name="fileName">ダウンロード時に保存するファイル名を返却する</param>
        /// <param name="getInfo">編集中（編集したかどうかの情報取得）/編集終了 の出力情報</param>
        /// <param name="bHttps">HTTPS通信フラグ</param>
        /// <param name="httpsPortNo">HTTPSポート</param>
        /// <returns>結果</returns>
        public override int DownloadProperty(IPAddress iPAddr, int httpPortNo, int ftpPortNo
            , string userName, string password
            , string rootSavePath, string modelName, ref string fileName, ref DeviceCtrl.StGetInfo getInfo, bool bHttps, int httpsPortNo)
        {
            int retVal = DeviceCtrl.MakeDllRetCode(5000, 5000);
            string strFileName = null;
            AdminConsoleException adminEx = null;
            BinaryConvert binaryConvert = null;
            string strSetup = null;
            string strConvertFileName = null;
            string strDeviceFullPath = null;
            Exception genEx = null;

            try
            {
                //メンバ変数　退避
                m_strAdminUserName = userName;
                m_strAdminPassword = password;
                m_nFtpPortNo = ftpPortNo;
                m_nHttpPortNo = httpPortNo;


                //ファイル名のセット
                strFileName = String.Empty;

                //HTTPS通信の対応かどうか
                if (DeviceCtrl.DeviceCtrlFailOverState == (int)DeviceCtrl.FailOverState.NotActive)
                {
                    //HTTPS対応を行わない（HTTP通信）
                    strFileName = @"{0:s}_{1:s}_v{2:s}.nsb";
                }
                else
                {
                    //Cam対応とするが、実際はHTTP対応なので設定は行わない（HTTP）
                    strFileName = @"{0:s}_{1:s}_v{2:s}.bin";
                }

                // Example: name ABC and version 1.02 give ABC_<address text>_v1.02.nsb, or .bin
                // when the fail-over state is not NotActive.
                strSetup = string.Format(strFileName
                , getInfo.name
                , ConvertIp.ToString(iPAddr.GetAddressBytes())
                , getInfo.ver);
                // Set before the download, so the caller receives the name even when the download
                // or the conversion then fails.
                fileName = strSetup;


                //ダウンロード
                retVal = DownloadSetupFile_Https(iPAddr, rootSavePath, new[] { strSetup }, bHttps, getInfo.cgiLogDownload, (int)httpsPortNo);
                // A failed download is thrown so that the conversion is skipped and the catch
                // returns its code.
                if (DeviceCtrl.IsSuccess(retVal) == false)
                {
                    throw new AdminConsoleException(retVal);
                }

                //Viewingdata生成
                binaryConvert = new BinaryConvert();
                // The input is the file just saved under rootSavePath; the output folder is
                // ViewingData under that same root.
                strConvertFileName = Path.Combine(rootSavePath, strSetup);
                strDeviceFullPath = Path.Combine(rootSavePath, @"ViewingData");
                // Uses the id set by the derived constructor; it is 0 when this class is used
                // directly.
                binaryConvert.BinaryConvertText(strConvertFileName, strDeviceFullPath, m_BinaryModelId, -1);
                // Overwrites the download's success code, so the method's result is the conversion
                // outcome mapped from the converter's ResultMessage.
                retVal = DeviceCtrl.BinaryConvertResultChange(binaryConvert.ResultMessage);
            }
            catch (AdminConsoleException ace)
            {
                adminEx = ace;
                Debug.WriteLine(adminEx.ToString());
                retVal = adminEx.ErrorCode;
            }
            catch (Exception ex)
            {
                genEx = ex;
                Debug.WriteLine(genEx.ToString());
                // Any other exception, including one from the converter, becomes one fixed generic
                // code.
                retVal = DeviceCtrl.MakeDllRetCode(5006, 5002);
            }
            return retVal;
        }

        /// <summary>
        /// 共通アップロード
        /// </summary>
        /// <param name="iPAddr">IPアドレス</param>
        /// <param name="httpPortNo">HTTPポート</param>
        /// <param name="ftpPortNo">FTPポート</param>
        /// <param name="userName">ユーザ名</param>
        /// <param name="password">パスワード</param>
        /// <param name="uploadFileName">アップロードファイル名</param>
        /// <param name="modelName">機種名(補正済み)</param>
        /// <param name="getInfo">アップロード完了情報取得の出力情報</param>
        /// <param name="bHttps">HTTPS通信フラグ</param>
        /// <param name="httpsPortNo">HTTPSポート</param>
        /// <returns>結果</returns>
        public override int   UploadProperty(IPAddress iPAddr, int httpPortNo,  int ftpPortNo
            , string userName, string password
            , string uploadFileName, string modelName, ref DeviceCtrl.StGetInfo getInfo, bool bHttps, int httpsPortNo)
        {
            int retVal = DeviceCtrl.MakeDllRetCode(5000, 5000);

            // With CGI log download off, the entire call goes to the inherited upload before any
            // check here, including the null check on iPAddr.
            if (getInfo.cgiLogDownload == false)
            {
                retVal = base.UploadProperty(iPAddr, httpPortNo, ftpPortNo, userName, password, uploadFileName, modelName, ref getInfo, bHttps, httpsPortNo);
                return retVal;
            }

            if (null == iPAddr)
            {
                throw new ArgumentNullException("ipAddr");
            }
            // Upper-casing makes the match case-insensitive, so .bin and .Bin both take the CGI
            // path; other extensions go to the inherited upload at the end.
            if (Path.GetExtension(uploadFileName).ToUpper() == ".BIN")
            {
				// Stores the address in an inherited field before any network call is made.
				m_IPAddress = iPAddr;

                //ログイン
				int httpPort = (int)httpPortNo;
				// A nonzero HTTPS port forces HTTPS for the first login, even when bHttps was
				// false. For example, ports 80 and 443 mean the first attempt is HTTPS on 443.
				if (httpsPortNo != 0)
				{
					bHttps = true;
					httpPort = (int)httpsPortNo;
				}

                string setupId = null;
                
                //ログイン
				retVal = DLoginSetup(iPAddr, httpPort, userName, password, ref setupId, bHttps);
                // On failure, login is retried once over plain HTTP on httpPortNo, and bHttps is
                // cleared so the post, reload and logout all use HTTP as well. A second failure
                // throws, and this method does not catch it.
                if (DeviceCtrl.IsSuccess(retVal) == false) 
                {
					bHttps = false;
					retVal = DLoginSetup(iPAddr, (int)httpPortNo, userName, password, ref setupId, false);
					if (DeviceCtrl.IsSuccess(retVal) == false) 
                    {
						 throw new AdminConsoleException(retVal);
					}
				}


                //ホスト名補正（HTTP）
                ProtocolHttp protocolHttp = new ProtocolHttp(iPAddr, bHttps ? httpsPortNo : httpPortNo
                    , userName, password);
                if (bHttps == true)
                {
                    //ホスト名補正（HTTPS）
                    protocolHttp.HostAddressHttps = ConvertIp.ToString(iPAddr.GetAddressBytes());
                }

                // The send timeout is computed from the upload file, and the receive timeout
                // copies it, so both scale with the same value.
                protocolHttp.TimeoutSend = CalculateVersionUpSendTimeout(uploadFileName); 
                protocolHttp.TimeoutRecv = protocolHttp.TimeoutSend;

                // パラメータの組み立て
                List<HttpContent> content = new List<HttpContent>();
                // One unencrypted file part, named by m_NewSetupContentName and labelled
                // m_NewSetupFileName; uploadFileName is passed separately to the post call.
                content.Add(new HttpContent(ProtocolHttp.ContentType.FILE, m_NewSetupContentName, m_NewSetupFileName, ProtocolHttp.EncryptType.NONE));

                // Sent as multipart/form-data to fileupload.cgi, with a string response expected.
                WebResult result = protocolHttp.HttpPostOld(@"/cgi-bin/fileupload.cgi", new System.Collections.ObjectModel.ReadOnlyCollection<HttpContent>(content), uploadFileName, StdProtocolCommon.ResponseTypes.String, false, ProtocolHttp.PostType.MULTIPART_FORMDATA, 0);
                // On a non-success HTTP status, the session is logged out first. Then an exception
                // carrying that status in the return code is thrown, and it reaches the caller
                // because this method has no catch.
                if (protocolHttp.IsSuccess(result.StatusCode) == false) {
                    //ログの出力
                    SharedInstance.AppLog.WriteOld(String.Format("Error : Upload {0:s}. ip:{1:s} HttpState:{2:d}"
                        , Path.GetFileName(uploadFileName), ConvertIp.ToString(iPAddr.GetAddressBytes()), result.StatusCode));
                    Logout(iPAddr, bHttps ? (int)httpsPortNo : (int)httpPortNo, setupId, bHttps);
                    throw new AdminConsoleException(DeviceCtrl.MakeDllRetCode(6019, result.StatusCode));
                }

                //ログの出力
                object [] logobj = new object[2];
                // logobj carries the login session id and the UploadCam[2] flag into
                // ReloadSetupFile.
                logobj[0] = setupId;
                if (DeviceCtrl.UploadCam[2] == true)
                {
                    logobj[1] = true;
                }
                else
                {
                    logobj[1] = false;
                }

                // ReloadSetupFile takes the address as an int produced by ConvertIp.ToInt, not as
                // an IPAddress.
                int intHostAddress = ConvertIp.ToInt(iPAddr);
                int logoutRet;

                // Reload and logout use the same protocol and port as the post: the HTTP port when
                // bHttps is false, and the HTTPS port otherwise. Logout runs whatever the reload
                // returned, so the session is closed before any return below.
                if (bHttps == false)
                {
                    retVal = ReloadSetupFile(intHostAddress, (int)httpPortNo, userName, password, logobj, false);
                    logoutRet = Logout(iPAddr, (int)httpPortNo, setupId, false);
                }
                else
                {
                    retVal = ReloadSetupFile(intHostAddress, (int)httpsPortNo, userName, password, logobj, bHttps);
                    logoutRet = Logout(iPAddr, (int)httpsPortNo, setupId, bHttps);
                }

                // A failed reload takes precedence over the logout result; it is logged and
                // returned unchanged.
                if (DeviceCtrl.IsSuccess(retVal) == false)
                {
                    SharedInstance.AppLog.WriteOld(String.Format("Err: Reload request for setup file. IP:{0:s} ret:={1:d}"
                                                    , ConvertIp.ToString(iPAddr.GetAddressBytes()), retVal));
                    return retVal;
                }

                // With UploadCam[2] set, the logout outcome does not change the result, because
                // both branches end at the normal code. Without the flag, a failed logout's code
                // is returned instead.
                if (DeviceCtrl.UploadCam[2] == true)
                {
                    //DebugCase　Versionアップ失敗の場合、本来ログアウトは失敗する。
                    if (DeviceCtrl.IsSuccess(logoutRet) == true)
                    {
                        return DeviceCtrl.MakeDllRetCode(5000, 5000);
                    }
                }
                else
                {
                    if (DeviceCtrl.IsSuccess(logoutRet) == false)
                    {
                        return logoutRet;
                    }
                }
                //正常終了
                retVal = DeviceCtrl.MakeDllRetCode(5000, 5000);
            }
            else
            {
                // Non-.bin files in CGI-log mode go to the inherited upload with the original
                // arguments, including the caller's bHttps.
                retVal = base.UploadProperty(iPAddr, httpPortNo, ftpPortNo, userName, password, uploadFileName, modelName, ref getInfo, bHttps, httpsPortNo);
            }

            return retVal;
        }

        /// <summary>
        /// CGIログ関連情報の生成
        /// </summary>
		protected override void CreateCGILogInformation()
		{
			// CreateLogInformation runs first, so the requests appended below follow whatever it
			// adds to m_LogInfoList, in the order written. Each entry pairs a CGI path, a saved
			// file name and an error class, and all four cv.cgi entries share the name
			// Response.txt.
			CreateLogInformation();

			//cv.cgi CGI kill All実施
			m_LogInfoList.Add(new LogInfoHttp(LogInfoHttp.CGITypes.Fixed, @"/cgi-bin/cv.cgi?CMD=killallcv"
				, StdProtocolCommon.ResponseTypes.String, "Response.txt", RetValErr.eErrClasses.ERROR_CAMCONTROL_CGILOG));

            //cv.cgi CGI dmesg
            m_LogInfoList.Add(new LogInfoHttp(LogInfoHttp.CGITypes.Fixed, @"/cgi-bin/cv.cgi?CMD=dmesg"
                , StdProtocolCommon.ResponseTypes.String, "Response.txt", RetValErr.eErrClasses.ERROR_CAMCONTROL_CGILOG));

            //cv.cgi CGI ps_al
            m_LogInfoList.Add(new LogInfoHttp(LogInfoHttp.CGITypes.Fixed, @"/cgi-bin/cv.cgi?CMD=ps_al"
                , StdProtocolCommon.ResponseTypes.String, "Response.txt", RetValErr.eErrClasses.ERROR_CAMCONTROL_CGILOG));

            //cv.cgi CGI dump
            m_LogInfoList.Add(new LogInfoHttp(LogInfoHttp.CGITypes.Fixed, @"/cgi-bin/cv.cgi?CMD=dump"
                , StdProtocolCommon.ResponseTypes.String, "Response.txt", RetValErr.eErrClasses.ERROR_CAMCONTROL_CGILOG));

            //filesdl.cgi CGI mntPatchEtc_files
            m_LogInfoList.Add(new LogInfoHttp(LogInfoHttp.CGITypes.Fixed, @"/cgi-bin/filesdl.cgi?PATH=mntPatchEtc_files"
                , StdProtocolCommon.ResponseTypes.String, "mntPatchEtc_files.bin", RetValErr.eErrClasses.ERROR_CAMCONTROL_CGILOG));

            //filesdl.cgi CGI mntPatchEtc_filesMaincore
            m_LogInfoList.Add(new LogInfoHttp(LogInfoHttp.CGITypes.Fixed, @"/cgi-bin/filesdl.cgi?PATH=mntPatchEtc_filesMaincore"
                , StdProtocolCommon.ResponseTypes.String, "mntPatchEtc_filesMaincore.bin", RetValErr.eErrClasses.ERROR_CAMCONTROL_CGILOG));

            //filesdl.cgi CGI mntPatchEtc_filesShmto
            m_LogInfoList.Add(new LogInfoHttp(LogInfoHttp.CGITypes.Fixed, @"/cgi-bin/filesdl.cgi?PATH=mntPatchEtc_filesShmto"
                , StdProtocolCommon.ResponseTypes.String, "mntPatchEtc_filesShmto.bin", RetValErr.eErrClasses.ERROR_CAMCONTROL_CGILOG));

            //filesdl.cgi CGI mntPatchEtc_filesShmtoLog
            m_LogInfoList.Add(new LogInfoHttp(LogInfoHttp.CGITypes.Fixed, @"/cgi-bin/filesdl.cgi?PATH=mntPatchEtc_filesShmtoLog"
                , StdProtocolCommon.ResponseTypes.String, "mntPatchEtc_filesShmtoLog.bin", RetValErr.eErrClasses.ERROR_CAMCONTROL_CGILOG));

            //filesdl.cgi CGI mntSetup
            m_LogInfoList.Add(new LogInfoHttp(LogInfoHttp.CGITypes.Fixed, @"/cgi-bin/filesdl.cgi?PATH=mntSetup"
                , StdProtocolCommon.ResponseTypes.String, "mntSetup.bin", RetValErr.eErrClasses.ERROR_CAMCONTROL_CGILOG));

            //filesdl.cgi CGI varLog
            m_LogInfoList.Add(new LogInfoHttp(LogInfoHttp.CGITypes.Fixed, @"/cgi-bin/filesdl.cgi?PATH=varLog"
                , StdProtocolCommon.ResponseTypes.String, "varLog.bin", RetValErr.eErrClasses.ERROR_CAMCONTROL_CGILOG));

            //filesdl.cgi CGI tmpDecdata
            m_LogInfoList.Add(new LogInfoHttp(LogInfoHttp.CGITypes.Fixed, @"/cgi-bin/filesdl.cgi?PATH=tmpDecdata"
                , StdProtocolCommon.ResponseTypes.String, "tmpDecdata.bin", RetValErr.eErrClasses.ERROR_CAMCONTROL_CGILOG));

            //filesdl.cgi CGI tmp
            m_LogInfoList.Add(new LogInfoHttp(LogInfoHttp.CGITypes.Fixed, @"/cgi-bin/filesdl.cgi?PATH=tmp"
                , StdProtocolCommon.ResponseTypes.String, "tmp.bin", RetValErr.eErrClasses.ERROR_CAMCONTROL_CGILOG));

            //filesdl.cgi CGI tmpResults
            m_LogInfoList.Add(new LogInfoHttp(LogInfoHttp.CGITypes.Fixed, @"/cgi-bin/filesdl.cgi?PATH=tmpResults"
                , StdProtocolCommon.ResponseTypes.String, "tmpResults.bin", RetValErr.eErrClasses.ERROR_CAMCONTROL_CGILOG));

            //loglist.cgi CGI as_exportlog
            m_LogInfoList.Add(new LogInfoHttp(LogInfoHttp.CGITypes.Fixed, @"/cgi-bin/loglist.cgi?UID={0:s}&KIND=NW&HTML=as_exportlog.html"
                , StdProtocolCommon.ResponseTypes.String, "as_exportlog.html", RetValErr.eErrClasses.ERROR_CAMCONTROL_ASEXPORTLOG_DOWNLOAD));

            //statistics_csvdl.cgi CGI statistics
            string strStartDate;
            string strEndDate;
            // Local clock time, read once, so the start and end stamps are exactly ten seconds
            // apart.
            DateTime currentDateTime = DateTime.Now;
            strStartDate = currentDateTime.ToString("yyMMddHHmmss");
            // The end stamp carries over as needed: a start time part of 120055 gives an end time
            // part of 120105.
            DateTime afterEndDateTime = currentDateTime.AddSeconds(10);
            strEndDate = afterEndDateTime.ToString("yyMMddHHmmss");            
            // The start stamp also prefixes the saved CSV name, so lists built in different
            // seconds save under different names. As in the other UID requests, the {0:s}
            // placeholder is not filled here.
            m_LogInfoList.Add(new LogInfoHttp(LogInfoHttp.CGITypes.Fixed, @"/cgi-bin/statistics_csvdl.cgi?UID={0:s}&BASECH=0&STARTTIME=" + strStartDate + @"&ENDTIME=" + strEndDate
				, StdProtocolCommon.ResponseTypes.String, strStartDate + "_statistics.csv", RetValErr.eErrClasses.ERROR_CAMCONTROL_STATISTICS_DOWNLOAD));

            //as_getinfo.cgi CGI
            m_LogInfoList.Add(new LogInfoHttp(LogInfoHttp.CGITypes.Fixed, @"/cgi-bin/as_getinfo.cgi?FILE=2"
                , StdProtocolCommon.ResponseTypes.String, "as_getinfo.html", RetValErr.eErrClasses.ERROR_CAMCONTROL_ASGETINFO_DOWNLOAD));

            //recordedtime.cgi CGI
            m_LogInfoList.Add(new LogInfoHttp(LogInfoHttp.CGITypes.Fixed, @"/cgi-bin/recordedtime.cgi"
                , StdProtocolCommon.ResponseTypes.String, "recordedtime.html", RetValErr.eErrClasses.ERROR_CAMCONTROL_RECORDEDTIME_DOWNLOAD));

            //version.html hdrctl.cgi
            string strRandom = StdProtocolCommon.CreateRandString(6);
            // A fresh six-character random TEMP value is generated each time this list is built.
            m_LogInfoList.Add(new LogInfoHttp(LogInfoHttp.CGITypes.Fixed, @"/cgi-bin/hdrctl.cgi?UID={0:s}&HTML=version.html&TEMP=" + strRandom
                , StdProtocolCommon.ResponseTypes.String, "version.html", RetValErr.eErrClasses.ERROR_CAMCONTROL_VERSIONHTML_DOWNLOAD));
        }

    }
}
