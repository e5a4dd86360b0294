/*
 * Controls an NX400 recorder through its CGI web interface, overriding the upload, setup download
 * and diagnostic-log steps of the inherited controller. The upload path for .BIN and .GRP files
 * logs in (preferring HTTPS when an HTTPS port is given, then retrying over plain HTTP) and posts
 * the file as multipart form data. It then asks the device to reload setup files and logs out. The
 * CGI download path validates the save folder and address, logs in the same way, saves a face
 * export, the setup file and optionally a recording-group file, and logs out after both success
 * and failure. Both paths store the address in the shared m_IPAddress, and the download path also
 * rewrites m_nHttpPortNo, which its Logout calls read; other cases go to base-class overloads.
 */
using System;
using System.Net;
using System.Net.Sockets;
using Lorvolin.Bus.AdminConsole.AcCommon;
using Lorvolin.Bus.AdminConsole.AcFileIO;
using Lorvolin.Bus.AdminConsole.AcProtocol;
using Lorvolin.Bus.AdminConsole.AcRecCamCtrl;
using System.IO;
using System.Runtime.InteropServices;


namespace Lorvolin.Bus.AdminConsole.AcRecCtrl
{

    /// <summary>
    /// NX400 controller variant that keeps the inherited behaviour except for the upload, CGI setup
    /// download and diagnostic-log list defined here.
    /// </summary>
    public class RecCtrlNX400v40x : RecCtrlNX400v20x
    {

        public RecCtrlNX400v40x() : base()
        {
            // Runs after the base constructor, so this value replaces whatever the base class put
            // in the inherited m_CurSetupFileName field.
            m_CurSetupFileName = "nx400set.bin";
        }

        /// <summary>
        /// Downloading Set-up file.
        /// Support Https
        /// </summary>
        /// <param name="ipAddr">IP-adress. IPv4 or Ipv6 supported.</param>
        /// <param name="strWinSavePath">File path saved to locdal PC</param>
        /// <param name="winSaveFileName">Save file name to locdal PC</param>
        /// <param name="bHttps">
        /// false = Https off
        /// true= Https on
        /// </param>
        /// <returns>int: Error Code</returns>
        public override int DownloadSetupFile_Https(IPAddress ipAddr, string strWinSavePath, string[] winSaveFileName, [MarshalAs(UnmanagedType.U1)] bool bHttps, [MarshalAs(UnmanagedType.U1)] bool bCGIDownload, int httpsPortNo)
        {
            // No UID is wanted back and the FTP port is not kept open, so a throwaway null UID is
            // passed by reference to the full overload.
            string strUID = null;
            return DownloadSetupFile(ipAddr, strWinSavePath, winSaveFileName, false, ref strUID, bHttps, bCGIDownload, httpsPortNo);
        }

