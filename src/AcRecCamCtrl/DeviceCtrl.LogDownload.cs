/*
 * Downloads one device's diagnostic logs on a worker thread and reports each stage back to the UI.
 * The thread entry unpacks its parameter array, optionally pings the device, and checks for
 * cancellation between stages. It then identifies the model and firmware through GetInfo, calls
 * the static DownloadLog, and records the per-device folder name. The static DownloadLog builds a
 * model-specific DeviceCtrl through CreateInstance, looks up the serial number, and calls that
 * instance's virtual DownloadLog, retrying over plain HTTP on failure. Results travel as one int,
 * with a status or category code in the upper 16 bits and a detail code in the lower 16. The file
 * also classifies firmware versions for update paths, supplies default reboot and port hooks, and
 * sets a static cancel flag under the shared lock.
 */
using System;
using System.Net;
using System.Threading;
using Lorvolin.Bus.AdminConsole.AcCommon;
using Lorvolin.Bus.AdminConsole.AcProtocol;
using Lorvolin.Bus.AdminConsole.AcFileIO;
using System.IO;

namespace Lorvolin.Bus.AdminConsole.AcRecCamCtrl
{
    public partial class DeviceCtrl
    {
        /// <summary>
        /// ログダウンロードスレッド
        /// </summary>
        /// <param name="threadParameter">[0]TargetDeviceInfo、[1]DelegateCallbackChangedExecuteState、[2]true：Ping実行判別、[3]ログダウンロード用ディレクトリパス、[4]CancellationTokenSource</param>
        public static void ThreadCamLogAnalysisPlatSub(Object threadParameter)
        {
            // The parameter must be an Object[] whose slots are indexed by eCamLogInfoParam. A
            // wrong element type throws InvalidCastException on this worker thread, before the UI
            // has been notified of anything.
            Object[] objectArry = (Object[])threadParameter;
            // パラメータ
            TargetDeviceInfo targetInfo = (TargetDeviceInfo)objectArry[(int)eCamLogInfoParam.COLI_TargetDeviceInfo];
            // Every notification passes the same targetInfo object, so the UI always reads
            // whatever fields this thread has just mutated. Every return path below sets
            // DeviceState to StateProcessingEnd and calls this delegate once more.
            DelegateCallbackChangedExecuteState delegateCallbackChangedExecState = (DelegateCallbackChangedExecuteState)objectArry[(int)eCamLogInfoParam.COLI_DelegateCallbackChangedExecuteState];
            bool bTrgPing = (bool)objectArry[(int)eCamLogInfoParam.COLI_Pingflg];
            string sPathBase = (string)objectArry[(int)eCamLogInfoParam.COLI_DownloadDirectory];
            // This source is checked by IsCanceled at three points: after the ping, after
            // identification, and after a successful download.
            CancellationTokenSource cancelSource = (CancellationTokenSource)objectArry[(int)eCamLogInfoParam.COLI_CancellationTokenSource];

            // With a null targetInfo the thread exits at once and sends no notification at all.
            if (null != targetInfo)
            {
                // Clears the flags left by an earlier run. Result1, Result2 and Result3 are set
                // true in turn as identification, download start and download completion are
                // reached.
                targetInfo.ExistPingErr = false;
                targetInfo.Result1 = false;
                targetInfo.Result2 = false;
                targetInfo.Result3 = false;

                // Keeps the incoming Result, or after a successful ping the ping's result, so it
                // can be put back just before GetInfo(targetInfo, ...) is called.
                int nRetSub = targetInfo.Result;

                // 進捗状態を処理中にしてUIクラスに通知
                targetInfo.DeviceState = SystemAdmin.eProgressDeviceStates.Processing;
                // This first notification moves the device out of its idle state before any
                // network work begins.
                delegateCallbackChangedExecState(targetInfo);
                // PING監視
                if (true == bTrgPing)
                {
                    // Shows the running code while the ping blocks.
                    targetInfo.Result = (int)AcCommon.eResultCode.SAAIOKCodeRun;
                    delegateCallbackChangedExecState(targetInfo);

                    // s_DevCtrl is a static PingControl, created on first use and then reused by
                    // every later log thread.
                    if (null == s_DevCtrl)
                    {
                        s_DevCtrl = new AcForms.PingControl();
                    }
                    // ※PingControlでPing失敗時「対象カメラID取得時エラー」に設定している為
                    // ユーザは「存在確認エラー」として認識できない。
                    s_DevCtrl.PingDevices(targetInfo);
                    // On a ping failure the code from PingControl is replaced with the
                    // existence-error code, and ExistPingErr is set so the UI can tell this case
                    // apart. Processing ends here, with no identification or download.
                    if (false == AcForms.PingControl.IsSuccess(targetInfo.Result))
                    {
                        targetInfo.DeviceState = SystemAdmin.eProgressDeviceStates.Finished;
                        targetInfo.ExistPingErr = true;
                        targetInfo.Result = (int)AcCommon.eResultCode.SAAINGCodeDeviceExistPingErr;
                        delegateCallbackChangedExecState(targetInfo);
                        return;
                    }
                    // A successful ping's result becomes the value that is put back into Result
                    // before GetInfo runs.
                    nRetSub = targetInfo.Result;
                }

                // スレッドの処理を続けるかチェック
                if (IsCanceled(cancelSource, targetInfo))
                {
                    // A cancel seen here ends the run before any identification traffic is sent.
                    targetInfo.DeviceState = SystemAdmin.eProgressDeviceStates.Finished;
                    targetInfo.Result = (int)AcCommon.eResultCode.SAAINGCodeCanceled;
                    delegateCallbackChangedExecState(targetInfo);
                    return;
                }

                // ファーム情報とシリアル番号取得
                targetInfo.Result = (int)AcCommon.eResultCode.SAAIOKCodeGetInfo;
                // Publishes the identification stage before GetInfo blocks, because GetInfo
                // overwrites Result on the next lines.
                delegateCallbackChangedExecState(targetInfo);

                targetInfo.Result = nRetSub;
                // getInfo starts as null and is filled by GetInfo through ref. If it is still null
                // on a success code, the branch near the end only ends processing. DevType and
                // ModelNo start at -1 and are the values later handed to DownloadLog.
                DeviceCtrl.StGetInfo getInfo = null;
                int DevType = -1;
                int ModelNo = -1;
                targetInfo.Result = GetInfo(targetInfo, ref getInfo);
                // Result1 is set whether GetInfo succeeded or failed; it records only that
                // identification was attempted.
                targetInfo.Result1 = true;

                // Success means the upper 16 bits match one of eight accepted values, which
                // include the process-category codes. For example, SAAIOKCodeHttpSuccess << 16
                // shifts back to SAAIOKCodeHttpSuccess and passes. The same eight-way test is
                // repeated throughout this file, so any change to the accepted set must be made in
                // every copy.
                int nTempRetuenCode1 = targetInfo.Result >> (int)AcCommon.ConstNumber.Sixteen;
                if (nTempRetuenCode1 != (int)AcCommon.eResultCode.SAAIOKCodeSuccess &&
                    nTempRetuenCode1 != (int)AcCommon.eResultCode.SAAIOKCodeHttpSuccess &&
                    nTempRetuenCode1 != (int)StdProtocolCommon.StatusCodeHttp.ProtocolHttpSuccessOKCode &&
                    nTempRetuenCode1 != (int)SystemAdmin.eProcessCategory.GetCameraInfo &&
                    nTempRetuenCode1 != (int)SystemAdmin.eProcessCategory.GetCameraInfoAndLog &&
                    nTempRetuenCode1 != (int)SystemAdmin.eProcessCategory.SetCameraSetting &&
                    nTempRetuenCode1 != (int)SystemAdmin.eProcessCategory.UpdateFW &&
                    nTempRetuenCode1 != (int)SystemAdmin.eProcessCategory.SetDecoderSetting)
                {
                    //SSB_HTTP : HTTPエラー withStatus
                    if( 401 == (targetInfo.Result & (int)AcCommon.ConstNumber.FFFF) )
                    {
                        // 認証失敗
                        targetInfo.Result = (int)AcCommon.eResultCode.SAAINGCodeDeviceCameraAuthError;
                        // A lower word of 401 replaces the whole Result with the
                        // authentication-error code, and the HTTP detail is dropped.
                        targetInfo.DeviceState = SystemAdmin.eProgressDeviceStates.Finished;
                        delegateCallbackChangedExecState(targetInfo);

                    }else if( 403 == (targetInfo.Result & (int)AcCommon.ConstNumber.FFFF) ) {
                        // クライアントにAPIの実行権限がないか、URLで指定したシステムアドレスへのアクセス権限がありません。
                        targetInfo.Result = (int)AcCommon.eResultCode.SAAINGCodeDeviceCameraWeb403Error;
                        // A lower word of 403 is handled the same way, mapped to its own error
                        // code.
                        targetInfo.DeviceState = SystemAdmin.eProgressDeviceStates.Finished;
                        delegateCallbackChangedExecState(targetInfo);

                    }
                    else if ( (int)StdProtocolCommon.StatusCodeHttp.ProtocolHttpCertificateCheckError == (targetInfo.Result & (int)AcCommon.ConstNumber.FFFF) ||
                              (int)StdProtocolCommon.StatusCodeHttp.ProtocolHttpCertificateExpiredCode == (targetInfo.Result & (int)AcCommon.ConstNumber.FFFF) )
                    {
                        // 証明書エラー
                        int nTempRetuenCode3 = targetInfo.Result;
                        // A certificate failure keeps the lower 16-bit detail and ORs in the same
                        // upper code as the generic branch. Only the copied CertExpiratDate marks
                        // it as a certificate case for the UI.
                        targetInfo.Result = (nTempRetuenCode3 & (int)AcCommon.ConstNumber.FFFF) | (int)AcCommon.eResultCode.SAAINGCodeDeviceExistOutFormFormat;
                        targetInfo.DeviceState = SystemAdmin.eProgressDeviceStates.Finished;
                        targetInfo.CertExpiratDate = getInfo.certExpiratDate;
                        delegateCallbackChangedExecState(targetInfo);
                    }
                    else
                    {
                        // 書式が存在しない等、想定外のエラー
                        int nTempRetuenCode2 = targetInfo.Result;
                        // Any other failure keeps its lower 16-bit detail under
                        // SAAINGCodeDeviceExistOutFormFormat, so the UI can still show the
                        // device's own code.
                        targetInfo.Result = (nTempRetuenCode2 & (int)AcCommon.ConstNumber.FFFF) | (int)AcCommon.eResultCode.SAAINGCodeDeviceExistOutFormFormat;
                        targetInfo.DeviceState = SystemAdmin.eProgressDeviceStates.Finished;
                        delegateCallbackChangedExecState(targetInfo);
                    }
                }
                else
                {
                    // A success code with a null getInfo skips the download. Processing ends with
                    // Result still holding GetInfo's success value.
                    if (null != getInfo)
                    {
                        // デバイス情報取得成功
                        bool bTrgCharge = true;

                        // ChangeModelNo maps the reported name and alternate name to a kind and
                        // model. When it fails, IsModelCameraBB decides between falling back to a
                        // generic camera and stopping with a model-info error. On the fallback,
                        // targetInfo and the local DevType and ModelNo all get the generic camera
                        // values, and those locals are what DownloadLog receives.
                        if (true != AcCommon.DeviceInfoBasic.ChangeModelNo(getInfo.name, getInfo.altname, ref DevType, ref ModelNo))
                        {
                            if (false == AcCommon.DeviceInfoBasic.IsModelCameraBB((SystemAdmin.ModelCamera)ModelNo))
                            {
                                targetInfo.DevType = (int)SystemAdmin.eSaDeviceKinds.Camera;
                                targetInfo.ModelNo = (int)SystemAdmin.ModelCamera.MODEL_CAMERA_132;
                                DevType = targetInfo.DevType;
                                ModelNo = targetInfo.ModelNo;
                            } else {
                                targetInfo.DeviceState = SystemAdmin.eProgressDeviceStates.Finished;
                                targetInfo.Result = (int)AcCommon.eResultCode.SAAINGCodeDeviceModelInfoError;
                                delegateCallbackChangedExecState(targetInfo);
                                return;
                            }
                        } else {
                            // 公開サイトと製品名の不一致を考慮して判定する
                            string sAddSuffix = targetInfo.ModelName + getInfo.suffix;
                            int nDevType = -1;
                            int nModelNo = -1;

                            AcCommon.DeviceInfoBasic.ChangeModelNo(sAddSuffix, ref nDevType, ref nModelNo);
                            // The device kind must match the stored one. The model passes if the
                            // detected ModelNo equals either the stored ModelNo or the
                            // suffix-derived one. For example, stored 5, detected 7 and
                            // suffix-derived 7 passes; stored 5, detected 7 and suffix-derived 5
                            // is a mismatch.
                            if (targetInfo.DevType != DevType || (targetInfo.ModelNo != ModelNo && nModelNo != ModelNo))
                            {
                                bTrgCharge = false;
                            }
                            // The detected kind and model are stored even on a mismatch, so the UI
                            // shows what the device actually reported alongside the mismatch
                            // error.
                            targetInfo.DevType = DevType;
                            targetInfo.ModelNo = ModelNo;
                        }

                        // Device details are copied into targetInfo in both the match and the
                        // mismatch case, before bTrgCharge is tested.
                        targetInfo.Version = getInfo.ver;
                        // 製品名、代用名称更新(継続使用DB情報登録後)

                        targetInfo.ModelName = getInfo.name;
                        targetInfo.AltName = getInfo.altname;
                        // The MAC text from the device is converted to the byte form that
                        // targetInfo stores.
                        targetInfo.MacAddr = AcCommon.ConvertMAC.ToByteArry(getInfo.mac);
                        targetInfo.SerialNo = getInfo.serialNo;
                        targetInfo.CertExpiratDate = getInfo.certExpiratDate;
                        targetInfo.IsUxFlg = getInfo.isUxFlg;

                        targetInfo.Firmware = getInfo.firmware;
                        targetInfo.IsDbRegCamera = getInfo.isDbRegCamera;
                        targetInfo.IsSaveLoadFlag = getInfo.isSaveLoadFlag;

                        if (true == bTrgCharge)
                        { 
                            // Sends the identified details to the UI before the next cancel check.
                            delegateCallbackChangedExecState(targetInfo);
                            // スレッドの処理を続けるかチェック
                            if (IsCanceled(cancelSource, targetInfo))
                            {
                                targetInfo.DeviceState = SystemAdmin.eProgressDeviceStates.Finished;
                                targetInfo.Result = (int)AcCommon.eResultCode.SAAINGCodeCanceled;
                                delegateCallbackChangedExecState(targetInfo);
                                return;
                            }
                            // Publishes the download stage before the long DownloadLog call.
                            targetInfo.Result = (int)AcCommon.eResultCode.SAAIOKCodeDownloadLog;
                            delegateCallbackChangedExecState(targetInfo);
                            targetInfo.Result2 = true;
                            // Starts as the timeout code and is overwritten by DownloadLog's
                            // return or by either catch block.
                            int nRetureCodeWork = (int)AcCommon.eResultCode.SAAIOKCodeCommnicationTimeout;
                            try
                            {
                                // ログダウンロード実行
                                nRetureCodeWork = DownloadLog(targetInfo.IpAddress,
                                                            targetInfo.HttpPort,
                                                            targetInfo.FtpPort,
                                                            targetInfo.TelnetPort,
                                                            targetInfo.UserName,
                                                            targetInfo.Password,
                                                            sPathBase,
                                                            targetInfo.ModelName,
                                                            targetInfo.Https,
                                                            DevType,
                                                            ModelNo,
                                                            ref getInfo,
                                                            targetInfo.RecHttpsPort);
                                // シリアル番号取得
                                targetInfo.SerialNo = getInfo.serialNo;

                                // A failure code is thrown as AdminConsoleException so that both
                                // error forms go through the same logging. ErrorCode carries the
                                // full packed value to the catch.
                                int nRetureCode = nRetureCodeWork >> (int)AcCommon.ConstNumber.Sixteen;
                                if (nRetureCode != (int)AcCommon.eResultCode.SAAIOKCodeSuccess &&
                                    nRetureCode != (int)AcCommon.eResultCode.SAAIOKCodeHttpSuccess &&
                                    nRetureCode != (int) StdProtocolCommon.StatusCodeHttp.ProtocolHttpSuccessOKCode &&
                                    nRetureCode != (int)SystemAdmin.eProcessCategory.GetCameraInfo &&
                                    nRetureCode != (int)SystemAdmin.eProcessCategory.GetCameraInfoAndLog &&
                                    nRetureCode != (int)SystemAdmin.eProcessCategory.SetCameraSetting &&
                                    nRetureCode != (int)SystemAdmin.eProcessCategory.UpdateFW &&
                                    nRetureCode != (int)SystemAdmin.eProcessCategory.SetDecoderSetting)
                                {
                                    // ログダウンロードエラー
                                    throw new AcCommon.AdminConsoleException( nRetureCodeWork );
                                }
                                else
                                {
                                    // Any accepted code is normalised to SAAIOKCodeHttpSuccess in
                                    // the upper word with a zero lower word.
                                    nRetureCodeWork = (int)AcCommon.eResultCode.SAAIOKCodeHttpSuccess << (int)AcCommon.ConstNumber.Sixteen;
                                }

                            }
                            catch (AcCommon.AdminConsoleException e)
                            {
                                // Logs at MIDDLE level with the model name and the dotted IP text,
                                // keeping the device's packed code for the result below.
                                SharedInstance.AppLog.Write(AppLogCtrl.LogLevel.MIDDLE
                                                            , targetInfo.ModelName
                                                            , ConvertIp.ToString(targetInfo.IpAddress.GetAddressBytes())
                                                            , "ファイルのダウンロード"
                                                            , "ThreadLogDownloadSub(ThreadDownloadLog)"
                                                            , "AdminConsoleException"
                                                            , e.ToString()
                                                            , "");
                                // Keeps the packed code from DownloadLog, so the UI sees the
                                // device's own upper and lower words.
                                nRetureCodeWork = e.ErrorCode;
                            }
                            catch (Exception e)
                            {
                                SharedInstance.AppLog.Write(AppLogCtrl.LogLevel.MIDDLE
                                                            , targetInfo.ModelName
                                                            , ConvertIp.ToString(targetInfo.IpAddress.GetAddressBytes())
                                                            , "ファイルのダウンロード"
                                                            , "ThreadLogDownloadSub(ThreadDownloadLog)"
                                                            , "Exception"
                                                            , e.ToString()
                                                            , "");
                                // Unexpected exceptions lose their detail and become the generic
                                // download-error code; only the log keeps the exception text.
                                nRetureCodeWork = (int)AcCommon.eResultCode.SAAINGCodeDeviceDownloadLogError;
                            }
                            finally
                            {
                                // 戻り値をすり替え
                                targetInfo.Result = nRetureCodeWork;
                            }
                            // Repeats the success test on the final value. On failure, Result
                            // already holds the error code, so only the end state is published.
                            int nRetureCode1 = nRetureCodeWork >> (int)AcCommon.ConstNumber.Sixteen;
                            if (nRetureCode1 != (int)AcCommon.eResultCode.SAAIOKCodeSuccess &&
                                nRetureCode1 != (int)AcCommon.eResultCode.SAAIOKCodeHttpSuccess &&
                                nRetureCode1 != (int)StdProtocolCommon.StatusCodeHttp.ProtocolHttpSuccessOKCode &&
                                nRetureCode1 != (int)SystemAdmin.eProcessCategory.GetCameraInfo &&
                                nRetureCode1 != (int)SystemAdmin.eProcessCategory.GetCameraInfoAndLog &&
                                nRetureCode1 != (int)SystemAdmin.eProcessCategory.SetCameraSetting &&
                                nRetureCode1 != (int)SystemAdmin.eProcessCategory.UpdateFW &&
                                nRetureCode1 != (int)SystemAdmin.eProcessCategory.SetDecoderSetting)
                            {
                                // ファイルのダウンロードエラー
                                targetInfo.DeviceState = SystemAdmin.eProgressDeviceStates.Finished;
                                delegateCallbackChangedExecState(targetInfo);
                            }
                            else
                            {
                                // スレッドの処理を続けるかチェック
                                if (IsCanceled(cancelSource, targetInfo))
                                {
                                    // A cancel here comes after the download finished, so files
                                    // may already exist, but the run is still reported as
                                    // canceled.
                                    targetInfo.DeviceState = SystemAdmin.eProgressDeviceStates.Finished;
                                    targetInfo.Result = (int)AcCommon.eResultCode.SAAINGCodeCanceled;
                                    delegateCallbackChangedExecState(targetInfo);
                                    return;
                                }

                                // 取得したログを展開保存
                                int nUx = ((targetInfo.IsUxFlg == true) && (targetInfo.DevType == (int)SystemAdmin.eSaDeviceKinds.Recorder)) ? 1 : 0;

                                // The folder name is model name, optional "UX", "_", address text,
                                // "_v", version. For example, model "AB12" on a UX camcorder with
                                // version "1.20" gives "AB12UX_" followed by the address and
                                // "_v1.20". This method only records the path.
                                sPathBase = Path.Combine(sPathBase, string.Format("{0:s}{1:s}_{2:s}_v{3:s}", targetInfo.ModelName, ((nUx == 1) ? "UX" : ""), targetInfo.IpAddress, getInfo.ver));

                                targetInfo.DownloadLogPath = sPathBase;
                                // Result3 marks completion. Two notifications follow in order, so
                                // the UI sees the DownloadEnd code before the end state.
                                targetInfo.Result = (int)AcCommon.eResultCode.SAAIOKCodeDownloadEnd;
                                targetInfo.Result3 = true;
                                delegateCallbackChangedExecState(targetInfo);

                                targetInfo.DeviceState = SystemAdmin.eProgressDeviceStates.Finished;
                                delegateCallbackChangedExecState(targetInfo);
                            }
                        }
                        else
                        {
                            // A kind or model mismatch ends processing before any download traffic
                            // is sent.
                            targetInfo.DeviceState = SystemAdmin.eProgressDeviceStates.Finished;
                            targetInfo.Result = (int)AcCommon.eResultCode.SAAINGCodeDeviceModelNoMissMatchError;
                            delegateCallbackChangedExecState(targetInfo);
                        }
                    }
                    else
                    {
                        // Reached only when GetInfo reported success but left getInfo null. The UI
                        // receives the end state with that success code unchanged.
                        targetInfo.DeviceState = SystemAdmin.eProgressDeviceStates.Finished;
                        delegateCallbackChangedExecState(targetInfo);
                    }
                }
            }
        }

