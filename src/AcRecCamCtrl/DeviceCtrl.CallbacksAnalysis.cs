/*
 * Runs per-camera worker routines and turns text files read from a camera into display objects.
 * ThreadFailOverState and ThreadSetEasyIpDetail each take an object array holding the target, a
 * progress callback and a cancellation source. Each reports Working, checks for cancellation once,
 * calls the device, then reports EndWork with a result code. The completion callbacks decrement
 * the shared m_RequestAsyncCnt under the RequestAsync lock, and set the shared
 * m_bOnDownUploadError flag when the upper 16 bits of the result fall outside an accepted set. The
 * static parsers build product, boot-history, CPU and address data; boot times are filtered
 * against the product TimeStamp, which must be set first, and are shifted by the BaseUtcOffset of
 * timeZoneList[timeZone].
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
#pragma warning disable 1591

using System.Web;
using Ionic.Zip;
using Lorvolin.Bus.AdminConsole.AcCommon;
using Lorvolin.Bus.AdminConsole.AcSettingCtrl;
using Lorvolin.Bus.AdminConsole.AcProtocol;
using Lorvolin.Bus.AdminConsole.AcRecCtrl;

namespace Lorvolin.Bus.AdminConsole.AcRecCamCtrl
{
    public partial class DeviceCtrl 
    {
        /// <summary>
        /// Result code that both workers assign when they detect cancellation before any device
        /// call.
        /// </summary>
        public const int OTHER = 1179718596;
     
        /// <summary>
        /// カメラのFAILOVERを取得し切替を行う
        /// </summary>
        private void ThreadFailOverState(object threadParm)
        {
            // Compared with the return of IsCanceled, so the branch below runs when IsCanceled
            // returns true.
            const bool bOk = true;
          
            TargetDeviceInfo target;
            DelegateCallbackChangedExecuteState cb;
            // The argument array is positional: [0] target, [1] progress callback, [2]
            // cancellation source; an array packed in another order throws InvalidCastException on
            // these casts.
            object[] args = (object[])threadParm;

            target = (TargetDeviceInfo)args[0];
            CancellationTokenSource cts = (CancellationTokenSource)args[2]; //!< スレッドキャンセル用
            cb = (DelegateCallbackChangedExecuteState)args[1];

            // Working is reported before the cancellation check, so even a cancelled target goes
            // through Working and then EndWork.
            target.DeviceState = SystemAdmin.eProgressDeviceStates.Processing;
            cb(target);

            // Cancellation is checked only once, before the device call; a cancel requested after
            // this point does not stop the query.
            if (IsCanceled(cts, target) == bOk)
            {
                // スレッドキャンセル時処理
                target.DeviceState = SystemAdmin.eProgressDeviceStates.Finished;
                target.Result = DeviceCtrl.OTHER;
                cb(target);
                return;
            }

            // FailOverStateGet fills failOverState through ref; -1 is the value that reaches
            // target.FailOverState if the call leaves it unassigned.
            RecCtrl rc = new RecCtrl();
            int failOverState = -1;
            rc.FailOverStateGet(target.IpAddress, target.HttpPort
            , target.UserName, target.Password, target.Https, ref failOverState);

            target.FailOverState = failOverState;

            // 327685000 shifted right by 16 gives 5000, which is in the accepted status lists of
            // both completion callbacks, so this result counts as success there.
            target.Result = 327685000;
            target.DeviceState = SystemAdmin.eProgressDeviceStates.Finished;
            // Every non-cancelled run ends with this single EndWork report, and that report is
            // what lets the completion callback decrement its pending-request count.
            cb(target);
        }

        /// <summary>
        /// カメラの詳細情報を設定する
        /// </summary>
        private void ThreadSetEasyIpDetail(object threadParm)
        {
            const bool bOk = true;
            TargetDeviceInfo target;
            int httpStatus;
            object[] args = (object[])threadParm;
            Exception exc = null;
            AcCamCtrl.CamCtrl cam = null;
            int rc = 0;

            target = (TargetDeviceInfo)args[0];
            DelegateCallbackChangedExecuteState cb = (DelegateCallbackChangedExecuteState)args[1];
            CancellationTokenSource cts = (CancellationTokenSource)args[2]; //!< スレッドキャンセル用
            // Same positional layout as ThreadFailOverState, plus [3] the DevSettingData pushed to
            // the camera.
            DevSettingData devSettingData = (DevSettingData)args[3];

            target.DeviceState = SystemAdmin.eProgressDeviceStates.Processing;
            cb(target);

            if (IsCanceled(cts, target) == bOk)
            {
                // スレッドキャンセル時処理
                target.DeviceState = SystemAdmin.eProgressDeviceStates.Finished;
                target.Result = DeviceCtrl.OTHER;
                cb(target);
                return;
            }

            try
            {
                cam = new AcCamCtrl.CamCtrl();
                rc = cam.SetEasyIpDetail(target.IpAddress, target.HttpPort, target.UserName, target.Password,
                                           devSettingData, target.Https);
                // The status sits in the upper 16 bits of rc. Casting to uint first makes the
                // shift logical, so a negative rc such as -1 yields 65535 rather than -1 and lands
                // in the default branch; rc = 200 << 16 = 13107200 gives 200.
                httpStatus = (int)((uint)rc >> 16);
                ///<  HTTPレスポンスにより、処理を分ける
                switch (httpStatus)
                {
                    // Accepted statuses; this list matches the one in
                    // CallbackChangedExecuteStateDownUploadProperties, and changing one list
                    // without the other makes the worker and the callback disagree on success.
                    case 5000:
                    case 200:
                    case 3000:
                    case 13000:
                    case 18000:
                    case 19000:
                    case 25000:
                    case 28000:
                        break;

                    // Any other status throws an AdminConsoleException, which the handler below
                    // catches to record the built code as target.Result and raise the error flag.
                    default:
                        // 失敗例外送出
                        throw new AdminConsoleException(MakeDllRetCode(7007, GetDllErrDetail(rc)));
                }
                target.Result = 327685000;
            }
            catch (AdminConsoleException e)
            {
                SharedInstance.AppLog.WriteOld(e.ToString());

                if (target != null)
                {
                    target.Result = e.ErrorCode;
                }

                // Sets the shared flag directly; the completion callback can also set it when it
                // inspects Result.
                m_bOnDownUploadError = true;
            }
            catch (Exception e)
            {
                exc = e;
                SharedInstance.AppLog.WriteOld(exc.ToString());

                if (target != null)
                {
                    // This path does not set m_bOnDownUploadError itself; whether the flag is
                    // raised depends on the completion callback's check of the upper 16 bits of
                    // this code.
                    target.Result = 459215754;
                }

                // The return still runs the finally block, so the EndWork report is sent on this
                // path too.
                return;
            }
            finally
            {

                if (target != null)
                {
                    // The finally block sends exactly one EndWork callback per non-cancelled run,
                    // whether the call succeeded, returned a rejected status or threw.
                    target.DeviceState = SystemAdmin.eProgressDeviceStates.Finished;
                    cb(target);
                }
            }
        }

        /// <summary>
        /// デバイス情報アップロードのコールバック関数
        /// </summary>
        /// <param name="deviceInfo">進捗状態</param>
        /// <returns>無し</returns>
        private void CallbackChangedExecuteStateDownUploadProperties(TargetDeviceInfo deviceInfo)
        {
            //catch内の例外用
            Exception exc = null;

            // checkarg!
            if (deviceInfo == null)
            {
                // A null report only writes the pending count to debug output; nothing is
                // decremented or forwarded.
                int iRequestAsyncCnt = m_RequestAsyncCnt;
                Debug.WriteLine("CallbackChangedExecuteStateDownUploadProperties"+iRequestAsyncCnt.ToString());
                return;
            }

            bool bLocked = false;
            try
            {
                // The lock serialises the counter update and the forwarding between worker threads
                // that report at the same time.
                Lock(LockKids.RequestAsync, true);
                bLocked = true;

                ///< アップロード完了状態のタイミング、要求中の件数をカウントする
                if (SystemAdmin.eProgressDeviceStates.Finished == deviceInfo.DeviceState)
                {
                    // Only EndWork reports decrement the count, so the Working report each worker
                    // sends first leaves it unchanged; each request must deliver exactly one
                    // EndWork.
                    m_RequestAsyncCnt--;

                    ///< 失敗時のエラーハンドル
                    int httpStatus = (int)((uint)deviceInfo.Result >> 16);
                    switch (httpStatus)
                    {
                        case 5000:
                        case 200:
                        case 3000:
                        case 13000:
                        case 18000:
                        case 19000:
                        case 25000:
                        case 28000:
                            break;

                        default:
                            // The flag is set but not cleared here, so one failing device leaves
                            // it set for the rest of the batch.
                            m_bOnDownUploadError = true;
                            break;
                    }
                }

                // Forwarded while the lock is held, so the outer subscriber receives one report at
                // a time.
                m_delegateCallbackChangedExecuteState(deviceInfo);
            }
            catch (Exception e)
            {
                exc = e;
                // Errors from locking or from the subscriber are logged and swallowed, so this
                // callback does not throw back into the worker thread.
                SharedInstance.AppLog.WriteOld(exc.ToString());
            }
            finally
            {
                if (bLocked)
                {
                    Lock(LockKids.RequestAsync, false);
                }
            }
        }

        /// <summary>
        /// デバイス情報アップロードのコールバック関数(KMS)
        /// </summary>
        /// <param name="deviceInfo">進捗状態</param>
        private void CallbackChangedExecuteStateKMSApplicationProperties(TargetDeviceInfo deviceInfo)
        {
            Exception exc = null;

            if (deviceInfo == null)
            {
                int iRequestAsyncCnt = m_RequestAsyncCnt;
                Debug.WriteLine("CallbackChangedExecuteStateKMSApplicationProperties" + iRequestAsyncCnt.ToString());
                return;
            }

            bool bLocked = false;
            try
            {
                Lock(LockKids.RequestAsync, true);
                bLocked = true;

                if (SystemAdmin.eProgressDeviceStates.Finished == deviceInfo.DeviceState)
                {
                    m_RequestAsyncCnt--;

                    // This variant accepts only statuses 5000 and 28000; a status such as 200,
                    // which the upload callback accepts, counts as an error here.
                    uint httpStatus = (uint)deviceInfo.Result >> 16;
                    switch (httpStatus)
                    {
                        case 5000u:
                        case 28000u:
                            break;

                        default:
                            m_bOnDownUploadError = true;
                            break;
                    }
                }

                m_delegateCallbackChangedExecuteState(deviceInfo);
            }
            catch (Exception e)
            {
                exc = e;
                SharedInstance.AppLog.WriteOld(exc.ToString());
            }
            finally
            {
                if (bLocked)
                {
                    Lock(LockKids.RequestAsync, false);
                }
            }
        }

        /// <summary>
        /// リアルタイム検知先の結果を通知するためのデリゲードをセットしている
        /// </summary>
        /// <param name="deviceType">検知 結果</param>
        private static void CallbackRealtimeDetectDevice(SystemAdmin.eSaDeviceKinds deviceType, object detectedDevice)
        {
            // Static pass-through; both arguments reach s_callbackRealtimeDetectDevice unchanged.
            s_callbackRealtimeDetectDevice(deviceType, detectedDevice);
        }

        private int AnalyzeGetInfoBB(string getInfoHttpResponseText, ref StGetInfo getInfo)
        {
            const bool bNg = true;

            // Null or empty text returns a code without touching getInfo, so the caller's value
            // stays as it was.
            if (string.IsNullOrEmpty(getInfoHttpResponseText) == bNg)
            {
                return 328733577;
            }

            try
            {
                // getInfo is replaced before parsing, so an exception after this point leaves a
                // new, partly filled object in the caller's variable alongside the failure code.
                getInfo = new StGetInfo();
                const string kwName = "ModelName:";
                string name = GetKeywordString(kwName, getInfoHttpResponseText, true);
                getInfo.name = name;

                const string kwVer = "AplFirm:";
                string ver = GetKeywordString(kwVer, getInfoHttpResponseText, true);
                getInfo.ver = ver;
                return 327685000;
            }
            catch (Exception e)
            {
                WriteAppLog(e);

                return 328733578;
            }
        }
        private int AnalyzeGetInfoBBOutSeg(string getInfoHttpResponseText, int devTyep, ref StGetInfoOutSeg getInfo)
        {
            const bool bNg = true;

            if (string.IsNullOrEmpty(getInfoHttpResponseText) == bNg)
            {
                return 328733577;
            }

            try
            {
                // devType is copied in before parsing, so it is set even when a later keyword
                // lookup throws.
                getInfo = new StGetInfoOutSeg();
                getInfo.devType = devTyep;
                const string kwName = "ModelName:";
                string name = GetKeywordString(kwName, getInfoHttpResponseText, true);
                getInfo.name = name;

                const string kwVer = "AplFirm:";
                string ver = GetKeywordString(kwVer, getInfoHttpResponseText, true);
                getInfo.ver = ver;
                return 327685000;
            }
            catch (Exception e)
            {
                WriteAppLog(e);

                return 328733578;
            }
        }

        private int AnalyzeCameraId(string CameraIdHttpResponseText, ref string cameraId)
        {
            const bool bNg = true;
            int rc;
            Exception exc = null;

            // Cleared first, so every failure return leaves cameraId empty.
            cameraId = string.Empty;
            
            if (string.IsNullOrEmpty(CameraIdHttpResponseText) == bNg)
            {
                return 1835691361;
            }

            try
            {
                // The search key ends with the opening quote of the value.
                cameraId = DeviceCtrl.get_Item(CameraIdHttpResponseText, @"""mprId"":""");

                rc = 1835036000;
            }
            catch (Exception e)
            {
                exc = e;
                WriteAppLog(exc);

                return 1835691362;
            }

            return rc;
        }

        /// <summary>
        /// タグ間の文字列(テキストデータ用)
        /// </summary>
        /// <param name="ss">解析対象文字列</param>
        /// <param name="s1">タグ1</param>
        /// <returns>タグ間の文字列</returns>
        private static string[] get_Items(string ss, string s1)
        {
            // Null input yields null rather than an empty array, while input with no match yields
            // an empty array.
            if ((ss == null) || (s1 == null))
            {
                return null;
            }

            int start;
            int end;
            string val;
            int pos;
            int lenval;
            List<string> outs = new List<string>();

            // For each occurrence of s1, the value runs from the end of s1 to the next comma, or
            // to the next '}' when no comma follows, and is cut at its first double quote. With ss
            // = {"a":"x1","a":"y2"} and s1 = "a":" the first pass takes x1" up to the comma and
            // the quote cut leaves x1; the second pass ends at '}' and gives y2.
            start = ss.IndexOf(s1, 0);

            if (start >= 0)
            {
                do
                {
                    end = ss.IndexOf(",", start);
                    if (end < 0)
                    {
                        end = ss.IndexOf("}", start);
                        if (end < 0)
                        {
                            break;
                        }
                    }
                    // A carriage return just before the terminator is left out of the value.
                    end = ((ss[(end - 1)] != '\r') ? end : (end - 1));
                    start += s1.Length;
                    val = ss.Substring(start, end - start);

                    lenval = val.Length + start;
                    if (!string.IsNullOrEmpty(val))
                    {
                        pos = val.IndexOf("\"", 0);
                        // pos > 0 requires a closing quote that is not the first character, so an
                        // empty quoted value, or one without a closing quote, is skipped.
                        if (pos > 0)
                        {
                            val = val.Remove(pos);
                            outs.Add(val);
                        }
                    }
                    // lenval is the index just past the extracted text; the next search starts
                    // there, so text already read is not searched again.
                    if (lenval >= ss.Length)
                    {
                        break;
                    }
                    start = ss.IndexOf(s1, lenval);
                }
                while (start >= 0);
            }
            return outs.ToArray();
        }
        /// <summary>
        /// カメラ製品情報を取得します。
        /// </summary>
        /// <param name="filePath">製品情報ファイルのパス</param>
        /// <returns>製品情報</returns> 
        private static CameraProductInfo GetProductInfo(string filePath)
        {
            CameraProductInfo pInfo;
            string[] lines = null;
            string productName = null;

            try
            {
                // Any read failure returns null rather than a partly filled info.
                lines = System.IO.File.ReadAllLines(filePath);
            }
            catch (Exception e)
            {
                return null;
            }

            Dictionary<string, string> dict = new Dictionary<string, string>();
            string section = "";
            pInfo = new CameraProductInfo();

            if (lines.Length > 0)
            {
                // i runs two ahead of the current line, so lines[i - 2] is the line being examined
                // and lines[i - 1] to lines[i + 2] are the four lines after it. A version header
                // must therefore be followed by at least four lines, or indexing past the end
                // throws out of this method.
                for (int i = 2; i - 2 < lines.Length; i++)
                {
                    string sectionStr = "Firmware Version(Current)";
                    string[] kv = lines[i - 2].Split('=');
                    // Only lines with exactly one '=' become entries. The key is prefixed with the
                    // current section text, so a repeated key within one section makes Add throw.
                    if (kv.Length == 2)
                    {
                        dict.Add(section + kv[0].Trim(), kv[1].Trim());
                    }
                    else if (kv[0].Contains("**"))
                    {
                        // A line without '=' that contains "**" starts a new section. Until the
                        // first such line the prefix is empty, and that is the only case the
                        // bare-key lookups below can match.
                        section = kv[0];
                    }

                    // Firmware Version(Current)を取得
                    if (lines[i - 2].Contains(sectionStr))
                    {
                        string openTag = "Application = ";
                        if (lines[i - 1].Contains(openTag))
                        {
                            // The value is taken from a fixed offset equal to the tag length,
                            // which assumes the tag starts the line, and its last two characters
                            // are dropped: "Application = 4.01AB" gives 4.01.
                            pInfo.CamVersion.Item = lines[i - 1].Substring(openTag.Length);
                            if (pInfo.CamVersion.Item.Length >= 2)
                            {
                                pInfo.CamVersion.Item = pInfo.CamVersion.Item.Substring(0, pInfo.CamVersion.Item.Length - 2);
                            }
                        }

                        openTag = "1st Loader = ";
                        if (lines[i].Contains(openTag))
                        {
                            pInfo.CamVersion1stLoder.Item = lines[i].Substring(openTag.Length);
                            pInfo.CamVersion1stLoder.IsDiff = false;

                        }

                        openTag = "u-boot = ";
                        if (lines[i + 1].Contains(openTag))
                        {
                            pInfo.CamVersionUboot.Item = lines[i + 1].Substring(openTag.Length);
                            pInfo.CamVersionUboot.IsDiff = false;
                        }

                        openTag = "Safe = ";
                        if (lines[i + 2].Contains(openTag))
                        {
                            pInfo.CamVersionSafe.Item = lines[i + 2].Substring(openTag.Length);
                            pInfo.CamVersionSafe.IsDiff = false;
                        }
                    }
                   

                    // Firmware Version(Previous)を取得
                    sectionStr = "Firmware Version(Previous)";
                    if (lines[i - 2].Contains(sectionStr))
                    {
                        string openTag = "Application = ";
                        if (lines[i - 1].Contains(openTag))
                        {
                            // Same extraction as for the current version, stored as plain strings
                            // for the previous firmware.
                            pInfo.CamVersionPrevious = lines[i - 1].Substring(openTag.Length);
                            if (pInfo.CamVersionPrevious.Length >= 2)
                            {
                                pInfo.CamVersionPrevious = pInfo.CamVersionPrevious.Substring(0, pInfo.CamVersionPrevious.Length - 2);
                            }
                        }

                        openTag = "1st Loader = ";
                        if (lines[i].Contains(openTag))
                        {
                            pInfo.CamVersion1stLoderPrevious = lines[i].Substring(openTag.Length);

                        }
                        openTag = "u-boot = ";
                        if (lines[i + 1].Contains(openTag))
                        {
                            pInfo.CamVersionUbootPrevious = lines[i + 1].Substring(openTag.Length);
                        }

                        openTag = "Safe = ";
                        if (lines[i + 2].Contains(openTag))
                        {
                            pInfo.CamVersionSafePrevious = lines[i + 2].Substring(openTag.Length);
                        }
                    }
                }
            }

            if (pInfo.CamVersion == null)
            {
                pInfo.CamVersion.Item = "－";
                pInfo.CamVersion.IsDiff = false;
            }

            productName = string.Empty;
            // TryGetValue leaves productName null when the key is absent.
            dict.TryGetValue("PRODUCTNAME", out productName);

            // 製品名、型式の情報を格納する
            pInfo.OriginalProductName = productName;

            // 先頭「英文字」と「ハイフン」を削除
            string regex = GetSubString(productName ?? string.Empty, @"\w{2}-");
            // The first pattern matches two word characters followed by a hyphen anywhere in the
            // name, not only at its start.
            if (regex.Length == 0)
            {
                // Fallback for names whose hyphen follows only one word character: Z-9 fails the
                // first pattern and matches here.
                regex = GetSubString(productName ?? string.Empty, "Z-");
            }
            if (regex.Length != 0)
            {
                // Replace drops every occurrence of the matched text, so AB-12AB-3 becomes 123.
                productName = productName.Replace(regex, "");
            }

            pInfo.ProductName.Item = productName;
            pInfo.ProductName.IsDiff = false;

           

            productName = string.Empty;
            dict.TryGetValue("SERIALNUMBER",out productName);
            pInfo.SerialNumber.Item = productName;
            pInfo.SerialNumber.IsDiff = false;

            productName = string.Empty;
            dict.TryGetValue("MACADDRESS", out productName);
            pInfo.MacAddress = productName;

            // The production date is derived from the serial number read just above, so the serial
            // must be assigned first.
            pInfo.ProductDate.Item = Lorvolin.Bus.AdminConsole.AcForms.CommonControl.GetProductDate(pInfo.SerialNumber.Item);
            pInfo.ProductDate.IsDiff = false;


                           
           pInfo.ErrorIdent = "";
           pInfo.LinkIdent = "";
           pInfo.WarningIdent = "";
           pInfo.Warning = "";
           pInfo.Deal = "";

            // Copies the value of the shared static productWithBootNum at the time of parsing.
            pInfo.WithBootNum = productWithBootNum;
            // Left empty here; GetBootInfo parses TimeStamp with DateTime.Parse, so the caller
            // must fill it before passing this object there.
            pInfo.TimeStamp = "";

            // Lists and sub-objects start empty rather than null.
            pInfo.CamConfData = new CameraConfigTabData();
            pInfo.CamConfData.ConfigFileFlg = "";
            pInfo.CamConfData.ConfigAddedFileFlg = 0;
            pInfo.CamConfData.CategoryList = new List<string>();
            pInfo.CamConfData.SubCategoryList = new List<string>();
            pInfo.CamConfData.MainItem = new List<string>();

            pInfo.CamCpu = new CamCpuInfo();

            pInfo.AvscInfo = new AvscFileInfo();

            return pInfo;
        }
        /// <summary>
        /// カメラ起動履歴情報を取得します。
        /// </summary>
        /// <param name="filePath">起動履歴情報ファイルのパス</param>
        /// <returns>起動履歴</returns>
        private static CameraBootInfo GetBootInfo(string filePath, CameraProductInfo camProductInfo, string productFilePath)
        {
            CameraBootHistory item;
            string[] lines = null;

            try
            {
                lines = System.IO.File.ReadAllLines(filePath);
            }
            catch (Exception e)
            {
                return null;
            }

            // A file shorter than three lines returns this empty, zero-counted info instead of
            // null.
            CameraBootInfo info = InitBootHist();
            if (lines.Length >= 3)
            {
                string bootNum = lines[1].Substring(14);
                info.BootCounter = bootNum;

                string bootMax = lines[2].Substring(14);
                bootMax = bootMax.Remove(bootMax.Length - 2);
                info.BootHistoryLimit = bootMax;
                info.WithBootNum = productWithBootNum;

                string[] logs = new string[lines.Length - 3];
                for (int i = 0; i < lines.Length - 3; i++)
                {
                    logs[i] = lines[i + 3];
                }

                for (int i = 0; i < logs.Length; i++)
                {
                    item = new CameraBootHistory();
                    char[] removeChar = new char[] { };
                    // An empty trim array makes TrimStart remove leading white space.
                    string installLog = logs[i].TrimStart(removeChar);
                    // Entries containing "unknown" are skipped.
                    if (!installLog.Contains("unknown"))
                    {
                         // Extracts a weekday, month, day, time and year timestamp. A line without
                         // one gives an empty string, and ParseExact then throws, which is not
                         // caught here.
                         string utcDate = DeviceCtrl.GetSubString(installLog, @"(Sun|Mon|Tue|Wed|Thu|Fri|Sat) (Jan|Feb|Mar|Apr|May|Jun|Jul|Aug|Sep|Oct|Nov|Dec)\s+\d+ \d{2}:\d{2}:\d{2} \d{4}");
                         string[] dateFormatArray = new string[] { "ddd MMM  d HH:mm:ss yyyy", "ddd MMM d HH:mm:ss yyyy" };
                        // The two formats accept a single-digit day padded with either two spaces
                        // or one. The test that follows drops entries later than the product
                        // TimeStamp, comparing both values as parsed with no zone adjustment.
                        DateTime utcTicks = DateTime.ParseExact(utcDate, dateFormatArray, DateTimeFormatInfo.InvariantInfo, DateTimeStyles.None);

                        // 機体時刻より未来の起動履歴は除外
                        if (DateTime.Parse(camProductInfo.TimeStamp) >= utcTicks)
                        {
                            // Normalised to yyyy.MM.dd HH:mm:ss, the layout that CalcTime and the
                            // second pattern in CalcOrigTime expect.
                            item.UtcDate = utcTicks.ToString("yyyy.MM.dd HH:mm:ss");

                            item.StartupDate = DeviceCtrl.CalcTime(item.UtcDate);

                            

                            // 元データ情報
                            item.OriginalData = installLog.Replace(utcDate, utcTicks.ToString("yyyy.MM.dd HH:mm:ss"));
                            // OriginalData is the raw line with its timestamp rewritten in the
                            // normalised layout; CalcOrigTime then shifts that timestamp into the
                            // selected zone.
                            item.OriginalDataUtc = DeviceCtrl.CalcOrigTime(item.OriginalData);

                            // i counts entries from the fourth line, so i + 3 is the entry's
                            // zero-based line index in the file.
                            item.BootIndex = i + 3;
                            item.FilePath = productFilePath;

                            item.CamProductinfo = camProductInfo;
                            item.ErrorLevel = "";
                            item.ErrorKind = DeviceCtrl.LOGERROR_KIND.noError.ToString();
                            item.Remarks = new MultiLanguageInfo();
                            item.Remarks.DefaultUse = string.Empty;
                            item.Remarks.Japanese = string.Empty;
                            item.Remarks.English = string.Empty;
                            item.ErrorDetail = new MultiLanguageInfo();
                            item.ErrorDetail.DefaultUse = "";
                            item.ErrorDetail.Japanese = "";
                            item.ErrorDetail.English = "";
                            item.InsideInfo = new MultiLanguageInfo();
                            item.InsideInfo.DefaultUse = "";
                            item.InsideInfo.Japanese = "";
                            item.InsideInfo.English = "";
                            item.Factor = new RebootKind();
                            item.FactorDetail = new RebootKind();
                            item.BootFactor = "";
                            item.ReportContent = new ReportContentList();
                            item.BootFileName = DeviceCtrl.FILENAME_BOOTHIST;
                            item.RebootFileName = new RebootKind();
                            item.Opinion = new RebootKind();
                            item.Coping = new RebootKind();
                            item.IsMark = "";
                            info.BootHistory.Add(item);
                        }
                    }
                    
                }
                
            }
            return info;
        }
        /// <summary>
        /// カメラ起動履歴情報の初期化
        /// </summary>
        /// <returns></returns>
        private static CameraBootInfo InitBootHist()
        {
            CameraBootInfo info = new CameraBootInfo();
            // Defaults returned when the file has fewer than three lines.
            info.BootCounter = "0";
            info.BootHistoryLimit = "0";
            info.WithBootNum = productWithBootNum;
            info.BootHistory = new List<CameraBootHistory>();
            return info;
        }
        /// <summary>
        /// 時刻補正計算
        /// </summary>
        /// <param name="utcDate"></param>
        /// <returns></returns>
        private static string CalcTime(string utcDate)
        {
            if (!string.IsNullOrEmpty(utcDate))
            {
                // timeZone indexes the shared timeZoneList. Only BaseUtcOffset is applied, so
                // daylight saving is not considered. With a +09:00 offset, 20:00:00 becomes
                // 05:00:00 on the next day.
                int pTimeZone = timeZone;
                TimeSpan ts = timeZoneList[pTimeZone].BaseUtcOffset;

                DateTime date = DateTime.Parse(utcDate);
                date = date + ts;

                return date.ToString("yyyy.MM.dd HH:mm:ss");
            }
            else
            {
                // Null or empty input is returned unchanged.
                return utcDate;
            }
        }

        /// <summary>
        /// 単位付きのデータを作成する
        /// </summary>
        /// <param name="caminfo">取得情報</param>
        /// <param name="filePath">取得ファイルのパス</param>
        /// <returns>取得結果</returns>
        private static void GetCpuData(CamCpuInfo caminfo, string filePath)
        {
            string[] lines = null;

            string cpuVal;
            string devVal;
            string cpuAvg = "";
            string devAvg = "";

            string value = "CPU:";
            string valueStart = "nic ";
            string valueEnd = "% idle";

            // ログファイル読込結果を格納
            try
            {
                // Read errors are swallowed and lines stays null, which makes the result "%/%".
                lines = System.IO.File.ReadAllLines(filePath);
            }
            catch (Exception e)
            {
            }

            if (lines != null && lines.Length > 0)
            {
                for (int i = 0; i < lines.Length; i++)
                {
                    if (lines[i].Length > 0)
                    {
                        if (lines[i].Contains(value))
                        {
                            // The text between "nic " and "% idle" is taken as the idle
                            // percentage.
                            int start = lines[i].IndexOf(valueStart) + valueStart.Length;
                            int end = lines[i].IndexOf(valueEnd);
                            if (cpuAvg.Length <= 0)
                            {
                                cpuVal = lines[i].Substring(start, end - start);
                                // Load is 100 minus idle, rounded to two places away from zero, so
                                // idle 75.5 gives 24.5. The first CPU: line fills cpuAvg, and
                                // every later one overwrites devAvg, so the last such line wins.
                                double averageRounded = Math.Round(double.Parse((100 - double.Parse(cpuVal)).ToString()), 2, MidpointRounding.AwayFromZero);
                                cpuAvg = averageRounded.ToString();
                            }
                            else
                            {
                                devVal = lines[i].Substring(start, end - start);
                                double averageRounded = Math.Round(double.Parse((100 - double.Parse(devVal)).ToString()), 2, MidpointRounding.AwayFromZero);
                                devAvg = averageRounded.ToString();
                            }
                        }
                        // Every non-empty line, matching or not, is kept in LogInfo.
                        caminfo.LogInfo.Add(lines[i]);
                    }
                }
            }

            // Two CPU: lines with idle 90 and 80 give "10%/20%"; with no such line the result is
            // "%/%".
            caminfo.CpuLoadData = cpuAvg + "%/" + devAvg + "%";

        }
        /// <summary>
        /// IPアドレスを取得する
        /// </summary>
        /// <param name="filePath">取得ファイルのパス</param>
        /// <returns>取得結果</returns>
        private static string GetIpAddress(string filePath)
        {
            string[] lines = null;

            string eth0 = "";
            string addr = "";
            string retAddr = "";

            try
            {
                lines = System.IO.File.ReadAllLines(filePath);
            }
            catch (Exception e)
            {
                // A read failure returns null, while a file without a match returns an empty
                // string.
                return null;
            }

            if (lines.Length > 0)
            {
                for (int i = 0; i < lines.Length; i++)
                {
                    eth0 = "eth0";
                    addr = "addr:";
                    // Looks for an eth0 line immediately followed by an addr: line; an eth0 match
                    // on the last line makes lines[i + 1] throw.
                    if (lines[i].Contains(eth0) && lines[i+1].Contains(addr))
                    {
                        int pos = i + 1;
                        int start = lines[pos].IndexOf(addr) + addr.Length;
                        // The address ends at the next space, so a space must follow it on that
                        // line.
                        int end = lines[pos].IndexOf(" ", start);
                        retAddr = lines[pos].Substring(start, end - start);
                        // Only the first matching interface block is used.
                        break;
                    }
                }
            }
            return retAddr;
        }

        /// <summary>
        /// 正規表現に一致する文字列を取得する
        /// </summary>
        /// <param name="value">解析対象文字列</param>
        /// <param name="regex">正規表現</param>
        /// <returns>文字列</returns>
        private static string GetSubString(string value, string regex)
        {
            // Returns only the first match; the pattern is compiled again on each call.
            Match m = (new Regex(regex)).Match(value);
            if (m.Success)
            {
                return m.Value;
            }
            return string.Empty;
        }
        /// <summary>
        /// カメラ起動履歴、稼働時間を計算する
        /// </summary>
        /// <param name="timestamp">製品情報ファイル更新時間</param>
        /// <param name="camHist">カメラ起動履歴</param>
        /// <param name="histTimestamp">起動履歴ファイル更新時間</param>
        /// <returns>稼動時間</returns>
        private static CameraItem CalcCamActiveTime(string timestamp, List<CameraBootHistory> camHist, string histTimestamp)
        {
            CameraItem camActiveTime = new CameraItem();
            // timestamp is the end point. The start point is the last history entry's UtcDate, or
            // histTimestamp when there is no history or that entry has no date.
            DateTime nowTime = DateTime.Parse(timestamp);
            DateTime prevTime = new DateTime();
            
            if (timestamp.Length > 0 && camHist.Count > 0)
            {
                // Last means last in list order, which GetBootInfo keeps in file order.
                if (camHist[camHist.Count - 1].UtcDate.Length > 0)
                {
                    prevTime = DateTime.Parse(camHist[camHist.Count - 1].UtcDate);
                }
                else
                {
                    prevTime = DateTime.Parse(histTimestamp);
                }
            }
            else
            {
                prevTime = DateTime.Parse(histTimestamp);
            }

            TimeSpan resTime = nowTime - prevTime;
            int outVal;

            // InsideData keeps the full span text, such as 2.03:00:00.
            camActiveTime.InsideData = resTime.ToString();

            string hms = resTime.ToString(@"hh\:mm\:ss");

            int dayRes = resTime.Days;

            // Any leftover hours, minutes or seconds round the day count up: 2 days and 3 hours
            // gives 3, while exactly 2 days gives 2.
            if (hms != "00:00:00")
            {
                dayRes++;
            }
            outVal = dayRes;
            camActiveTime.Item = outVal.ToString();

            return camActiveTime;
        }

        /// <summary>
        /// 起動履歴を表示用に変更する
        /// </summary>
        /// <param name="camhist">カメラ起動履歴</param>
        /// <returns>変更結果</returns>
        private static string CalcOrigTime(string camhist)
        {
            // 時刻文字列取得するために不要項目を削除する
            char[] removeChar = new char[] { };
            // An empty trim array trims leading white space.
            string lineString = camhist.TrimStart(removeChar);

            // 時刻文字列取得
            string endDate = DeviceCtrl.GetSubString(lineString, @"\d{4}.\d{2}.\d{2} \d{2}:\d{2}:\d{2}.\d{6}");
            // The dots in these patterns match any character, while ParseExact below requires real
            // dots, so a match with another separator throws there. Without a six-digit fraction,
            // the plain seconds timestamp is shifted through CalcTime and the trimmed line is
            // returned; with neither form, the input comes back as given.
            if (endDate == "")
            {
                // 時刻文字列取得
                string createDate = DeviceCtrl.GetSubString(lineString, @"\d{4}.\d{2}.\d{2} \d{2}:\d{2}:\d{2}");

                if (createDate != "")
                {
                    return lineString.Replace(createDate, CalcTime(createDate));
                }
                else
                {
                    return camhist;
                }
            }

            String[] dateFormatArr = { "yyyy.MM.dd HH:mm:ss.ffffff" };
            DateTime checkDt = DateTime.ParseExact(endDate, dateFormatArr, DateTimeFormatInfo.InvariantInfo, DateTimeStyles.None);

            char[] removeChar2 = new char[] { };
            string existDate = DeviceCtrl.GetSubString(camhist.TrimStart(removeChar2), @"\d{4}.\d{2}.\d{2} \d{2}:\d{2}:\d{2}.\d{6}");
            if (existDate == "")
            {
                return camhist;
            }

            char[] removeChar1 = new char[] { };
            string trimHist = camhist.TrimStart(removeChar1);

            string lastUtcDate = DeviceCtrl.GetSubString(trimHist, @"\d{4}.\d{2}.\d{2} \d{2}:\d{2}:\d{2}.\d{6}");

            String[] dateFormatArray = { "yyyy.MM.dd HH:mm:ss.ffffff" };
            DateTime utcTicks = DateTime.ParseExact(lastUtcDate, dateFormatArray, DateTimeFormatInfo.InvariantInfo, DateTimeStyles.None);
            int bufTimeZone = timeZone;
            TimeSpan ts = timeZoneList[bufTimeZone].BaseUtcOffset;
            // The same BaseUtcOffset shift as CalcTime, keeping the microseconds.
            utcTicks = utcTicks + ts;

            // The line is rebuilt by position: the 26-character timestamp at 0, a 9-character
            // field at 27 to 35 and the remainder from 37, joined with single spaces. A line
            // shorter than 37 characters makes Substring throw.
            string camRelhost = trimHist.Substring(27, 9);
            string lastStr = trimHist.Substring(37);
            char split = ' ';
            string newHist = utcTicks.ToString("yyyy.MM.dd HH:mm:ss.ffffff") + split + camRelhost + split + lastStr;

            return newHist;
        }
        /// <summary>
        /// IPアドレスを3桁に変換して返却する
        /// </summary>
        /// <param name="value">IPアドレス</param>
        /// <returns>変換結果</returns>
        private static string ConvertIpAddress(string value)
        {
            // Each dotted part is left-padded to three digits and the parts are joined without
            // separators: parts 7, 45 and 123 give 007045123. Longer parts are not truncated.
            string[] s = System.Text.RegularExpressions.Regex.Split(value, @"\.");
            string retVal = "";
            for (int i = 0; i < s.Length; i++)
            {
                retVal += s[i].PadLeft(3, '0');
            }

            return retVal;
        }

        /// <summary>
        /// 指定されたレコーディングフォルダ名からIPアドレスを取得する
        /// </summary>
        /// <param name="folderName">レコーディングフォルダ名</param>
        /// <returns>取得結果</returns>
        private static string GetIpAddressForFolder(string folderName)
        {
            string ip = "";
            string separator = "_";
            if (folderName.Contains(separator))
            {
                // Returns the text between the first and last underscore, so rec_abc_01 gives abc.
                // A name with a single underscore or with no underscore returns empty.
                int start = folderName.IndexOf(separator) + 1;
                int end = folderName.LastIndexOf(separator);
                ip = folderName.Substring(start, Math.Max(0, end - start));
            }
            return ip;
        }
    }
}