        /// <summary>
        /// Uploadg NX400 setup information
        /// The following is an available url.
        ///     http://(IPaddr):(PortNo)/cgi-bin/fileupload.cgi
        /// </summary>
        /// <param name="iPAddr">IP of Device</param>
        /// <param name="httpPortNo">Web server port No</param>
        /// <param name="userName"> UserName</param>
        /// <param name="password">Password</param>
        /// <param name="uploadFileName">File name</param>
        /// <param name="modelName">Device model</param>
        /// <returns>DLL return code</returns>
        public override int UploadProperty(IPAddress iPAddr, int httpPortNo, int ftpPortNo, string userName, string password, string uploadFileName, string modelName, ref DeviceCtrl.StGetInfo getInfo, [MarshalAs(UnmanagedType.U1)] bool bHttps, int httpsPortNo)
        {
            int ret;

            // Only devices whose info reports cgiLogDownload take the CGI upload path; all others
            // use the inherited upload unchanged.
            if (getInfo.cgiLogDownload)
            {
                if (null == iPAddr)
                {
                    throw new ArgumentNullException("ipAddr");
                }

                // Only the extension is upper-cased before the match, so .bin, .Bin and .BIN all
                // count; anything other than .BIN or .GRP goes to the base upload even on CGI
                // devices.
                string strUploadExet = Path.GetExtension(uploadFileName);
                if (strUploadExet.ToUpper() != ".GRP" && strUploadExet.ToUpper() != ".BIN")
                {
                    ret = base.UploadProperty(iPAddr, httpPortNo, ftpPortNo, userName, password, uploadFileName, modelName, ref getInfo, bHttps, httpsPortNo);
                }
                else
                {
                    // Stored in the shared field before any network call.
                    m_IPAddress = iPAddr;
                    WebResult result = null;

                    // Example: httpPortNo 80 and httpsPortNo 443 log in over HTTPS on 443;
                    // httpsPortNo 0 keeps the caller's bHttps and logs in on port 80.
                    int nTmpHttpsPort_No = httpPortNo;
                    if (0 != httpsPortNo)
                    {
                        bHttps = true;
                        nTmpHttpsPort_No = httpsPortNo;
                    }

                    string strUIDTmp = null;
                    // If this login fails, it is retried once over plain HTTP on httpPortNo with
                    // bHttps cleared, so the client, reload and logout below all use HTTP; a
                    // second failure is thrown with its code.
                    ret = DLogin(iPAddr, nTmpHttpsPort_No, userName, password, ref strUIDTmp, bHttps);
                    if (false == DeviceCtrl.IsSuccess(ret))
                    {
                        bHttps = false;
                        ret = DLogin(iPAddr, httpPortNo, userName, password, ref strUIDTmp, bHttps);
                        if (false == DeviceCtrl.IsSuccess(ret))
                        {
                            throw new AdminConsoleException(ret);
                        }
                    }

                    ProtocolHttp tp_http;

                    // The client port follows the final bHttps rather than the login port: HTTPS
                    // uses httpsPortNo and also sets HostAddressHttps to the textual IP.
                    if (false == bHttps)
                    {
                        tp_http = new ProtocolHttp(iPAddr, httpPortNo, userName, password);
                    }
                    else
                    {
                        tp_http = new ProtocolHttp(iPAddr, httpsPortNo, userName, password);
                        if (true == bHttps)
                        {
                            tp_http.HostAddressHttps = ConvertIp.ToString(iPAddr.GetAddressBytes());
                        }
                    }
                    // Both send and receive timeouts come from CalculateVersionUpSendTimeout for
                    // this file, instead of the fixed DeviceCtrl HTTP timeouts used by the
                    // download path.
                    int nVersionUpSendTimeOut = CalculateVersionUpSendTimeout(uploadFileName);
                    tp_http.TimeoutSend = nVersionUpSendTimeOut;
                    tp_http.TimeoutRecv = tp_http.TimeoutSend;
                    string strNameTmp = null;
                    string strFileTmp = null;
                    // The form field carries a device-side name chosen by extension: .BIN posts
                    // NX400SAVE_BIN with nx400save.bin, .GRP posts RECGROUP_BIN with recgroup.bin.
                    if (strUploadExet.ToUpper() == ".BIN")
                    {
                        strNameTmp = "NX400SAVE_BIN";
                        strFileTmp = "nx400save.bin";
                    }
                    else
                    {
                        strNameTmp = "RECGROUP_BIN";
                        strFileTmp = "recgroup.bin";
                    }

                    var cont = new System.Collections.Generic.List<HttpContent>();
                    cont.Add(new HttpContent(
                                 ProtocolHttp.ContentType.STRING,
                                strNameTmp,
                                 strFileTmp, ProtocolHttp.EncryptType.NONE));

                    // Sends that field and uploadFileName to fileupload.cgi as a multipart form
                    // post, asking for a string response.
                    result = tp_http.HttpPostOld("/cgi-bin/fileupload.cgi", cont.AsReadOnly(),
                                                 uploadFileName, StdProtocolCommon.ResponseTypes.String,
                                                 false, ProtocolHttp.PostType.MULTIPART_FORMDATA);

                    // A non-success HTTP status is logged with its file name, IP and status, then
                    // thrown as DA_HTTP_STATE. This skips the reload below, and the session from
                    // DLogin is logged out before the throw.
                    if (false == tp_http.IsSuccess(result.StatusCode))
                    {
                        SharedInstance.AppLog.WriteOld($"Error : Upload {Path.GetFileName(uploadFileName):s}. ip:{ConvertIp.ToString(iPAddr.GetAddressBytes()):s} HttpState:{result.StatusCode:d}");
                        Logout(iPAddr, bHttps ? httpsPortNo : httpPortNo, strUIDTmp, bHttps);
                        throw new AdminConsoleException(DeviceCtrl.MakeDllRetCode(RetValErr.DA_HTTP_STATE, result.StatusCode));
                    }

                    // The reload runs only when IsSetupBinFile accepts the device-side name, and
                    // it must come before logout because it reuses the session UID from DLogin.
                    if (true == IsSetupBinFile(strFileTmp))
                    {
                        // Reload parameters: slot 0 is the session UID, and slot 1 copies the
                        // MINIMUM_SETTING_CD flag of DeviceCtrl.UploadCam.
                        object[] rgParamsReload = new object[2];
                        rgParamsReload[0] = strUIDTmp;

                        if (true == DeviceCtrl.UploadCam[(int)DeviceCtrl.UploadCamParam.MINIMUM_SETTING_CD])
                        {
                            rgParamsReload[1] = true;
                        }
                        else
                        {
                            rgParamsReload[1] = false;
                        }

                        // ReloadSetupFile takes the address as an int from ConvertIp.ToInt; its
                        // port and HTTPS flag follow the final bHttps, as the client's did.
                        int nIp = ConvertIp.ToInt(iPAddr);
                        if (false == bHttps)
                        {
                            ret = ReloadSetupFile(nIp, httpPortNo, userName, password, rgParamsReload, false);
                        }
                        else
                        {
                            ret = ReloadSetupFile(nIp, httpsPortNo, userName, password, rgParamsReload, bHttps);
                        }
                    }

                    {
                        // Logout runs here before the result is judged; when no reload ran, ret
                        // still holds the successful login code, so only the logout result can
                        // fail the call.
                        int nLogoutRet;
                        if (false == bHttps)
                        {
                            nLogoutRet = Logout(iPAddr, httpPortNo, strUIDTmp, false);
                        }
                        else
                        {
                            nLogoutRet = Logout(iPAddr, httpsPortNo, strUIDTmp, bHttps);
                        }

                        // A reload failure takes precedence over a logout failure and is logged
                        // and returned. With MINIMUM_SETTING_CD set, a failed logout is ignored
                        // and success returned; otherwise a failed logout's code is returned.
                        if (false == DeviceCtrl.IsSuccess(ret))
                        {
                            SharedInstance.AppLog.WriteOld($"Err: Reload request for setup file. IP:{ConvertIp.ToString(iPAddr.GetAddressBytes()):s} ret:={ret:d}");
                            return ret;
                        }
                        else if (DeviceCtrl.UploadCam[(int)DeviceCtrl.UploadCamParam.MINIMUM_SETTING_CD] == true)
                        {
                            if (DeviceCtrl.IsSuccess(nLogoutRet) == false)
                            {
                                return (DeviceCtrl.MakeDllRetCode(RetValErr.DA_SUCCESS, RetValErr.DA_SUCCESS));
                            }
                        }
                        else if (false == DeviceCtrl.IsSuccess(nLogoutRet))
                        {
                            return nLogoutRet;
                        }
                    }
                    // Reached when the reload (if any) and logout both succeeded, or with
                    // MINIMUM_SETTING_CD set after a successful logout.
                    ret = DeviceCtrl.MakeDllRetCode(RetValErr.DA_SUCCESS, RetValErr.DA_SUCCESS);
                }
            }
            else
            {
                ret = base.UploadProperty(iPAddr, httpPortNo, ftpPortNo, userName, password, uploadFileName, modelName, ref getInfo, bHttps, httpsPortNo);
            }

            return ret;
        }