        /// <summary>
        /// ログをダウンロードする。
        /// </summary>
        /// <param name="iPAddr">調査対象ＩＰアドレス</param>
        /// <param name="httpPortNo">調査対象ＨＴＴＰポート番号</param>
        /// <param name="ftpPortNo">調査対象ＦＴＰポート番号</param>
        /// <param name="telnetPortNo">調査対象Telnetポート番号</param>
        /// <param name="userName">調査対象認証ユーザ名</param>
        /// <param name="password">調査対象認証ユーザパスワード</param>
        /// <param name="savePath">調査結果保存パス</param>
        /// <param name="modelName">対象機の製品名</param>
        /// <param name="bHttps">true:https通信、false:http通信</param>
        /// <returns>戻り値(エラーコード上位2バイト、エラーコード下位2バイト)スクリプト</returns>
        public static int DownloadLog(IPAddress iPAddr, int httpPortNo, int ftpPortNo, int telnetPortNo, string userName, string password, string savePath, string modelName, bool bHttps, int deviceType, int modelNo, ref DeviceCtrl.StGetInfo getInfo, int httpsPortNo)
        {
            // rtd holds the full packed code, while rt and rt_returnCode hold only its upper 16
            // bits.
            int rtd = 0;
            int rt_returnCodeuint = 0;
            int rt_returnCode = 0;
            int rt = 0;
            // iptr receives the model-specific controller from CreateInstance. It is non-null once
            // either CreateInstance attempt succeeds, and every later call depends on that.
            DeviceCtrl iptr = null;
            // device_type, NN記号取得
            rt = CreateInstance((SystemAdmin.eSaDeviceKinds)deviceType, modelNo, ref iptr) >> (int)AcCommon.ConstNumber.Sixteen;
            if (rt != (int)AcCommon.eResultCode.SAAIOKCodeSuccess &&
                rt != (int)AcCommon.eResultCode.SAAIOKCodeHttpSuccess &&
                rt != (int)StdProtocolCommon.StatusCodeHttp.ProtocolHttpSuccessOKCode &&
                rt != (int)SystemAdmin.eProcessCategory.GetCameraInfo &&
                rt != (int)SystemAdmin.eProcessCategory.GetCameraInfoAndLog &&
                rt != (int)SystemAdmin.eProcessCategory.SetCameraSetting &&
                rt != (int)SystemAdmin.eProcessCategory.UpdateFW &&
                rt != (int)SystemAdmin.eProcessCategory.SetDecoderSetting)
            {
                string dev_ver = getInfo.ver;
                int verno = 0;
                int verrev = 0;
                VersionUpFile vf = new VersionUpFile();
                // Splits the reported firmware version into verrev and verno. The retry then looks
                // for a controller registered for that version or any earlier one
                // (IsMatchOrLater).
                vf.SplitVersion(dev_ver, ref verrev, ref verno);
                rtd = CreateInstance((SystemAdmin.eSaDeviceKinds)deviceType, modelNo, FindVersion.IsMatchOrLater, verrev, verno, ref iptr);
                rt_returnCodeuint = rtd >> (int)AcCommon.ConstNumber.Sixteen;
                rt_returnCode = (int)rt_returnCodeuint;
                if (rt_returnCode != (int)AcCommon.eResultCode.SAAIOKCodeSuccess &&
                    rt_returnCode != (int)AcCommon.eResultCode.SAAIOKCodeHttpSuccess &&
                    rt_returnCode != (int)StdProtocolCommon.StatusCodeHttp.ProtocolHttpSuccessOKCode &&
                    rt_returnCode != (int)SystemAdmin.eProcessCategory.GetCameraInfo &&
                    rt_returnCode != (int)SystemAdmin.eProcessCategory.GetCameraInfoAndLog &&
                    rt_returnCode != (int)SystemAdmin.eProcessCategory.SetCameraSetting &&
                    rt_returnCode != (int)SystemAdmin.eProcessCategory.UpdateFW &&
                    rt_returnCode != (int)SystemAdmin.eProcessCategory.SetDecoderSetting)
                {
                    // Returns the version lookup's upper code together with its lower 16-bit
                    // detail. The caller turns this into an AdminConsoleException.
                    return rt_returnCodeuint<<16 | (rtd&(int)AcCommon.ConstNumber.FFFF);
                }
            }

            // GetSerialNo
            rtd = GetSerialNo((SystemAdmin.eSaDeviceKinds)deviceType, modelNo, getInfo.ver, iPAddr, httpPortNo, userName, password, ref getInfo.serialNo, bHttps);
            rt = rtd >> (int)AcCommon.ConstNumber.Sixteen;
            if (rt != (int)AcCommon.eResultCode.SAAIOKCodeSuccess &&
                rt != (int)AcCommon.eResultCode.SAAIOKCodeHttpSuccess &&
                rt != (int)StdProtocolCommon.StatusCodeHttp.ProtocolHttpSuccessOKCode &&
                rt != (int)SystemAdmin.eProcessCategory.GetCameraInfo &&
                rt != (int)SystemAdmin.eProcessCategory.GetCameraInfoAndLog &&
                rt != (int)SystemAdmin.eProcessCategory.SetCameraSetting &&
                rt != (int)SystemAdmin.eProcessCategory.UpdateFW &&
                rt != (int)SystemAdmin.eProcessCategory.SetDecoderSetting &&
                3026 == (rtd & (int)AcCommon.ConstNumber.FFFF))
            {
                return rtd;
            }

            // By default the download uses the caller's HTTP port and HTTPS flag.
            int tempHttpPortNo = httpPortNo;
            // For CGI-based log download, the instance first builds its CGI log information. When
            // a non-zero HTTPS port is configured, the download switches to that port and forces
            // HTTPS on.
            if(true == getInfo.cgiLogDownload) {
                iptr.CreateCGILogInformation();
                if( httpsPortNo != 0 ){
                    tempHttpPortNo = httpsPortNo;
                    bHttps = true;
                }
            }

            // ログダウンロード
            rt = iptr.DownloadLog(iPAddr, tempHttpPortNo, ftpPortNo, telnetPortNo, userName, password, savePath, modelName, ref getInfo, bHttps) >>
                 (int)AcCommon.ConstNumber.Sixteen;
            if (rt != (int)AcCommon.eResultCode.SAAIOKCodeSuccess &&
                rt != (int)AcCommon.eResultCode.SAAIOKCodeHttpSuccess &&
                rt != (int)StdProtocolCommon.StatusCodeHttp.ProtocolHttpSuccessOKCode &&
                rt != (int)SystemAdmin.eProcessCategory.GetCameraInfo &&
                rt != (int)SystemAdmin.eProcessCategory.GetCameraInfoAndLog &&
                rt != (int)SystemAdmin.eProcessCategory.SetCameraSetting &&
                rt != (int)SystemAdmin.eProcessCategory.UpdateFW &&
                rt != (int)SystemAdmin.eProcessCategory.SetDecoderSetting)
            {
                // http で再実行
                rtd = iptr.DownloadLog(iPAddr, httpPortNo, ftpPortNo, telnetPortNo, userName, password, savePath, modelName, ref getInfo, false);
                rt_returnCodeuint = rtd >> (int)AcCommon.ConstNumber.Sixteen;
                rt_returnCode = (int)rt_returnCodeuint;
                if (rt_returnCode != (int)AcCommon.eResultCode.SAAIOKCodeSuccess &&
                    rt_returnCode != (int)AcCommon.eResultCode.SAAIOKCodeHttpSuccess &&
                    rt_returnCode != (int)StdProtocolCommon.StatusCodeHttp.ProtocolHttpSuccessOKCode &&
                    rt_returnCode != (int)SystemAdmin.eProcessCategory.GetCameraInfo &&
                    rt_returnCode != (int)SystemAdmin.eProcessCategory.GetCameraInfoAndLog &&
                    rt_returnCode != (int)SystemAdmin.eProcessCategory.SetCameraSetting &&
                    rt_returnCode != (int)SystemAdmin.eProcessCategory.UpdateFW &&
                    rt_returnCode != (int)SystemAdmin.eProcessCategory.SetDecoderSetting)
                {
                    // Only the retry's failure is returned; the first attempt's code is discarded.
                    return (rt_returnCodeuint<<(int)AcCommon.ConstNumber.Sixteen) | (rtd&(int)AcCommon.ConstNumber.FFFF);
                }
            }
            // Success on either attempt returns SAAIOKCodeDownloadEnd as a plain value.
            return (int)AcCommon.eResultCode.SAAIOKCodeDownloadEnd;
        }

