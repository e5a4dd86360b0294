/*
 * Runs the per-device work on a worker thread, with one method for each job: backing up a camera's
 * adjustment values by CGI, and sending a CGI command list and optionally saving the responses.
 * Each method unpacks a positional object[] holding the target device, a StGetInfo, the
 * DevSettingData, the ping flag, the progress callback, the CancellationTokenSource and a folder
 * path; the list method also reads indexes 7 and 8. Both follow the same path: optional ping,
 * cancel check, GetInfo, model identification, then the job itself. Every outcome is written into
 * the shared TargetDeviceInfo (DeviceState and Result) and reported through updateCallback. A
 * status code counts as success when its upper 16 bits are one of a fixed set of values.
 */
using System;
using System.IO;
using System.Net.NetworkInformation;
using System.Threading;
using System.Windows.Forms;
using Lorvolin.Bus.AdminConsole.AcCommon;
using Lorvolin.Bus.AdminConsole.AcForms;
using Lorvolin.Bus.AdminConsole.AcSettingCtrl;
using Lorvolin.Bus.AdminConsole.AcRecCtrl;


namespace Lorvolin.Bus.AdminConsole.AcRecCamCtrl
{
    /// <summary>
    /// デバイス操作クラス
    /// </summary>
    public partial class DeviceCtrl
    {
        #region スレッド

