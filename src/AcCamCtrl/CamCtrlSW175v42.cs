/*
 * Camera control for model number 106, built on CamCtrlSW175, that downloads a camera's setup data
 * as a binary .pcs file plus a UTF-8 text copy and uploads a .pcs file back. DownloadSetupFile
 * runs DownloadFile_S2 for the binary file, then the base GetSetdata for the text copy, which is
 * saved under a ViewingData subfolder. UploadPropertyS2 first reads the current setdata to decide
 * whether user authentication must be switched on through /cgi-bin/reg_user. It then posts the
 * file in UpdateSetdataS2, waits for the camera to restart, and re-sends the setdata it read
 * earlier through UploadSetdata3. UploadPropertyS2 writes the admin credentials and port into the
 * m_ fields that DownloadSetupFile reads, and each new ProtocolHttp is also stored in HttpCtrl so
 * that error logging can read its URI and OS error.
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
using System.Net.NetworkInformation;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;

namespace Lorvolin.Bus.AdminConsole.AcCamCtrl
{
    public class CamCtrlSW175v42 : CamCtrlSW175
    {
        public override int ModelNo { get => 106; }
        public CamCtrlSW175v42()
        {
        }
        #region SetupData Area
        /// <summary>
        /// Succeeds only if both the binary download and the setdata read succeed. The returned
        /// code is the one from GetSetdata, and the text copy is written only after both calls have
        /// succeeded.
        /// </summary>
        public override int DownloadSetupFile(IPAddress ipAddr, string strWinSavePath, string strWinSaveFileName, [MarshalAs(UnmanagedType.U1)] bool bHttps)
        {
            int nRet;
            byte[] setdataBuf = null;
            string strViewingDataPath;
            string strSetdata;

            // Type 0 selects setup data, which is saved as "<strWinSaveFileName>.pcs" directly in
            // strWinSavePath, using the port and credentials held in the m_ fields.
            nRet = DownloadFile_S2(ipAddr, m_nHttpPortNo, m_strAdminUserName, m_strAdminPassword, strWinSavePath, strWinSaveFileName, 0, bHttps);
            if (false == DeviceCtrl.IsSuccess(nRet))
            {
                return nRet;
            }
            nRet = GetSetdata(ipAddr, ref setdataBuf, bHttps);
            if (false == DeviceCtrl.IsSuccess(nRet))
            {
                return nRet;
            }
            // The ViewingData subfolder is created on first use. For example, a save path of
            // C:\cfg with the name cam1 gives C:\cfg\cam1.pcs for the binary file and hands
            // C:\cfg\ViewingData and cam1 to SaveCGIFile for the text copy.
            strViewingDataPath = Path.Combine(strWinSavePath, "ViewingData");
            if (false == Directory.Exists(strViewingDataPath))
            {
                Directory.CreateDirectory(strViewingDataPath);
            }
            strSetdata = Encoding.UTF8.GetString(setdataBuf);
            new DiffControl().SaveCGIFile(strSetdata, strViewingDataPath, strWinSaveFileName);
            return nRet;
        }
        #endregion
        #region Scene File Area
        public override int DownloadSceneFile(IPAddress ipAddr, string strWinSavePath, string strWinSaveFileName, [MarshalAs(UnmanagedType.U1)] bool bHttps)
        {
            // Returns a fixed error code without contacting the camera, so scene files cannot be
            // downloaded through this class.
            return DeviceCtrl.MakeDllRetCode(5006, 3015);
        }
        #endregion

        #region private
        /// <summary>
        /// Fetches a file from the camera over HTTP(S) and writes it to disk. Every failure is
        /// turned into a return code instead of an exception: validation errors give (5006, 5001),
        /// a bad HTTP status gives (5006, status), a save error gives (5006, the FileCtrl detail),
        /// and anything unexpected gives (5006, 5002).
        /// </summary>
        private int DownloadFile_S2(IPAddress ipAddr, int nHttpPortNo, string strUserName, string strPassword,
            string strWinSavePath, string strWinSaveFileName, int nType, [MarshalAs(UnmanagedType.U1)] bool bHttps)
        {
            int nRet;
            ProtocolHttp httpCtrl = new ProtocolHttp(ipAddr, nHttpPortNo, strUserName, strPassword);
            WebResult webResult = null;
            string strWinSaveFilePath = string.Empty;

            // For HTTPS, the host is set to the dotted text form of the address bytes.
            if (true == bHttps) { httpCtrl.HostAddressHttps = ConvertIp.ToString(ipAddr.GetAddressBytes()); }

            try
            {
                // An empty or missing target folder and a null address all yield the same code, so
                // the caller cannot tell these three cases apart.
                if (true == string.IsNullOrEmpty(strWinSavePath))
                {
                    throw new AdminConsoleException(DeviceCtrl.MakeDllRetCode(5006, 5001));
                }
                if (false == Directory.Exists(strWinSavePath))
                {
                    throw new AdminConsoleException(DeviceCtrl.MakeDllRetCode(5006, 5001));
                }
                if (null == ipAddr)
                {
                    throw new AdminConsoleException(DeviceCtrl.MakeDllRetCode(5006, 5001));
                }

                // Records the address on the instance before any request is made.
                m_IPAddress = ipAddr;

                FileCtrl fileCtrl = new FileCtrl();
                httpCtrl.TimeoutSend = DeviceCtrl.HttpSendTimeout;
                httpCtrl.TimeoutRecv = DeviceCtrl.HttpRecvTimeout;
                // A failed request is retried up to 3 times, 3000 apart, on top of the send and
                // receive timeouts taken from DeviceCtrl.
                httpCtrl.RetryCnt = 3;
                httpCtrl.RetryInterval = 3000;

                int httpState = -1;
                string httpResponse = string.Empty;

                // Only type 0 (setup data) issues a request and sets the target path, and the
                // caller in this class always passes 0.
                if (0 == nType)
                {
                    webResult = httpCtrl.HttpGet("/cgi-bin/data_download?kind=setupdata", ProtocolHttp.ResponseTypes.ByteArray, bHttps);
                    strWinSaveFilePath = string.Format("{0}.pcs", strWinSaveFileName);
                    strWinSaveFilePath = Path.Combine(strWinSavePath, strWinSaveFilePath);
                }

                if (!httpCtrl.IsSuccess(webResult.StatusCode))
                {
                    throw new AdminConsoleException(DeviceCtrl.MakeDllRetCode(5006, webResult.StatusCode));
                }
                // A success status with no byte body writes no file, yet the method still returns
                // the success code below.
                if (null != webResult.ResponseByteArray)
                {
                    nRet = fileCtrl.Save(webResult.ResponseByteArray, strWinSaveFilePath);
                    if (false == FileCtrl.IsSuccess(nRet))
                    {
                        throw new AdminConsoleException(DeviceCtrl.MakeDllRetCode(5006, FileCtrl.GetDllErrDetail(nRet)));
                    }
                }

                nRet = DeviceCtrl.MakeDllRetCode((int)DeviceCtrl.AC_COMMAND_CODE.AC_CMD_NOP, (int)DeviceCtrl.AC_RETURN_VALUE_DLL.AC_NOP_ERR_SUCCESS);
            }
            catch (AdminConsoleException ex)
            {
                // Handled failures are logged, and their embedded code is returned unchanged.
                SharedInstance.AppLog.WriteOld(ex.ToString());
                nRet = ex.ErrorCode;
            }
            catch (Exception ex)
            {
                SharedInstance.AppLog.WriteOld(ex.ToString());
                // Any other exception is logged and reported as the generic code (5006, 5002).
                nRet = DeviceCtrl.MakeDllRetCode(5006, 5002);
            }
            return nRet;
        }
        /// <summary>
        /// Waits a fixed 60 seconds before the base class check runs, so the camera has time to go
        /// down before it is polled.
        /// </summary>
        protected override int WaitForEndofUpdateFirmware(System.Net.IPAddress iPAddress, int httpPortNo, string userName, string password, [MarshalAs(UnmanagedType.U1)] bool bHttps)
        {
            Thread.Sleep(60000);    // 60sec
            return base.WaitForEndofUpdateFirmware(iPAddress, httpPortNo, userName, password, bHttps);
        }
        /// <summary>
        /// Waits a fixed 60 seconds and always reports success, without contacting the camera.
        /// </summary>
        protected override int WaitForReboot()
        {
            Thread.Sleep(60000);    // 60s
            return DeviceCtrl.MakeDllRetCode((int)DeviceCtrl.AC_COMMAND_CODE.AC_CMD_NOP, (int)DeviceCtrl.AC_RETURN_VALUE_DLL.AC_NOP_ERR_SUCCESS);
        }
        /// <summary>
        /// Posts the .pcs file to /cgi-bin/data_upload and then waits for the camera to restart.
        /// Upload failures are returned as (7021, HTTP status), and unexpected exceptions as (7021,
        /// 5002). A failed wait is returned as-is, before the timing log and the success code are
        /// reached.
        /// </summary>
        private int UpdateSetdataS2(System.Net.IPAddress iPAddr, int nHttpPortNo, string strUserName, string strPassword,
            string strExtentionFile, string modelName, [MarshalAs(UnmanagedType.U1)] bool bHttps, [MarshalAs(UnmanagedType.U1)] bool bAuth)
        {
            int nRet;

            List<HttpContent> httpContentList = null;
            AdminConsoleException adminConsoleException = null;
            Exception exception = null;
            string strIPAddr = ConvertIp.ToString(iPAddr.GetAddressBytes());

            try
            {
                DateTime sendConfigStart;   // 「設定ファイル送信開始時間」 for Ticket #2758
                sendConfigStart = DateTime.Now;
                ProtocolHttp httpCtrl = new ProtocolHttp(iPAddr, nHttpPortNo, strUserName, strPassword);
                // Stored in HttpCtrl so that the error log below can read the request URI and the
                // last OS error from it.
                HttpCtrl = httpCtrl;

                if (true == bHttps) { httpCtrl.HostAddressHttps = ConvertIp.ToString(iPAddr.GetAddressBytes()); }
                int httpStatus = -1;
                string httpResponse = string.Empty;
                int timeoutSend;
                // The send timeout is derived from the upload file, and the receive timeout is set
                // to the same value.
                timeoutSend = CalculateVersionUpSendTimeout(strExtentionFile);
                httpCtrl.TimeoutSend = timeoutSend;
                httpCtrl.TimeoutRecv = httpCtrl.TimeoutSend;
                httpContentList = new List<HttpContent>();

                Debug.WriteLine(String.Format("IP:{0} Now Sending... new setdata data! Send timeout:{1}", strIPAddr, timeoutSend));

                // The multipart form carries the file under "setdata_pics" plus the fixed fields
                // datascorp=0, kind=setupdata and a fixed Randomnum value, all unencrypted.
                httpContentList.Add(new HttpContent(ProtocolHttp.ContentType.FILE, "setdata_pics", Path.GetFileName(strExtentionFile), ProtocolHttp.EncryptType.NONE));
                httpContentList.Add(new HttpContent(ProtocolHttp.ContentType.STRING, "datascorp", 0, ProtocolHttp.EncryptType.NONE));
                httpContentList.Add(new HttpContent(ProtocolHttp.ContentType.STRING, "kind", "setupdata", ProtocolHttp.EncryptType.NONE));
                httpContentList.Add(new HttpContent(ProtocolHttp.ContentType.STRING, "Randomnum", "9999999999999999", ProtocolHttp.EncryptType.NONE));
                // bAuth comes from UploadPropertyS2's bIsRegUserInit and is passed only to this
                // post.
                nRet = httpCtrl.HttpPostOld("/cgi-bin/data_upload", httpContentList.AsReadOnly(), strExtentionFile, ref httpStatus, ref httpResponse, bAuth);
                if (false == httpCtrl.IsSuccess(nRet))
                {
                    SharedInstance.AppLog.WriteOld(string.Format(CultureInfo.CurrentCulture,
                        "CGI Err: Uri:{0:s} cgi:{1:s} httpState:{2:d} httpRes:{3:s} .NetErrText{4:s}", HttpCtrl.UriText,
                        "upload", httpStatus, httpResponse, HttpCtrl.LastOsError));
                    // The code carries the HTTP status, not the return value of HttpPostOld.
                    throw new AdminConsoleException(DeviceCtrl.MakeDllRetCode(7021, httpStatus));
                }

                // デバッグプリントのみのファイル送信所要時間を、サーバに繋がらずのタイムアウトを含めて」取るように変更 for Ticket #2758
                var sendConfigEnd = DateTime.Now - sendConfigStart;
                DateTime nowT2 = DateTime.Now;
                Debug.WriteLine(String.Format("{0} IP:{1} ファイル送信所要時間:{2}   Now waiting for reboot...", nowT2.ToString(), strIPAddr, sendConfigEnd.ToString()));
                DateTime rebootWaitStart = DateTime.Now;
                DateTime t1 = rebootWaitStart;

                // The global ping setting chooses the wait: with ping, this class's
                // WaitForEndofUpdateFirmware (a 60-second pause, then the base check); without
                // ping, WaitForRebootNotPing with fixed arguments.
                if (true == DeviceCtrl.ChkBoxPing)
                {
                    nRet = WaitForEndofUpdateFirmware(iPAddr, nHttpPortNo, strUserName, strPassword, bHttps);
                    if (false == DeviceCtrl.IsSuccess(nRet))
                    {
                        return nRet;
                    }
                }
                else
                {
                    nRet = WaitForRebootNotPing(iPAddr, nHttpPortNo, strUserName, strPassword, 1200000, 60000, bHttps);
                    if (false == DeviceCtrl.IsSuccess(nRet))
                    {
                        return nRet;
                    }
                }
                // 「システム再起動待ち終了時間」 for Ticket #2758
                DateTime nowT3 = DateTime.Now;
                var rebootWaitEnd = nowT3 - rebootWaitStart;
                SharedInstance.AppLog.WriteOldDebug(String.Format("{0} IP:{1} 設定アップロードに伴う、カメラの自発的再起動待ち所要時間:{2}", nowT3.ToString(), strIPAddr, rebootWaitEnd.ToString()));

                // Success is reported only after both the upload and the restart wait have
                // succeeded.
                nRet = DeviceCtrl.MakeDllRetCode((int)DeviceCtrl.AC_COMMAND_CODE.AC_CMD_NOP, (int)DeviceCtrl.AC_RETURN_VALUE_DLL.AC_NOP_ERR_SUCCESS);
            }
            catch (AdminConsoleException ex)
            {
                adminConsoleException = ex;
                nRet = adminConsoleException.ErrorCode;
                Debug.WriteLine(String.Format("IP:{0} UpdateSetdataPics:{1}", strIPAddr, adminConsoleException.ToString()));
                SharedInstance.AppLog.WriteOld(ex.ToString());
            }
            catch (Exception ex)
            {
                exception = ex;
                nRet = DeviceCtrl.MakeDllRetCode(7021, 5002);
                Debug.WriteLine(String.Format("IP:{0} UpdateSetdataPicsError:{1}", strIPAddr, exception.ToString()));
                SharedInstance.AppLog.WriteOld(exception.ToString());
            }
            return nRet;
        }
        /// <summary>
        /// Adds no behaviour of its own and passes every argument to the base implementation
        /// unchanged.
        /// </summary>
        protected override int Setdata3ParamMergeFlgToUpload(string strSetData, List<int> iCGIhttpMethodList, List<string> strCGINameList, List<string> strCGIParmList, List<bool> brebootList, long mergeFlg)
        {
            return base.Setdata3ParamMergeFlgToUpload(strSetData, iCGIhttpMethodList, strCGINameList, strCGIParmList, brebootList, mergeFlg);
        }
        /// <summary>
        /// Uploads a .pcs setup file, temporarily enabling user registration when the camera does
        /// not report it as on. The registration is turned back off in the finally block if the
        /// upload did not complete.
        /// </summary>
        protected override int UploadPropertyS2(System.Net.IPAddress iPAddr, int nHttpPortNo, string strUserName, string strPassword,
                            string strExtentionFile, string modelName, [MarshalAs(UnmanagedType.U1)] bool bHttps)
        {
            bool bIsRegUser = true;
            bool bIsRegUserInit = true;
            bool bIsRegUserSucceeded = false;
            int nRet;
            int nAutnLobal = 2;
            byte[] setdataBuf = null;
            string strGetBufData = null;
            string strGetBufData2 = null;
            string strTitle = null;
            string strTitle2 = null;
            string strUserFlg = null;
            string strMothedFlg = null;
            ProtocolHttp httpCtrl2;
            string regUserAuthType = null;
            string regUserAuthMethod = null;
            string strWriteUserConfigForm;
            string strUserRegistResult = null;
            DeviceCtrl.StGetInfo nessCameraInfo = null;
            CamNetworkInfo camNetConfigInfo = null;
            string confBufData = null;
            AdminConsoleException adminConsoleException = null;
            Exception exception = null;
            string uploadExt = null;
            ProtocolHttp httpCtrl6;
            ProtocolHttp httpCtrl7;
            string strIPAddr;

            // These fields are later read by DownloadSetupFile, so the credentials used here carry
            // over to later downloads.
            m_strAdminUserName = strUserName;
            m_strAdminPassword = strPassword;
            m_nHttpPortNo = nHttpPortNo;

            uploadExt = System.IO.Path.GetExtension(strExtentionFile);
            // The case-insensitive .pcs check throws before the try block, so this exception
            // reaches the caller rather than being turned into a return code.
            if (0 != string.Compare(uploadExt, ".pcs", true, CultureInfo.CurrentCulture))
            {
                throw new AdminConsoleException(DeviceCtrl.MakeDllRetCode(5005, 5034));
            }
            strIPAddr = ConvertIp.ToString(iPAddr.GetAddressBytes());

            try
            {
                {
                    {
                        nRet = GetSetdata(iPAddr, ref setdataBuf, bHttps);
                        if (false == DeviceCtrl.IsSuccess(nRet))
                        {
                            return nRet;
                        }
                        strGetBufData = System.Text.Encoding.UTF8.GetString(setdataBuf);
                        // nAutnLobal starts at 2. A UAUTH of "0" or "1" lowers it to 1, and any
                        // non-empty UAUTHMTD lowers it by one more. For example, UAUTH "1" with
                        // UAUTHMTD "1" gives 0, and UAUTH "0" with an empty UAUTHMTD gives 1.
                        nAutnLobal = 2;
                        strTitle = AUTH_TYPE;
                        strUserFlg = GetKeywordString2(strTitle, strGetBufData);
                        if (strUserFlg == "0")
                        {
                            bIsRegUser = false;
                            nAutnLobal = 1;
                        }
                        else if (strUserFlg == "1")
                        {
                            nAutnLobal = 1;
                        }
                        strTitle2 = AUTH_METHOD;
                        strMothedFlg = GetKeywordString2(strTitle2, strGetBufData);
                        // A UAUTHMTD of "2" or empty clears bIsRegUserInit, which later becomes
                        // the bAuth argument of the upload post.
                        if (strMothedFlg == "2")
                        {
                            bIsRegUserInit = false;
                            nAutnLobal -= 1;
                        }
                        else if (strMothedFlg != string.Empty)
                        {
                            nAutnLobal -= 1;
                        }
                        else if (strMothedFlg == string.Empty)
                        {
                            bIsRegUserInit = false;
                        }
                        // The value stays 2 only when UAUTH is neither "0" nor "1" and UAUTHMTD is
                        // empty. The camera is then asked directly through reg_user.
                        if (nAutnLobal == 2)
                        {
                            httpCtrl7 = new ProtocolHttp(iPAddr, nHttpPortNo, strUserName, strPassword);
                            HttpCtrl = httpCtrl7;

                            if (true == bHttps) { httpCtrl7.HostAddressHttps = ConvertIp.ToString(iPAddr.GetAddressBytes()); }
                            int httpState = -1;
                            strUserRegistResult = string.Empty;
                            strWriteUserConfigForm = string.Empty;
                            regUserAuthType = REGUSER_AUTH_TYPE;
                            regUserAuthMethod = REGUSER_AUTH_METHOD;
                            // An empty form reads the current registration state, which is then
                            // parsed from the JS-style response text.
                            nRet = httpCtrl7.HttpPost("/cgi-bin/reg_user", "application/x-www-form-urlencoded", strWriteUserConfigForm, ref httpState, ref strUserRegistResult, bHttps);
                            if (false == httpCtrl7.IsSuccess(nRet))
                            {
                                // A 404 is read as the camera lacking reg_user: both flags are
                                // cleared and the upload goes ahead. Any other failure returns at
                                // once.
                                if (nRet == 404)
                                {
                                    bIsRegUser = false;
                                    bIsRegUserInit = false;
                                }
                                else
                                {
                                    return nRet;
                                }
                            }
                            else
                            {
                                bIsRegUser = true;
                                bIsRegUserInit = true;
                                strGetBufData = string.Empty;
                                strGetBufData2 = string.Empty;
                                // Spaces are removed before comparing, so a value such as " 1"
                                // still counts as "1".
                                strGetBufData = GetKeywordString(regUserAuthType, strUserRegistResult);
                                strGetBufData = strGetBufData.Replace(" ", "");
                                if (strGetBufData != "1")
                                {
                                    bIsRegUser = false;
                                }
                                strGetBufData2 = GetKeywordString(regUserAuthMethod, strUserRegistResult);
                                strGetBufData2 = strGetBufData2.Replace(" ", "");
                                if (strGetBufData2 == "2")
                                {
                                    bIsRegUserInit = false;
                                }
                                else if (strGetBufData2 == string.Empty)
                                {
                                    bIsRegUserInit = false;
                                }
                            }
                        }
                        // Turns registration on with user=1. The result of this post and of the
                        // following GetInfo call is not checked, and nRet is forced to success.
                        if (!bIsRegUser)
                        {
                            httpCtrl2 = new ProtocolHttp(iPAddr, nHttpPortNo, strUserName, strPassword);
                            HttpCtrl = httpCtrl2;
                            if (true == bHttps) { httpCtrl2.HostAddressHttps = ConvertIp.ToString(iPAddr.GetAddressBytes()); }
                            int httpState = -1;
                            string strWriteUserConfigForm2 = null;
                            strUserRegistResult = string.Empty;
                            strWriteUserConfigForm2 = "user=1";
                            nRet = httpCtrl2.HttpPost("/cgi-bin/reg_user", "application/x-www-form-urlencoded", strWriteUserConfigForm2, ref httpState, ref strUserRegistResult, bHttps);
                            nRet = DeviceCtrl.MakeDllRetCode((int)DeviceCtrl.AC_COMMAND_CODE.AC_CMD_NOP, (int)DeviceCtrl.AC_RETURN_VALUE_DLL.AC_NOP_ERR_SUCCESS);
                            nessCameraInfo = null;
                            DeviceCtrl.GetInfo(iPAddr, nHttpPortNo, strUserName, strPassword, modelName, ref nessCameraInfo, bHttps);
                        }
                        // bIsRegUserInit is forwarded as the auth flag for the multipart post.
                        nRet = UpdateSetdataS2(iPAddr, nHttpPortNo, strUserName, strPassword, strExtentionFile, modelName, bHttps, bIsRegUserInit);
                        if (false == DeviceCtrl.IsSuccess(nRet))
                        {
                            return nRet;
                        }
                        // Once set, this flag stops the finally block from sending user=0, even if
                        // UploadSetdata3 fails afterwards.
                        bIsRegUserSucceeded = true;
                        {
                            camNetConfigInfo = null;
                            confBufData = string.Empty;
                            var setdataNo = 1;
                            // Re-sends the setdata that was read before the upload, with no
                            // network info and the value 1.
                            confBufData = System.Text.Encoding.UTF8.GetString(setdataBuf);
                            nRet = UploadSetdata3(iPAddr, confBufData, camNetConfigInfo, 1, bHttps);
                            if (false == DeviceCtrl.IsSuccess(nRet))
                            {
                                return nRet;
                            }
                        }
                    }
                }
            }
            catch (AdminConsoleException ex1)
            {
                adminConsoleException = ex1;
                nRet = adminConsoleException.ErrorCode;
                Debug.WriteLine(String.Format("IP:{0} UpdateSetdataPics:{1}", strIPAddr, adminConsoleException.ToString()));
                SharedInstance.AppLog.WriteOld(adminConsoleException.ToString());
            }
            catch (Exception exception2)
            {
                exception = exception2;
                nRet = DeviceCtrl.MakeDllRetCode(7021, 5002);
                Debug.WriteLine(String.Format("IP:{0} UpdateSetdataPicsError:{1}", strIPAddr, exception.ToString()));
                SharedInstance.AppLog.WriteOld(exception.ToString());
            }
            finally
            {
                // Runs on every exit, including the early returns above. If registration was
                // enabled here and the file upload never completed, it sends user=0 and ignores
                // the result.
                if (!bIsRegUser && !bIsRegUserSucceeded)
                {
                    httpCtrl6 = new ProtocolHttp(iPAddr, nHttpPortNo, strUserName, strPassword);
                    HttpCtrl = httpCtrl6;
                    if (true == bHttps) { httpCtrl6.HostAddressHttps = ConvertIp.ToString(iPAddr.GetAddressBytes()); }
                    int httpState = -1;
                    string strWriteUserConfigForm4 = null;
                    strUserRegistResult = string.Empty;
                    strWriteUserConfigForm4 = "user=0";
                    httpCtrl6.HttpPost("/cgi-bin/reg_user", "application/x-www-form-urlencoded", strWriteUserConfigForm4, ref httpState, ref strUserRegistResult, bHttps);
                }
            }
            return nRet;
        }
        /// <summary>
        /// The first two keywords are looked up in the camera's setdata text, and the last two in
        /// the reg_user response.
        /// </summary>
        private static string AUTH_TYPE = "UAUTH";
        private static string AUTH_METHOD = "UAUTHMTD";
        private static string REGUSER_AUTH_TYPE = "var iUser";
        private static string REGUSER_AUTH_METHOD = "var giAuth";
        #endregion
    }
}