        /// <summary>
        /// カメラ/カムコーダー(継続使用DB情報)ログをダウンロードする。
        /// </summary>
        /// <param name="iPAddr">調査対象ＩＰアドレス</param>
        /// <param name="httpPortNo">調査対象ＨＴＴＰポート番号</param>
        /// <param name="ftpPortNo">調査対象ＦＴＰポート番号</param>
        /// <param name="telnetPortNo">調査対象Telnetポート番号</param>
        /// <param name="userName">調査対象認証ユーザ名</param>
        /// <param name="password">調査対象認証ユーザパスワード</param>
        /// <param name="savePath">調査結果保存パス</param>
        /// <param name="modelName">対象機の製品名</param>
        /// <returns>戻り値(エラーコード上位2バイト、エラーコード下位2バイト)スクリプト</returns>
        public virtual int DownloadLog(IPAddress iPAddr, int httpPortNo, int ftpPortNo, int telnetPortNo, string userName, string password, string savePath, string modelName, ref DeviceCtrl.StGetInfo getInfo, bool bHttps)
        {
            // rts is the unsigned upper word, used to rebuild a packed failure code.
            int rtd = 0;
            int rt = 0;
            uint rts = 0;
            int nDevType;
            int nModelNo;
            DeviceCtrl iptr = null;

            // A caller-supplied getInfo is reused as is. Only a null getInfo triggers a fresh
            // GetInfo over the network, and the result comes back through ref.
            if (null == getInfo)
            {
                // GetInfo
                rtd = GetInfo(iPAddr, httpPortNo, userName, password, modelName, ref getInfo, bHttps);
                rt = rtd >> (int)AcCommon.ConstNumber.Sixteen;
                if (rt != (int)AcCommon.eResultCode.SAAIOKCodeSuccess &&
                    rt != (int)AcCommon.eResultCode.SAAIOKCodeHttpSuccess &&
                    rt != (int)StdProtocolCommon.StatusCodeHttp.ProtocolHttpSuccessOKCode &&
                    rt != (int)SystemAdmin.eProcessCategory.GetCameraInfo &&
                    rt != (int)SystemAdmin.eProcessCategory.GetCameraInfoAndLog &&
                    rt != (int)SystemAdmin.eProcessCategory.SetCameraSetting &&
                    rt != (int)SystemAdmin.eProcessCategory.UpdateFW &&
                    rt != (int)SystemAdmin.eProcessCategory.SetDecoderSetting)
                {
                    return rtd;
                }
            }

            nDevType = -1;
            nModelNo = -1;

            // An unmapped name always falls back to a generic camera here. Unlike the worker
            // thread, this method has no IsModelCameraBB check that could reject the device.
            if (!AcCommon.DeviceInfoBasic.ChangeModelNo(getInfo.name, getInfo.altname, ref nDevType, ref nModelNo))
            {
                nDevType = (int)SystemAdmin.eSaDeviceKinds.Camera;
                nModelNo = (int)SystemAdmin.ModelCamera.MODEL_CAMERA_132;
            }

            // device_type, NN記号取得
            rt = CreateInstance((SystemAdmin.eSaDeviceKinds)nDevType, nModelNo, ref iptr) >> (int)AcCommon.ConstNumber.Sixteen;
            // deviceType and deviceModelNo are fixed copies used for every remaining lookup.
            int deviceType = nDevType;
            int deviceModelNo = nModelNo;
            if (rt != (int)AcCommon.eResultCode.SAAIOKCodeSuccess &&
                rt != (int)AcCommon.eResultCode.SAAIOKCodeHttpSuccess &&
                rt != (int)StdProtocolCommon.StatusCodeHttp.ProtocolHttpSuccessOKCode &&
                rt != (int)SystemAdmin.eProcessCategory.GetCameraInfo &&
                rt != (int)SystemAdmin.eProcessCategory.GetCameraInfoAndLog &&
                rt != (int)SystemAdmin.eProcessCategory.SetCameraSetting &&
                rt != (int)SystemAdmin.eProcessCategory.UpdateFW &&
                rt != (int)SystemAdmin.eProcessCategory.SetDecoderSetting)
            {
                int verno = 0;
                int verrev = 0;
                string dev_ver = getInfo.ver;
                VersionUpFile vf = new VersionUpFile();
                vf.SplitVersion(dev_ver, ref verrev, ref verno);
                // Same version-based fallback as the static overload: match-or-later on the split
                // firmware version.
                rtd = CreateInstance((SystemAdmin.eSaDeviceKinds)deviceType, deviceModelNo, FindVersion.IsMatchOrLater, verrev, verno, ref iptr);
                rts = (uint)(rtd >> (int)AcCommon.ConstNumber.Sixteen);
                rt = (int)rts;
                if (rt != (int)AcCommon.eResultCode.SAAIOKCodeSuccess &&
                    rt != (int)AcCommon.eResultCode.SAAIOKCodeHttpSuccess &&
                    rt != (int)StdProtocolCommon.StatusCodeHttp.ProtocolHttpSuccessOKCode &&
                    rt != (int)SystemAdmin.eProcessCategory.GetCameraInfo &&
                    rt != (int)SystemAdmin.eProcessCategory.GetCameraInfoAndLog &&
                    rt != (int)SystemAdmin.eProcessCategory.SetCameraSetting &&
                    rt != (int)SystemAdmin.eProcessCategory.UpdateFW &&
                    rt != (int)SystemAdmin.eProcessCategory.SetDecoderSetting)
                {
                    // Rebuilds the packed code from the unsigned upper word and the original lower
                    // 16 bits.
                    return (int)((rts << (int)AcCommon.ConstNumber.Sixteen) | (rtd & (int)AcCommon.ConstNumber.FFFF));
                }
            }

            // GetSerialNo
            rtd = GetSerialNo((SystemAdmin.eSaDeviceKinds)deviceType, deviceModelNo, getInfo.ver, iPAddr, httpPortNo, userName, password, ref getInfo.serialNo, bHttps);
            rt = rtd >> (int)AcCommon.ConstNumber.Sixteen;
            if (rt != (int)AcCommon.eResultCode.SAAIOKCodeSuccess &&
                rt != (int)AcCommon.eResultCode.SAAIOKCodeHttpSuccess &&
                rt != (int)StdProtocolCommon.StatusCodeHttp.ProtocolHttpSuccessOKCode &&
                rt != (int)SystemAdmin.eProcessCategory.GetCameraInfo &&
                rt != (int)SystemAdmin.eProcessCategory.GetCameraInfoAndLog &&
                rt != (int)SystemAdmin.eProcessCategory.SetCameraSetting &&
                rt != (int)SystemAdmin.eProcessCategory.UpdateFW &&
                rt != (int)SystemAdmin.eProcessCategory.SetDecoderSetting &&
                3026 == (rtd & (int)AcCommon.ConstNumber.FFFF))
            {
                return (int)rtd;
            }

            // ログダウンロード
            rtd = iptr.DownloadLog(iPAddr, httpPortNo, ftpPortNo, telnetPortNo, userName, password, savePath, modelName, ref getInfo, bHttps);
            rts = (uint)(rtd >> (int)AcCommon.ConstNumber.Sixteen);
            rt = (int)rts;
            if (rt != (int)AcCommon.eResultCode.SAAIOKCodeSuccess &&
                rt != (int)AcCommon.eResultCode.SAAIOKCodeHttpSuccess &&
                rt != (int)StdProtocolCommon.StatusCodeHttp.ProtocolHttpSuccessOKCode &&
                rt != (int)SystemAdmin.eProcessCategory.GetCameraInfo &&
                rt != (int)SystemAdmin.eProcessCategory.GetCameraInfoAndLog &&
                rt != (int)SystemAdmin.eProcessCategory.SetCameraSetting &&
                rt != (int)SystemAdmin.eProcessCategory.UpdateFW &&
                rt != (int)SystemAdmin.eProcessCategory.SetDecoderSetting)
            {
                // Returns the upper code and lower detail of the failed download unchanged in
                // layout.
                return (int)((rts << (int)AcCommon.ConstNumber.Sixteen) | (rtd & (int)AcCommon.ConstNumber.FFFF));
            }

            // Success returns SAAIOKCodeDownloadEnd, matching the static overload.
            return (int)AcCommon.eResultCode.SAAIOKCodeDownloadEnd;
        }