        /// <summary>
        /// 調整値バックアップCGI送信スレッド
        /// </summary>
        /// <param name="threadParm">スレッド起動引数</param>
        public static void ThreadEIAdjustBackCgiSend(object threadParm)
        {
            // bDoNick is never reassigned, so each "bDoNick == x" test below simply checks that x
            // is true.
            bool bDoNick = true;

            TargetDeviceInfo deviceInfo = null;
            StGetInfo stGetInfo = null;
            int ret;
            DelegateCallbackChangedExecuteState updateCallback;
            int iRet;

            // The argument layout is fixed by position, and each cast throws if the caller puts a
            // different type at that index.
            object[] param = (object[])threadParm;
            deviceInfo = (TargetDeviceInfo)param[0];
            stGetInfo = (StGetInfo)param[1];
            DevSettingData serverSetting = (DevSettingData)param[2];
            bool bPingExec = (bool)param[3];
            updateCallback = (DelegateCallbackChangedExecuteState)param[4];
            CancellationTokenSource cancelToken = (CancellationTokenSource)param[5];
            string strProgram = (string)param[6];

            DeviceCtrl deviceCtrl = null;
            TargetDeviceInfo cameraInfo = null;

            // Reports the start state before any network work, so the caller sees the device as in
            // progress even if the ping later fails.
            deviceInfo.DeviceState = SystemAdmin.eProgressDeviceStates.Processing;
            updateCallback(deviceInfo);

            // The ping step runs only when the caller sets param[3]; otherwise the code goes
            // straight to the cancel check and GetInfo.
            if (bDoNick == bPingExec)
            {
                // pingコマンド送信
                if (null == s_DevCtrl)
                {
                    // A single static PingControl is created on first use and then reused by later
                    // calls of both thread methods.
                    s_DevCtrl = new PingControl();
                }

                // pingコマンド送信
                s_DevCtrl.PingDevices(deviceInfo);

                // pingコマンド実行結果判定
                if (!PingControl.IsSuccess(deviceInfo.Result))
                {
                    // On ping failure PingDevices has already put its own code in Result, so only
                    // the state and the ExistPingErr flag are set before the early return.
                    deviceInfo.DeviceState = SystemAdmin.eProgressDeviceStates.Finished;
                    deviceInfo.ExistPingErr = true;
                    updateCallback(deviceInfo);
                    return;
                }
            }

            // キャンセル要求の有無を確認する
            if (bDoNick == IsCanceled(cancelToken, deviceInfo))
            {
                deviceInfo.DeviceState = SystemAdmin.eProgressDeviceStates.Finished;
                // Cancellation is reported through this fixed Result code and the continue-error
                // state; nothing further is sent to the device.
                deviceInfo.Result = 1179718596;
                updateCallback(deviceInfo);
                return;
            }

            int idevType = -1;     // ｶﾒﾗ:1、ﾚｺｰﾀﾞ:0
            int modelNo = -1;      // 機種番号など識別子を格納する変数

            // ポートオープン結果のAcErrorCodeをResultに格納
            deviceInfo.Result = GetInfo(deviceInfo, ref stGetInfo);

            // 結果を画面表示用のポート状態数値(true:開いている、false:閉じている)をResult1に格納
            deviceInfo.Result1 = true;

            // The unsigned shift takes the upper 16 bits without sign extension. For example,
            // 327705000 >> 16 gives 5000, which is in the accepted list, and the low half is
            // 25000.
            iRet = (int)((uint)deviceInfo.Result >> 16);

            // 異常ケース
            if ((iRet != 5000) && (iRet != 200)
                && (iRet != 3000) && (iRet != 13000)
                && (iRet != 18000) && (iRet != 19000)
                && (iRet != 25000)
                && (iRet != 28000))
            {
                // A failing GetInfo stops here with its low 16 bits under 5005 << 16 (328007680);
                // for example an HTTP 401 gives 328008081.
                deviceInfo.Result = MakeDllRetCode(5005, deviceInfo.Result & 0xFFFF);
                deviceInfo.DeviceState = SystemAdmin.eProgressDeviceStates.Finished;
                updateCallback(deviceInfo);
                return;
            }

            // stGetInfo can be null here, because GetInfo receives it by ref. In that case no
            // identity is copied and DevType keeps whatever value the caller supplied.
            if (stGetInfo != null)
            {
                // ChangeModelNo maps the reported name and alternative name to a device kind (1
                // for camera, 0 for recorder) and a model number, and both are kept only when the
                // mapping succeeds.
                if (DeviceInfoBasic.ChangeModelNo(stGetInfo.name, stGetInfo.altname, ref idevType, ref modelNo))
                {
                    deviceInfo.DevType = idevType;
                    deviceInfo.ModelNo = modelNo;
                }
                else
                {
                    // When the mapping fails, modelNo holds whatever the failed call left in it
                    // (it starts at -1), and that value is tested against the BB camera family.
                    if (DeviceInfoBasic.IsModelCameraBB((SystemAdmin.ModelCamera)modelNo))
                    {
                        deviceInfo.DeviceState = SystemAdmin.eProgressDeviceStates.Finished;
                        deviceInfo.Result = 328010695;
                        updateCallback(deviceInfo);
                        return;
                    }

                    // An unrecognised name that is not a BB model is treated as a camera with the
                    // WV_SC385 model number, so processing continues as a camera.
                    deviceInfo.DevType = SystemAdmin.CONSTVAL_1;
                    deviceInfo.ModelNo = (int)SystemAdmin.ModelCamera.MODEL_CAMERA_WV_SC385;
                }

                deviceInfo.Version = stGetInfo.ver;
                deviceInfo.ModelName = stGetInfo.name;
                deviceInfo.AltName = stGetInfo.altname;
                // The MAC text reported by the device is stored as a byte array through
                // ConvertMAC.
                deviceInfo.MacAddr = ConvertMAC.ToByteArry(stGetInfo.mac);
                deviceInfo.SerialNo = stGetInfo.serialNo;
                deviceInfo.Suffix = stGetInfo.suffix;
                deviceInfo.Firmware = stGetInfo.firmware;
                deviceInfo.IsDbRegCamera = stGetInfo.isDbRegCamera;
                deviceInfo.IsSaveLoadFlag = stGetInfo.isSaveLoadFlag;
                // Reports the identity read from the device before any further recorder or camera
                // step runs.
                updateCallback(deviceInfo);

                // レコーダNX600の稼働系・待機系のフェールオーバ状態取得
                if (0 == deviceInfo.DevType
                && DeviceInfoBasic.IsModelRecorderNx((SystemAdmin.ModelRecorder)deviceInfo.ModelNo))
                {
                    // For an NX-family recorder, the failover state is read into iRetFail. The -1
                    // starting value is stored if the call leaves it unchanged.
                    RecCtrl clsRecCtrl = new RecCtrl();
                    int      iRetFail  = -1;
                    clsRecCtrl.FailOverStateGet(
                        deviceInfo.IpAddress,
                        deviceInfo.HttpPort, 
                        deviceInfo.UserName, 
                        deviceInfo.Password, 
                        deviceInfo.Https, 
                        ref iRetFail);
                    // Only recorders reach this assignment, so for cameras FailOverState keeps its
                    // earlier value.
                    deviceInfo.FailOverState = iRetFail;    // フェールオーバ状態
                }
            }

            //Modelチェック(カメラ以外はリターン)
            if (deviceInfo.DevType == SystemAdmin.CONSTVAL_1)
            {
                // BB and H.265 camera models are both rejected with the same Result. 328010695 is
                // 5005 << 16 plus 3015.
                if (DeviceInfoBasic.IsModelCameraBB((SystemAdmin.ModelCamera)deviceInfo.ModelNo))
                {
                    deviceInfo.Result = 328010695;
                    deviceInfo.DeviceState = SystemAdmin.eProgressDeviceStates.Finished;
                    updateCallback(deviceInfo);
                    return;
                }
                else if (DeviceInfoBasic.IsModelH265((SystemAdmin.ModelCamera)deviceInfo.ModelNo))
                {
                    // Same rejection as the BB branch above, applied to H.265 camera models.
                    deviceInfo.Result = 328010695;
                    deviceInfo.DeviceState = SystemAdmin.eProgressDeviceStates.Finished;
                    updateCallback(deviceInfo);
                    return;
                }

                // These settings are written into the caller's DevSettingData object, and the
                // upload below reads them from it.
                serverSetting.ExecuteInfo = 4;
                serverSetting.HttpMethodsType = 1;

                try
                {
                    deviceCtrl = new DeviceCtrl();
                    cameraInfo = new TargetDeviceInfo();
                    // キャンセル要求の有無を確認する
                    if (bDoNick == IsCanceled(cancelToken, deviceInfo))
                    {
                        deviceInfo.DeviceState = SystemAdmin.eProgressDeviceStates.Finished;
                        deviceInfo.Result = 1179718596;
                        updateCallback(deviceInfo);
                        return;
                    }

                    if (deviceInfo.DevType == 1)
                    {
                        DeviceCtrl requestCam = null;

                        // リクエスト生成
                        ret = CreateInstance(
                            (SystemAdmin.eSaDeviceKinds)deviceInfo.DevType,
                            deviceInfo.ModelNo,
                            DeviceCtrl.FindVersion.IsMatchOrLater,
                            stGetInfo.ver,
                            ref requestCam);
                        // A request object that fails to be created throws an
                        // AdminConsoleException, which the catch below turns into Result.
                        iRet = (int)((uint)ret >> 16);
                        if ((iRet != 5000) && (iRet != 200)
                            && (iRet != 3000) && (iRet != 13000)
                            && (iRet != 18000) && (iRet != 19000)
                            && (iRet != 25000)
                            && (iRet != 28000))
                        {
                            // The exception carries a code built from CONSTVAL_5005 and the detail
                            // taken from ret, and the first catch copies that code into Result.
                            throw new AdminConsoleException(
                                MakeDllRetCode(SystemAdmin.CONSTVAL_5005, GetDllErrDetail(ret)));
                        }

                        // シリアル番号取得
                        ret = GetSerialNo(
                            (SystemAdmin.eSaDeviceKinds)deviceInfo.DevType,
                            deviceInfo.ModelNo,
                            stGetInfo.ver,
                            deviceInfo.IpAddress,
                            deviceInfo.HttpPort,
                            deviceInfo.UserName,
                            deviceInfo.Password,
                            ref stGetInfo.serialNo,
                            deviceInfo.Https);
                        // A failing serial-number read only aborts in two cases: 25007 is tested
                        // first, then 401. Any other failing code falls through to the model check
                        // and the upload.
                        iRet = (int)((uint)ret >> 16);
                        if ((iRet != 5000) && (iRet != 200)
                            && (iRet != 3000) && (iRet != 13000)
                            && (iRet != 18000) && (iRet != 19000)
                            && (iRet != 25000)
                            && (iRet != 28000))
                        {
                            // ネットワーク上のカメラ装置なしエラーは、認証エラーの前にハンドリングする
                            if ((ret & 0xFFFF) == 25007)
                            {
                                // ネットワーク上のカメラ装置なし
                                throw new AdminConsoleException(
                                    MakeDllRetCode(SystemAdmin.CONSTVAL_5005, GetDllErrDetail(ret)));
                            }
                        }

                        // ret has not changed since the previous test, so this recomputes the same
                        // upper half before checking the low half for 401.
                        iRet = (int)((uint)ret >> 16);
                        if ((iRet != 5000) && (iRet != 200)
                            && (iRet != 3000) && (iRet != 13000)
                            && (iRet != 18000) && (iRet != 19000)
                            && (iRet != 25000)
                            && (iRet != 28000))
                        {
                            if ((ret & 0xFFFF) == AcErrorCode.HTTPSTATUS_401)
                            {
                                // 認証エラー
                                throw new AdminConsoleException(
                                    MakeDllRetCode(SystemAdmin.CONSTVAL_5005, GetDllErrDetail(ret)));
                            }
                        }

                        // The BB model check is repeated inside the camera path and raises a fixed
                        // detail of 3015 instead of a value taken from a device reply.
                        if (DeviceInfoBasic.IsModelCameraBB((SystemAdmin.ModelCamera)deviceInfo.ModelNo))
                        {
                            // This throw goes to the AdminConsoleException catch, so Result ends
                            // up as the code that MakeDllRetCode builds.
                            throw new AdminConsoleException(MakeDllRetCode(SystemAdmin.CONSTVAL_5005, 3015));
                        }

                        // EI調整値バックアップCGI送信実行
                        ret = requestCam.UploadPropertySendCameraCGI(
                            deviceInfo.IpAddress,
                            deviceInfo.HttpPort,
                            deviceInfo.FtpPort,
                            serverSetting,
                            null,
                            ref stGetInfo,
                            deviceInfo.Https);

                        // 結果判定
                        iRet = (int)((uint)ret >> 16);
                        // An upload failure throws. On success, Result becomes 327705000, which is
                        // 5000 << 16 plus 25000.
                        if ((iRet != 5000) && (iRet != 200)
                            && (iRet != 3000) && (iRet != 13000)
                            && (iRet != 18000) && (iRet != 19000)
                            && (iRet != 25000)
                            && (iRet != 28000))
                        {
                            throw new AdminConsoleException(
                                MakeDllRetCode(SystemAdmin.CONSTVAL_5005, GetDllErrDetail(ret)));
                        }

                        // 正常終了として扱う
                        deviceInfo.Result = 327705000;
                    }
                    else if (0 == deviceInfo.DevType)
                    {
                        // 非該当
                        deviceInfo.DeviceState = SystemAdmin.eProgressDeviceStates.Finished;
                        // 1638425000 is 25000 << 16 plus 25000. The finally block reports the
                        // device a second time after this callback.
                        deviceInfo.Result = 1638425000;
                        updateCallback(deviceInfo);
                    }

                    // 500msスリープ（ログを時系列に書き出すため）
                    Thread.Sleep(500);

                    if (bDoNick == m_bOnDownUploadError)
                    {
                        // エラーが出た場合
                        ret = 1638490538;
                    }
                    else
                    {
                        // エラーがない場合
                        ret = 1638425000;
                    }
                }
                catch (AdminConsoleException ex)
                {
                    // Only the exception text goes to the old-style log; Result takes the error
                    // code that the exception carries.
                    SharedInstance.AppLog.WriteOld(ex.ToString());

                    if (deviceInfo != null)
                    {
                        deviceInfo.Result = ex.ErrorCode;
                    }
                }
                catch (Exception ex)
                {
                    // Any other exception maps to a fixed Result, 328032682, which is 5005 << 16
                    // plus 25002.
                    SharedInstance.AppLog.WriteOld(ex.ToString());

                    if (deviceInfo != null)
                    {
                        deviceInfo.Result = 328032682;
                    }
                }
                finally
                {
                    // This runs on every path through the try, including success and the cancel
                    // return. DeviceState is always the continue-error state afterwards, so
                    // callers must use Result to tell success from failure.
                    deviceInfo.DeviceState = SystemAdmin.eProgressDeviceStates.Finished;
                    if (stGetInfo != null)
                    {
                        // Copies back the serial number that GetSerialNo may have written into
                        // stGetInfo by ref.
                        deviceInfo.SerialNo = stGetInfo.serialNo;
                    }
                    updateCallback(deviceInfo);
                }
            }
            else
            {
                // Devices whose DevType is not the camera value are rejected with the same Result
                // as unsupported camera models.
                deviceInfo.Result = 328010695;
                deviceInfo.DeviceState = SystemAdmin.eProgressDeviceStates.Finished;
                updateCallback(deviceInfo);
            }
        }

