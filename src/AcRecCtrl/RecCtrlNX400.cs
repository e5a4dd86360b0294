/*
 * Controls one recorder model over HTTP: it runs firmware updates in up to three stages (OS,
 * system, extend), downloads and converts the setup property files, reloads setup data through CGI
 * calls, and reads the firmware version from a device page. UpdateFirmware assigns the shared
 * ProtocolHttp field rh before the system stage, and CreateVersionUpInformationForSystem reads
 * update.cgi through that field, so the system stage depends on that earlier assignment. The
 * firmware and download methods throw AdminConsoleException internally to reach a single catch,
 * and return a packed code from DeviceCtrl.MakeDllRetCode instead of letting the exception escape.
 * Overridden properties and methods set fixed FTP behaviour, the reboot wait and the log list for
 * this model on top of RecCtrl.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Runtime.InteropServices;
using Lorvolin.Bus.AdminConsole.AcCommon;
using Lorvolin.Bus.AdminConsole.AcFileIO;
using Lorvolin.Bus.AdminConsole.AcForms;
using Lorvolin.Bus.AdminConsole.AcProtocol;
using Lorvolin.Bus.AdminConsole.AcRecCamCtrl;

namespace Lorvolin.Bus.AdminConsole.AcRecCtrl
{
    /// <summary>
    /// Specialization of RecCtrl whose overrides give this model its FTP settings, firmware steps,
    /// reboot wait, version parsing and extra log entry.
    /// </summary>
    public class RecCtrlNX400: RecCtrl
    {

        #region protected_Enum
        /// <summary>
        /// Positions in the object array that ReloadSetupFile receives: index 0 holds the UID
        /// string and index 1 the bool passed to GetLoadCgiText; Max is the count, 2.
        /// </summary>
        protected enum eReloadParm : int
        {
            UID = 0,
            ReloadFullFlag,

            Max
        }

        /// <summary>
        /// Values of the SETUPSTAT keyword in the setup.cgi reply: ReloadSetupFile proceeds only on
        /// 0, maps 1 and 2 to their own reload error details, and maps any other value to
        /// UnknownReason.
        /// </summary>
        protected enum eSetupStat : int
        {
            OK = 0,
            NoPermit,
            LoginedAnotherUser
        }

        protected enum eSize
        {
            Dummy = 0,
            RandStrLen = 6
        }
        #endregion

        #region protected_Property
        /// <summary>
        /// Fixed at true for this model; MarshalAs U1 marshals the returned bool as a single byte.
        /// </summary>
        protected override bool NeedOpenFtpPort
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                return true;
            }
        }

        public override int WaitTimeExecuteAfterOpenFtpPort
        {
            get
            {
                return 2000;
            }
        }

        /// <summary>
        /// Runs up to three stages in a fixed order, OS, then system, then extend, and skips any
        /// stage whose file name is null or empty. A stage starts only if the earlier ones
        /// succeeded, because any failure throws to the catch. Returns a packed code. getInfo is
        /// passed by reference and is refreshed from the device before the extend stage, so the
        /// caller sees the newer info.
        /// </summary>
        public override int UpdateFirmware(IPAddress iPAddr, int httpPortNo, string userName, string password,
            string fileNameSystem, string fileNameOS, string fileNameExtend, string modelName, ref DeviceCtrl.StGetInfo getInfo, [MarshalAs(UnmanagedType.U1)] bool bHttps)
        {

            int nRetCode;
            int uiVerMajor, uiVerMinor;
            VersionUpFile verInfo;
            GZipFileControl gzipFile = null;
            bool isValid;

            nRetCode = 0;
            uiVerMajor = 0;
            uiVerMinor = 0;
            verInfo = new VersionUpFile();

            try
            {
                // Sets the shared rh field. CreateVersionUpInformationForSystem, reached through
                // UpdateFirmwareSystem, returns NotExistsCookieFW while rh is null, so this
                // assignment must come before the system stage.
                rh = new ProtocolHttp(iPAddr, httpPortNo, userName, password);

                if (bHttps == true)
                {
                    rh.HostAddressHttps = ConvertIp.ToString(iPAddr.GetAddressBytes());
                }

                // The version from the info the caller passed is used for the OS and system
                // checks; the extend check splits the version again after a fresh read.
                verInfo.SplitVersion(getInfo.ver, ref uiVerMajor, ref uiVerMinor);

                // The system and extend pair is checked before any upload, so an unsupported
                // combination fails without sending anything to the device.
                if (false == string.IsNullOrEmpty(fileNameSystem) && false == string.IsNullOrEmpty(fileNameExtend))
                {
                    if (false == IsSupportVersionUp(VersionUpKinds.VerUpExtend, fileNameSystem, fileNameExtend))
                    {
                        throw new AdminConsoleException
                            (DeviceCtrl.MakeDllRetCode((int)AcCommon.RetValErr.eErrClasses.NX400ex,
                            (int)AcCommon.RetValErr.eErrDetailNX400ex.UnsupportedCoexistence));
                    }
                }

                // OS stage: the file must exist and suit the current version before
                // UpdateFirmwareOS is called; a failed upload code is rethrown unchanged.
                if (!string.IsNullOrEmpty(fileNameOS))
                {
                    if (false == File.Exists(fileNameOS))
                    {
                        throw new AdminConsoleException
                            (DeviceCtrl.MakeDllRetCode((int)AcCommon.RetValErr.eErrClasses.NX400ex,
                            (int)AcCommon.RetValErr.eErrDetailNX400ex.NotExistsFileOS));
                    }

                    isValid = IsSupportVersionUp(VersionUpKinds.VerUpOS, uiVerMajor, uiVerMinor, fileNameOS);
                    if (false == isValid)
                    {
                        throw new AdminConsoleException
                            (DeviceCtrl.MakeDllRetCode((int)AcCommon.RetValErr.eErrClasses.NX400ex,
                            (int)AcCommon.RetValErr.eErrDetailNX400ex.UpdaterVerNotMatch));
                    }

                    nRetCode = UpdateFirmwareOS(iPAddr, httpPortNo, userName, password, fileNameOS);
                    if (DeviceCtrl.IsSuccess(nRetCode) == false)
                    {
                        throw new AdminConsoleException(nRetCode);
                    }
                }

                // System stage: it runs after the OS stage and reaches the device through
                // UpdateFirmwareSystem, which relies on rh set above.
                if (false == string.IsNullOrEmpty(fileNameSystem))
                {
                    if (false == File.Exists(fileNameSystem))
                    {
                        throw new AdminConsoleException
                            (DeviceCtrl.MakeDllRetCode((int)AcCommon.RetValErr.eErrClasses.NX400ex,
                            (int)AcCommon.RetValErr.eErrDetailNX400ex.NotExistsFileSystem));
                    }

                    isValid = IsSupportVersionUp(VersionUpKinds.VerUpSystem, uiVerMajor, uiVerMinor, fileNameSystem);
                    if (false == isValid)
                    {
                        throw new AdminConsoleException
                            (DeviceCtrl.MakeDllRetCode((int)AcCommon.RetValErr.eErrClasses.NX400ex,
                            (int)AcCommon.RetValErr.eErrDetailNX400ex.SystemVerNotMatch));
                    }

                    nRetCode = UpdateFirmwareSystem(iPAddr, httpPortNo, userName, password, fileNameSystem, bHttps);
                    if (DeviceCtrl.IsSuccess(nRetCode) == false)
                    {
                        throw new AdminConsoleException(nRetCode);
                    }
                }

                if (false == string.IsNullOrEmpty(fileNameExtend))
                {
                    if (false == File.Exists(fileNameExtend))
                    {
                        throw new AdminConsoleException
                            (DeviceCtrl.MakeDllRetCode((int)AcCommon.RetValErr.eErrClasses.NX400ex,
                            (int)AcCommon.RetValErr.eErrDetailNX400ex.NotExistsFileExtend));
                    }

                    // Device info is read again with a 60000 timeout, so the extend version check
                    // uses what the device reports after any OS or system update above. A failure
                    // is reported under the FWUpFile class and keeps the detail from GetInfo.
                    nRetCode = DeviceCtrl.GetInfo(SystemAdmin.eSaDeviceKinds.Recorder, iPAddr, httpPortNo, userName, password, 60000, 0, 0, modelName, ref getInfo, bHttps);
                    if (DeviceCtrl.IsSuccess(nRetCode) == false)
                    {
                        throw new AdminConsoleException
                            (DeviceCtrl.MakeDllRetCode(
                            (int)AcCommon.RetValErr.eErrClasses.FWUpFile,
                            DeviceCtrl.GetDllErrDetail(nRetCode)));
                    }

                    verInfo.SplitVersion(getInfo.ver, ref uiVerMajor, ref uiVerMinor);
                    isValid = IsSupportVersionUp(VersionUpKinds.VerUpExtend, uiVerMajor, uiVerMinor, fileNameExtend);
                    if (false == isValid)
                    {
                        throw new AdminConsoleException
                            (DeviceCtrl.MakeDllRetCode((int)AcCommon.RetValErr.eErrClasses.NX400ex,
                            (int)AcCommon.RetValErr.eErrDetailNX400ex.UnsupportedVersionUp));
                    }

                    nRetCode = UpdateFirmwareExtend(iPAddr, httpPortNo, userName, password, fileNameExtend);
                    if (DeviceCtrl.IsSuccess(nRetCode) == false)
                    {
                        throw new AdminConsoleException(nRetCode);
                    }
                }

                // Reached only when every requested stage succeeded or no stage was requested, and
                // gives the success code.
                nRetCode = DeviceCtrl.MakeDllRetCode(
                            (int)AcCommon.RetValErr.eErrClasses.Success,
                            (int)AcCommon.RetValErr.eErrDetail.Success);
            }
            catch (AdminConsoleException acExp)
            {
                // Typed errors carry their packed code directly; the log line is written only when
                // AppLog exists.
                nRetCode = acExp.ErrorCode;

                if (null != SharedInstance.AppLog)
                {
                    SharedInstance.AppLog.WriteOld(acExp.ToString());
                }
            }
            catch (Exception exp)
            {
                // Any other exception becomes a generic firmware-update error under the NX400ex
                // class.
                nRetCode = DeviceCtrl.MakeDllRetCode(
                            (int)AcCommon.RetValErr.eErrClasses.NX400ex,
                            (int)AcCommon.RetValErr.eErrDetailFWup.UnknownErrorFwup);

                if (null != SharedInstance.AppLog)
                {
                    SharedInstance.AppLog.WriteOld(exp.ToString());
                }
            }
            finally
            {
                if (null != gzipFile)
                {
                    gzipFile.Close();
                }
            }
            return nRetCode;
        }
        #endregion
        #region public_Constructor
        /// <summary>
        /// Appends a UID placeholder to the DocumentTime and Work CGI names in the table inherited
        /// from RecCtrl, so formatting those names takes the UID as argument {0}. If that step
        /// throws, the finally block calls Dispose(true) before the exception leaves the
        /// constructor.
        /// </summary>
        public RecCtrlNX400() : base()
        {
            bool ret = false;
            try
            {
                m_CgiNameTable[(int)LogInfoHttp.CGITypes.DocumentTime] = m_CgiNameTable[(int)LogInfoHttp.CGITypes.DocumentTime] + "&UID={0}";
                m_CgiNameTable[(int)LogInfoHttp.CGITypes.Work] = m_CgiNameTable[(int)LogInfoHttp.CGITypes.Work] + "&UID={0}";

                ret = true;
            }
            finally
            {
                if (false == ret)
                {
                    Dispose(true);
                }
            }
        }
        #endregion
        /// <summary>
        /// Fixed at true for this model.
        /// </summary>
        protected override bool UseStaticFtpPortOpenUID
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                return true;
            }
        }

        #region public_Method
        /// <summary>
        /// プロパティをダウンロードする。
        /// </summary>
        public override int DownloadProperty(IPAddress iPAddr, int httpPortNo, int ftpPortNo, string userName, string password,
            string rootSavePath, string modelName, ref string fileName, ref DeviceCtrl.StGetInfo getInfo, [MarshalAs(UnmanagedType.U1)] bool bHttps, int httpsPortNo)
        {
            // Downloads the setup file and its group file in one call, then converts the setup
            // file to text. Returns a packed code: download failures keep their own code, and any
            // other exception is reported as a binary-conversion failure.
            int retCode;
            string[] fileNameArr;
            string logFileName = null;
            AdminConsoleException acExp = null;
            BinaryConvert bcConvert = null;
            string strSrcFilePath = null;
            string strOutPutDir = null;
            Exception bcExp = null;

            try
            {
                // 認証に必要な情報を覚えておく
                m_strAdminUserName = userName;
                m_strAdminPassword = password;
                m_nFtpPortNo = ftpPortNo;
                m_nHttpPortNo = httpPortNo;

                logFileName = string.Empty;
                // The setup file extension depends on failover state, .nsb when DeviceCtrl reports
                // NotActive and .bin otherwise; the group file always ends in .grp.
                if (DeviceCtrl.DeviceCtrlFailOverState == (int)DeviceCtrl.FailOverState.NotActive)
                {
                    logFileName = "{0:s}_{1:s}_v{2:s}.nsb";
                }
                else
                {
                    logFileName = "{0:s}_{1:s}_v{2:s}.bin";
                }
                // The name joins the device name, the dotted IP text and the version; for example,
                // name A and version 1.0 give A_<ip>_v1.0.nsb. It is written to the ref parameter
                // before the download, so the caller has it even when the download fails.
                fileName = string.Format(null, logFileName, getInfo.name, ConvertIp.ToString(iPAddr.GetAddressBytes()), getInfo.ver);

                string strGrpLogFileName = string.Format(null, "{0:s}_{1:s}_v{2:s}.grp", getInfo.name, ConvertIp.ToString(iPAddr.GetAddressBytes()), getInfo.ver);

                // Element 0 is the setup file, which is the one converted below; element 1 is the
                // group file.
                fileNameArr = new string[2];
                fileNameArr[0] = fileName;
                fileNameArr[1] = strGrpLogFileName;
                retCode = DownloadSetupFile_Https(iPAddr, rootSavePath, fileNameArr, bHttps, getInfo.cgiLogDownload, httpsPortNo);

                if (DeviceCtrl.IsSuccess(retCode) == false)
                {
                    throw new AdminConsoleException(retCode);
                }

                //プロパティのバイナリコンバート処理
                bcConvert = new BinaryConvert();
                // Conversion reads the downloaded setup file from rootSavePath and writes text
                // into its ViewingData subfolder, asking for all information kinds; the
                // converter's result message becomes the return code.
                strSrcFilePath = Path.Combine(rootSavePath, fileName);
                strOutPutDir = Path.Combine(rootSavePath, "ViewingData");
                int maxinfo = (int)BinaryConvert.Information.AllInfo;
                bcConvert.BinaryConvertText(strSrcFilePath, strOutPutDir, maxinfo, -1);
                retCode = DeviceCtrl.BinaryConvertResultChange(bcConvert.ResultMessage);
            }
            catch (AdminConsoleException exp1)
            {
                acExp = exp1;
                System.Diagnostics.Debug.WriteLine(acExp.ToString());
                retCode = acExp.ErrorCode;
            }
            catch (Exception exp2)
            {
                // Any exception that is not typed, whether from the download call or from the
                // converter, is reported as FailedBinaryConvert under the ALGLib class.
                bcExp = exp2;
                System.Diagnostics.Debug.WriteLine(bcExp.ToString());
                retCode = DeviceCtrl.MakeDllRetCode(
                            (int)AcCommon.RetValErr.eErrClasses.ALGLib,
                            (int)AcCommon.RetValErr.eErrDetailALGLib.FailedBinaryConvert);
            }

            return retCode;
        }
        #endregion
        #region protected_Method
        /// <summary>
        /// システムのバージョンアップ情報を作成する。
        /// </summary>
        /// <returns>処理結果コードを返します。</returns>
        protected virtual int CreateVersionUpInformationForSystem(
            string strUserName, string strPassword, string strFirmDataFile, ref string verUpCgiName,
            ref List<HttpContent> httpContents, IPAddress iPAddr, [MarshalAs(UnmanagedType.U1)] bool bHttps)
        {
            // Reads the update page through the shared rh, takes the value of the KEY field,
            // encodes the password with it, and fills verUpCgiName and httpContents for the
            // multipart upload. rh must be set first, as UpdateFirmware does; while it is null the
            // method returns NotExistsCookieFW.
            if (null == rh)
            {
                return DeviceCtrl.MakeDllRetCode(
                                (int)AcCommon.RetValErr.eErrClasses.NX400ex,
                                (int)AcCommon.RetValErr.eErrDetailFWup.NotExistsCookieFW);
            }
            // For HTTPS, the host address is set on rh again before the request.
            if (bHttps == true)
            {
                rh.HostAddressHttps = ConvertIp.ToString(iPAddr.GetAddressBytes());
            }
            WebResult webRes = rh.HttpGet("/cgi-bin/update.cgi", StdProtocolCommon.ResponseTypes.StreamOrString);
            // An HTTP failure status is returned as the detail under the NX400ex class.
            if (false == rh.IsSuccess(webRes.StatusCode))
            {
                return DeviceCtrl.MakeDllRetCode(
                                (int)AcCommon.RetValErr.eErrClasses.NX400ex,
                                webRes.StatusCode);
            }
            if (true == string.IsNullOrEmpty(webRes.ResponseString))
            {
                return DeviceCtrl.MakeDllRetCode(
                                (int)AcCommon.RetValErr.eErrClasses.NX400ex,
                                (int)AcCommon.RetValErr.eErrDetailFWup.ResponseStringEmpty);
            }

            string strRandamString = string.Empty;

            // Searches for the KEY field without regard to case; only a match after the first
            // character leads to key parsing, and otherwise the fallback key below is used.
            int nIdxKey = webRes.ResponseString.IndexOf("name=\"KEY", StringComparison.CurrentCultureIgnoreCase);
            if (0 < nIdxKey)
            {
                // The line holding the field ends at the nearest CR or LF after the match; for
                // example, LF at 80 and CR at 79 give an end of 79. With no break after the match,
                // the end is the last index.
                int nIdxLF = webRes.ResponseString.IndexOf("\n", nIdxKey, StringComparison.CurrentCultureIgnoreCase);
                int nIdxCR = webRes.ResponseString.IndexOf("\r", nIdxKey, StringComparison.CurrentCultureIgnoreCase);
                int idx_end;
                if ((nIdxLF < 0) && (nIdxCR < 0))
                {
                    idx_end = webRes.ResponseString.Length - 1;
                }
                else
                {
                    idx_end = ((nIdxCR < 0) || ((0 <= nIdxLF) && (nIdxLF < nIdxCR))) ? nIdxLF : nIdxCR;
                }
                if (0 >= idx_end)
                {
                    return DeviceCtrl.MakeDllRetCode(
                                    (int)AcCommon.RetValErr.eErrClasses.NX400ex,
                                    (int)AcCommon.RetValErr.eErrDetailFWup.ResponseStringEmpty);
                }

                int idx_start;
                // The line starts at the later of the last LF or CR at or before the match, or at
                // 0 if there is none; the break character stays at the front of strKeyTag.
                int nIdxLF_bef = webRes.ResponseString.LastIndexOf("\n", nIdxKey, StringComparison.CurrentCultureIgnoreCase);
                int nIdxCR_bef = webRes.ResponseString.LastIndexOf("\r", nIdxKey, StringComparison.CurrentCultureIgnoreCase);
                if ((nIdxLF_bef < 0) && (nIdxCR_bef < 0))
                {
                    idx_start = 0;
                }
                else
                {
                    idx_start = (nIdxLF_bef < nIdxCR_bef) ? nIdxCR_bef : nIdxLF_bef;
                }

                string strKeyTag = webRes.ResponseString.Substring(idx_start, (idx_end - idx_start));
                string strSearchValue = "value=\"";
                // The key is the text between value=" and the next double quote inside that line;
                // if either is not found, the key stays empty.
                int nStartValue = strKeyTag.IndexOf(strSearchValue, StringComparison.CurrentCultureIgnoreCase);
                if (0 < nStartValue)
                {
                    nStartValue = strSearchValue.Length + nStartValue;
                    int nIdxEndKeyValue = strKeyTag.IndexOf("\"", nStartValue);
                    if (0 < nIdxEndKeyValue)
                    {
                        strRandamString = strKeyTag.Substring(nStartValue, (nIdxEndKeyValue - nStartValue));
                    }
                }
            }

            // An empty key falls back to a fixed string, so the encoding below always has at least
            // one key character.
            if (true == string.IsNullOrEmpty(strRandamString))
            {
                strRandamString = "KeYc0dE";
            }

            // Each password character is XORed with the key character at the same position, the
            // key repeating when shorter, and appended as upper-case hex of at least two digits.
            // Example: key AB and password abc give 0x61^0x41=20, 0x62^0x42=20 and 0x63^0x41=22,
            // so PASS is 202022. An empty password yields an empty string.
            int nInLen = strRandamString.Length;
            int nPosIn = 0;
            int nKeyNum;
            char strStr;
            int nPosOut = 0;
            string strOutEncPass = string.Empty;

            for (nPosOut = 0; nPosOut < strPassword.Length; nPosOut++)
            {
                strStr = strPassword[nPosOut];
                nKeyNum = ((int)strRandamString[nPosIn] ^ (int)strStr);
                nPosIn = nPosIn + 1;
                strOutEncPass = strOutEncPass + string.Format("{0:X2}", nKeyNum);

                nPosIn = (nPosIn < nInLen) ? nPosIn : 0;
            }
            // Path that UpdateFirmwareSystem posts the file to.
            verUpCgiName = "/update.cgi";

            // Form fields in order: AUTH, USER, a masked PASSVIEW, the encoded PASS, a file part
            // named with the file's base name, and HTML set to INIT; the file's contents are not
            // read here.
            httpContents = new List<HttpContent>();
            string strTmp;

            strTmp = "AUTH";
            httpContents.Add(new HttpContent(ProtocolHttp.ContentType.STRING, strTmp, strTmp, ProtocolHttp.EncryptType.NONE));

            httpContents.Add(new HttpContent(ProtocolHttp.ContentType.STRING, "USER", strUserName, ProtocolHttp.EncryptType.NONE));
            httpContents.Add(new HttpContent(ProtocolHttp.ContentType.STRING, "PASSVIEW", "****************", ProtocolHttp.EncryptType.NONE));
            httpContents.Add(new HttpContent(ProtocolHttp.ContentType.STRING, "PASS", strOutEncPass, ProtocolHttp.EncryptType.NONE));
            httpContents.Add(new HttpContent(ProtocolHttp.ContentType.FILE, "FILE", Path.GetFileName(strFirmDataFile), ProtocolHttp.EncryptType.NONE));
            httpContents.Add(new HttpContent(ProtocolHttp.ContentType.STRING, "HTML", "INIT", ProtocolHttp.EncryptType.NONE));

            return DeviceCtrl.MakeDllRetCode(
                            (int)AcCommon.RetValErr.eErrClasses.Success,
                            (int)AcCommon.RetValErr.eErrDetail.Success);
        }

        /// <summary>
        /// ファームウェアのアップデートを行う
        /// </summary>
        protected virtual int UpdateFirmwareSystem(IPAddress iPAddr, int nHttpPortNo,
            string strUserName, string strPassword, string systemVersionUpFileName, [MarshalAs(UnmanagedType.U1)] bool bHttps)
        {
            // Validates the system file's format, builds the form through
            // CreateVersionUpInformationForSystem, posts the file on a new ProtocolHttp, and
            // accepts only a reply that contains the success text. Every failure is caught and
            // returned as a packed code.
            int retCode;

            try
            {
                ResultCheckFirmwareFileName checkResut = null;
                VersionUpFile verInfo = new VersionUpFile(systemVersionUpFileName);
                retCode = verInfo.CheckValidFormatVersionUpFile(VersionUpFile.VersionUpFileType.System, ref checkResut);
                if (false == verInfo.IsSuccess(retCode))
                {
                    throw new AdminConsoleException(
                                    DeviceCtrl.MakeDllRetCode(DeviceCtrl.GetDllErrClass(retCode),
                                                DeviceCtrl.GetDllErrDetail(retCode)));
                }
                // The send timeout comes from CalculateVersionUpSendTimeout for this file.
                int nTimeout = CalculateVersionUpSendTimeout(systemVersionUpFileName);
                WebResult webRes;
                ProtocolHttp http_obj = new ProtocolHttp(iPAddr, nHttpPortNo, strUserName, strPassword);
                if (bHttps == true)
                {
                    http_obj.HostAddressHttps = ConvertIp.ToString(iPAddr.GetAddressBytes());
                }

                http_obj.TimeoutSend = nTimeout;

                // 受信タイムアウトにも同じデータ送信タイムアウト時間を設定しておく
                http_obj.TimeoutRecv = http_obj.TimeoutSend;

                http_obj.RetryCnt = 10;
                http_obj.RetryInterval = 30000;
                string sIpv4Addr = ConvertIp.ToString(iPAddr.GetAddressBytes());
                SharedInstance.AppLog.WriteOldDebug(string.Format("IP:{0} Now Sending... new firmware data! Send timeout:{1}", sIpv4Addr, nTimeout));

                List<HttpContent> httpContents = null;
                string verUpCgiName = string.Empty;
                // Errors from building the form are re-tagged with the NX400_FWUP_INFO class,
                // keeping only their detail.
                retCode = CreateVersionUpInformationForSystem(strUserName, strPassword, systemVersionUpFileName, ref verUpCgiName, ref httpContents
                    , iPAddr, bHttps);
                if (DeviceCtrl.IsSuccess(retCode) == false)
                {
                    throw new AdminConsoleException(
                            DeviceCtrl.MakeDllRetCode((int)AcCommon.RetValErr.eErrClasses.NX400_FWUP_INFO,
                                        DeviceCtrl.GetDllErrDetail(retCode)));
                }

                // The file is posted as multipart form data to the path chosen above, together
                // with the built fields.
                webRes = http_obj.HttpPostFileDirect(verUpCgiName, new ReadOnlyCollection<HttpContent>(httpContents),
                    systemVersionUpFileName, StdProtocolCommon.ResponseTypes.StreamOrString, false, ProtocolHttp.PostType.MULTIPART_FORMDATA, null);
                // A non-success HTTP status becomes the detail under the NX400_FWUP_SEND class.
                if (false == http_obj.IsSuccess(webRes.StatusCode))
                {
                    SharedInstance.AppLog.WriteOld(string.Format(null, "Error : Update Firmware. ip:{0:s} HttpState:{1:d}",
                                ConvertIp.ToString(iPAddr.GetAddressBytes()), webRes.StatusCode));

                    throw new AdminConsoleException(
                                    DeviceCtrl.MakeDllRetCode(
                                        (int)AcCommon.RetValErr.eErrClasses.NX400_FWUP_SEND,
                                        webRes.StatusCode));
                }

                // HTTP success alone is not enough, because the reply body must contain the
                // success text. Otherwise the body is logged; an Authorization error text found
                // after index 0 maps to detail 401, and anything else maps to MismatchResponseFW.
                if (false == IsSuccessVersionUpSystemSoftware(webRes.ResponseString))
                {

                    SharedInstance.AppLog.WriteOld(string.Format(null, "Error : Update Firmware. ip:{0:s} Please check the sent http contents."
                                , ConvertIp.ToString(iPAddr.GetAddressBytes())));
                    SharedInstance.AppLog.WriteOld(webRes.ResponseString);

                    if (0 < webRes.ResponseString.IndexOf("Authorization error"))
                    {
                        throw new AdminConsoleException(
                                        DeviceCtrl.MakeDllRetCode(
                                            (int)AcCommon.RetValErr.eErrClasses.NX400_FWUP_RESULT,
                                            401));
                    }

                    throw new AdminConsoleException(
                                    DeviceCtrl.MakeDllRetCode(
                                        (int)AcCommon.RetValErr.eErrClasses.NX400_FWUP_RESULT,
                                        (int)AcCommon.RetValErr.eErrDetailFWup.MismatchResponseFW));
                }

                SharedInstance.AppLog.WriteOldDebug(string.Format(
                            "IP:{0} Completed sending firmware. Waiting for reboot recorder... ret:={1}", sIpv4Addr, webRes.StatusCode));

                retCode = DeviceCtrl.MakeDllRetCode(
                            (int)AcCommon.RetValErr.eErrClasses.Success,
                            (int)AcCommon.RetValErr.eErrDetail.Success);
            }
            catch (AdminConsoleException acExp)
            {
                // Same mapping as UpdateFirmware: typed errors keep their code, and any other
                // exception becomes Unknown under the NX400ex class.
                retCode = acExp.ErrorCode;
                Debug.WriteLine("Error : Update firmware! " + acExp.ToString());

                if (null != SharedInstance.AppLog)
                {
                    SharedInstance.AppLog.WriteOld(acExp.ToString());
                }
            }
            catch (Exception exp)
            {
                retCode = DeviceCtrl.MakeDllRetCode(
                            (int)AcCommon.RetValErr.eErrClasses.NX400ex,
                            (int)AcCommon.RetValErr.eErrDetail.Unknown);

                Debug.WriteLine("Error : Update firmware! " + exp.ToString());

                if (null != SharedInstance.AppLog)
                {
                    SharedInstance.AppLog.WriteOld(exp.ToString());
                }
            }
            return retCode;
        }

        /// <summary>
        /// システムソフトウェアのバージョンアップが成功しているかどうかを判定する
        /// </summary>
        /// <param name="strHttpRes">http cgi response</param>
        /// <returns>true:success false:失敗</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        protected override bool IsSuccessVersionUpSystemSoftware(string strHttpRes)
        {
            // True only when the reply contains Write success. anywhere; a null or empty reply is
            // false.
            if (true == string.IsNullOrEmpty(strHttpRes))
            {
                return false;
            }

            int nRet;
            nRet = (0 <= strHttpRes.IndexOf("Write success.")) ? 1 : 0;

            return (0 != nRet);
        }

        /// <summary>
        /// 再起動待ちの処理を行う
        /// </summary>
        protected override int WaitForReboot()
        {
            // Blocks the calling thread for 300000 ms, which is five minutes, and then reports
            // success without checking the device.
            System.Threading.Thread.Sleep(300000);
            return DeviceCtrl.MakeDllRetCode((int)RetValErr.eErrClasses.Success, (int)RetValErr.eErrDetail.Success);
        }

        /// <summary>
        /// 機器から現在のファームウェアバージョンを取得して設定する
        /// </summary>
        /// <param name="firmwareVersion">OUT:ファームウェアバージョン</param>
        /// <returns>true:取得・設定成功 false:取得・設定失敗</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        protected override bool GetCurrentFirmwareSystemVersion(string httpCgiResponse, ref string firmwareVersion)
        {
            // Takes the text of the first cell2 table cell after PROGRAM Ver. and normalizes it.
            // Returns false and leaves firmwareVersion unchanged when the response is null or
            // empty or any marker is missing.
            if (true == String.IsNullOrEmpty(httpCgiResponse))
            {
                return false;
            }

            int nIndex;
            int nStart;
            string strKeyTag = "PROGRAM Ver.";
            nIndex = httpCgiResponse.IndexOf(strKeyTag);
            if (0 > nIndex)
            {
                return false;
            }

            nStart = strKeyTag.Length + nIndex;

            strKeyTag = "<td class=\"cell2\">";
            nIndex = httpCgiResponse.IndexOf(strKeyTag, nStart);
            if (0 > nIndex)
            {
                return false;
            }

            int nEnd;
            nStart = strKeyTag.Length + nIndex;

            strKeyTag = "</td>";
            nIndex = httpCgiResponse.IndexOf(strKeyTag, nStart);
            if (0 > nIndex)
            {
                return false;
            }

            string strTmp;
            nEnd = nIndex;
            // Example: a cell holding a newline, V1.20/03 and a space becomes 1.20/03 once Ver, V,
            // LF and CR are removed and the text is trimmed, then 1.20_03 once slashes become
            // underscores. Every V is removed, not only a leading one.
            strTmp = httpCgiResponse.Substring(nStart, (nEnd - nStart));

            firmwareVersion = strTmp;

            firmwareVersion = firmwareVersion.Replace("Ver", "");

            string strTmp2, strTmp3, strTmp4, strTmp5, returnStr;
            strTmp2 = firmwareVersion.Replace("V", "");

            firmwareVersion = strTmp2;
            strTmp3 = strTmp2.Replace("\n", "");

            firmwareVersion = strTmp3;
            strTmp4 = strTmp3.Replace("\r", "");

            firmwareVersion = strTmp4;
            strTmp5 = strTmp4.Trim();

            firmwareVersion = strTmp5;

            returnStr = strTmp5.Replace('/', '_');

            firmwareVersion = returnStr;

            return true;
        }

        /// <summary>
        /// 機器から取得するログファイルの相対パスを設定する
        /// </summary>
        protected override void CreateLogInformation()
        {
            // Keeps the base list and adds the operation log page, whose path carries a {0:s} UID
            // placeholder; its result is saved as as_opelog.html and its errors use the NX400_LOG
            // class.
            base.CreateLogInformation();

            m_LogInfoList.Add(new LogInfoHttp(LogInfoHttp.CGITypes.Fixed,
                                                "/cgi-bin/loglist.cgi?UID={0:s}&KIND=NW&HTML=as_opelog.html",
                                                StdProtocolCommon.ResponseTypes.StreamOrString, "as_opelog.html", RetValErr.eErrClasses.NX400_LOG));
        }

        /// <summary>
        /// Runs two GETs: setup.cgi with the UID to enter setup, then the load CGI from
        /// GetLoadCgiText. params must be an object array with the UID string at index 0 and the
        /// bool at index 1, matching eReloadParm, or the casts throw. Returns a packed code and
        /// catches no exceptions.
        /// </summary>
        protected int ReloadSetupFile(int nIPv4Addr, int nHttpPortNo, string strAdminUesr, string strAdminPass, Object @params, [MarshalAs(UnmanagedType.U1)] bool bHttps)
        {
            int nHttpStatus;
            int nRetStatus;
            ProtocolHttp http_obj;
            string keyWord;
            int httpState;
            string strResponseData;
            Object[] objs = (Object[])@params;
            keyWord = (string)objs[0];
            bool alarmList = (bool)objs[1];

            // The address is rebuilt from the int IPv4 value, and the send timeout comes from
            // HttpTimeoutSend.
            http_obj = new ProtocolHttp(new IPAddress(Network.IntIPv4AddrToByteArry(nIPv4Addr)), nHttpPortNo, strAdminUesr, strAdminPass, HttpTimeoutSend);
            if (bHttps == true)
            {
                http_obj.HostAddressHttps = ConvertIp.ToString(Network.IntIPv4AddrToByteArry(nIPv4Addr));
            }

            string strCgiTxt;
            nHttpStatus = 0;
            strCgiTxt = string.Empty;
            strResponseData = string.Empty;

            strCgiTxt = string.Format(null, "/cgi-bin/setup.cgi?UID={0:s}", keyWord);

            nRetStatus = http_obj.HttpGet(strCgiTxt, out nHttpStatus, out strResponseData);
            // A failed request with status 204 goes on to the load step without reading SETUPSTAT.
            // Any other failure logs out with the UID and returns the request status under the
            // NX400_RELOAD class.
            if (false == http_obj.IsSuccess(nRetStatus))
            {
                //204は仕様どおりなのでエラーにしない
                if (204 != nHttpStatus)
                {
                    Logout(new IPAddress(Network.IntIPv4AddrToByteArry(nIPv4Addr)), nHttpPortNo, keyWord, bHttps);
                    return (DeviceCtrl.MakeDllRetCode(
                                    (int)AcCommon.RetValErr.eErrClasses.NX400_RELOAD,
                                    nRetStatus));
                }
            }
            else
            {
                // On success, SETUPSTAT must be 0; otherwise the session is logged out and the
                // value is mapped through eSetupStat.
                httpState = GetKeywordValue("SETUPSTAT", strResponseData);
                if ((int)eSetupStat.OK != httpState)
                {
                    Logout(new IPAddress(Network.IntIPv4AddrToByteArry(nIPv4Addr)), nHttpPortNo, keyWord, bHttps);
                    int nError;

                    if ((int)eSetupStat.LoginedAnotherUser == httpState)
                    {
                        nError = (int)RetValErr.eErrDetailNX400reload.LoginedAnotherUser;
                    }
                    else if ((int)eSetupStat.NoPermit == httpState)
                    {
                        nError = (int)RetValErr.eErrDetailNX400reload.NoPermission;
                    }
                    else
                    {
                        nError = (int)RetValErr.eErrDetailNX400reload.UnknownReason;
                    }

                    return (DeviceCtrl.MakeDllRetCode(
                                    (int)AcCommon.RetValErr.eErrClasses.NX400_RELOAD,
                                    nError));
                }
            }

            strCgiTxt = GetLoadCgiText(keyWord, alarmList);

            strResponseData = string.Empty;
            // Loading succeeds only when the request succeeds and the status is exactly 200;
            // anything else returns the request status under the NX400_LOAD class.
            nRetStatus = http_obj.HttpGet(strCgiTxt, out nHttpStatus, out strResponseData);
            if ((true == http_obj.IsSuccess(nRetStatus)) &&
                    (200 == nHttpStatus))
            {
                return (DeviceCtrl.MakeDllRetCode((int)AcCommon.RetValErr.eErrClasses.Success, (int)AcCommon.RetValErr.eErrDetail.Success));
            }
            return (DeviceCtrl.MakeDllRetCode(
                    (int)AcCommon.RetValErr.eErrClasses.NX400_LOAD,
                    nRetStatus));
        }

        [return: MarshalAs(UnmanagedType.U1)]
        protected bool IsSetupBinFile(string strFileName)
        {
            // Null throws. Any other name counts as a setup file unless it equals recgroup.bin
            // exactly, because the comparison is case-sensitive.
            if (null == strFileName)
            {
                throw new ArgumentNullException("strFileName");
            }
            return (0 != string.Compare(strFileName, "recgroup.bin")) ? true : false;
        }
        #endregion
    }
}