        /// <summary>
        /// カメラ/カムコーダー(継続使用DB情報)シリアル番号を取得する。
        /// </summary>
        /// <param name="deviceType">eSa_DEVICE_KINDS_Camcorder：カムコーダー、eSa_DEVICE_KINDS_Camera：カメラ</param>
        /// <param name="modelNo"> deviceTypeにより反映必要</param>
        /// <param name="version"> ファームウェアバージョン情報</param>
        /// <param name="iPv4Addr">調査対象ＩＰアドレス</param>
        /// <param name="httpPortNo">調査対象ＨＴＴＰポート番号</param>
        /// <param name="userName">調査対象認証ユーザ名</param>
        /// <param name="password">調査対象認証ユーザパスワード</param>
        /// <param name="serialNo">調査対象端末のシリアル番号</param>
        /// <param name="bHttps">true:https通信、false:http通信</param>
        /// <returns>戻り値(エラーコード上位2バイト、エラーコード下位2バイト)</returns>
        public virtual int GetSerialNo(SystemAdmin.eSaDeviceKinds deviceType, int modelNo, string version, int iPv4Addr, int httpPortNo, string userName, string password, ref string serialNo, bool bHttps)
        {
            // Converts the packed IPv4 int with Network.IntIPv4AddrToByteArry; the byte order is
            // whatever that helper defines.
            System.Net.IPAddress ipAddr = new System.Net.IPAddress(Network.IntIPv4AddrToByteArry(iPv4Addr));

            return GetSerialNo(deviceType, modelNo, version,
                                ipAddr, httpPortNo, userName, password,
                                ref serialNo, bHttps);
        }