        /// <summary>
        /// CGIリスト-CGI送信スレッド
        /// </summary>
        /// <param name="threadParm">スレッド起動引数</param>
        public static void ThreadCGIListCgiSend(object threadParm)
        {
            // As in the backup method, bDoNick is fixed at true, so "bDoNick == x" means x is
            // true.
            bool bDoNick = true;

            TargetDeviceInfo deviceInfo = null;
            StGetInfo stGetInfo = null;
            DelegateCallbackChangedExecuteState updateCallback;
            // The layout matches the backup thread for indexes 0 to 6, and index 7 (HTTP method
            // type) and index 8 (save flag) must be boxed ints.
            object[] param = (object[])threadParm;
            int ret;
            DeviceCtrl deviceCtrl = null;
            TargetDeviceInfo cameraInfo = null;
            int iRet;
            DevSettingData serverSetting = (DevSettingData)param[2];
            bool bPingExec = (bool)param[3];
            string saveFolderPath = null;
            CancellationTokenSource cancelToken = (CancellationTokenSource)param[5];
            string strProgram = (string)param[6];

            deviceInfo = (TargetDeviceInfo)param[0];
            stGetInfo = (StGetInfo)param[1];
            updateCallback = (DelegateCallbackChangedExecuteState)param[4];

            // This value replaces the fixed HttpMethodsType that the backup thread uses, and is
            // copied into serverSetting before sending.
            int iHttpMethodsType = (int)param[7];
            // Responses are saved to disk at the end only when this equals 1.
            int iResponseDataSave = (int)param[8];

            // Progress codes in this method all have 200 as their upper 16 bits, so they pass the
            // success test. 13135227 is 13107200 (200 << 16) plus 28027.
            deviceInfo.DeviceState = SystemAdmin.eProgressDeviceStates.Processing;
            updateCallback(deviceInfo);

            if (bDoNick == bPingExec)
            {
                // Reports a ping-in-progress code before sending the ping, and PingDevices then
                // overwrites Result with its own outcome.
                deviceInfo.Result = 13135227;
                updateCallback(deviceInfo);

                // pingコマンド送信
                if (null == s_DevCtrl)
                {
                    s_DevCtrl = new PingControl();
                }

                // pingコマンド送信
                s_DevCtrl.PingDevices(deviceInfo);

                // pingコマンド実行結果判定
                if (!PingControl.IsSuccess(deviceInfo.Result))
                {
                    // A failed ping ends the thread, and Result keeps the code that PingDevices
                    // stored.
                    deviceInfo.DeviceState = SystemAdmin.eProgressDeviceStates.Finished;
                    deviceInfo.ExistPingErr = true;
                    updateCallback(deviceInfo);
                    return;
                }
            }

            // キャンセル要求の有無を確認する
            if (bDoNick == IsCanceled(cancelToken, deviceInfo))
            {
                // Cancellation ends the thread with the same fixed code as in the backup thread.
                deviceInfo.DeviceState = SystemAdmin.eProgressDeviceStates.Finished;
                deviceInfo.Result = 1179718596;
                updateCallback(deviceInfo);
                return;
            }

            //-認証中-
            deviceInfo.Result = 13135228;
            // The authenticating code (low half 28028) is shown until GetInfo overwrites Result on
            // the next line.
            updateCallback(deviceInfo);

            int idevType = -1;     // ｶﾒﾗ:1、ﾚｺｰﾀﾞ:0
            int modelNo = -1;      // 機種番号など識別子を格納する変数
            int otherModelNo = -1;
            bool isCorrect = true;

            // ポートオープン結果のAcErrorCodeをResultに格納
            deviceInfo.Result = GetInfo(deviceInfo, ref stGetInfo);

            // 結果を画面表示用のポート状態数値(true:開いている、false:閉じている)をResult1に格納
            deviceInfo.Result1 = true;

            // The upper 16 bits decide success. On failure, the low 16 bits pick between 401, 403
            // and the two DB key codes, and any other failure continues.
            iRet = (int)((uint)deviceInfo.Result >> 16);

            // 異常ケース
            if ((iRet != 5000) && (iRet != 200)
                && (iRet != 3000) && (iRet != 13000)
                && (iRet != 18000) && (iRet != 19000)
                && (iRet != 25000)
                && (iRet != 28000))
            {
                // HTTP 401 maps to 5005 << 16 plus 401 (328008081).
                if ((deviceInfo.Result & 0xFFFF) == AcErrorCode.HTTPSTATUS_401)
                {
                    deviceInfo.Result = 328008081;
                    deviceInfo.DeviceState = SystemAdmin.eProgressDeviceStates.Finished;
                    updateCallback(deviceInfo);
                    return;
                }

                // HTTP 403 maps to 5005 << 16 plus 403 (328008083).
                if ((deviceInfo.Result & 0xFFFF) == AcErrorCode.HTTPSTATUS_403)
                {
                    deviceInfo.Result = 328008083;
                    deviceInfo.DeviceState = SystemAdmin.eProgressDeviceStates.Finished;
                    updateCallback(deviceInfo);
                    return;
                }

                //-DBKey正当性チェック-
                int iOvertwo = deviceInfo.Result & 0xFFFF;
                // The low-half codes 28057 and 28058 end the thread and keep the low half in the
                // new Result.
                if(28057 == iOvertwo || 28058 == iOvertwo)
                {
                    int iWk = deviceInfo.Result;
                    // Replaces the upper half with 5005 and keeps the low half. For example, 28057
                    // gives 328007680 + 28057 = 328035737.
                    deviceInfo.Result = (iWk & 0xFFFF) | 328007680;
                    deviceInfo.DeviceState = SystemAdmin.eProgressDeviceStates.Finished;
                    // The certificate expiry date from GetInfo is copied so that the callback can
                    // show it with this error.
                    deviceInfo.CertExpiratDate = stGetInfo.certExpiratDate;
                    updateCallback(deviceInfo);
                    return;
                }
            }

            if (stGetInfo != null)
            {
                isCorrect = true;

                // A failed mapping is handled as in the backup thread: BB models are rejected and
                // other unknown names fall back to the WV_SC385 camera.
                if (DeviceInfoBasic.ChangeModelNo(stGetInfo.name, stGetInfo.altname, ref idevType, ref modelNo) == false)
                {
                    if (DeviceInfoBasic.IsModelCameraBB((SystemAdmin.ModelCamera)modelNo))
                    {
                        deviceInfo.DeviceState = SystemAdmin.eProgressDeviceStates.Finished;
                        deviceInfo.Result = 328010695;
                        updateCallback(deviceInfo);
                        return;
                    }
                    else
                    {
                        // 機種不明のため「WV-SC385」を格納しておく。
                        deviceInfo.DevType = SystemAdmin.CONSTVAL_1;
                        // The fallback model is stored without the match check below, so an
                        // unknown name never leads to a mismatch error.
                        deviceInfo.ModelNo = (int)SystemAdmin.ModelCamera.MODEL_CAMERA_WV_SC385;
                    }
                }
                else
                {
                    // ModelName still holds the value the caller supplied, because it is only
                    // overwritten from stGetInfo further down. That value plus the reported suffix
                    // is mapped again, giving otherModelNo.
                    string name = deviceInfo.ModelName + stGetInfo.suffix;
                    int otherDevType = -1;

                    DeviceInfoBasic.ChangeModelNo(name, ref otherDevType, ref otherModelNo);
                    // The device matches when its stored DevType equals the detected one and the
                    // detected model equals either the stored ModelNo or the model mapped from the
                    // stored name plus suffix. For example, stored 5 and detected 7 still pass if
                    // name plus suffix maps to 7.
                    if (deviceInfo.DevType != idevType || (deviceInfo.ModelNo != modelNo && otherModelNo != modelNo))
                    {
                        isCorrect = false;
                    }

                    // The detected type and model overwrite the stored ones even when a mismatch
                    // was found, and the mismatch is then reported with these new values.
                    deviceInfo.DevType = idevType;
                    deviceInfo.ModelNo = modelNo;
                }

                // The identity is copied before the mismatch branch, so a rejected device is
                // reported with what it actually returned.
                deviceInfo.Version = stGetInfo.ver;
                deviceInfo.ModelName = stGetInfo.name;
                deviceInfo.AltName = stGetInfo.altname;
                deviceInfo.MacAddr = ConvertMAC.ToByteArry(stGetInfo.mac);
                deviceInfo.SerialNo = stGetInfo.serialNo;
                deviceInfo.Suffix = stGetInfo.suffix;
                deviceInfo.CertExpiratDate = stGetInfo.certExpiratDate;
                deviceInfo.Firmware = stGetInfo.firmware;
                deviceInfo.IsDbRegCamera = stGetInfo.isDbRegCamera;
                deviceInfo.IsSaveLoadFlag = stGetInfo.isSaveLoadFlag;

                // Only a matching device is reported here and gets the NX recorder failover
                // lookup.
                if (isCorrect == true)
                {
                    updateCallback(deviceInfo);
                    // レコーダNX600の稼働系・待機系のフェールオーバ状態取得
                    if (0 == deviceInfo.DevType
                    && DeviceInfoBasic.IsModelRecorderNx((SystemAdmin.ModelRecorder)deviceInfo.ModelNo))
                    {
                        RecCtrl clsRecCtrl = new RecCtrl();
                        int iRetFail = -1;
                        clsRecCtrl.FailOverStateGet(
                            deviceInfo.IpAddress,
                            deviceInfo.HttpPort,
                            deviceInfo.UserName,
                            deviceInfo.Password,
                            deviceInfo.Https,
                            ref iRetFail);
                        deviceInfo.FailOverState = iRetFail;    // フェールオーバ状態
                    }
                }
                else
                {
                    // A mismatch between the expected and the detected model ends the thread with
                    // 5005 << 16 plus 5007 (328012687).
                    deviceInfo.DeviceState = SystemAdmin.eProgressDeviceStates.Finished;
                    deviceInfo.Result = 328012687;
                    updateCallback(deviceInfo);
                    return;
                }
            }

            // Unlike the backup thread, this path does not reject recorders or BB or H.265 models
            // after identification; the send goes to any device that got this far.
            serverSetting.ExecuteInfo = SystemAdmin.CONSTVAL_6;
            serverSetting.HttpMethodsType = iHttpMethodsType;


            try
            {
                deviceCtrl = new DeviceCtrl();
                cameraInfo = new TargetDeviceInfo();

                // キャンセル要求の有無を確認する
                if (bDoNick == IsCanceled(cancelToken, deviceInfo))
                {
                    // Returning here still runs the finally block, so the device is reported once
                    // more, and the response save at the end is skipped.
                    deviceInfo.DeviceState = SystemAdmin.eProgressDeviceStates.Finished;
                    deviceInfo.Result = 1179718596;
                    updateCallback(deviceInfo);
                    return;
                }

                //-送信中-
                deviceInfo.Result = 13135242;
                // The sending code (low half 28042) stays visible until the finally block reports
                // the final Result.
                updateCallback(deviceInfo);

                // param[6] is the root folder for saved responses.
                saveFolderPath = strProgram;

                //-複数DEV&フォルダ制御-
                string DevicePath = deviceCtrl.CreateSaveLogFolderName(
                        deviceInfo.ModelName, deviceInfo.IpAddress, deviceInfo.Version);
                // Each device gets its own subfolder, named from its model name, IP address and
                // version, under the chosen root.
                DevicePath = Path.Combine(saveFolderPath, DevicePath);
                // The per-device folder is stored in serverSetting, and ResponseDataSave later
                // reads it from there.
                serverSetting.ResponseDataPath = DevicePath;

                //-CGIリスト-CGI送信実行-
                iRet = UploadPropertyCGIList(
                        deviceInfo.IpAddress,
                        deviceInfo.HttpPort,
                        deviceInfo.UserName,
                        deviceInfo.Password,
                        serverSetting,
                        deviceInfo.Https
                    );

                //-[レス]-
                int iResult = (int)((uint)iRet >> 16);
                // A list send whose upper 16 bits are not in the accepted set throws. Otherwise
                // Result becomes 327705000.
                if ((iResult != 5000) && (iResult != 200)
                    && (iResult != 3000) && (iResult != 13000)
                    && (iResult != 18000) && (iResult != 19000)
                    && (iResult != 25000)
                    && (iResult != 28000))
                {
                    throw new AdminConsoleException(
                        MakeDllRetCode(SystemAdmin.CONSTVAL_5005, GetDllErrDetail(iRet)));
                }

                //-正常終了-
                deviceInfo.Result = 327705000;

                // 500msスリープ（ログを時系列に書き出すため）
                Thread.Sleep(500);

                if (bDoNick == m_bOnDownUploadError)
                {
                    // エラーが出た場合
                    ret = 1638490538;
                }
                else
                {
                    // エラーがない場合
                    ret = 13107200;
                }

            }
            catch (AdminConsoleException ex)
            {
                // Failures are logged with the model name and IP so that the entries of parallel
                // devices can be told apart.
                SharedInstance.AppLog.Write(
                    AppLogCtrl.LogLevel.Level_2,
                    deviceInfo.ModelName,
                    ConvertIp.ToString(deviceInfo.IpAddress.GetAddressBytes()),
                    "CGIリスト送信",
                    "ThreadCGIListCgiSend",
                    "AdminConsoleException",
                    ex.ToString(),
                    ""
                );

                if (deviceInfo != null)
                {
                    deviceInfo.Result = ex.ErrorCode;
                }
            }
            catch (Exception ex)
            {
                // Unexpected exceptions are logged the same way and map to the same fixed Result
                // as in the backup thread.
                SharedInstance.AppLog.Write(
                    AppLogCtrl.LogLevel.Level_2,
                    deviceInfo.ModelName,
                    ConvertIp.ToString(deviceInfo.IpAddress.GetAddressBytes()),
                    "CGIリスト送信",
                    "ThreadCGIListCgiSend",
                    "Exception",
                    ex.ToString(),
                    ""
                );

                if (deviceInfo != null)
                {
                    deviceInfo.Result = 328032682;
                }
            }
            finally
            {
                // As in the backup thread, the state always ends as the continue-error state and
                // success is shown only through Result.
                deviceInfo.DeviceState = SystemAdmin.eProgressDeviceStates.Finished;
                if (stGetInfo != null)
                {
                    deviceInfo.SerialNo = stGetInfo.serialNo;
                }

                //-進捗表示-
                updateCallback(deviceInfo);
            }

            // This runs after the try completes or an exception is caught. It is skipped by every
            // earlier return, including the cancel check inside the try.
            if(1 == iResponseDataSave)
            {
                //-応答データ保存-
                serverSetting.ResponseDataSave();
            }
        }
        #endregion
    }
}
