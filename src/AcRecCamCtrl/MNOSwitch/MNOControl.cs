/*
 * Drives a network switch over ICMP, Telnet, HTTP and FTP. It gathers device logs into local
 * folders, reboots the switch by replaying a command file and waits for ping replies, reads the
 * MAC address table page by page and turns it into address and port pairs, writes flash, sets the
 * MAC table aging time, and collects switches reported by real-time discovery. Instance methods
 * use the address, credentials, Telnet port and ModelNo held by the object. FlashWrite and
 * FdbAgTimeWrite are static, log in with the default MNO admin account and read prompts from a
 * fresh instance. Device operations return int codes packed by MakeDllRetCode from an error class
 * and a detail, and exceptions are turned into such codes in the catch blocks. The MAC table is
 * read by DownloadShowMacAddressString and then parsed by AnalyzeShowMacAddressString, in that
 * order.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Net;
using System.Net.Sockets;
using System.IO;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using Lorvolin.Bus.AdminConsole.AcProtocol;
using Lorvolin.Bus.AdminConsole.AcSettingCtrl;
using Lorvolin.Bus.AdminConsole.AcCommon;
using Lorvolin.Bus.AdminConsole.AcFileIO;

namespace Lorvolin.Bus.AdminConsole.AcRecCamCtrl.MNOSwitch
{
    public class MNOControl : DeviceCtrl
    {
        /// <summary>
        /// Identifies the device kind handled here as MNOSwitch.
        /// </summary>
        public override AcCommon.SystemAdmin.eSaDeviceKinds DeviceType
        {
            get
            {
                return AcCommon.SystemAdmin.eSaDeviceKinds.MNOSwitch;
            }
        }
        /// <summary>
        /// These are the prompt texts that Telnet Connect and SendCommand wait for. Enable and
        /// config modes both use "#", so a wait on the config prompt also ends at the enable
        /// prompt. The static helpers read these properties from a plain MNOControl, so an override
        /// in a subclass does not reach FlashWrite or FdbAgTimeWrite.
        /// </summary>
        protected virtual string TelnetCommandPromptNormal
        {
            get
            {
                return ">";
            }
        }
        protected virtual string TelnetCommandPromptEnable
        {
            get
            {
                return "#";
            }
        }
        protected virtual string TelnetCommandPromptConfig
        {
            get
            {
                return "#";
            }
        }
        //dll呼出し用のメンバ
        protected enum Timeout : int
        {
            /// <summary>
            /// SendCommand wait limits, each a multiple of SharedInstance.OneSecond. CmdShowMacAddr
            /// is used both for the table listing and for each further page requested with a space.
            /// CmdEnable also serves the config-mode commands in FdbAgTimeWrite.
            /// </summary>
            CmdC            = 10 * SharedInstance.OneSecond,
            CmdEnable       = 10 * SharedInstance.OneSecond,
            CmdReboot       = 10 * SharedInstance.OneSecond,
            CmdShowMacAddr  = 15 * SharedInstance.OneSecond,
            CmdFlashWrite   = 10 * SharedInstance.OneSecond,
        }
        protected enum eMaxValue : int
        {
            /// <summary>
            /// Telnet connection retry count and retry interval, with the interval in the same unit
            /// as Timeout.
            /// </summary>
            RetryCntTelnetConnect       = SharedInstance.DefaultRetryCntTelnetConnect,
            RetryIntervalTimeTelnetConnect  = 10 * SharedInstance.OneSecond,
        };
        /// <summary>
        /// Telnet port used by Reboot(IPAddress, ...) and by the parameterless
        /// DownloadShowMacAddressList. The constructor replaces the literal 23 with
        /// SharedInstance.DefaultPortNoTelnet.
        /// </summary>
        protected int m_portNotelnet = 23;
        /// <summary>
        /// Gate for CallbackRealtimeDetectDevice: while it is false, every hub notification is
        /// ignored.
        /// </summary>
        protected bool m_bRealtimeDetectingDevice = false;
        /// <summary>
        /// Holds hubs found by real-time detection, keyed by MAC string. The callback locks on this
        /// object itself, so it has to be assigned before m_bRealtimeDetectingDevice is set to
        /// true.
        /// </summary>
        protected Dictionary<String, DetectedDeviceInfoCamera> m_detectedSwitchHash = null;
        private static BootpCamera s_bootpCamera;

        /// <summary>
        /// Forwards to DeviceCtrl.IsSuccess. The new modifier hides the inherited member, and U1
        /// marshals the result as a one-byte boolean.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public static new bool IsSuccess(int nRetCode)
        {
            return DeviceCtrl.IsSuccess(nRetCode);
        }


        public MNOControl()
        {
            //ファイル出力自動化とともについかしたメンバ
            m_portNotelnet = SharedInstance.DefaultPortNoTelnet;
        }
        /// <summary>
        /// Collects logs in three fixed phases, HTTP then Telnet then FTP. Each phase is driven by
        /// the entries GetLogInfos returns for its scheme and is skipped when there are none. Files
        /// land under strSaveRootPath/&lt;CreateSaveLogFolderName(name, address,
        /// version)&gt;/Logs/&lt;LogSaveRootFolder(scheme)&gt;. The first failing step throws,
        /// which also skips the later phases, and the catch turns the exception into the return
        /// code.
        /// </summary>
        public override int DownloadLog(
        IPAddress iPAddr, int nHttpPortNo, int nFtpPortNo, int telnetPortNo, string strUserName, string strPassword,
            string strSaveRootPath, string modelName, ref DeviceCtrl.StGetInfo getInfo, [MarshalAs(UnmanagedType.U1)] bool bHttps)
        {
            int nRetCode = SharedInstance.DefaultDllRetCode;
            bool bSucceeded = true;
            string strSaveFolderPath = null;
            ProtocolTelnet protcolTelnet = null;	//Telnet通信
            ProtocolFtpExt protcolFtpExt = null;

            DeviceLogInfo[] deviceLogInfos = null;
            DeviceLogInfo deviceLogInfo;

            //HTTPログ取得
            string strGetUrl = null;
            string strGetRst = null;
            int nHealthNo = 0;
            string strSaveTmpFileName = null;
            string strHealthNo = string.Empty;
            WebResult webResult = null;
            LogInfoHttp logInfoHttp = null;

            //Telnetログ取得用
            string strOutputRstTmp = null;
            TelnetUnixCommandInformation[] arrayUnixCommands = null;

            //FTPログ取得用
            LogInfoFtp logInfoFtp = null;
            string strGetLogFolderPath = null;
            int[] serverErrCodes = null;

            //保存関連
            string strSaveFilePath = null;
            FileCtrl fileControl = null;

            // Built before the try because the finally block also uses this HTTP connection to
            // close any FTP or Telnet port left opened on the device.
            ProtocolHttp objProtocolHttp = new ProtocolHttp(iPAddr, nHttpPortNo, strUserName, strPassword);

            try
            {
                //保存先決定
                strSaveFolderPath = Path.Combine(strSaveRootPath, CreateSaveLogFolderName(getInfo.name, iPAddr, getInfo.ver));
                // All phases write beneath this Logs folder. Directory.CreateDirectory also
                // creates the per-device parent folder when it is missing.
                strSaveFolderPath = Path.Combine(strSaveFolderPath, "Logs");
                if (!Directory.Exists(strSaveFolderPath))
                {
                    Directory.CreateDirectory(strSaveFolderPath);
                }

                fileControl = new FileCtrl();

                //HTTPログ取得
                deviceLogInfos = GetLogInfos((int)UriSchemes.Http);
                if (0 < deviceLogInfos.Length)
                {
                    strGetLogFolderPath = Path.Combine(strSaveFolderPath, LogSaveRootFolder(UriSchemes.Http));
                    if (!Directory.Exists(strGetLogFolderPath))
                    {
                        Directory.CreateDirectory(strGetLogFolderPath);
                    }

                    strGetRst = null;
                    // This retry count and interval apply to every HttpGet of the HTTP phase.
                    objProtocolHttp.RetryCnt = SharedInstance.DefaultRetryCntHttpGet;
                    objProtocolHttp.RetryInterval = SharedInstance.DefaultRetryIntervalHttpGet;
                    strGetUrl = null;
                    strSaveTmpFileName = null;
                    logInfoHttp = null;
                    foreach (DeviceLogInfo deviceLogInfoTmp in deviceLogInfos)
                    {
                        deviceLogInfo = deviceLogInfoTmp;
                        // Every HTTP entry is cast to LogInfoHttp. An entry of another type throws
                        // InvalidCastException, which ends in the generic catch below.
                        logInfoHttp = (LogInfoHttp)deviceLogInfo;
                        // Range1 entries fetch a numbered series, with CGIText and SaveFileName
                        // used as format strings that take the index i. For RangeFrom 1 and
                        // RangeTo 4 the loop requests indexes 1, 2 and 3; RangeTo itself is never
                        // requested.
                        if (LogInfoHttp.CGITypes.Range1 == logInfoHttp.CGIType)
                        {
                            bool bEndRange = false;
                            for (int i = logInfoHttp.RangeFrom; i < logInfoHttp.RangeTo; i++)
                            {
                                bool bCheck = true;

                                strGetUrl = string.Format(logInfoHttp.CGIText, i);
                                webResult = objProtocolHttp.HttpGet(strGetUrl, StdProtocolCommon.ResponseTypes.String,bHttps);

                                //URLの実行完了チェック
                                if (null != logInfoHttp.CheckCGIResult)
                                {
                                    // When the entry supplies CheckCGIResult, that delegate
                                    // decides the outcome. Error fails the entry; EmptyContents
                                    // and EndRange keep this response but stop after it; OK and
                                    // any other value continue. Without the delegate only the HTTP
                                    // status code is checked.
                                    LogInfoHttp.CGIResults result = logInfoHttp.CheckCGIResult(objProtocolHttp, webResult);
                                    switch (result)
                                    {
                                        case LogInfoHttp.CGIResults.Error:
                                            bCheck = false;
                                            break;
                                        case LogInfoHttp.CGIResults.EmptyContents:
                                        case LogInfoHttp.CGIResults.EndRange:
                                            bEndRange = true;
                                            break;
                                        case LogInfoHttp.CGIResults.OK:
                                        default:
                                            break;
                                    }
                                }
                                else
                                {
                                    bCheck = objProtocolHttp.IsSuccess(webResult.StatusCode);
                                }
                                if (!bCheck)
                                {
                                    // The error code pairs the entry's ErrorClass with the HTTP
                                    // status code as the detail.
                                    throw new AdminConsoleException(MakeDllRetCode(
                                        (int)logInfoHttp.ErrorClass, webResult.StatusCode));
                                }
                                //ファイル保存
                                strSaveTmpFileName = string.Format(logInfoHttp.SaveFileName, i);
                                // A null or empty body is not written, so an index with no content
                                // leaves no file but does not fail the download.
                                if (!string.IsNullOrEmpty(webResult.ResponseString))
                                {
                                    //ログ取得
                                    nRetCode = fileControl.Save(webResult.ResponseString,
                                                Path.Combine(strGetLogFolderPath, strSaveTmpFileName));
                                    if (!FileCtrl.IsSuccess(nRetCode))
                                    {
                                        throw new AdminConsoleException(MakeDllRetCode(
                                            (int)logInfoHttp.ErrorClass, FileCtrl.GetDllErrDetail(nRetCode)));
                                    }
                                }
                                // bSucceeded is always true here, so the loop breaks exactly when
                                // bEndRange was set. The response for that last index has already
                                // been saved above.
                                if (bSucceeded == bEndRange)
                                {
                                    break;
                                }
                            }//forここまで
                        }
                        else
                        {
                            //URL作成
                            strGetUrl = string.Format(logInfoHttp.CGIText, strHealthNo);
                            //ログ取得
                            nRetCode = objProtocolHttp.HttpGet(strGetUrl, out nHealthNo, out strGetRst,bHttps);
                            // Non-range entries make one request, using CGIText formatted with
                            // strHealthNo, which stays empty in this method. The body is saved
                            // whole under SaveFileName, and both request and save failures carry
                            // the entry's ErrorClass.
                            if (!objProtocolHttp.IsSuccess(nRetCode))
                            {
                                throw new AdminConsoleException(MakeDllRetCode(
                                    (int)logInfoHttp.ErrorClass, nRetCode));
                            }
                            //ファイル保存
                            nRetCode = fileControl.Save(strGetRst,
                                        Path.Combine(strGetLogFolderPath, logInfoHttp.SaveFileName));
                            if (!FileCtrl.IsSuccess(nRetCode))
                            {
                                throw new AdminConsoleException(MakeDllRetCode(
                                    (int)logInfoHttp.ErrorClass, FileCtrl.GetDllErrDetail(nRetCode)));
                            }
                        }
                    }
                }

                //Telnetログ取得
                deviceLogInfos = GetLogInfos((int)UriSchemes.Telnet);
                // One Telnet session serves every Telnet entry and logs in with the normal prompt.
                // A login or command failure is rethrown with the Telnet result code unchanged,
                // with no error class added.
                if (0 < deviceLogInfos.Length)
                {
                    strGetLogFolderPath = Path.Combine(strSaveFolderPath, LogSaveRootFolder(UriSchemes.Telnet));
                    if (!Directory.Exists(strGetLogFolderPath))
                    {
                        Directory.CreateDirectory(strGetLogFolderPath);
                    }

                    protcolTelnet = new ProtocolTelnet();

                    //セッションの確立
                    strOutputRstTmp = string.Empty;
                    nRetCode = protcolTelnet.Connect(iPAddr, telnetPortNo, SharedInstance.DefaultTimeoutTelnetConnValues,
                                    strUserName, strPassword, this.TelnetCommandPromptNormal, ref strOutputRstTmp);
                    if (!protcolTelnet.IsSuccess(nRetCode))
                    {
                        throw new AdminConsoleException(nRetCode);
                    }

                    //コマンド発行
                    strGetRst = string.Empty;
                    strOutputRstTmp = string.Empty;
                    strSaveTmpFileName = string.Empty;
                    arrayUnixCommands = null;
                    foreach (DeviceLogInfo deviceLogInfoTmp in deviceLogInfos)
                    {
                        //Telnetログ情報パース
                        deviceLogInfo = deviceLogInfoTmp;
                        // Each entry sets the session charset before its commands run. Its
                        // commands are then sent in order, each followed by its own
                        // ExecuteAfterWaitTime.
                        LogInfoTelnet logInfoTelnet = (LogInfoTelnet)deviceLogInfo;

                        //文字コード設定(スイッチはANSIなので、特に変更しない)
                        protcolTelnet.SetOption(ProtocolTelnet.OptionTelnet.UnixCharset, logInfoTelnet.Charset);

                        //Unixコマンドをすべて実行
                        arrayUnixCommands = logInfoTelnet.GetCommand();
                        foreach (TelnetUnixCommandInformation telnetUnixCommandInfo in arrayUnixCommands)
                        {
                            //コマンド送信・結果受信
                            nRetCode =  protcolTelnet.SendCommand(telnetUnixCommandInfo.Command,
                                                                telnetUnixCommandInfo.ExecuteAfterWaitTime,
                                                                ref strOutputRstTmp);
                            if (!protcolTelnet.IsSuccess(nRetCode))
                            {
                                throw new AdminConsoleException(nRetCode);
                            }
                            // Each command's output is appended after a carriage return, so the
                            // saved text begins with "\r".
                            strGetRst += "\r" + strOutputRstTmp;
                        }
                        //ファイル保存
                        strSaveFilePath = Path.Combine(strGetLogFolderPath, logInfoTelnet.SaveFolderName);
                        // The file path is <Telnet folder>/SaveFolderName/SaveFileName. A write
                        // failure is reported with ClassFileWrite.
                        strSaveFilePath = Path.Combine(strSaveFilePath, logInfoTelnet.SaveFileName);

                        nRetCode = fileControl.Save(strGetRst, strSaveFilePath);
                        if (!FileCtrl.IsSuccess(nRetCode))
                        {
                            throw new AdminConsoleException(MakeDllRetCode((int)ErrorClass.ClassFileWrite, FileCtrl.GetDllErrDetail(nRetCode)));
                        }

                    }

                    // This disconnects on the normal path. The finally block disconnects again
                    // only if an exception left the session open.
                    protcolTelnet.Disconnect();
                }

                //FTPログ取得
                deviceLogInfos = GetLogInfos((int)UriSchemes.Ftp);
                // One FTP connection serves every entry, and each entry is cast to LogInfoFtp.
                // Wherever a result matches ServerErrCode.FtpIgnore, that entry is passed over and
                // the remaining entries still run.
                if (0 < deviceLogInfos.Length)
                {
                    strGetLogFolderPath = Path.Combine(strSaveFolderPath, LogSaveRootFolder(UriSchemes.Ftp));
                    // Directory.CreateDirectory does nothing when the folder already exists, so it
                    // is called without an Exists check.
                    Directory.CreateDirectory(strGetLogFolderPath);

                    protcolFtpExt = new ProtocolFtpExt();
                    protcolFtpExt.HostAddress = iPAddr.ToString();
                    protcolFtpExt.PortNo = nFtpPortNo;
                    protcolFtpExt.UserName = strUserName;
                    protcolFtpExt.Password = strPassword;

                    nRetCode = protcolFtpExt.Connect();
                    if (!protcolFtpExt.IsSuccess(nRetCode))
                    {
                        throw new AdminConsoleException(MakeDllRetCode((int)ErrorClass.ClassFileDownload, nRetCode));
                    }

                    // Passed to DownloadFtpFolder as the list of server error codes for every
                    // folder download.
                    serverErrCodes = new int[] {
                        (int)ServerErrCode.FtpIgnore,
                    };
                    logInfoFtp = null;
                    foreach (DeviceLogInfo deviceLogInfoTmp in deviceLogInfos)
                    {
                        deviceLogInfo = deviceLogInfoTmp;
                        logInfoFtp = (LogInfoFtp)deviceLogInfo;

                        //ドライブチェンジ(空白の場合は特に何もしない)
                        if (!String.IsNullOrEmpty(logInfoFtp.DriveName))
                        {
                            // An empty DriveName leaves the current directory as it is. When
                            // DriveName is set and the change fails, a result equal to FtpIgnore
                            // skips the entry, and any other result ends the download with
                            // ClassFileDEL.
                            nRetCode = protcolFtpExt.ChangeDirectory(logInfoFtp.DriveName);
                            if (!protcolFtpExt.IsSuccess(nRetCode))
                            {
                                if ((int)ServerErrCode.FtpIgnore != nRetCode)
                                {
                                    throw new AdminConsoleException(MakeDllRetCode(
                                        (int)ErrorClass.ClassFileDEL, nRetCode));
                                }
                                else
                                {
                                    continue;
                                }
                            }
                        }
                        // Folder entries hand FolderName to DownloadFtpFolder, which writes into
                        // the FTP folder or its SaveFolderName subfolder. The path is rebuilt for
                        // each entry, so one entry's subfolder does not carry over into the next.
                        if (LogInfoFtp.UnitTypes.Folder == logInfoFtp.UnitType)
                        {
                            strGetLogFolderPath = Path.Combine(strSaveFolderPath, LogSaveRootFolder(UriSchemes.Ftp));
                            if (!String.IsNullOrEmpty(logInfoFtp.SaveFolderName))
                            {
                                strGetLogFolderPath = Path.Combine(strGetLogFolderPath, logInfoFtp.SaveFolderName);
                            }
                            nRetCode = DownloadFtpFolder(protcolFtpExt, logInfoFtp.FolderName, strGetLogFolderPath, serverErrCodes);
                            // A failure whose detail part is FtpIgnore skips the entry. Any other
                            // failure is rethrown with the code exactly as DownloadFtpFolder
                            // returned it.
                            if (!IsSuccess(nRetCode))
                            {
                                if (!IsSuccess(nRetCode) && (int)ServerErrCode.FtpIgnore != GetDllErrDetail(nRetCode))
                                {
                                    throw new AdminConsoleException(nRetCode);
                                }
                                else
                                {
                                    continue;
                                }
                            }
                        }
                        else
                        {
                            // File entries fetch FolderName/FileName and save it under the same
                            // file name directly in the FTP folder. SaveFolderName is not used for
                            // file entries.
                            strGetLogFolderPath = Path.Combine(strSaveFolderPath, LogSaveRootFolder(UriSchemes.Ftp));
                            strSaveFilePath = Path.Combine(logInfoFtp.FolderName, logInfoFtp.FileName);
                            nRetCode = protcolFtpExt.DownloadFile(strSaveFilePath, Path.Combine(strGetLogFolderPath, logInfoFtp.FileName));
                            // A download failure whose detail is FtpIgnore is tolerated and the
                            // entry counts as done.
                            if (!protcolFtpExt.IsSuccess(nRetCode) &&
                                (int)ServerErrCode.FtpIgnore != GetDllErrDetail(nRetCode))
                            {
                                throw new AdminConsoleException(nRetCode);
                            }
                            else
                            {
                                continue;
                            }
                        }
                    }
                }

                // Reached only when no step threw. The finally block can still overwrite this
                // code.
                nRetCode = MakeDllRetCode((int)ErrorClass.EcNone, DeviceCtrl.DllDriverRetNormalCompletion);
            }
            catch (AdminConsoleException exAcMon)
            {
                // Keeps the code that was built where the failure was detected.
                nRetCode = exAcMon.ErrorCode;
            }
            catch (Exception)
            {
                // Any other exception, such as an I/O error creating a folder or a failed cast of
                // a log entry, becomes ClassFolderCreation with the unexpected-error detail.
                nRetCode = MakeDllRetCode((int)ErrorClass.ClassFolderCreation, DeviceCtrl.DllDriverRetUnexpectedError);
            }
            finally
            {
                // Cleanup runs on success and failure alike. Sessions are closed first; then any
                // port opened on the device for FTP or Telnet is closed through the HTTP
                // connection with the same scheme and strHealthNo.
                if (null != protcolFtpExt && true == protcolFtpExt.IsConnected)
                {
                    protcolFtpExt.Disconnect();
                }
                if (true == IsOpenedPort(UriSchemes.Ftp))
                {
                    // A close failure replaces nRetCode, so a successful download can still return
                    // ClassFtpPortClose. When both ports fail to close, the Telnet code wins
                    // because it is set last.
                    int nClosePortRetCode = ClosePort(UriSchemes.Ftp, objProtocolHttp, strHealthNo, bHttps);
                    if (!DeviceCtrl.IsSuccess(nClosePortRetCode))
                    {
                        nRetCode = MakeDllRetCode((int)ErrorClass.ClassFtpPortClose, nClosePortRetCode);
                    }
                }
                if (null != protcolTelnet && true == protcolTelnet.IsConnected())
                {
                    protcolTelnet.Disconnect();
                }
                if (true == IsOpenedPort(UriSchemes.Telnet))
                {
                    int nClosePortRetCode = ClosePort(UriSchemes.Telnet, objProtocolHttp, strHealthNo, bHttps);
                    if (!DeviceCtrl.IsSuccess(nClosePortRetCode))
                    {
                        nRetCode = MakeDllRetCode((int)ErrorClass.ClassTelnetPortClose, nClosePortRetCode);
                    }
                }
            }
            return nRetCode;
        }

        /// <summary>
        /// Reboots the switch at IPv4Addr using the instance's admin credentials. nRetCode only
        /// carries m_nHttpPortNo into the overload.
        /// </summary>
        public override int Reboot()
        {
            int nRetCode;
            string strAdminUserName;
            string strAdminPassword = m_strAdminPassword;
            strAdminUserName = m_strAdminUserName;
            nRetCode = m_nHttpPortNo;

            // スイッチのリブート
            return Reboot(IPv4Addr, nRetCode, strAdminUserName, strAdminPassword);
        }

        /// <summary>
        /// スイッチのリブート: 機種の再起動コマンドファイル(AdminConsoleConfig.xml DeviceControl/MNO/&lt;機種&gt; の
        /// RebootCommandFile、1行1コマンド)を Telnet で送り、PingIntervalTimeAfterReboot 待ってからその間隔の ping で
        /// 起動を待ち、応答後 WaitTimeAfterRebootPingOK 待つ。Telnet はこのインスタンスの Telnet ポートを使う。
        /// </summary>
        public override int Reboot(IPAddress iPAddr, int httpPortNo, string userName, string password)
        {
            int nRetCode;
            XmlDeviceInfomationMNO xmlDev = null;
            ProtocolTelnet protocolTelnet = new ProtocolTelnet();
            string strResult = string.Empty;
            try
            {
                // Model settings are looked up by device kind and ModelNo; a missing entry or a
                // wrong type throws and is reported as an unexpected EcDeviceExec error.
                // ReadAllLines keeps blank lines, so a blank line is sent as a bare line feed.
                xmlDev = (XmlDeviceInfomationMNO)m_xmlDeviceInformation[AcCommon.SystemAdmin.eSaDeviceKinds.Storage][ModelNo];
                string[] commands = File.ReadAllLines(Path.Combine(SharedInstance.DataPath, xmlDev.FileNameRebootCommand));
                nRetCode = protocolTelnet.Connect(iPAddr, m_portNotelnet, SharedInstance.DefaultTimeoutTelnetConnValues, userName, password,
                                    TelnetCommandPromptNormal, ref strResult);
                // A failed login returns at once, and the finally block still calls Disconnect.
                if (!protocolTelnet.IsSuccess(nRetCode))
                {
                    return MakeDllRetCode((int)ErrorClass.EcDeviceExec, nRetCode);
                }
                // 再起動で切断されるので、各コマンドの応答は問わない
                foreach (string command in commands)
                {
                    // Each command waits up to Timeout.CmdReboot for the normal or the enable
                    // prompt, so a command that enters enable mode still ends its wait early. A
                    // timeout on one command does not stop the rest of the list.
                    protocolTelnet.SendCommand(command + DeviceCtrl.CmdLfFeed, (Int32)Timeout.CmdReboot,
                                    new string[] { TelnetCommandPromptNormal, TelnetCommandPromptEnable }, ref strResult);
                }
            }
            catch (Exception ex)
            {
                WriteAppLog(ex);
                return MakeDllRetCode((int)ErrorClass.EcDeviceExec, DeviceCtrl.DllDriverRetUnexpectedError);
            }
            finally
            {
                protocolTelnet.Disconnect();
            }
            // This runs only after the Telnet session is closed and first waits one ping interval.
            // The ping wait is then N intervals long; for example, an interval of 5000 with N = 12
            // gives a limit of 60000 ms.
            Thread.Sleep(xmlDev.TimePingIntervalAfterReboot);
            nRetCode = WaitForReboot(iPAddr, userName, password,
                            (int)DeviceCtrl.eMaxValue.RetryCountStartDetectAfterInitialMnoSwitch * xmlDev.TimePingIntervalAfterReboot,
                            xmlDev.TimePingIntervalAfterReboot);
            // The settle wait runs only after a ping reply. A timeout returns the error code from
            // WaitForReboot without that wait.
            if (IsSuccess(nRetCode))
            {
                Thread.Sleep(xmlDev.TimeWaitAfterRebootPingOK);
            }
            return nRetCode;
        }

        /// <summary>
        /// Reads and parses the MAC table of the switch at m_IPAddress, using m_portNotelnet and
        /// the instance's admin credentials. Parsed rows are appended to macList. The first
        /// non-success code from reading or parsing is returned unchanged.
        /// </summary>
        public virtual int DownloadShowMacAddressList(ref List<MacAddressInformation> macList)
        {
            int nRetCode;
            Exception exEx = null;
            string strMacAdrs = null;

            try
            {
                strMacAdrs = string.Empty;
                String strReplaceUserName = m_strAdminUserName;
                String strReplacePassword = m_strAdminPassword;
                nRetCode = DownloadShowMacAddressString(m_IPAddress, m_portNotelnet, strReplaceUserName, strReplacePassword, ref strMacAdrs);
                if (!IsSuccess(nRetCode))
                {
                    return nRetCode;
                }

                // 取得結果パース
                nRetCode = AnalyzeShowMacAddressString(strMacAdrs, ref macList);
                if (!IsSuccess(nRetCode))
                {
                    return nRetCode;
                }
                nRetCode = MakeDllRetCode((int)ErrorClass.EcNone, DeviceCtrl.DllDriverRetNormalCompletion);
            }
            catch (Exception ex)
            {
                // Any exception is logged and reported as an unexpected EcDeviceExec error.
                exEx = ex;
                SharedInstance.AppLog.WriteOld(exEx.ToString());
                nRetCode = MakeDllRetCode((int)ErrorClass.EcDeviceExec, DeviceCtrl.DllDriverRetUnexpectedError);
            }
            return nRetCode;
        }

        /// <summary>
        /// This class returns DllDriverRetUnsupported for the address-and-port form. The three
        /// overloads below all end here, so they return the same code unless a subclass overrides
        /// this method.
        /// </summary>
        public virtual int DownloadShowMacAddressList(IPAddress iPAddr, int portNo, String userName, String password, ref List<MacAddressInformation> macList)
        {
            return MakeDllRetCode((int)ErrorClass.EcDeviceExec, DeviceCtrl.DllDriverRetUnsupported);
        }

        /// <summary>
        /// CAM以外は、ポート番号は必要としない。
        /// </summary>
        public virtual int DownloadShowMacAddressList(Int32 iPv4Addr, int portNo, String userName, String password, ref List<MacAddressInformation> macList)
        {

            // Converts the integer form of the address into the bytes IPAddress expects, then
            // delegates with the given port.
            IPAddress iPAddr = new IPAddress(Network.IntIPv4AddrToByteArry(iPv4Addr));

            return DownloadShowMacAddressList(iPAddr, portNo, userName, password, ref macList);
        }

        /// <summary>
        /// ポート自動割当を使用して、機器登録・特権管理者設定ダイアログ専用のコマンド発行メソッド
        /// </summary>
        public virtual int DownloadShowMacAddressList(IPAddress iPAddr, String userName, String password, ref List<MacAddressInformation> macList)
        {
            // Uses the default Telnet port rather than a caller-supplied one.
            return DownloadShowMacAddressList(iPAddr, SharedInstance.DefaultPortNoTelnet, userName, password, ref macList);
        }

        /// <summary>
        /// 機器登録専用
        /// host orderでIPを指定
        /// CAM以外は、ポート番号は必要としない。
        /// </summary>
        public virtual int DownloadShowMacAddressList(Int32 iPv4Addr, String userName, String password, ref List<MacAddressInformation> macList)
        {
            IPAddress iPAddr = new IPAddress(Network.IntIPv4AddrToByteArry(iPv4Addr));

            return DownloadShowMacAddressList(iPAddr, SharedInstance.DefaultPortNoTelnet, userName, password, ref macList);
        }

        /// <summary>
        /// スイッチのフラッシュ書き込み
        /// </summary>
        /// <returns>ErrorCode</returns>
        public static int FlashWrite(ValueType iPv4Addr)
        {
            // iPv4Addr is unboxed as int below, so a value that does not unbox to int throws
            // InvalidCastException. That exception ends as EcSwitchWrite with the unexpected-error
            // detail. bSucceed stays true and is only compared with IsConnected in finally.
            bool bSucceed = true;
            int nRet;
            IPAddress iPAddr = null;
            ProtocolIcmp protocolIcmp = null;
            MNOControl switchCtrl = null;
            Exception exEx = null;

            // Telnetログイン/ログアウトサービス
            ProtocolTelnet protocolTelnet = null;
            string strOutputResult = null;
            string strReslut = null;



            strOutputResult = string.Empty;
            strReslut = string.Empty;
            try
            {
                //PINGチェック
                iPAddr = new System.Net.IPAddress(Network.IntIPv4AddrToByteArry((int)iPv4Addr));
                protocolIcmp = new ProtocolIcmp();
                
                // A ping failure returns straight away, before any Telnet session exists.
                nRet = protocolIcmp.Ping(iPAddr);
                if (!protocolIcmp.IsSuccess(nRet))
                {
                    Trace.WriteLine("【DEBUG】スイッチのフラッシュ書き込み前Ping失敗");
                    return MakeDllRetCode(      /* ping 失敗 */
                        (int)ErrorClass.EcSwitchWrite, (int)DeviceCtrl.DetailErrorCode.EcPingReception);
                }

                // This instance is created only to read TelnetCommandPromptNormal, which is an
                // instance property.
                switchCtrl = new MNOControl();
                //telnetログイン
                protocolTelnet = new ProtocolTelnet();
                strOutputResult = string.Empty;
                // Logs in with the default MNO admin account and the default retry count and
                // interval, not with any instance credentials.
                nRet = protocolTelnet.Connect(iPAddr, SharedInstance.DefaultPortNoTelnet, SharedInstance.DefaultTimeoutTelnetConnValues,
                                        SharedInstance.DefaultAdminUserNameMNO, SharedInstance.DefaultAdminPasswordMNO,
                                        SharedInstance.DefaultRetryCntTelnetConnect, SharedInstance.DefaultRetryIntervalTelnetConnect,
                                        switchCtrl.TelnetCommandPromptNormal, ref strOutputResult);
                if (!protocolTelnet.IsSuccess(nRet))
                {
                    Trace.WriteLine("【DEBUG】フラッシュ書き込み接続失敗");
                    // The general catch below handles this exception too. The caller therefore
                    // receives EcSwitchWrite with the unexpected-error detail, not EcDeviceExec
                    // with the Telnet code.
                    throw new AdminConsoleException(MakeDllRetCode((int)ErrorClass.EcDeviceExec, nRet));
                }
                // The flash write is two keystrokes: "F" starts it and "y" confirms it. A failed
                // "F" is only traced, the result of "y" is not checked, and neither one changes
                // the returned code.
                nRet = protocolTelnet.SendCommand(
                                                    "F" + "\n",
                                                    (Int32)Timeout.CmdFlashWrite,
                                                    ref strReslut
                                                  );
                if (!protocolTelnet.IsSuccess(nRet))
                {
                    Trace.WriteLine("【DEBUG】フラッシュ書き込みF押下失敗");
                }
                nRet = protocolTelnet.SendCommand(
                                                    "y" + "\n",
                                                    (Int32)Timeout.CmdFlashWrite,
                                                    ref strReslut
                                                 );

                // 機器の切断
                protocolTelnet.Disconnect();
                //15秒スリープ
                Thread.Sleep(SharedInstance.OneSecond * 15);

                // The success code is built after the 15 × OneSecond sleep that follows the
                // disconnect.
                nRet = MakeDllRetCode((int)ErrorClass.EcNone, DeviceCtrl.DllDriverRetNormalCompletion);
            }
            catch (Exception ex)
            {
                exEx = ex;
                SharedInstance.AppLog.WriteOld(exEx.ToString());
                nRet = MakeDllRetCode((int)ErrorClass.EcSwitchWrite, DeviceCtrl.DllDriverRetUnexpectedError);
            }
            finally
            {
                // Closes the session only when an exception left it connected; on the normal path
                // it is already closed.
                if (null != protocolTelnet && bSucceed == protocolTelnet.IsConnected())
                {
                    protocolTelnet.Disconnect();
                }
            }
            return nRet;
        }

        /// <summary>
        /// スイッチのＦＤＢ　ＡＧに一致する全データを削除するまでにかかる時間を指定する
        /// </summary>
        /// <returns>ErrorCode</returns>
        public static int FdbAgTimeWrite(ValueType iPv4Addr, int time)
        {
            // time is written in decimal into the command and is not range-checked here. As in
            // FlashWrite, failures after a successful login are only traced.
            bool bSucceed = true;
            int nRet;
            IPAddress iPAddr = null;
            ProtocolIcmp protocolIcmp = null;
            MNOControl switchCtrl = null;
            Exception exEx = null;

            // Telnetログイン/ログアウトサービス
            ProtocolTelnet protocolTelnet = null;
            string strOutputResult = null;
            string strReslut = null;
            string[] confromCommnad = null;

            strOutputResult = string.Empty;
            strReslut = string.Empty;
            // mno and switchCtrl are both plain MNOControl instances, used only for their prompt
            // properties.
            MNOControl mno = new MNOControl();
            try
            {
                //PINGチェック
                iPAddr = new System.Net.IPAddress(Network.IntIPv4AddrToByteArry((int)iPv4Addr));
                protocolIcmp = new ProtocolIcmp();

                nRet = protocolIcmp.Ping(iPAddr);
                if (!protocolIcmp.IsSuccess(nRet))
                {
                    Trace.WriteLine("【DEBUG】スイッチのFDB AGタイム書き込み前Ping失敗");
                    return MakeDllRetCode(      /* ping 失敗 */
                        (int)ErrorClass.EcSwitchWrite, (int)DeviceCtrl.DetailErrorCode.EcPingReception);
                }

                switchCtrl = new MNOControl();
                //telnetログイン
                protocolTelnet = new ProtocolTelnet();
                strOutputResult = string.Empty;
                nRet = protocolTelnet.Connect(iPAddr, SharedInstance.DefaultPortNoTelnet, SharedInstance.DefaultTimeoutTelnetConnValues,
                                        SharedInstance.DefaultAdminUserNameMNO, SharedInstance.DefaultAdminPasswordMNO,
                                        SharedInstance.DefaultRetryCntTelnetConnect, SharedInstance.DefaultRetryIntervalTelnetConnect,
                                        switchCtrl.TelnetCommandPromptNormal, ref strOutputResult);
                if (!protocolTelnet.IsSuccess(nRet))
                {
                    Trace.WriteLine("【DEBUG】FDB AGタイム書き込み接続失敗");
                    // This throw also ends in the general catch, so a login failure returns
                    // EcSwitchWrite with the unexpected-error detail.
                    throw new AdminConsoleException(MakeDllRetCode((int)ErrorClass.EcDeviceExec, nRet));
                }
                // Commands walk the CLI modes in order. "c" is sent without a line feed and waits
                // for the normal prompt; "en" waits for the enable prompt; "con" and then the
                // aging-time command wait for the config prompt. Because each step's failure is
                // only traced, the method returns success once login works.
                confromCommnad = new string[1];
                confromCommnad[0] = mno.TelnetCommandPromptNormal;
                nRet = protocolTelnet.SendCommand(
                                                    "c",
                                                    (Int32)Timeout.CmdC,
                                                    confromCommnad,
                                                    ref strReslut
                                                  );
                if (!protocolTelnet.IsSuccess(nRet))
                {
                    Trace.WriteLine("【DEBUG】FDB AGタイム書き込みC押下失敗");
                }
                confromCommnad = null;
                confromCommnad = new string[1];
                confromCommnad[0] = mno.TelnetCommandPromptEnable;
                nRet = protocolTelnet.SendCommand(
                                                    "en" + DeviceCtrl.CmdLfFeed,
                                                    (Int32)Timeout.CmdEnable,
                                                    confromCommnad,
                                                    ref strReslut
                                                 );
                if (!protocolTelnet.IsSuccess(nRet))
                {
                    Trace.WriteLine("【DEBUG】FDB AGタイム書き込みEN押下失敗");
                }
                confromCommnad = null;
                confromCommnad = new string[1];
                confromCommnad[0] = mno.TelnetCommandPromptConfig;
                nRet = protocolTelnet.SendCommand(
                                                    "con" + DeviceCtrl.CmdLfFeed,
                                                    (Int32)Timeout.CmdEnable,
                                                    confromCommnad,
                                                    ref strReslut
                                                 );
                if (!protocolTelnet.IsSuccess(nRet))
                {
                    Trace.WriteLine("【DEBUG】FDB AGタイム書き込みCON押下失敗");
                }
                confromCommnad = null;
                confromCommnad = new string[1];
                confromCommnad[0] = mno.TelnetCommandPromptConfig;
                // For time = 300 the line sent is "mac-address-table aging-time 300" followed by
                // DeviceCtrl.CmdLfFeed.
                nRet = protocolTelnet.SendCommand(
                                                    string.Format("mac-address-table aging-time {0}" + DeviceCtrl.CmdLfFeed, time.ToString()),
                                                    (Int32)Timeout.CmdEnable,
                                                    confromCommnad,
                                                    ref strReslut
                                                 );
                if (!protocolTelnet.IsSuccess(nRet))
                {
                    Trace.WriteLine(string.Format("【DEBUG】FDB AGタイム書き込みmac-address-table aging-time {0}押下失敗", time.ToString()));
                }

                // 機器の切断
                protocolTelnet.Disconnect();
                nRet = MakeDllRetCode((int)ErrorClass.EcNone, DeviceCtrl.DllDriverRetNormalCompletion);
            }
            catch (Exception ex)
            {
                exEx = ex;
                SharedInstance.AppLog.WriteOld(exEx.ToString());
                nRet = MakeDllRetCode((int)ErrorClass.EcSwitchWrite, DeviceCtrl.DllDriverRetUnexpectedError);
            }
            finally
            {
                if (null != protocolTelnet && bSucceed == protocolTelnet.IsConnected())
                {
                    protocolTelnet.Disconnect();
                }
            }
            return nRet;
        }

        /// <summary>
        /// 指定タイムアウト内に再起動を検知できるか監視
        /// </summary>
        /// <returns>ErrorCode</returns>
        protected override int WaitForReboot(IPAddress ipAddr, String userName, String password, int maxWaitTime, int pollingTime)
        {
            // Pings until the first reply or until maxWaitTime ms have passed, sleeping
            // pollingTime ms between attempts. The parameter check uses pollingTime as passed,
            // before it is raised to SharedInstance.DefaultPollingInterval. Example: with
            // maxWaitTime 3000, pollingTime 1000 and no reply, pings go out near 0, 1 and 2 s.
            // After the third sleep the elapsed time includes the time spent in Ping, so the loop
            // usually ends there. The last failing ping code is then returned under EcRebootCheck.
            bool bSucceed = true;

            // 最大待ち時間が、1回のポーリング時間よりも短い場合は、パラメータエラー
            if (maxWaitTime < pollingTime)
            {
                return MakeDllRetCode((int)ErrorClass.EcRebootCheck, (int)DeviceCtrl.DetailErrorCode.EcParameter);
            }

            // 最小ポーリング時間を500mSecに設定（これ未満では厳しいと思うので）
            pollingTime = (pollingTime < SharedInstance.DefaultPollingInterval ? SharedInstance.DefaultPollingInterval : pollingTime);
            int nRet;
            ProtocolIcmp protocolIcmp = null;
            DateTime utStartTime = System.DateTime.Now;
            protocolIcmp = new ProtocolIcmp();
            do
            {
                //再起動完了(ping通信可能)ならループ脱出
                nRet = protocolIcmp.Ping(ipAddr);
                // bSucceed is constant true, so the loop is left on the first successful ping
                // without a further sleep.
                if (bSucceed == protocolIcmp.IsSuccess(nRet))
                {
                    break;
                }

                //監視継続設定
                System.Threading.Thread.Sleep(pollingTime);
            } while ((int)(System.DateTime.Now - utStartTime).TotalMilliseconds <= maxWaitTime);

            // 再起動失敗
            if (!protocolIcmp.IsSuccess(nRet))
            {
                return MakeDllRetCode(      // ping接続失敗
                    (int)ErrorClass.EcRebootCheck, nRet);
            }

            // 接続成功
            return MakeDllRetCode((int)ErrorClass.EcNone, DeviceCtrl.DllDriverRetNormalCompletion);
        }
        //-----------------------------
        // Log Information
        //-----------------------------
        protected override void CreateLogInformation()
        {
            base.CreateLogInformation();
        }
        /// <summary>
        /// Produces the raw MAC table text in one Telnet session: ping, login, "c" to the normal
        /// prompt, "en" to the enable prompt, then "sh mac-address-table mac". Every page that ends
        /// in the "stop press" pager text is followed up. All pages are joined in order into
        /// macAddressText, which is assigned only on success and otherwise keeps its previous
        /// value.
        /// </summary>
        protected virtual int DownloadShowMacAddressString(IPAddress iPAddr, int portNo, String userName, String password, ref String macAddressText)
        {
            bool bSucceeded = true;
            int nRetCode;

            // Created outside the try so that finally can release it. Disconnect and Dispose both
            // run only when the session is still connected at that point.
            ProtocolTelnet protocolTelnet = new ProtocolTelnet();

            // Download
            Exception exEx = null;

            try
            {
                //pingが通るか確認し、接続できない場合はエラー
                ProtocolIcmp protocolIcmp = new ProtocolIcmp();
                // A ping failure returns EcDeviceExec with EcPingReception before any login.
                nRetCode = protocolIcmp.Ping(iPAddr);
                if (!protocolIcmp.IsSuccess(nRetCode))
                {
                    return MakeDllRetCode(      /* ping 失敗 */
                        (int)ErrorClass.EcDeviceExec, (int)DeviceCtrl.DetailErrorCode.EcPingReception);
                }

                // 処理時間検証用コード　追加ポイント2/2
                DateTime utExecStart = System.DateTime.Now;
                // The DateTime values and Debug lines in this method only time each stage for
                // debug output and do not affect the result.
                DateTime utTelnetExecStart = utExecStart;
                string strMacAddressText = string.Empty;
                nRetCode = protocolTelnet.Connect(iPAddr, portNo, SharedInstance.DefaultTimeoutTelnetConnValues, userName, password,
                                    TelnetCommandPromptNormal, ref strMacAddressText);
                if (!protocolTelnet.IsSuccess(nRetCode))
                {
                    string strMsg = string.Format(" DownloadShowMacAddressString TELNET ERROR:{0}",
                                    nRetCode);
                    System.Diagnostics.Debug.WriteLine(strMsg);
                    SharedInstance.AppLog.WriteOld(strMsg);
                    throw new AdminConsoleException(MakeDllRetCode((int)ErrorClass.EcDeviceExec, nRetCode));
                }

                // 処理時間検証用コード　追加ポイント2/2
                TimeSpan utDiffTime = System.DateTime.Now - utTelnetExecStart;
                System.Diagnostics.Debug.WriteLine(string.Format("TELNET接続所要時間:{0}", utDiffTime.TotalSeconds));

                // 処理時間検証用コード　追加ポイント2/2
                DateTime utStart = System.DateTime.Now;
                DateTime utCExecStart = utStart;

                // c
                strMacAddressText = string.Empty;
                // "c" is sent without a line feed, and its wait ends at the normal prompt.
                string[] arrMsg = new string[] { TelnetCommandPromptNormal };
                nRetCode = protocolTelnet.SendCommand(
                                    "c",
                                    (Int32)Timeout.CmdC,
                                    arrMsg,
                                    ref strMacAddressText
                                    );
                if (!protocolTelnet.IsSuccess(nRetCode))
                {
                    string strMsg = string.Format(" DownloadShowMacAddressString TELNET Command c ERROR:{0}",
                                    nRetCode);
                    System.Diagnostics.Debug.WriteLine(strMsg);
                    SharedInstance.AppLog.WriteOld(strMsg);
                    throw new AdminConsoleException(MakeDllRetCode((int)ErrorClass.EcDeviceExec, nRetCode));
                }

                // 処理時間検証用コード　追加ポイント2/2
                utStart = System.DateTime.Now;
                utDiffTime = System.DateTime.Now - utCExecStart;
                System.Diagnostics.Debug.WriteLine(string.Format("c 所要時間:{0}",
                                    utDiffTime.TotalSeconds));

                // 処理時間検証用コード　追加ポイント2/2
                DateTime utEnableExecStart = utStart;

                // en
                strMacAddressText = string.Empty;
                // The two new-firmware models get DeviceCtrl.CmdLfFeed after "en" and after the
                // show command; every other model gets a bare "\n". The prompts waited for are the
                // same for both groups.
                switch ((AcCommon.SystemAdmin.ModelMNO)ModelNo)
                {
                    case AcCommon.SystemAdmin.ModelMNO.MnoMc2NewFw://新F/Wの機器へ接続：同時接続台数変更 2017/05/23
                    case AcCommon.SystemAdmin.ModelMNO.MnoMc1NewFw://新F/Wの機器へ接続：同時接続台数変更 2017/05/23
                        string[] arrMsg_en0 = new string[] { TelnetCommandPromptEnable };
                        nRetCode = protocolTelnet.SendCommand(
                                                                "en" + DeviceCtrl.CmdLfFeed,
                                                                (Int32)Timeout.CmdEnable,
                                                                arrMsg_en0,
                                                                ref strMacAddressText
                                                                );
                        break;
                    default:
                        string[] arrMsg_en = new string[] { TelnetCommandPromptEnable };
                        nRetCode = protocolTelnet.SendCommand(
                                                                "en" + "\n",
                                                                (Int32)Timeout.CmdEnable,
                                                                arrMsg_en,
                                                                ref strMacAddressText
                                                                );
                        break;
                }
                if (!protocolTelnet.IsSuccess(nRetCode))
                {
                    string strMsg = string.Format(" DownloadShowMacAddressString TELNET Command en ERROR:{0}",
                                    nRetCode);
                    System.Diagnostics.Debug.WriteLine(strMsg);
                    SharedInstance.AppLog.WriteOld(strMsg);
                    throw new AdminConsoleException(MakeDllRetCode((int)ErrorClass.EcDeviceExec, nRetCode));
                }

                // 処理時間検証用コード　追加ポイント2/2
                utStart = System.DateTime.Now;
                utDiffTime = System.DateTime.Now - utEnableExecStart;
                System.Diagnostics.Debug.WriteLine(string.Format("en 所要時間:{0}",
                                    utDiffTime.TotalSeconds));

                // 処理時間検証用コード　追加ポイント2/2
                utStart = System.DateTime.Now;
                DateTime utShowMacExecStart = utStart;

                // show mac-address-table-mac

                strMacAddressText = string.Empty;
                switch ((AcCommon.SystemAdmin.ModelMNO)ModelNo)
                {
                    case AcCommon.SystemAdmin.ModelMNO.MnoMc2NewFw://新F/Wの機器へ接続 ：同時接続台数変更 2017/05/23
                    case AcCommon.SystemAdmin.ModelMNO.MnoMc1NewFw://新F/Wの機器へ接続 ：同時接続台数変更 2017/05/23
                        // "stop press" ends the wait just as the enable prompt does. A long table
                        // therefore returns after its first page instead of running until
                        // CmdShowMacAddr expires.
                        string[] arrMsg_sh0 = new string[] { TelnetCommandPromptEnable, "stop press" };
                        nRetCode = protocolTelnet.SendCommand(
                                                                "sh mac-address-table mac" + DeviceCtrl.CmdLfFeed,
                                                                (Int32)Timeout.CmdShowMacAddr,
                                                                arrMsg_sh0,
                                                                ref strMacAddressText
                                                                );

                        break;
                    default:
                        string[] arrMsg_sh = new string[] { TelnetCommandPromptEnable, "stop press" };
                        nRetCode = protocolTelnet.SendCommand(
                                                                "sh mac-address-table mac" + "\n",
                                                                (Int32)Timeout.CmdShowMacAddr,
                                                                arrMsg_sh,
                                                                ref strMacAddressText
                                                                );
                        break;
  
                }
                if (!protocolTelnet.IsSuccess(nRetCode))
                {
                    string strMsg = string.Format(" DownloadShowMacAddressString TELNET Command sh mac-address-table mac ERROR:{0}",
                                    nRetCode);
                    System.Diagnostics.Debug.WriteLine(strMsg);
                    SharedInstance.AppLog.WriteOld(strMsg);
                    throw new AdminConsoleException(MakeDllRetCode((int)ErrorClass.EcDeviceExec, nRetCode));
                }

                // strTmpMacAdrs starts with the first page. The loop tests only the newest page
                // and sends a space, with no line feed, until a page arrives without "stop press".
                // Example: pages A and B carrying the pager text, then page C ending at the
                // prompt, give A + B + C.
                String strTmpMacAdrs = strMacAddressText;
                int nPos = 0;
                while (0 <= (nPos = strMacAddressText.IndexOf("stop press")))
                {

                    strMacAddressText = string.Empty;
                    string[] arrMsg_blank = new string[] { TelnetCommandPromptEnable, "stop press" };
                    nRetCode = protocolTelnet.SendCommand(
                                                        " ",
                                                        (Int32)Timeout.CmdShowMacAddr,
                                                        arrMsg_blank,
                                                        ref strMacAddressText
                                                        );
                    if (!protocolTelnet.IsSuccess(nRetCode))
                    {
                        string strMsg = string.Format(" DownloadShowMacAddressString TELNET Command BLANK ERROR:{0}",
                                nRetCode);
                        System.Diagnostics.Debug.WriteLine(strMsg);
                        SharedInstance.AppLog.WriteOld(strMsg);
                        throw new AdminConsoleException(MakeDllRetCode((int)ErrorClass.EcDeviceExec, nRetCode));
                    }

                    strTmpMacAdrs += strMacAddressText;

                }

                // 処理時間検証用コード　追加ポイント2/2
                utDiffTime = System.DateTime.Now - utShowMacExecStart;
                System.Diagnostics.Debug.WriteLine(string.Format("show mac 所要時間:{0}",
                                    utDiffTime.TotalSeconds));

                // Assigned only after every page has been read.
                macAddressText = strTmpMacAdrs;

                nRetCode = MakeDllRetCode((int)ErrorClass.EcNone, DeviceCtrl.DllDriverRetNormalCompletion);
            }
            catch (Exception ex)
            {
                // Every failure ends here, including the AdminConsoleException thrown above with a
                // Telnet code. It is returned as EcDeviceExec with the unexpected-error detail.
                // The specific Telnet code appears only in the messages written to
                // SharedInstance.AppLog before each throw.
                exEx = ex;
                WriteAppLog(exEx);
                nRetCode = MakeDllRetCode((int)ErrorClass.EcDeviceExec, DeviceCtrl.DllDriverRetUnexpectedError);
            }
            finally
            {
                if(bSucceeded == protocolTelnet.IsConnected())
                {
                    protocolTelnet.Disconnect();
                    protocolTelnet.Dispose();
                }
            }
            return nRetCode;
        }

        /// <summary>
        /// MACアドレステーブルの表示から「MACアドレス ポート番号 ...」の行を macList に追加する。
        /// 見出し・プロンプト・ページ送りの表示など、その形でない行は読み飛ばす。
        /// </summary>
        protected virtual int AnalyzeShowMacAddressString(String macAddressText, ref List<MacAddressInformation> macList)
        {
            // A null text is a parameter error, while an empty text succeeds and adds nothing. A
            // null macList is replaced by a new list; otherwise rows are appended to what it
            // already holds, with no duplicate check.
            if (null == macAddressText)
            {
                return MakeDllRetCode((int)ErrorClass.EcDeviceExec, (int)DeviceCtrl.DetailErrorCode.EcParameter);
            }
            if (null == macList)
            {
                macList = new List<MacAddressInformation>();
            }
            // Splitting on \r and \n separately turns each CRLF into an extra empty line, which
            // yields no columns and is skipped.
            foreach (string line in macAddressText.Split('\r', '\n'))
            {
                // 端末制御(ESC[..)や制御文字を除いて空白で区切る
                string[] columns = Regex.Replace(line, @"\x1B\[[0-9;]*[A-Za-z]|[\x00-\x1F\x7F]", " ")
                                        .Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                // Escape sequences and control characters become spaces before the split. For
                // example, "\x1B[7m00-11-22-33-44-55\x1B[0m 3" reads as the two columns
                // "00-11-22-33-44-55" and "3".
                int portNo;
                // A row is kept only with at least NoOfColumn columns, a first column in colon,
                // hyphen or three-groups-of-four dotted form, and an integer second column. The
                // MAC text is stored as written, so the forms are not normalized to one another.
                // "0011.2233.4455 12 dynamic" gives port 12; "0011.2233.4455 CPU" is skipped.
                if ((int)ShowMacAddrColumn.NoOfColumn <= columns.Length
                    && Regex.IsMatch(columns[(int)ShowMacAddrColumn.MacAddress], @"^(([0-9A-Fa-f]{2}[:-]){5}[0-9A-Fa-f]{2}|([0-9A-Fa-f]{4}\.){2}[0-9A-Fa-f]{4})$")
                    && int.TryParse(columns[(int)ShowMacAddrColumn.PortNo], out portNo))
                {
                    macList.Add(new MacAddressInformation { MacAddress = columns[(int)ShowMacAddrColumn.MacAddress], PortNo = portNo });
                }
            }
            return MakeDllRetCode((int)ErrorClass.EcNone, DeviceCtrl.DllDriverRetNormalCompletion);
        }
        /// <summary>
        /// Column positions after a row is split. NoOfColumn, which is 2, is the minimum column
        /// count a row must have.
        /// </summary>
        protected enum ShowMacAddrColumn : int
        {
            MacAddress,
            PortNo,
            NoOfColumn
        }
        /// <summary>
        /// Runs for each detection notification. An entry is stored only while
        /// m_bRealtimeDetectingDevice is true, only for the Hub device kind and only with the
        /// ResDiscoveryHub operation code. Entries are keyed by the MAC as formatted by
        /// ConvertMAC.ToString, and a repeat of the same MAC overwrites the earlier info, so the
        /// latest reply per MAC is kept.
        /// </summary>
        private void CallbackRealtimeDetectDevice(AcCommon.SystemAdmin.eSaDeviceKinds deviceType, object detectedDeviceInfo)
        {

            if (m_bRealtimeDetectingDevice == true && AcCommon.SystemAdmin.eSaDeviceKinds.Hub == deviceType)
            {
                try
                {
                    // A failed cast of detectedDeviceInfo is logged and not rethrown, and the lock
                    // is still released in finally.
                    Monitor.Enter(m_detectedSwitchHash);
                    DetectedDeviceInfoCamera deviceInfo = (DetectedDeviceInfoCamera)detectedDeviceInfo;
                    if ((Int32)MessageCodeType.ResDiscoveryHub == deviceInfo.OperationCode)
                    {
                        string key = AcCommon.ConvertMAC.ToString(deviceInfo.MacAddr);
                        if (!m_detectedSwitchHash.ContainsKey(key))
                        {
                            m_detectedSwitchHash.Add(key, deviceInfo);
                        }
                        else
                        {
                            m_detectedSwitchHash[key] = deviceInfo;
                        }
                    }
                }
                catch (Exception exEx)
                {
                    WriteAppLog(exEx);
                }
                finally
                {
                    Monitor.Exit(m_detectedSwitchHash);
                }
            }
        }
        static MNOControl()
        {
        }
    }
}