        /// <summary>
        /// カメラ/カムコーダー/デコーダー(継続使用DB情報)シリアル番号を取得する。
        /// </summary>
        /// <param name="deviceType">eSa_DEVICE_KINDS_Camcorder：カムコーダー、eSa_DEVICE_KINDS_Camera：カメラ、eSa_DEVICE_KINDS_Decoder：デコーダー</param>
        /// <param name="modelNo"> deviceTypeにより反映必要</param>
        /// <param name="version"> ファームウェアバージョン情報</param>
        /// <param name="ipAddr">調査対象ＩＰアドレス</param>
        /// <param name="httpPortNo">調査対象ＨＴＴＰポート番号</param>
        /// <param name="userName">調査対象認証ユーザ名</param>
        /// <param name="password">調査対象認証ユーザパスワード</param>
        /// <param name="serialNo">調査対象端末のシリアル番号</param>
        /// <param name="bHttps">true:https通信、false:http通信</param>
        /// <returns>戻り値(エラーコード上位2バイト、エラーコード下位2バイト)スクリプト</returns>
        public static int GetSerialNo(SystemAdmin.eSaDeviceKinds deviceType, int modelNo, string version,
                                      System.Net.IPAddress ipAddr, int httpPortNo, string userName, string password,
                                      ref string serialNo, bool bHttps)
        {
            // Returned unchanged when deviceType is none of the three handled kinds.
            int nRetureCode = (int)AcCommon.eResultCode.SAAINGCodeInLogicFalseHanding; // 初期化+プロトコル処理臨時エラー

            if (SystemAdmin.eSaDeviceKinds.Recorder == deviceType)
            {
                // カムコーダー
                AcRecCtrl.RecCtrl rc = new AcRecCtrl.RecCtrl();
                // Camcorders are served by a fresh RecCtrl on each call.
                nRetureCode = rc.GetSerialNo(ipAddr, httpPortNo, userName, password, ref serialNo, bHttps);
            }
            else if (SystemAdmin.eSaDeviceKinds.Camera == deviceType)
            {
                // カメラ
                AcCamCtrl.CamCtrl cc = new AcCamCtrl.CamCtrl();
                // Cameras are served by a fresh CamCtrl on each call.
                nRetureCode = cc.GetSerialNo(ipAddr, httpPortNo, userName, password, ref serialNo, bHttps);
            }
            else if (SystemAdmin.eSaDeviceKinds.Decoder == deviceType)
            {
                // デコーダー
                DecoderControl dc = new DecoderControl();
                // The decoder call takes no HTTPS flag, so bHttps has no effect for decoders.
                nRetureCode = dc.GetSerialNo(ipAddr, httpPortNo, userName, password, ref serialNo);
            }

            return nRetureCode;
        }

