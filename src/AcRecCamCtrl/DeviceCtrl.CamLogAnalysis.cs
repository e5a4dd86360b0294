/*
 * Runs the log analysis for one camera on a worker thread. It unpacks a six-slot parameter array,
 * can ping the camera first, and reads the camera's identity with GetInfo. It stops if the model
 * is not handled or its hardware looks changed; otherwise it downloads the log archive, unpacks
 * the outer archive and the nested pflog.tgz, reads the boot history and a dump time, and stores
 * the computed active time. Every stage and outcome is reported by writing into the shared
 * TargetDeviceInfo and then passing it to the caller's callback. IsNormalEndCode judges every
 * result code by its upper 16 bits.
 */
namespace Lorvolin.Bus.AdminConsole.AcRecCamCtrl
{
    using System;
    using System.Runtime.InteropServices;
    using System.Threading;
    using System.Web.Script.Serialization;
    using System.Xml.Serialization;
    
    // ACRecCamCtrl ライブラリ 用 DeviceCtrl クラス
    public partial class DeviceCtrl
    {
        #region コンストラクタ
        #endregion コンストラクタ

        #region メソッド
        #region publicメソッド

        #endregion

        #region privateメソッド

        #region staticメソッド

        #region デバイスのログを解析
        /// <summary>
        /// [スレッド] デバイスのログを解析
        /// </summary>
        /// <param name="threadParameter">System.Threading.Threadクラスの'Start'メソッドに渡されるパラメータ</param>
        public static void ThreadCamLogAnalysisSub(object threadParameter)
        {
            // Always true, so the comparisons against it below are plain boolean tests: "x ==
            // test" means x is true and "x != test" means x is false.
            bool test = true;
            
            // スレッドパラメータをデバイス情報クラスへキャスト
            AcCommon.TargetDeviceInfo devInfo = (AcCommon.TargetDeviceInfo)((object[])threadParameter)[0];

            // 処理状況変更の通知先に送るデリゲート
            DelegateCallbackChangedExecuteState callbackChangedExecuteState = (DelegateCallbackChangedExecuteState)((object[])threadParameter)[1];

            // PINGによる死活確認を行うかどうか
            bool recorderLog = (bool)((object[])threadParameter)[2];

            // ログの出力先ディレクトリ
            string logDir = (string)((object[])threadParameter)[3];

            // キャンセル処理用のスレッドセーフなイベントを通知するためのクラス
            CancellationTokenSource cancelTokenSource = (CancellationTokenSource)((object[])threadParameter)[4];

            // クロックリワーク判定を行うかどうか
            bool CamLight = (bool)((object[])threadParameter)[5];

            // The parameter must be an object array of at least six slots in this order: device
            // info, callback, ping flag, base log directory, cancellation source, clock rework
            // flag. A shorter array or a value of the wrong type throws in the casts above, and a
            // null device info ends the thread without any notification.
            if (null != devInfo)
            {
                // ステータス表示用変数をログ分析要求に更新し、通知を行います
                devInfo.ExistPingErr = false;
                // Result1, Result2 and Result3 are stage flags: cleared here, then set to true as
                // the identity read, the log download and the analysis stages are reached, so a
                // stopped run shows how far it got.
                devInfo.Result1 = false;
                devInfo.Result2 = false;
                devInfo.Result3 = false;
                // Saves the current result so it can be put back after the temporary progress code
                // sent below.
                int statusTmp = devInfo.Result;
                devInfo.ActiveTime = "";
                devInfo.DeviceState = AcCommon.SystemAdmin.eProgressDeviceStates.Processing;
                // The first notification carries the cleared flags, an empty active time and the
                // stopped state before any network work starts.
                callbackChangedExecuteState(devInfo);


                // The ping stage runs only when the third parameter is true; otherwise control
                // goes straight to the cancel check.
                if (recorderLog == test)
                {
                    // 対象カメラへPINGによる死活確認
                    // 処理状況の変更
                    devInfo.Result = 13135227;
                    // Progress codes are written into Result only so the callback can show them.
                    callbackChangedExecuteState(devInfo);

                    // ping による死活チェック
                    if (null == s_DevCtrl)
                    {
                        // The ping controller is created on first use and kept in the static field
                        // for later runs.
                        s_DevCtrl = new AcForms.PingControl();
                    }
                    s_DevCtrl.PingDevices(devInfo);
                    // PingDevices writes its outcome into devInfo.Result, which IsSuccess then
                    // inspects.
                    if (AcForms.PingControl.IsSuccess(devInfo.Result) == false)
                    {
                        // 対象カメラへのpingに失敗した場合、処理を中止する。(変数の更新もここまで)
                        devInfo.DeviceState = AcCommon.SystemAdmin.eProgressDeviceStates.Finished;
                        // ExistPingErr marks that this run ended at the ping stage, unlike the
                        // other error endings.
                        devInfo.ExistPingErr = true;
                        devInfo.Result = 131286612;
                        
                        // 処理状況の変更通知
                        callbackChangedExecuteState(devInfo);
                        // No identity read or download is attempted for a camera that did not
                        // answer the ping.
                        return;
                    }

                    // 状態復帰
                    statusTmp = devInfo.Result;
                }

                // キャンセルチェック
                if (true == IsCanceled(cancelTokenSource, devInfo))
                {
                    // キャンセルが押された場合

                    // ステータス表示用変数を更新
                    devInfo.DeviceState = AcCommon.SystemAdmin.eProgressDeviceStates.Finished;
                    // Every cancel check in this method reports the same code with the error state
                    // and returns at once. Cancellation is seen only at these checkpoints, never
                    // during GetInfo or DownloadLog.
                    devInfo.Result = 1179718596;

                    // 処理状況の変更通知
                    callbackChangedExecuteState(devInfo);
                    return;
                }

                // 処理状況の変更
                devInfo.Result = 13135228;
                callbackChangedExecuteState(devInfo);
                // Puts back the value saved before the progress code; GetInfo overwrites it again
                // right after.
                devInfo.Result = statusTmp;

                StGetInfo stGetInfo = null;

                // DevType and ModelNo receive the numbers mapped from the camera's reported names
                // and stay -1 if nothing sets them.
                int DevType = -1, ModelNo = -1;
                int errorCode = -1;
                // GetInfo fills stGetInfo and returns a code: its upper 16 bits decide success in
                // IsNormalEndCode, and its lower 16 bits carry the detail tested in the branches
                // below.
                devInfo.Result = GetInfo(devInfo, ref stGetInfo);

                devInfo.Result1 = true;
                if (IsNormalEndCode(devInfo.Result) != test)
                {
                    // Masking with 0xffff keeps only the lower 16 bits, so any failing code whose
                    // detail is 401 is matched here whatever its category; the comments name this
                    // case an authentication error and the next one access denied.
                    if (401 == (devInfo.Result & 0xffff))
                    {
                        // 認証エラーの場合
                        devInfo.Result = 329777553;
                        devInfo.DeviceState = AcCommon.SystemAdmin.eProgressDeviceStates.Finished;
                        callbackChangedExecuteState(devInfo);
                    }
                    else if (403 == (devInfo.Result & 0xffff))
                    {
                        // アクセスが拒否された場合
                        devInfo.Result = 329777555;
                        devInfo.DeviceState = AcCommon.SystemAdmin.eProgressDeviceStates.Finished;
                        callbackChangedExecuteState(devInfo);
                    }
                    else if ((28057 == (devInfo.Result & 0xffff)) ||
                        (28058 == (devInfo.Result & 0xffff)))
                    {
                        // For these two detail codes the certificate expiry date from stGetInfo is
                        // also copied, so the caller can show it with the error.
                        int nResult = devInfo.Result;

                        // 328007680 is 5005 shifted left by 16, so OR-ing in the lower 16 bits
                        // gives category 5005 with the original detail. For example, detail 28057
                        // gives 328035737, which IsNormalEndCode treats as a failure.
                        devInfo.Result = 328007680 | (nResult & 0xffff);
                        devInfo.DeviceState = AcCommon.SystemAdmin.eProgressDeviceStates.Finished;
                        devInfo.CertExpiratDate = stGetInfo.certExpiratDate;
                        callbackChangedExecuteState(devInfo);
                    }
                    // something went wrong with access
                    else
                    {
                        int nResult = devInfo.Result;
                        // Any other failure keeps its detail code under the same category 5005.
                        devInfo.Result = 328007680 | (nResult & 0xffff);
                        devInfo.DeviceState = AcCommon.SystemAdmin.eProgressDeviceStates.Finished;
                        callbackChangedExecuteState(devInfo);
                    }
                }
                else
                {
                    // カメラの情報確認成功の場合(カメラの情報取得処理ここまで)
                    if (null != stGetInfo)
                    {
                        // Set only when the numbers mapped now differ from those devInfo held
                        // before; it decides whether the log stages run at all.
                        bool hardwareChanged = false;

                        // 機種番号の取得が失敗の場合
                        if (false == AcCommon.DeviceInfoBasic.ChangeModelNo(stGetInfo.name, stGetInfo.altname,
                            ref DevType, ref ModelNo))
                        {
                            // 機種番号管理クラスに無いモデルの場合
                            if (false == AcCommon.DeviceInfoBasic.IsModelCameraBB((AcCommon.SystemAdmin.ModelCamera)ModelNo))
                            {
                                // ChangeModelNo could not map the reported names. Unless
                                // IsModelCameraBB accepts the resulting ModelNo, type 1 and model
                                // 132 are stored and the run goes on with hardwareChanged left
                                // false.
                                devInfo.DevType = 1;
                                devInfo.ModelNo = 132;
                            }
                            else
                            {
                                // ソフトウェアアップデートを行えない機種
                                devInfo.DeviceState = AcCommon.SystemAdmin.eProgressDeviceStates.Finished;
                                devInfo.Result = 329780167;
                                callbackChangedExecuteState(devInfo);
                                // A model accepted by IsModelCameraBB after a failed mapping ends
                                // here with the not-handled-model code.
                                return;
                            }
                        }
                        else
                        {
                            // 変更前の機種名称から機種番号を引き当てる
                            string NewModelName = devInfo.ModelName + stGetInfo.suffix;

                            // The name stored before this read, plus the reported suffix, is
                            // mapped again to get the model number the old name has with that
                            // suffix.
                            int NewDevType = -1;
                            int NewModelNo = -1;

                            // 変更前の機種情報から、機種番号を取得し、新しく取得した、機種名称から取得したDevTypeとModelNoを比較する
                            AcCommon.DeviceInfoBasic.ChangeModelNo(NewModelName, ref NewDevType, ref NewModelNo);

                            // 機種名称が変更になっていた場合、HW変更とする
                            if ( (devInfo.DevType != DevType) || ((devInfo.ModelNo != ModelNo) && (NewModelNo != ModelNo))) {
                                // A different DevType always counts as a change. A different
                                // ModelNo counts only if it also differs from NewModelNo. Example:
                                // stored ModelNo 10, new ModelNo 12 and NewModelNo 12, so the
                                // suffix alone explains the difference and no change is flagged.
                                hardwareChanged = true;
                            }

                            // ステータス表示用変数を更新                    
                            devInfo.DevType = DevType;
                            // The newly mapped numbers replace the stored ones even when a change
                            // was found, before that error is reported below.
                            devInfo.ModelNo = ModelNo;
                        }

                        // カメラの情報取得成功(log analyze open log file and see if it need to continue)
                        devInfo.Version = stGetInfo.ver;
                        // From here devInfo.ModelName equals stGetInfo.name, so the archive folder
                        // and the archive file named below start with the same model name.
                        devInfo.ModelName = stGetInfo.name;
                        devInfo.AltName = stGetInfo.altname;
                        // The reported MAC text is converted to the byte array form kept in
                        // devInfo.
                        devInfo.MacAddr = AcCommon.ConvertMAC.ToByteArry(stGetInfo.mac);
                        devInfo.SerialNo = stGetInfo.serialNo;
                        devInfo.CertExpiratDate = stGetInfo.certExpiratDate;
                        devInfo.Firmware = stGetInfo.firmware;
                        devInfo.IsDbRegCamera = stGetInfo.isDbRegCamera;
                        devInfo.IsSaveLoadFlag = stGetInfo.isSaveLoadFlag;

                        // HW変更が無い場合のみログ解析を行う
                        if (hardwareChanged != test) {
                            // Only cameras for which IsModelUniphierS2 holds, except model number
                            // 145, get their logs analysed. The test uses the local ModelNo from
                            // ChangeModelNo, not the value stored in devInfo by the mapping
                            // fallback.
                            if (true == AcCommon.DeviceInfoBasic.IsModelUniphierS2((AcCommon.SystemAdmin.ModelCamera)ModelNo) && ModelNo != 145)
                            {
                                // Reports the identity just copied into devInfo before the next
                                // cancel check.
                                callbackChangedExecuteState(devInfo);

                                // キャンセルチェック
                                if (true == IsCanceled(cancelTokenSource, devInfo))
                                {
                                    // キャンセルが押された場合

                                    // ステータス表示用変数を更新
                                    devInfo.DeviceState = AcCommon.SystemAdmin.eProgressDeviceStates.Finished;
                                    devInfo.Result = 1179718596;

                                    // 処理状況の変更通知
                                    callbackChangedExecuteState(devInfo);
                                    return;
                                }

                                // カメラへログ取得のアクセス処理の開始
                                // ※カメラログ取得処理開始
                                devInfo.Result = 13135232;
                                callbackChangedExecuteState(devInfo);
                                devInfo.Result2 = true;

                                // ログファイル名の生成
                                DateTime nowTime = DateTime.Now;
                                // The run folder name is the local start time as yyyyMMdd_HHmmss,
                                // then an underscore and the camera address. Runs against one
                                // camera that start in different seconds get separate folders.
                                string logFileName = nowTime.ToString("yyyyMMdd_HHmmss", null) +
                                                        string.Format(null, "_{0:s}", devInfo.IpAddress);
                                // ログファイルの生成先ディレクトリのパスを生成
                                logDir = System.IO.Path.Combine(logDir, logFileName);

                                // Keeps the run folder root; logDir is extended further below, and
                                // this root is the folder deleted after analysis.
                                string logDir3 = logDir;

                                // カメラのログ取得処理を開始します
                                try
                                {
                                    // DownloadLog writes the log files under the run folder and
                                    // receives stGetInfo by reference; the serial number is copied
                                    // back from it just after.
                                    errorCode = DownloadLog(
                                        devInfo.IpAddress,
                                        devInfo.HttpPort,
                                        devInfo.FtpPort,
                                        devInfo.TelnetPort,
                                        devInfo.UserName,
                                        devInfo.Password,
                                        logDir,
                                        devInfo.ModelName,
                                        devInfo.Https,
                                        DevType,
                                        ModelNo,
                                        ref stGetInfo, 
                                        devInfo.RecHttpsPort);
                                    devInfo.SerialNo = stGetInfo.serialNo;

                                    // A failure code is thrown so that it goes through the logging
                                    // catch block below. A success code is replaced by 13107200,
                                    // which is 200 shifted left by 16 and so still passes the
                                    // normal-end check.
                                    if (false == IsNormalEndCode(errorCode))
                                    {
                                        // ダウンロード失敗
                                        throw new Lorvolin.Bus.AdminConsole.AcCommon.AdminConsoleException(errorCode);
                                    }
                                    else
                                    {
                                        // ダウンロード完了
                                        errorCode = 13107200;
                                    }
                                }
                                catch (Lorvolin.Bus.AdminConsole.AcCommon.AdminConsoleException adminConsoleEx)
                                {
                                    // Logs the failure with model name and address; the code
                                    // carried by the exception becomes the result.
                                    Lorvolin.Bus.AdminConsole.AcCommon.SharedInstance.AppLog.Write(
                                        AcCommon.AppLogCtrl.LogLevel.Error,
                                        devInfo.ModelName,
                                        AcCommon.ConvertIp.ToString(devInfo.IpAddress.GetAddressBytes()),
                                        "ファイルのダウンロード",
                                        "ThreadLogDownloadSub(ThreadDownloadLog)",
                                        "AdminConsoleException",
                                        adminConsoleEx.ToString(),
                                        String.Empty);

                                    errorCode = adminConsoleEx.ErrorCode;
                                }
                                catch (System.Exception ex)
                                {
                                    // Any other exception is logged and mapped to one fixed
                                    // download failure code.
                                    Lorvolin.Bus.AdminConsole.AcCommon.SharedInstance.AppLog.Write(
                                        AcCommon.AppLogCtrl.LogLevel.Error,
                                        devInfo.ModelName,
                                        AcCommon.ConvertIp.ToString(devInfo.IpAddress.GetAddressBytes()),
                                        "ファイルのダウンロード",
                                        "ThreadLogDownloadSub(ThreadDownloadLog)",
                                        "Exception",
                                        ex.ToString(),
                                        String.Empty);

                                    // ファイルのダウンロードに失敗
                                    errorCode = 329782154;
                                }
                                finally
                                {
                                    // Runs on every path, so devInfo.Result always holds the
                                    // download outcome before it is checked.
                                    devInfo.Result = errorCode;
                                }

                                // ログファイルのエラーコードチェック
                                if (false == IsNormalEndCode(errorCode))
                                {
                                    // ログファイルのダウンロード失敗なので、ここで処理状態を停止状態にして、処理を戻す
                                    devInfo.DeviceState = AcCommon.SystemAdmin.eProgressDeviceStates.Finished;

                                    // 変更通知
                                    callbackChangedExecuteState(devInfo);
                                }
                                else
                                {
                                    // ダウンロード
                                    devInfo.Result = 327685000;
                                    // Reports the download as finished before the last cancel
                                    // checkpoint.
                                    devInfo.Result2 = true;
                                    // 変更通知
                                    callbackChangedExecuteState(devInfo);

                                    // キャンセルチェック
                                    if (true == IsCanceled(cancelTokenSource, devInfo))
                                    {
                                        // キャンセルが押された場合

                                        // ステータス表示用変数を更新
                                        devInfo.DeviceState = AcCommon.SystemAdmin.eProgressDeviceStates.Finished;
                                        devInfo.Result = 1179718596;

                                        // 処理状況の変更通知
                                        callbackChangedExecuteState(devInfo);
                                        return;
                                    }

                                    // 処理状況の変更
                                    devInfo.Result = 13135250;
                                    callbackChangedExecuteState(devInfo);
                                    // The analysis stage begins; the expected archive is found
                                    // under the run folder, in ModelName_address_vVersion\Logs.
                                    devInfo.Result3 = true;

                                    // ログファイルの生成先ディレクトリのパスを生成
                                    logDir = System.IO.Path.Combine(logDir, string.Format(null, "{0:s}_{1:s}_v{2:s}", 
                                        devInfo.ModelName, devInfo.IpAddress, stGetInfo.ver));
                                    
                                    // With model name M and version 2 the file is
                                    // M_<address>_v2.tgz, inside the Logs folder of
                                    // M_<address>_v2.
                                    string logFileName2 = string.Format(
                                        null,
                                        "{0:s}_{1:s}_v{2:s}.tgz",
                                        stGetInfo.name,
                                        devInfo.IpAddress,
                                        stGetInfo.ver);

                                    logDir = System.IO.Path.Combine(logDir, "Logs");

                                    string strZipFileName;
                                    strZipFileName = System.IO.Path.Combine(logDir, logFileName2);

                                    // The current time converted to UTC and formatted as
                                    // yyyy.MM.dd HH:mm:ss becomes the timestamp up to which the
                                    // active time is calculated.
                                    DateTime nowUTC = TimeZoneInfo.ConvertTimeToUtc(DateTime.Now);
                                    string nowTimeString = nowUTC.ToString("yyyy.MM.dd HH:mm:ss");

                                    // A missing archive, a failed unpack of it, or a missing inner
                                    // pflog.tgz each end the run with their own code.
                                    if (false == System.IO.File.Exists(strZipFileName))
                                    {
                                        // ファイルが見つからなかった場合は失敗させる。
                                        devInfo.DeviceState = AcCommon.SystemAdmin.eProgressDeviceStates.Finished;
                                        devInfo.Result = 329780171;

                                        // 処理状況の変更通知
                                        callbackChangedExecuteState(devInfo);
                                    }
                                    else if (false == AcForms.CommonControl.DecompressTgz(strZipFileName, true))
                                    {
                                        // ファイルの解凍に失敗した場合
                                        devInfo.DeviceState = AcCommon.SystemAdmin.eProgressDeviceStates.Finished;
                                        devInfo.Result = 329782236;

                                        // 処理状況の変更通知
                                        callbackChangedExecuteState(devInfo);
                                    }
                                    else
                                    {
                                        //unzip lower_level pflog.tgz
                                        string strZipDmpFileName = System.IO.Path.Combine(AcForms.CommonControl.GetExtractPath(strZipFileName, true), "mnt", "log", "pflog.tgz");
                                        // The nested pflog.tgz is looked for under mnt\log in the
                                        // folder where the outer archive was unpacked.
                                        // GetExtractPath gets the same flag as the DecompressTgz
                                        // call that made that folder.
                                        if (false == System.IO.File.Exists(strZipDmpFileName))
                                        {
                                            devInfo.DeviceState = AcCommon.SystemAdmin.eProgressDeviceStates.Finished;
                                            devInfo.Result = 329782237;
                                            callbackChangedExecuteState(devInfo);

                                        }
                                        else
                                        {
                                            // The inner archive is unpacked with the flag false,
                                            // and the boot history is later looked up in its
                                            // extract path with the same flag.
                                            bool success = (AcForms.CommonControl.DecompressTgz(strZipDmpFileName, false));

                                            if (!success)
                                            {
                                                // ファイルの解凍に失敗した場合
                                                devInfo.DeviceState = AcCommon.SystemAdmin.eProgressDeviceStates.Finished;
                                                devInfo.Result = 329782236;

                                                // 処理状況の変更通知
                                                callbackChangedExecuteState(devInfo);
                                            }
                                            else
                                            {
                                                bool sucessSearchFileInTgz;
                                                // ファイルを検索
                                                DateTime dtDamp = new DateTime();
                                                // SearchFileInTgz fills dtDamp with a time taken
                                                // from the inner archive; when it fails, dtDamp is
                                                // not used and the last active time stays empty.
                                                sucessSearchFileInTgz = (AcForms.CommonControl.SearchFileInTgz(strZipDmpFileName, ref dtDamp) == test);

                                                CameraProductInfo camInfo = new CameraProductInfo();
                                                // The sys folder comes from the outer archive's
                                                // extraction, not from the inner one.
                                                string strZipSysFile = System.IO.Path.Combine(AcForms.CommonControl.GetExtractPath(strZipFileName, true), "mnt", "log", "log", "sys");
                                                if (CamLight)
                                                {
                                                    string strFulltestFile = System.IO.Path.Combine(strZipSysFile, "amba_stats", "1", "test_encode");
                                                    // Only when the sixth parameter is true; otherwise
                                                    // IsClockRework keeps whatever value devInfo already
                                                    // held.
                                                    devInfo.IsClockRework = GetIsClockRework(strFulltestFile);
                                                }

                                                // カメラの情報取得成功の場合
                                                camInfo.TimeStamp = nowTimeString;

                                                // The boot history comes from the inner archive's
                                                // extraction; without it the run ends with the same
                                                // code as a missing pflog.tgz.
                                                string strZipBootHist = System.IO.Path.Combine(AcForms.CommonControl.GetExtractPath(strZipDmpFileName, false), "log", "boothist");
                                                if (false == System.IO.File.Exists(strZipBootHist))
                                                {
                                                    devInfo.DeviceState = AcCommon.SystemAdmin.eProgressDeviceStates.Finished;
                                                    devInfo.Result = 329782237;
                                                    callbackChangedExecuteState(devInfo);
                                                }
                                                else
                                                {
                                                    // GetBootInfo parses the boot history into a list,
                                                    // and the number of its entries becomes the reported
                                                    // boot count.
                                                    CameraBootInfo cameraBootInfo = GetBootInfo(strZipBootHist, camInfo, strZipFileName);
                                                    string lastActiveTime = "";
                                                    if (sucessSearchFileInTgz == test)
                                                    {
                                                        lastActiveTime = dtDamp.ToString("yyyy.MM.dd HH:mm:ss");
                                                    }
                                                    int bootCount = cameraBootInfo.BootHistory.Count;
                                                    camInfo.BootCount = (bootCount).ToString();
                                                    // CalcCamActiveTime receives the UTC timestamp, the
                                                    // boot history and the optional last active time;
                                                    // the text of its Item is what the caller sees as
                                                    // ActiveTime.
                                                    camInfo.CamActiveTime = CalcCamActiveTime(camInfo.TimeStamp, cameraBootInfo.BootHistory, lastActiveTime);
                                                    devInfo.ActiveTime = camInfo.CamActiveTime.Item;
                                                    try
                                                    {
                                                        // kill extracted directory
                                                        if (System.IO.Directory.Exists(logDir3) == true)
                                                        {
                                                            // Deletes the whole run folder, including the
                                                            // downloaded archive and both extractions. Any error
                                                            // while deleting is ignored, so the result is still
                                                            // reported.
                                                            System.IO.Directory.Delete(logDir3, true);
                                                        }
                                                    }
                                                    catch (Exception)
                                                    {
                                                    }
                                                    // 処理状況の変更
                                                    errorCode = devInfo.Result;
                                                    // Checks the result held in devInfo, which here is
                                                    // the analysis progress code 13135250. Its upper 16
                                                    // bits are 200, a normal category.
                                                    if (IsNormalEndCode(errorCode) != test)
                                                    {
                                                        devInfo.DeviceState = AcCommon.SystemAdmin.eProgressDeviceStates.Finished;

                                                        // 変更通知
                                                        callbackChangedExecuteState(devInfo);
                                                    }
                                                    else
                                                    {
                                                        // ログ解析終了
                                                        devInfo.Result = 327685000;
                                                        // The finishing code is sent with Result3 set, then
                                                        // a second notification carries the final
                                                        // DeviceState.
                                                        devInfo.Result3 = true;
                                                        // 変更通知
                                                        callbackChangedExecuteState(devInfo);

                                                        // 処理状態を終了状態に変更して、処理を戻す
                                                        devInfo.DeviceState = AcCommon.SystemAdmin.eProgressDeviceStates.Finished;

                                                        // 変更通知
                                                        callbackChangedExecuteState(devInfo);
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // ソフトウェアアップデートを行えない機種
                                devInfo.DeviceState = AcCommon.SystemAdmin.eProgressDeviceStates.Finished;
                                // Models outside the analysed set end here with the same code as a
                                // not-handled model in the mapping step.
                                devInfo.Result = 329780167;
                                callbackChangedExecuteState(devInfo);
                            }
                        }
                        else
                        {
                            // HW変更が検出された場合
                            devInfo.DeviceState = AcCommon.SystemAdmin.eProgressDeviceStates.Finished;
                            // When a hardware change is found, nothing is downloaded and only the
                            // identity fields above have been updated.
                            devInfo.Result = 329782159;

                            // 処理状況の変更通知
                            callbackChangedExecuteState(devInfo);
                        }
                    }
                    else
                    {
                        // カメラの情報が取得できなかった場合
                        devInfo.DeviceState = AcCommon.SystemAdmin.eProgressDeviceStates.Finished;

                        // 変更通知
                        callbackChangedExecuteState(devInfo);
                    }
                }
            }
        }

        /// <summary>
        /// 正常終了を示すエラーコードかどうかを判定
        /// </summary>
        /// <param name="errorCode">エラーコード</param>
        /// <returns>正常終了の場合 true</returns>
        private static bool IsNormalEndCode(int errorCode)
        {
            // Casting to uint before shifting makes the shift logical, so the category is always 0
            // to 65535. For example, 327685000 >> 16 is 5000 and 13107200 >> 16 is 200, both
            // normal, while -1 gives 65535, which is not.
            uint category = (uint)errorCode >> 16;

            // Only these eight categories count as a normal end, and the lower 16 bits are
            // ignored, so any detail code in these categories passes.
            return (5000 == category) || (200 == category) || (3000 == category) || (13000 == category) ||
                (18000 == category) || (19000 == category) || (25000 == category) || (28000 == category);
        }

        /// <summary>
        /// Reads the whole file and returns true only when its text contains the chip version
        /// marker. A missing or unreadable file gives false and is logged when an application log
        /// exists.
        /// </summary>
        public static bool GetIsClockRework(string fileName)
        {
            bool bRet = false;
            
            System.IO.StreamReader file = null;
            try
            {
                file = new System.IO.StreamReader(fileName);
            
                bRet = file.ReadToEnd().Contains("CHIP Version : S3L55M");
            }
            catch (Exception ex)
            {
                if (null != AcCommon.SharedInstance.AppLog)
                {
                    AcCommon.SharedInstance.AppLog.WriteOld(ex.ToString());
                }
                bRet = false;
            }
            finally
            {
                if (null != file)
                {
                    // Closes the reader on every path, including when reading fails after the file
                    // was opened.
                    file.Close();
                }
            }
            
            return bRet;
        }
        #endregion

        #endregion

        #endregion
        #endregion メソッド
    }
}