        /// <summary>
        /// Same as the full overload except that the session UID is discarded.
        /// </summary>
        protected int DownloadSetupFile(IPAddress ipAddr, string strWinSavePath, string[] winSaveFileName, [MarshalAs(UnmanagedType.U1)] bool bKeepOpenFtpPort, [MarshalAs(UnmanagedType.U1)] bool bHttps, [MarshalAs(UnmanagedType.U1)] bool bCGIDownload, int httpsPortNo)
        {
            string strUIDTmp = null;
            return DownloadSetupFile(ipAddr, strWinSavePath, winSaveFileName, bKeepOpenFtpPort, ref strUIDTmp, bHttps, bCGIDownload, httpsPortNo);
        }

        /// <summary>
        /// Non-CGI requests go to the six-argument overload, which receives strUID; the CGI branch
        /// keeps its session UID in a local and never writes strUID. Errors in the CGI branch come
        /// back as return codes, because both catch blocks turn exceptions into codes.
        /// </summary>
        protected int DownloadSetupFile(IPAddress ipAddr, string strWinSavePath, string[] winSaveFileName, [MarshalAs(UnmanagedType.U1)] bool bKeepOpenFtpPort, ref string strUID, [MarshalAs(UnmanagedType.U1)] bool bHttps, [MarshalAs(UnmanagedType.U1)] bool bCGIDownload, int httpsPortNo)
        {
            int ret = 0;
            bool bKeepNext = true;

            ProtocolHttp tp_http = null;
            WebResult result = null;
            string strUIDTmp = null;
            FileCtrl file = null;
            string strTmp = null;
            string strExt = null;
            AdminConsoleException acEx = null;
            System.Exception exRt = null;

            if (false == bCGIDownload)
            {
                ret = DownloadSetupFile(ipAddr, strWinSavePath, winSaveFileName, bKeepOpenFtpPort, ref strUID, bHttps);
            }
            else
            {
                strUIDTmp = string.Empty;
                // Saved because a non-zero HTTPS port overwrites m_nHttpPortNo below, and a failed
                // HTTPS login must put the old port back.
                int nOldHttpPort_No = m_nHttpPortNo;

                try
                {
                    // bKeepNext is true and is never changed, so this throws exactly when the save
                    // path is null or empty.
                    if (string.IsNullOrEmpty(strWinSavePath) == bKeepNext)
                    {
                        throw new AdminConsoleException(DeviceCtrl.MakeDllRetCode(5006, 5001));
                    }

                    if (!Directory.Exists(strWinSavePath))
                    {
                        throw new AdminConsoleException(DeviceCtrl.MakeDllRetCode(5006, 5001));
                    }

                    if (null == ipAddr)
                    {
                        throw new AdminConsoleException(DeviceCtrl.MakeDllRetCode(5006, 5001));
                    }
                    // IPv4 addresses are checked with CheckParam.IpValid on their integer form;
                    // IPv6 passes without a check; any other family is rejected with the DA_INTER
                    // detail instead of 5001.
                    if (AddressFamily.InterNetwork == ipAddr.AddressFamily)
                    {
                        if (0 != CheckParam.IpValid(unchecked((int)ipAddr.Address), 0, 0, 1))
                        {
                            throw new AdminConsoleException(DeviceCtrl.MakeDllRetCode(5006, 5001));
                        }
                    }
                    else if (AddressFamily.InterNetworkV6 != ipAddr.AddressFamily)
                    {
                        throw new AdminConsoleException(DeviceCtrl.MakeDllRetCode(5006, RetValErr.DA_INTER));
                    }

                    m_IPAddress = ipAddr;
                    strUIDTmp = null;

                    // A non-zero HTTPS port turns HTTPS on and overwrites the shared
                    // m_nHttpPortNo, so the session and both Logout calls use that port, and it
                    // stays in the field after success.
                    if (0 != httpsPortNo)
                    {
                        bHttps = true;
                        m_nHttpPortNo = httpsPortNo;
                    }

                    int nTmpHttpsPort_No = m_nHttpPortNo;

                    // Logs in with the stored admin credentials rather than parameters; on failure
                    // HTTPS is dropped, the saved port is restored in the field, and login is
                    // retried once over HTTP.
                    ret = DLogin(ipAddr, nTmpHttpsPort_No, m_strAdminUserName, m_strAdminPassword, ref strUIDTmp, bHttps);
                    if (false == DeviceCtrl.IsSuccess(ret))
                    {
                        bHttps = false;
                        m_nHttpPortNo = nOldHttpPort_No;
                        ret = DLogin(ipAddr, nOldHttpPort_No, m_strAdminUserName, m_strAdminPassword, ref strUIDTmp, bHttps);
                        if (false == DeviceCtrl.IsSuccess(ret))
                        {
                            throw new AdminConsoleException(ret);
                        }
                    }
                    // CreateHttpCtrl builds the client, and the timeouts are the fixed DeviceCtrl
                    // HTTP values.
                    tp_http = CreateHttpCtrl();
                    if (true == bHttps)
                    {
                        tp_http.HostAddressHttps = ConvertIp.ToString(ipAddr.GetAddressBytes());
                    }

                    tp_http.TimeoutSend = DeviceCtrl.HttpSendTimeout;
                    tp_http.TimeoutRecv = DeviceCtrl.HttpRecvTimeout;

                    {
                        file = new FileCtrl();
                        int nDllRet = -1;
                        // First download is the face export, requested with the session UID; any
                        // non-success HTTP status aborts the whole download, so the later files
                        // are not fetched.
                        result = tp_http.HttpGet($"/cgi-bin/facebinexport.cgi?UID={strUIDTmp:s}", StdProtocolCommon.ResponseTypes.ByteArray);
                        if (false == tp_http.IsSuccess(result.StatusCode))
                        {
                            throw new AdminConsoleException(DeviceCtrl.MakeDllRetCode(RetValErr.DA_CGI_NET, result.StatusCode));
                        }

                        strTmp = Path.GetFileNameWithoutExtension(winSaveFileName[0]);

                        // A body is saved only when present and labelled exactly
                        // application/octet-stream; otherwise the step is skipped silently and the
                        // method can still succeed.
                        if ((null != result.ResponseByteArray) && (result.ContentType == "application/octet-stream"))
                        {
                            strExt = string.Empty;
                            // The suffix depends on the fail-over state: with winSaveFileName[0] =
                            // "nx400set.bin", state 0 saves nx400set_face.nsb and any other state
                            // saves nx400set_face.bin, both in strWinSavePath.
                            if (0 == DeviceCtrl.DeviceCtrlFailOverState)
                            {
                                strExt = "_face.nsb";
                            }
                            else
                            {
                                strExt = "_face.bin";
                            }
                            nDllRet = file.Save(result.ResponseByteArray, Path.Combine(strWinSavePath, $"{strTmp:s}{strExt:s}"));
                            if (false == FileCtrl.IsSuccess(nDllRet))
                            {
                                throw new AdminConsoleException(DeviceCtrl.MakeDllRetCode(RetValErr.DA_CGI_NET, FileCtrl.GetDllErrDetail(nDllRet)));
                            }
                        }
                    }

                    {
                        file = new FileCtrl();
                        int nDllRet = -1;
                        // Second download is the setup file, with no UID in the URL, saved under
                        // the bare file name of winSaveFileName[0], so any folder in that entry
                        // gives way to strWinSavePath.
                        result = tp_http.HttpGet("/cgi-bin/setbindl.cgi", StdProtocolCommon.ResponseTypes.ByteArray);
                        if (false == tp_http.IsSuccess(result.StatusCode))
                        {
                            throw new AdminConsoleException(DeviceCtrl.MakeDllRetCode(RetValErr.DA_CGI_NET, result.StatusCode));
                        }

                        strTmp = Path.GetFileName(winSaveFileName[0]);

                        if ((null != result.ResponseByteArray) && (result.ContentType == "application/octet-stream"))
                        {
                            nDllRet = file.Save(result.ResponseByteArray, Path.Combine(strWinSavePath, strTmp));
                            if (false == FileCtrl.IsSuccess(nDllRet))
                            {
                                throw new AdminConsoleException(DeviceCtrl.MakeDllRetCode(RetValErr.DA_CGI_NET, FileCtrl.GetDllErrDetail(nDllRet)));
                            }
                        }
                    }

                    // The recording-group file is fetched only when winSaveFileName[1] is
                    // non-empty; the array must have at least two elements, and a shorter one ends
                    // in the general catch.
                    if (false == string.IsNullOrEmpty(winSaveFileName[1]))
                    {
                        file = new FileCtrl();
                        int nDllRet = -1;
                        result = tp_http.HttpGet("/cgi-bin/recgpdl.cgi", StdProtocolCommon.ResponseTypes.ByteArray);
                        if (false == tp_http.IsSuccess(result.StatusCode))
                        {
                            throw new AdminConsoleException(DeviceCtrl.MakeDllRetCode(RetValErr.DA_CGI_NET, result.StatusCode));
                        }

                        strTmp = Path.GetFileName(winSaveFileName[1]);

                        if ((null != result.ResponseByteArray) && (result.ContentType == "application/octet-stream"))
                        {
                            nDllRet = file.Save(result.ResponseByteArray, Path.Combine(strWinSavePath, strTmp));
                            if (false == FileCtrl.IsSuccess(nDllRet))
                            {
                                throw new AdminConsoleException(DeviceCtrl.MakeDllRetCode(RetValErr.DA_CGI_NET, FileCtrl.GetDllErrDetail(nDllRet)));
                            }
                        }
                    }

                    {
                        // Logout on success; its result is ignored, so a failed logout leaves the
                        // success code unchanged.
                        int nLogoutRet = Logout(m_IPAddress, m_nHttpPortNo, strUIDTmp, bHttps);
                    }
                    ret = DeviceCtrl.MakeDllRetCode(RetValErr.DA_SUCCESS, RetValErr.DA_SUCCESS);
                }
                catch (AdminConsoleException ex)
                {
                    // Device and validation errors keep their own code after logging; any other
                    // exception is logged and mapped to DA_UNKNOWN below.
                    acEx = ex;
                    SharedInstance.AppLog.WriteOld(acEx.ToString());
                    ret = acEx.ErrorCode;
                }
                catch (System.Exception ex)
                {
                    exRt = ex;
                    SharedInstance.AppLog.WriteOld(exRt.ToString());
                    ret = DeviceCtrl.MakeDllRetCode(5006, RetValErr.DA_UNKNOWN);
                }
                finally
                {
                    // Runs after every failure, including validation failures before any login,
                    // using whatever UID and port the local and fields hold at that point.
                    if (false == DeviceCtrl.IsSuccess(ret))
                    {
                        // Logout
                        int nLogoutRet = Logout(m_IPAddress, m_nHttpPortNo, strUIDTmp, bHttps);
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// Starts from the list built by base.CreateLogInformation, then appends this model's
        /// requests in order. Each entry pairs a fixed CGI URL and response type with the file name
        /// its response is stored under and the error class used when it fails.
        /// </summary>
        protected override void CreateCGILogInformation()
        {
            base.CreateLogInformation();

            // The four cv.cgi commands all name the same output file, Response.txt.
            m_LogInfoList.Add(new LogInfoHttp(LogInfoHttp.CGITypes.Fixed, $"/cgi-bin/cv.cgi?CMD=killallcv", StdProtocolCommon.ResponseTypes.ByteArray, "Response.txt", RetValErr.eErrClasses.ERROR_CAMCONTROL_CGILOG));
            m_LogInfoList.Add(new LogInfoHttp(LogInfoHttp.CGITypes.Fixed, $"/cgi-bin/cv.cgi?CMD=dmesg", StdProtocolCommon.ResponseTypes.ByteArray, "Response.txt", RetValErr.eErrClasses.ERROR_CAMCONTROL_CGILOG));
            m_LogInfoList.Add(new LogInfoHttp(LogInfoHttp.CGITypes.Fixed, $"/cgi-bin/cv.cgi?CMD=ps_al", StdProtocolCommon.ResponseTypes.ByteArray, "Response.txt", RetValErr.eErrClasses.ERROR_CAMCONTROL_CGILOG));
            m_LogInfoList.Add(new LogInfoHttp(LogInfoHttp.CGITypes.Fixed, $"/cgi-bin/cv.cgi?CMD=dump", StdProtocolCommon.ResponseTypes.ByteArray, "Response.txt", RetValErr.eErrClasses.ERROR_CAMCONTROL_CGILOG));
            // Each filesdl.cgi entry fetches a device path by its PATH key and stores it as that
            // key plus .bin.
            m_LogInfoList.Add(new LogInfoHttp(LogInfoHttp.CGITypes.Fixed, $"/cgi-bin/filesdl.cgi?PATH=mntPatchEtc_files", StdProtocolCommon.ResponseTypes.ByteArray, "mntPatchEtc_files.bin", RetValErr.eErrClasses.ERROR_CAMCONTROL_CGILOG));
            m_LogInfoList.Add(new LogInfoHttp(LogInfoHttp.CGITypes.Fixed, $"/cgi-bin/filesdl.cgi?PATH=mntPatchEtc_filesMaincore", StdProtocolCommon.ResponseTypes.ByteArray, "mntPatchEtc_filesMaincore.bin", RetValErr.eErrClasses.ERROR_CAMCONTROL_CGILOG));
            m_LogInfoList.Add(new LogInfoHttp(LogInfoHttp.CGITypes.Fixed, $"/cgi-bin/filesdl.cgi?PATH=mntPatchEtc_filesShmto", StdProtocolCommon.ResponseTypes.ByteArray, "mntPatchEtc_filesShmto.bin", RetValErr.eErrClasses.ERROR_CAMCONTROL_CGILOG));
            m_LogInfoList.Add(new LogInfoHttp(LogInfoHttp.CGITypes.Fixed, $"/cgi-bin/filesdl.cgi?PATH=mntPatchEtc_filesShmtoLog", StdProtocolCommon.ResponseTypes.ByteArray, "mntPatchEtc_filesShmtoLog.bin", RetValErr.eErrClasses.ERROR_CAMCONTROL_CGILOG));
            m_LogInfoList.Add(new LogInfoHttp(LogInfoHttp.CGITypes.Fixed, $"/cgi-bin/filesdl.cgi?PATH=mntSetup", StdProtocolCommon.ResponseTypes.ByteArray, "mntSetup.bin", RetValErr.eErrClasses.ERROR_CAMCONTROL_CGILOG));
            m_LogInfoList.Add(new LogInfoHttp(LogInfoHttp.CGITypes.Fixed, $"/cgi-bin/filesdl.cgi?PATH=varLog", StdProtocolCommon.ResponseTypes.ByteArray, "varLog.bin", RetValErr.eErrClasses.ERROR_CAMCONTROL_CGILOG));
            m_LogInfoList.Add(new LogInfoHttp(LogInfoHttp.CGITypes.Fixed, $"/cgi-bin/filesdl.cgi?PATH=tmpDecdata", StdProtocolCommon.ResponseTypes.ByteArray, "tmpDecdata.bin", RetValErr.eErrClasses.ERROR_CAMCONTROL_CGILOG));
            m_LogInfoList.Add(new LogInfoHttp(LogInfoHttp.CGITypes.Fixed, $"/cgi-bin/filesdl.cgi?PATH=tmp", StdProtocolCommon.ResponseTypes.ByteArray, "tmp.bin", RetValErr.eErrClasses.ERROR_CAMCONTROL_CGILOG));
            m_LogInfoList.Add(new LogInfoHttp(LogInfoHttp.CGITypes.Fixed, $"/cgi-bin/filesdl.cgi?PATH=tmpResults", StdProtocolCommon.ResponseTypes.ByteArray, "tmpResults.bin", RetValErr.eErrClasses.ERROR_CAMCONTROL_CGILOG));
            m_LogInfoList.Add(new LogInfoHttp(LogInfoHttp.CGITypes.Fixed, $"/cgi-bin/facealarmlogdl.cgi", StdProtocolCommon.ResponseTypes.ByteArray, "facealarmlog.csv", RetValErr.eErrClasses.ERROR_DET_CGI_FACEALARMLOG_DL));
            // The statistics window is fixed when the list is built, not when it is used: built at
            // 14:05:30, the start stamp ends in 140530 and the end stamp in 140540, a 10-second
            // span.
            var dt = DateTime.Now;
            var dtEnd = dt.AddSeconds(10);
            string strStart = dt.ToString("yyMMddHHmmss");
            string strEnd = dtEnd.ToString("yyMMddHHmmss");
            // In the interpolated string the doubled braces become a literal {0:s} after UID=, so
            // this URL still has to be formatted before it is requested; the response is saved as
            // the start stamp plus _statistics.csv.
            m_LogInfoList.Add(new LogInfoHttp(LogInfoHttp.CGITypes.Fixed, $"/cgi-bin/statistics_csvdl.cgi?UID={{0:s}}&BASECH=0&STARTTIME={strStart}&ENDTIME={strEnd}", StdProtocolCommon.ResponseTypes.String, $"{strStart}" + "_statistics.csv", RetValErr.eErrClasses.ERROR_CAMCONTROL_STATISTICS_DOWNLOAD));
            m_LogInfoList.Add(new LogInfoHttp(LogInfoHttp.CGITypes.Fixed, $"/cgi-bin/as_getinfo.cgi?FILE=2", StdProtocolCommon.ResponseTypes.ByteArray, "as_getinfo.html", RetValErr.eErrClasses.ERROR_CAMCONTROL_ASGETINFO_DOWNLOAD));
            m_LogInfoList.Add(new LogInfoHttp(LogInfoHttp.CGITypes.Fixed, $"/cgi-bin/recordedtime.cgi", StdProtocolCommon.ResponseTypes.ByteArray, "recordedtime.html", RetValErr.eErrClasses.ERROR_CAMCONTROL_RECORDEDTIME_DOWNLOAD));
            // The value from CreateRandString(6) is passed as TEMP in the version.html request,
            // while the response is still saved locally as version.html.
            string tempVerHtmlFilename = StdProtocolCommon.CreateRandString(6);
            m_LogInfoList.Add(new LogInfoHttp(LogInfoHttp.CGITypes.Fixed, $"/cgi-bin/hdrctl.cgi?UID={{0:s}}&HTML=version.html&TEMP={tempVerHtmlFilename}", StdProtocolCommon.ResponseTypes.ByteArray, "version.html", RetValErr.eErrClasses.ERROR_CAMCONTROL_VERSIONHTML_DOWNLOAD));

        }
    }
}