        /// <summary>
        /// カメラ/カムコーダー/デコーダー(継続使用DB情報)シリアル番号を取得する。
        /// </summary>
        /// <param name="deviceType">eSa_DEVICE_KINDS_Camcorder：カムコーダー、eSa_DEVICE_KINDS_Camera：カメラ、eSa_DEVICE_KINDS_Decoder：デコーダー</param>
        /// <param name="modelNo"> deviceTypeにより反映必要</param>
        /// <param name="version"> ファームウェアバージョン情報</param>
        /// <param name="ipAddr">調査対象ＩＰアドレス</param>
        /// <param name="httpPortNo">調査対象ＨＴＴＰポート番号</param>
        /// <param name="userName">調査対象認証ユーザ名</param>
        /// <param name="password">調査対象認証ユーザパスワード</param>
        /// <param name="serialNo">調査対象端末のシリアル番号</param>
        /// <returns>戻り値(エラーコード上位2バイト、エラーコード下位2バイト)スクリプト</returns>
        public static int GetSerialNo(SystemAdmin.eSaDeviceKinds deviceType, int modelNo, string version,
                                      System.Net.IPAddress ipAddr, int httpPortNo, string userName, string password,
                                      ref string serialNo)
        {
            // Always passes false, so this overload never requests HTTPS.
            return GetSerialNo(deviceType, modelNo, version,
                        ipAddr, httpPortNo, userName, password, ref serialNo,
                        false);
        }

