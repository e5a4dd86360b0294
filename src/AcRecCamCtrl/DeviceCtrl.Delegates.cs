/*
 * Holds the shared constants, parameter-slot enums, device-info records and callback signatures
 * for device operations, plus two static helpers. MakeUserAppInfo asks a device for an extension
 * app's configuration text through GetAppliConfigDetail. When the device has a serial number, it
 * archives that text to a per-device folder. It then parses the text into version fields and a
 * name-to-[type, value] dictionary on the ExtensionAppInfo passed by ref. CalculateByteSumByFile
 * streams a file and returns the plain sum of its bytes. The helpers share no state and can be
 * called in any order.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using System.Threading;
using System.Collections.Concurrent;
using System.IO;
using System.Net.NetworkInformation;
using System.Security.Cryptography;
using System.Runtime.InteropServices;
using Ionic.Zip;
using Lorvolin.Bus.AdminConsole.AcCommon;
using static Lorvolin.Bus.AdminConsole.AcCommon.SystemAdmin;
using Lorvolin.Bus.AdminConsole.AcProtocol;
using Lorvolin.Bus.AdminConsole.AcSettingCtrl;
using Lorvolin.Bus.AdminConsole.AcForms;

namespace Lorvolin.Bus.AdminConsole.AcRecCamCtrl
{
    public partial class DeviceCtrl
    {
        /// <summary>
        /// Device description record. Most strings default to empty so Length can be read without a
        /// null check, but serialNo, product_name and every exp/msc_exp field start as null and
        /// need a null check before use. certExpiratDate keeps DateTime.MinValue until a date is
        /// assigned, and devType starts at 1.
        /// </summary>
        public class StGetInfo
        {
            public string mac = string.Empty;
            public string ver = string.Empty;
            public string name = string.Empty;
            public string serialNo;
            public string postname = string.Empty;
            public string suffix = string.Empty;
            public string drvVer = string.Empty;
            public string product_name;
            public string altname = string.Empty;
            public bool cgiLogDownload = false;
            public DateTime certExpiratDate = DateTime.MinValue;
            public string exp1 = null;
            public string exp2 = null;
            public string exp3 = null;
            public string exp4 = null;
            public string exp5 = null;
            public string exp6 = null;
            public string exp7 = null;
            public string exp8 = null;
            public string exp9 = null;
            public string msc_exp1 = null;
            public string msc_exp2 = null;
            public string msc_exp3 = null;
            public string msc_exp4 = null;
            public bool isUxFlg = false;
            public bool isSaveLoadFlag = false;
            public int functionBits = 0;
            public string firmware = string.Empty;
            public bool isDbRegCamera = false;
            public eFirewareKind firewareKind = eFirewareKind.None;
            public int devType = 1;
        }

        /// <summary>
        /// Same field set as StGetInfo minus firewareKind, plus the unauth, notConnect and
        /// forbidden flags. The two classes share no base type or conversion, so moving data
        /// between them means copying field by field.
        /// </summary>
        public class StGetInfoOutSeg
        {
            public string mac = string.Empty;
            public string ver = string.Empty;
            public string name = string.Empty;
            public string serialNo;
            public string postname = string.Empty;
            public string suffix = string.Empty;
            public string drvVer = string.Empty;
            public string product_name;
            public string altname = string.Empty;
            public bool unauth = false;
            public bool notConnect = false;
            public bool forbidden = false;
            public bool cgiLogDownload = false;
            public DateTime certExpiratDate = DateTime.MinValue;
            public string exp1 = null;
            public string exp2 = null;
            public string exp3 = null;
            public string exp4 = null;
            public string exp5 = null;
            public string exp6 = null;
            public string exp7 = null;
            public string exp8 = null;
            public string exp9 = null;
            public string msc_exp1 = null;
            public string msc_exp2 = null;
            public string msc_exp3 = null;
            public string msc_exp4 = null;
            public bool isUxFlg = false;
            public int functionBits = 0;
            public bool isSaveLoadFlag = false;
            public string firmware = string.Empty;
            public bool isDbRegCamera = false;
            public int devType = 1;
        }

        /// <summary>
        /// In these parameter enums the members count up from 0, so the trailing Max equals the
        /// number of slots before it (6 here) and can serve as a length. Add new members before Max
        /// so it keeps matching.
        /// </summary>
        public enum eThreadCamLogAnalysis
        {
            DeviceInfo = 0,
            Callback,
            CheckBoxPing,
            TempDownloadFolderName,
            CancelTokenSrc,
            IsClockRework,
            Max,
        }

        public delegate void DelegateCallbackDetectDeviceProgress(int nPercent);

        public delegate void DelegateCallbackChangedExecuteState(TargetDeviceInfo deviceInfo);

        /// <summary>
        /// Numbering starts at 1, so default(DetectDeviceType), which is 0, matches no named
        /// member.
        /// </summary>
        public enum DetectDeviceType
        {
            Recorder = 1,
            Camera,
            ALL,
        }

        /// <summary>
        /// Fifteen slots, so Max is 15. installID, DevId and ExtKind take 12, 13 and 14.
        /// </summary>
        public enum eThreadParamKazoolData
        {
            DeviceInfo = 0,
            SavePath,
            DevSettingData,
            Callback,
            CheckBoxPing,
            ChkBoxLog,
            ChkBoxSetup,
            CancelTokenSrc,
            StoragePath,
            TmpPath,
            StartDate,
            EndDate,
            installID,
            DevId,
            ExtKind,
            Max,
        }

        public enum eThreadFirmwareSearch
        {
            DeviceInfo = 0,
            FirmwareFolder,
            CamTypeMaxVersion,
            RecTypeMaxVersion,
            DecTypeMaxVersion,
            Callback,
            FirmwareStateTransitionLimit,
            FimwareSearchType,
            Max,
        }
        /// <summary>
        /// Explicit values 0 to 4 keep each search type's number fixed even if members are
        /// reordered.
        /// </summary>
        public enum eFimwareSearchType
        {
            Normal = 0,
            ReworkNormal = 1,
            ReworkIndiaFor1stNormal = 2,
            ReworkIndiaFor2ndNormal = 3,
            ReworkIndiaForIndia = 4,
        }

        /// <summary>
        /// Max is 11. JPEGDownload640Fixed sits at 10, just after CancelTokenSrc.
        /// </summary>
        public enum eThreadParmDownloadLog
        {
            DeviceInfo = 0,
            SavePath,
            DevSettingData,
            Callback,
            CheckBoxPing,
            ChkBoxLog,
            ChkBoxSetup,
            ChkBox1Shot,
            ChkBoxScene,
            CancelTokenSrc,
            JPEGDownload640Fixed,
            Max,
        }

        public enum eThreadParmGetExtensionInfo
        {
            DeviceInfo = 0,
            DevSettingData,
            Callback,
            CheckBoxPing,
            CancelTokenSrc,
            Max,
        }

        /// <summary>
        /// Max is 9. The two KMSServerURL slots are 6 and 7, and IotSetType is 8.
        /// </summary>
        public enum eThreadParmGetExtensionInstall
        {
            DeviceInfo = 0,
            DevSettingData,
            Callback,
            CheckBoxPing,
            InstallOrUpdate,
            CancelTokenSrc,
            KMSServerURL,
            KMSServerURL_Secondary,
            IotSetType,
            Max,
        }

        /// <summary>
        /// No Max member here, so this enum cannot size a parameter array the way the eThread*
        /// enums can.
        /// </summary>
        public enum eThreadCamIotSetType
        {
            ExtModuleDefault = 0,
            ExtModuleSet,
            ExtModuleInstall,
            ExtModuleUninstall,
            ExtModuleKeyEntry,
            ExtModuleSpecificSetting,
            ExtModuleSoftwareSetting,
        }

        public enum eThreadParmGetinfo
        {
            DeviceInfo = 0,
            Getinfo,
            Max,
        }

        /// <summary>
        /// Max is 13, and DetectManufacturers is the last slot at 12.
        /// </summary>
        public enum eThreadParmSendCameraCGIProperty
        {
            DeviceInfo = 0,
            Getinfo,
            DevSettingData,
            CheckBoxPing,
            Callback,
            CancelTokenSrc,
            SavePath,
            HttpMethods,
            CGIListResponseSave,
            DataConversion,
            CgiCreate,
            NumberCatchData,
            DetectManufacturers,
            Max
        }

        /// <summary>
        /// Max is 3, the count of the three schemes listed.
        /// </summary>
        public enum UriSchemes
        {
            Http = 0,
            Ftp,
            Telnet,
            Max,
        }

        public enum HttpMethods
        {
            Get = 0,
            Post,
        }

        public enum eThreadParmSetEasyIpDetail
        {
            DeviceInfo = 0,
            Callback,
            CancelTokenSrc,
            DevSettingData,
            Max
        }

        public enum eThreadParmUploadProperty
        {
            DeviceInfo = 0,
            DevSettingData,
            fileModelNo,
            Callback,
            CheckBoxPing,
            UploadFileName,
            Category,
            CancelTokenSrc,
            Max,
        }

        public enum eThreadParmAudioFileMgrProperty
        {
            DeviceInfo = 0,
            DevSettingData,
            IsRegister,
            AudioNo,
            Name,
            Comment,
            FilePath,
            Callback,
            CheckBoxPing,
            CancelTokenSrc,
            Max,
        }

        public enum eThreadParmVersionUp
        {
            DeviceInfo = 0,
            VersionUpFileNameSystem,
            Callback,
            CheckBoxPing,
            CancelTokenSrc,
            IsDownLoadLog,
            Max,
        }

        /// <summary>
        /// Idle is -1, so an uninitialised field of this type reads as 0, which is Ok, not Idle.
        /// </summary>
        public enum eState
        {
            Idle = -1,
            Ok = 0,
            eSendOK = 1,
            eSendNG = 2
        }

        /// <summary>
        /// The two timeout members share the value 600000 (10 * 60 * 1000), so Enum.ToString or
        /// GetName on that value cannot tell them apart. Compare these by value only.
        /// </summary>
        public enum eCGIKinds
        {
            OpenPortFtp = 0,
            ClosePortFtp = 1,
            /// <summary>
            /// 10 * 60 * 1000 = 600,000, which is ten minutes when read as milliseconds.
            /// </summary>
            TimeoutRecorderSendFirmware = 10 * 60 * 1000,
            TimeoutCameraSendFirmware = 10 * 60 * 1000,
        }

        public enum eValueKinds
        {
            eValIPv4 = 0,
            eValNumeric,
            eValString
        }

        public enum eWordID
        {
            Dummy = 0,
            TimeOutMes = 900306109,
        }

        /// <summary>
        /// Many members share a value, for example Dummy and every RetryCnt…GetInfo at 0, or
        /// several timeouts at 60000. Enum.GetName or ToString on such a value returns just one of
        /// the names. Read these as plain numbers.
        /// </summary>
        public enum eMaxValue
        {
            Dummy = 0,
            DefaultTimeout = 60000,
            DefaultRetryInterval = 15000,
            TimeoutFirstGetinfo = 60000,

            RetryCntRecGetInfo = 0,
            RetryCntCamGetInfo = 0,
            RetryCntDecGetInfo = 0,

            RetryCntRecGetLogsByHttp = 3,
            RetryCntCamGetLogsByHttp = 3,
            RetryCntDecGetLogsByHttp = 3,

            RetryIntervalRecGetInfo = 0,
            RetryIntervalCamGetInfo = 0,
            RetryIntervalDecGetInfo = 0,

            /// <summary>
            /// Together with the RetryCnt…GetLogsByHttp members above, this gives 3 retries spaced
            /// 3000 apart for each device kind.
            /// </summary>
            RetryIntervalRecGetLogsByHttp = 3000,
            RetryIntervalCamGetLogsByHttp = 3000,
            RetryIntervalDecGetLogsByHttp = 3000,

            TimeoutGetinfo = 60000,
            RetryCntGetinfo = 2,
            RetryIntervalGetinfo = 1000,
            RetryCntConnectFtp = 2,
            RetryIntervalConnectFtp = 5000,
            FtpSendTimeout = 5000,
            FtpRecvTimeout = 5000,
            /// <summary>
            /// 20 * 60 * 1000 = 1,200,000, which is twenty minutes in milliseconds.
            /// </summary>
            DefaultTimeoutUpdateFirmSend = 20 * 60 * 1000,
            /// <summary>
            /// Upper bound of the parallel count, with eMinValue.ExecutiveParallelCount as the
            /// lower bound. The allowed range is 1 to 16, and 5 is the default.
            /// </summary>
            ExecutiveParallelCount = 16,
            DefaultExecutiveParallelCount = 5,
            TimeoutConnectTelnet = 15000,

            /// <summary>
            /// 120 * 60 * 1000 = 7,200,000 (two hours) for recorders. The decoder, camera and AIVMD
            /// members below give 600,000, 1,200,000 and 60,000.
            /// </summary>
            DefaultWaitRebootTimeRecorder = 120 * 60 * 1000,
            DefaultWaitRebootTimeDecoder = 10 * 60 * 1000,
            DefaultWaitRebootTimeCamera = 20 * 60 * 1000,
            DefaultWaitRebootTimeAIVMD = 1 * 60 * 1000,
            DecoderDefaultUploadTimeout = 180000,   // default
            DefaultCheckRebootPollingTimeRecorder = 60 * 1000,
            DefaultCheckRebootPollingTimeDecoder = 30 * 1000,
            DefaultCheckRebootPollingTimeCamera = 30 * 1000,
            DefaultCheckRebootPollingTimeAIVMD = 5 * 1000,

            DefaultTelnetCommandResponseWaitTime = 5000,    // Waiting time setting for command response 10000 -> 5000
            MaximumTelnetWaitTime = 60000,                  // Maximum wait time setting for Telnet operation is 60 seconds
            /// <summary>
            /// 80 * 3 evaluates to 240 characters.
            /// </summary>
            MaxTelnetScreenSizeWidthChars = (80 * 3),
            MaxTelnetScreenSizeHeightChars = 24,
            TelnetTimeoutConnect = 5000,    // Timeout value when communicating with a camera using Telnet

            /// <summary>
            /// 270000 and 180000 are four and a half minutes and three minutes in milliseconds.
            /// </summary>
            WaitRebootTimeIPROCameraAfterInitialDevice = 270000,
            WaitRebootTimeBBCameraAfterInitialDevice = 180000,
            PollingTimeRebootCameraAfterInitialDevice = 5000,
            RetryCountStartDetectAfterInitialMnoSwitch = 10,
            RandStrLen = 6,
            DetectProgressStep = (10 * 1000),

            HttpSendTimeout_H265PTZ = 180000,
            HttpRecvTimeout_H265PTZ = 180000,
            /// <summary>
            /// 1024, used as a byte count by its name.
            /// </summary>
            FileSendByte = 1024,

            DefaultGetSetdataTimeOut = 30000,
            DefaultSetupVerupTimeOut = 20000,

            TimeoutGetSetdata = 60000,
            TimeoutSetup_verup = 60000,

            RetryCntUploadCgi = 10,
            RetryIntervalUploadCgi = 1000,

            DefaultTimeoutDLSDCardSetting = 15000,

        }

        /// <summary>
        /// Minimum counterpart of eMaxValue, with members of the same name giving the lower ends of
        /// the ranges.
        /// </summary>
        public enum eMinValue
        {
            Dummy = 0,
            PingPollingTime = 500,
            ExecutiveParallelCount = 1,
        }

        /// <summary>
        /// Range bounds 8192 and 65535. The upper bound is also the largest value a ushort can
        /// hold.
        /// </summary>
        public enum ePartnerFuncId
        {
            Dummy = 0,
            MinFuncId = 8192,
            MaxFuncId = 65535,
        }

        /// <summary>
        /// Delegate types for injecting retry behaviour. Their meaning comes from the methods
        /// assigned to them.
        /// </summary>
        public delegate System.Tuple<int, int> CGIListCgiSendRetry();
        public delegate int CGIListGetDllErrDetail(int ret);

        public delegate bool CGIListCgiSendRetryCheck(TargetDeviceInfo deviceInfo, DevSettingData camera);


        /// <summary>
        /// Like eState, Idle is -1, so default(eResult) is Ok.
        /// </summary>
        public enum eResult
        {
            Idle = -1,
            Ok = 0,
        }
        public enum eRETs
        {
            /// <summary>
            /// After OK every code is numbered implicitly, so inserting or reordering a member
            /// shifts every later value. Append new codes at the end if the numbers are stored or
            /// compared.
            /// </summary>
            OK = 0,
            /**<  成功 */
            ErrUnknown,
            /**<  未知エラー */
            ErrSystem,
            /**<  システム(OS)・通信エラー */
            ErrNotImplemented,
            /**<  未実装 */
            ErrNotSupportedModel,
            /**<  未対応型式 */
            ErrNotSupportedVer,
            /**<  未対応バージョン */
            ErrNotSupportedParam,
            /**<  パラメータ未対応 */
            ErrCgiGetInfo,
            /**<  getinfo失敗 */
            ErrGetInfoFormat,
            /**<  getinfoフォーマットエラー */
            ErrBadParam,
            /**<  CGI失敗(パラメータエラー) */
            ErrBadParamCamera,
            /**<  CGI失敗(パラメータエラー・カメラ再起動タイムアウト) */
            ErrTimeoutWaitRestart,
            /**<  バージョンアップ失敗 */
            ErrNotChangedFirmVer,
            /**<  設定変更後の機器バージョン取得失敗(再起動タイムアウト or 設定変更前と同一バージョン) */
            ErrNwbasesetupNwbase,
            /**<  nwbasesetupエラー (nwbaseの結果がOK以外のエラーを表すコード)*/
            ErrNwbasesetupNwbaseNotSupportResponseFormat,
            /**<  nwbasesetupエラー (nwbaseの結果レスポンスがJsonのパーサー可能形式でない*/
            ErrSetDataFormat,
            /// <summary>
            /// By implicit counting this is 16, and ErrCanNotSetupJpegCaptureMode is 17.
            /// </summary>
            ErrNotSupportHtmlText,
            /**<  UTF-8のテキスト形式かHTML形式のみ対応*/
            ErrCanNotSetupJpegCaptureMode,
            /**<  JpegCaptureMode設定できない古いファームウェア*/
        }

        public enum eResolutionList
        {
            Fixed = 0,
            Jpeg,
        }

        public enum eCategory
        {
            Recorder = 0,
            RecGroup,
            FaceData,
            Camera,
            CameraSence,
            CameraLanguage,
            Encoder,
            EncoderControl,
            Decoder,
            AI_App,
            Max,
        }

        /// <summary>
        /// Channels are zero-based: Ch1 is 0, Ch4 is 3 and Max is 4. Unknown (-1) stays outside
        /// that range.
        /// </summary>
        public enum eChNo
        {
            Unknown = -1,

            Ch1 = 0,
            Ch2,
            Ch3,
            Ch4,
            Max,
        }

        public enum eKazOutputTagert
        {
            Month = 0,
            Day = 1
        }

        public enum eKazCntOutput
        {
            InOut = 0,
            In = 1,
            Out = 2
        }

        public enum LOGERROR_KIND
        {
            noError = 0,
            error,
            linkupDown
        }

        /// <summary>
        /// Max is 3, the number of lock kinds above it.
        /// </summary>
        public enum LockKids
        {
            RequestAsync = 0,
            ExecutiveParallel,
            FieldMember,
            Max,
        }

        public enum eCommTyps
        {
            Send = 0,
            Recv,
        }

        public enum CONFIGTAB_MASTER_ITEM_STATES
        {
            NONE = 0,
            MASTERADD,
            ITEMADD,
        }

        public delegate void DelegateCallbackChangedExecuteResult(int firmUpResult);
        public enum eUserAuthResult
        {
            Unknown = -1,
            Complete = 0,
            InvalidValue = 1,
            ParameterError = 2,
            NotRegistered = 3,
            Max = 4,
        }

        /// <summary>
        /// Hands back the whole search result in one call: the devices, the multi-upload firmware
        /// list, the per-type maximum versions for cameras, recorders and decoders, and an int
        /// result.
        /// </summary>
        public delegate void DelegateCallbackSearchedFirmResult(TargetDeviceInfo[] devInfo, List<FirmVerUpInfo> m_CameraFirmListForMultiUplaod, ArrayList m_CamTypeMaxVersion, ArrayList m_RecTypeMaxVersion, ArrayList m_DecTypeMaxVersion, int m_Result);

        public enum eEncryptState
        {
            Off = 0,
            On = 1
        }

        /// <summary>
        /// Apart from Unknown at -1, these values are positions, not version numbers. VerType1 is
        /// 0, VerType999 is 1, and so on, so the digits in a name say nothing about its numeric
        /// value.
        /// </summary>
        public enum eDeviceVersionType
        {
            Unknown = -1,
            /// <summary>
            /// 通常品 未署名
            /// </summary>
            VerType1,
            /// <summary>
            /// 通常品 署名付き
            /// </summary>
            VerType999,
            /// <summary>
            /// HW改善品
            /// </summary>
            VerType2_3,
            /// <summary>
            /// HW改善品途中
            /// </summary>
            VerType1_3,
            /// <summary>
            /// 省エナ省電力版
            /// </summary>
            VerType40,
            /// <summary>
            /// VerType4more is 5 by position. The three extended types after it are 6, 7 and 8.
            /// </summary>
            VerType4more,
            /// <summary>
            /// RE00Extend(2.48L)
            /// </summary>
            VerType_V2_48L,
            /// <summary>
            /// RE10Extend(2.49)
            /// </summary>
            VerType_V2_49,
            /// <summary>
            /// RE20Extend(2.50H)
            /// </summary>
            VerType_V2_50H,
        }

        public enum FindVersion
        {
            IsMatch = 0,
            IsMatchOrLater
        }

        /// <summary>
        /// 拡張アプリの設定情報を機器から取得し、extAppInfoに格納する
        /// </summary>
        private static void MakeUserAppInfo(TargetDeviceInfo devInfo, ref ExtensionAppInfo extAppInfo, int nChNo)
        {
            // An empty InstallId leaves extAppInfo untouched. InstallId must not be null, since
            // its Length is read directly.
            if (extAppInfo.InstallId.Length > 0)
            {
                string configText = string.Empty;
                // configText is filled through ref. If it stays empty, nothing below runs and no
                // earlier config data is replaced.
                GetAppliConfigDetail(devInfo.IpAddress, devInfo.HttpPort, devInfo.UserName, devInfo.Password, ref configText, devInfo.Https, extAppInfo.InstallId);
                if (configText.Length > 0)
                {
                    extAppInfo.AplConfigInfo.CgiString = configText;

                    // Archiving needs the serial number to name the folder, so a device without
                    // one skips the file copy but still has its text parsed.
                    if (!string.IsNullOrEmpty(devInfo.SerialNo))
                    {
                        string saveDir = Path.Combine(SharedInstance.AppDataPath, "userdata", "camera", devInfo.SerialNo);
                        // Creates the whole userdata/camera/<serial> path on first use so the
                        // write below has a folder to go into.
                        if (!Directory.Exists(saveDir))
                        {
                            Directory.CreateDirectory(saveDir);
                        }

                        string chSuffix = string.Empty;
                        // Only channels above 1 get a suffix. Channel 2 of app kind K saves as
                        // "extinfo_K_ch2.dat", while channel 1 or 0 saves as "extinfo_K.dat", so
                        // they share one name.
                        if (nChNo > 1)
                        {
                            chSuffix = "_ch" + nChNo.ToString();
                        }
                        DownloadEncLogfile(Path.Combine(saveDir, "extinfo_" + extAppInfo.ExtKind + chSuffix + ".dat"), configText, 0);
                    }

                    // Each preference is expected to be one brace-delimited object. Splitting on
                    // '}' turns the text into blocks, and block 0 carries the version fields. For
                    // example,
                    // {"major":"1","minor":"2"},{"prefName":"a","prefType":"int","value":"5"}
                    // splits into a version block, a preference block and an empty tail after the
                    // last brace.
                    string[] blocks = configText.Split(new char[] { '}' });
                    for (int i = 0; i < blocks.Length; i++)
                    {
                        if (i == 0)
                        {
                            // Keys include the opening quote of the value, so the helper is given
                            // the text right up to where the value starts.
                            string majorVersion = get_ItemApplicationPreference(blocks[i], "\"major\":\"");
                            string minorVersion = get_ItemApplicationPreference(blocks[i], "\"minor\":\"");
                            extAppInfo.AplConfigInfo.MajorVersion = majorVersion;
                            extAppInfo.AplConfigInfo.MinorVersion = minorVersion;
                        }
                        else
                        {
                            // Every block after the first is read as one preference with a name, a
                            // type and a value.
                            string prefName = get_ItemApplicationPreference(blocks[i], "\"prefName\":\"");
                            string prefType = get_ItemApplicationPreference(blocks[i], "\"prefType\":\"");
                            string prefValue = get_ItemApplicationPreference(blocks[i], "\"value\":\"");
                            List<string> items = new List<string>();
                            // Blocks whose extracted name is empty are skipped, so the empty tail
                            // after the final '}' adds nothing.
                            if (prefName.Length > 0)
                            {
                                // Each list is stored as [type, value], so index 0 is the type and
                                // index 1 is the value.
                                items.Add(prefType);
                                items.Add(prefValue);
                                // The dictionary is never cleared here. A name seen again, or
                                // already present from earlier, gets its entry replaced, and names
                                // missing from this text keep their old entries.
                                if (extAppInfo.AplConfigInfo.AplConfigDict.ContainsKey(prefName))
                                {
                                    extAppInfo.AplConfigInfo.AplConfigDict[prefName] = items;
                                }
                                else
                                {
                                    extAppInfo.AplConfigInfo.AplConfigDict.Add(prefName, items);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// ファイルの全バイトの合計値を求める
        /// </summary>
        private static ulong CalculateByteSumByFile(string path)
        {
            // ulong keeps the total from wrapping. Even all-0xFF bytes would need about 7 × 10^16
            // of them to overflow. An empty file returns 0.
            ulong sum = 0;
            using (FileStream stream = new FileStream(path, FileMode.Open, FileAccess.Read))
            {
                // The file is read in 4096-byte chunks, so memory use stays fixed whatever the
                // file size.
                byte[] buffer = new byte[4096];
                int readSize;
                while ((readSize = stream.Read(buffer, 0, buffer.Length)) > 0)
                {
                    // Only the first readSize bytes are summed. The last chunk is usually partial,
                    // and the rest of the buffer still holds old data from the previous read.
                    for (int i = 0; i < readSize; i++)
                    {
                        // Each byte adds its unsigned value, so bytes 0xFF and 0x01 give 256, with
                        // no truncation to 8 bits.
                        sum += buffer[i];
                    }
                }
            }
            return sum;
        }
    }
}