        public virtual void Cancel()
        {
            // Only sets the instance flag; nothing in this file clears it again.
            m_bCancel = true;
        }
        public virtual int Reboot(int iPv4Addr, int httpPortNo, string userName, string password)
        {
            // Converts the packed IPv4 address and forwards to the IPAddress overload, so a
            // subclass only needs to override that one.
            System.Net.IPAddress ipAddr = new System.Net.IPAddress(Lorvolin.Bus.AdminConsole.AcProtocol.Network.IntIPv4AddrToByteArry(iPv4Addr));

            return Reboot(ipAddr, httpPortNo, userName, password);
        }
        public virtual int Reboot(System.Net.IPAddress iPAddr, int httpPortNo, string userName, string password)
        {
            // The base result is SAAINGCodeInLogicFalseHanding unless a subclass overrides this
            // overload.
            return (int)AcCommon.eResultCode.SAAINGCodeInLogicFalseHanding;
        }
        public virtual int Reboot()
        {
            // Uses the address, port and admin credentials stored on the instance. A null address
            // returns the insufficient-initial-settings error without any network call.
            System.Net.IPAddress iPAddr = m_IPAddress;
            if (null == iPAddr)
            {
                return (int)AcCommon.eResultCode.SAAINGCodeInLogicInsufficientInitSettingsError;
            }
            return Reboot(iPAddr, m_nHttpPortNo, m_strAdminUserName, m_strAdminPassword);
        }
        public virtual int OpenPort(DeviceCtrl.UriSchemes typ, System.Net.IPAddress iPAddr, int httpPort, string userName, string password, string uid, bool bHttps)
        {
            // Both the send and receive timeouts are set to HashHttpTimeoutTime before the call is
            // handed to the ProtocolHttp overload.
            ProtocolHttp http = new ProtocolHttp(iPAddr, httpPort, userName, password);
            http.TimeoutSend = (int)DeviceCtrl.ConstHttpTimeout.HashHttpTimeoutTime;
            http.TimeoutRecv = http.TimeoutSend;
            return OpenPort(typ, http, uid, bHttps);
        }
        public virtual int OpenPort(DeviceCtrl.UriSchemes typ, ProtocolHttp http, string uid, bool bHttps)
        {
            // The base returns SAAINGCodeInLogicSwitchDefaultFalseHanding, so a port type has no
            // effect until a subclass overrides this overload.
            return (int)AcCommon.eResultCode.SAAINGCodeInLogicSwitchDefaultFalseHanding;
        }
        public virtual int ClosePort(DeviceCtrl.UriSchemes typ, System.Net.IPAddress iPAddr, int httpPort, string userName, string password, string uid, bool bHttps)
        {
            // Builds the connection the same way as OpenPort, with the same timeouts.
            ProtocolHttp http = new ProtocolHttp(iPAddr, httpPort, userName, password);
            http.TimeoutSend = (int)DeviceCtrl.ConstHttpTimeout.HashHttpTimeoutTime;
            http.TimeoutRecv = http.TimeoutSend;
            return ClosePort(typ, http, uid, bHttps);
        }
        public virtual int ClosePort(DeviceCtrl.UriSchemes typ, ProtocolHttp http, string uid, bool bHttps)
        {
            // Same default result as the base OpenPort.
            return (int)AcCommon.eResultCode.SAAINGCodeInLogicSwitchDefaultFalseHanding;
        }
        public bool IsOpenedPort(DeviceCtrl.UriSchemes typ)
        {
            // Indexes by the enum's numeric value. A typ outside the array's bounds throws
            // IndexOutOfRangeException.
            return m_OpenedPortStateArry[(int)typ];
        }
        public string LogSaveRootFolder(DeviceCtrl.UriSchemes typ)
        {
            // Indexed by the same enum value and carries the same bounds rule.
            return m_LogSaveRootFolderArry[(int)typ];
        }

        // デバイスのファームバージョンからファーム更新時のバージョン種別を判定する
        public static void FirmUploadTwoStepModelContentCheck(TargetDeviceInfo devinf, ref int nDeviceVerType)
        {
            // nDeviceVerType starts as INVALID. An empty version leaves revision and number at 0,
            // so it is classified as 0.0. A null Version throws NullReferenceException at the
            // Length check.
            nDeviceVerType = (int)FileSelect.DEVICE_VERSION_INVALID;
            int nVerno = 0;
            int nVerrev = 0;
            string sCurrentVer = devinf.Version;
            if (0 < sCurrentVer.Length)
            {
                SplitVersion(sCurrentVer, ref nVerrev, ref nVerno);
            }
            // The requested update kind selects which classification table applies; any other
            // value gives INVALID.
            int iFirmVerUpType = devinf.FirmVerUpType;

            switch (iFirmVerUpType)
            {
                case (int)AcFileIO.VersionUpFile.FirmVerUpKindSpecify.FirmVerUpFileTypeTwoPartModel:  // 事前に提供されるファイルであることが明らかな場合。
                    // Order matters: 9.99 is caught as NONE before the broader "revision 4 or
                    // more" rule. For example, (4,5) gives V_4_0_PLUS, (4,12) or (5,0) gives PLUS,
                    // (3,x) gives V_2_X, (1,x) or (0,0) gives V_1_X, and a negative revision gives
                    // INVALID.
                    if (9 == nVerrev && 99 == nVerno)
                    {
                        nDeviceVerType = (int)FileSelect.DEVICE_VERSION_NONE;
                    }
                    else if (4 == nVerrev && (0 <= nVerno && nVerno <= 9))
                    {
                        nDeviceVerType = (int)FileSelect.DEVICE_VERSION_V_4_0_PLUS;
                    }
                    else if (4 <= nVerrev)
                    {
                        nDeviceVerType = (int)FileSelect.DEVICE_VERSION_PLUS;
                    }
                    else if (2 == nVerrev || 3 == nVerrev)
                    {
                        nDeviceVerType = (int)FileSelect.DEVICE_VERSION_V_2_X;
                    }
                    else if (0 <= nVerrev)
                    {
                        nDeviceVerType = (int)FileSelect.DEVICE_VERSION_V_1_X;
                    }
                    else
                    {
                        nDeviceVerType = (int)FileSelect.DEVICE_VERSION_INVALID;
                    }
                    break;
                case (int)AcFileIO.VersionUpFile.FirmVerUpKindSpecify.FirmVerUpFileTypeFirmUpdateMode:    // ファーム更新モードで接続されていることが明らかな場合。
                    // In update mode, (4,0..9) gives V_4_0_PLUS, (4,10+) or revision 5 and up
                    // gives PLUS, revisions 0 to 3 give V_3_5_MINUS, and a negative revision gives
                    // INVALID.
                    if (4 == nVerrev && (0 <= nVerno && nVerno <= 9))
                    {
                        nDeviceVerType = (int)FileSelect.DEVICE_VERSION_V_4_0_PLUS;
                    }
                    else if (4 <= nVerrev)
                    {
                        nDeviceVerType = (int)FileSelect.DEVICE_VERSION_PLUS;
                    }
                    else if (0 <= nVerrev && nVerrev <= 3)
                    {
                        nDeviceVerType = (int)FileSelect.DEVICE_VERSION_V_3_5_MINUS;
                    }
                    else
                    {
                        nDeviceVerType = (int)FileSelect.DEVICE_VERSION_INVALID;
                    }
                    break;

                case (int)AcFileIO.VersionUpFile.FirmVerUpKindSpecify.FirmVerUpFileSignedFirmware:      // アップグレードしようとしているのが署名付きファームならば
                    // A version equal to the signedNone major with a minor at or below
                    // signedNoneFwMinorVer is SIGNED_OK.
                    if (signedNoneFwMajorVer == nVerrev && signedNoneFwMinorVer >= nVerno)
                    {
                        nDeviceVerType = (int)FileSelect.DEVICE_VERSION_SIGNED_OK;
                    }
                    else if (((signedNoneFwMajorVer - 1 >= 0) ? (signedNoneFwMajorVer - 1) : 0) >= nVerrev)
                    {
                        nDeviceVerType = (int)FileSelect.DEVICE_VERSION_SIGNED_OK;
                    }
                    else if (midFwMajorVer == nVerrev && midFwMinorVer == nVerno)
                    {
                        nDeviceVerType = (int)FileSelect.DEVICE_VERSION_SIGNED_MID;
                    }
                    else if ((signedFwMajorVer == nVerrev && signedFwMinorVer <= nVerno) || (signedFwMajorVer + 1 <= nVerrev))
                    {
                        nDeviceVerType = (int)FileSelect.DEVICE_VERSION_SIGNED_KO;
                    }
                    break;

                default:
                    nDeviceVerType = (int)FileSelect.DEVICE_VERSION_INVALID;
                    break;
            }
        }

        public static bool SendCGIThreadStop()
        {
            // With no outstanding asynchronous requests the flag is left untouched and false is
            // returned. The count is read without taking the lock.
            if (m_RequestAsyncCnt == 0)
            {
                return false;
            }

            // The write is bracketed by Lock(true) and Lock(false). ERR_SUCCEEDED is the value
            // that marks a stop request.
            AcCommon.SharedInstance.Lock(true);
            m_RequestCancel = (int)AcCommon.eResultSucceeded.ERR_SUCCEEDED;
            AcCommon.SharedInstance.Lock(false);
            return true;
        }
        public static void SendCGIThreadStop2()
        {
            // Same locked write as SendCGIThreadStop, but done whether or not any requests are
            // outstanding.
            AcCommon.SharedInstance.Lock(true);
            m_RequestCancel = (int)AcCommon.eResultSucceeded.ERR_SUCCEEDED;
            AcCommon.SharedInstance.Lock(false);
        }

        public static void RequestCancelClear()
        {
            // Writes ERR_NONE_SUCCEEDED, the opposite of the value the two stop methods set. This
            // write is made without the shared lock.
            m_RequestCancel = (int)AcCommon.eResultSucceeded.ERR_NONE_SUCCEEDED;
        }
    }
}
