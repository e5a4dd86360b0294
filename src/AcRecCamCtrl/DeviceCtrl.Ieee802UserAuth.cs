/*
 * Runs two per-device jobs, each meant as a thread entry point that takes one object array:
 * sending IEEE 802.1X EAP settings to a camera, and the initial administrator setup on a recorder
 * or camera. Both unpack the array, mark the device PROGRESSING, check the
 * CancellationTokenSource, call device-specific controllers, and report every state change through
 * the callback delegate. Results are packed ints, with a category in the upper 16 bits and a
 * detail in the lower 16 bits. Every exit path, failures included, sets DeviceState to SUCCESS, so
 * that state means "finished" rather than "succeeded". The static m_bOnDownUploadError flag is set
 * by the setup job and read by the 802.1X job.
 */
using Lorvolin.Bus.AdminConsole.AcCommon;
using Lorvolin.Bus.AdminConsole.AcForms;
using Lorvolin.Bus.AdminConsole.AcRecCtrl;
using Lorvolin.Bus.AdminConsole.AcSettingCtrl;
using System;
using System.Threading;
using System.Windows.Forms;
using Lorvolin.Bus.AdminConsole.AcCommon.HTTPHist;
using Ionic.Zip;
using Lorvolin.Bus.AdminConsole.AcCamCtrl;
using static Lorvolin.Bus.AdminConsole.AcCommon.SystemAdmin;

namespace Lorvolin.Bus.AdminConsole.AcRecCamCtrl
{
    /// <summary>
    /// 機器コントロールクラス
    /// </summary>
    public partial class DeviceCtrl
    {
        #region public関数

        /// <summary>
        ///  IEEE802.1X設定のCGI送受信処理（スレッド起動用）
        /// </summary>
        /// <param name="threadParm">スレッドの起動時に渡すパラメータ</param>
        public static void ThreadIEEE802CgiSend(object threadParm)
        {
            // PingCheck is compared with this constant true, so the ping step runs only when the
            // caller passes true.
            bool bPing = true;
            Lorvolin.Bus.AdminConsole.AcCommon.TargetDeviceInfo target = null;
            DeviceCtrl.StGetInfo getInfo = null;

            AdminConsoleException err = null;
            Exception exception = null;
            target = null;
            DeviceCtrl d = null;
            int ret = -1;
            // The array layout is fixed by position: target, StGetInfo, DevSettingData, ping flag,
            // callback, cancel source. A wrong order or type fails with InvalidCastException
            // before any device state is reported.
            object[] parms = (object[])threadParm;
            target = (Lorvolin.Bus.AdminConsole.AcCommon.TargetDeviceInfo)parms[0];
            getInfo = (DeviceCtrl.StGetInfo)parms[1];
            DevSettingData dsd = (DevSettingData)parms[2];
            bool PingCheck = (bool)parms[3];
            DeviceCtrl.DelegateCallbackChangedExecuteState m_CallbackChangedExecuteState = (DeviceCtrl.DelegateCallbackChangedExecuteState)parms[4];
            CancellationTokenSource cancelToken = (CancellationTokenSource)parms[5];

            target.DeviceState = Lorvolin.Bus.AdminConsole.AcCommon.SystemAdmin.eProgressDeviceStates.Processing;
            m_CallbackChangedExecuteState(target);

            // 事前にPingテスト
            if (PingCheck == bPing)
            {
                // The static PingControl is created on first use and reused by every later call.
                if (null == s_DevCtrl)
                {
                    s_DevCtrl = new Lorvolin.Bus.AdminConsole.AcForms.PingControl();
                }

                s_DevCtrl.PingDevices(target);
                // When the ping fails, the job ends with whatever result PingDevices left in
                // target.Result. ExistPingErr marks the device so the caller can tell a
                // communication failure from other outcomes.
                if (Lorvolin.Bus.AdminConsole.AcForms.PingControl.IsSuccess(target.Result) == false)
                {
                    target.DeviceState = Lorvolin.Bus.AdminConsole.AcCommon.SystemAdmin.eProgressDeviceStates.Finished;
                    target.ExistPingErr = true; // 機器で通信障害発生あり
                    m_CallbackChangedExecuteState(target);
                    return;
                }
            }

            // Cancellation is checked before any HTTP traffic, so a canceled job never contacts
            // the device.
            if (IsCanceled(cancelToken, target))
            {
                target.DeviceState = Lorvolin.Bus.AdminConsole.AcCommon.SystemAdmin.eProgressDeviceStates.Finished;
                target.Result = (18001 << 16) | 5060;
                m_CallbackChangedExecuteState(target);
                return;
            }
            // This interim code is reported only as progress. GetInfo overwrites Result straight
            // after.
            target.Result = (200 << 16) | 28028;
            m_CallbackChangedExecuteState(target);

            // IEEE802.1X設定転送のCGI送受信
            int nowDevType = -1;
            int nowModelNo = -1;
            int nNowDevType;
            int nResErrCode;
            int dev = -1;

            ret = -1;

            // GetInfo fills getInfo by ref and returns a packed code. Only its upper half decides
            // success, via the same eight accepted values that are checked after every later
            // device call.
            target.Result = GetInfo(target, ref getInfo);
            target.Result1 = true;
            dev = target.Result >> 16;

            if (5000 == dev || 200 == dev || 3000 == dev
                || 13000 == dev || 18000 == dev || 19000 == dev
                || 25000 == dev || 28000 == dev)

                // 有効無効エラー。(DLL呼出し成功(HTTPレスポンス取得成功なら正常))
            { // 正常取得
                if (getInfo != null)
                {
                    bool bNormalModelName = true;
                    bool bGenericCamera = false;

                    // ChangeModelNo maps the reported name or altname to a device type and model
                    // number. It returns false when neither appears in the model list.
                    if (Lorvolin.Bus.AdminConsole.AcCommon.DeviceInfoBasic.ChangeModelNo(getInfo.name, getInfo.altname, ref nowDevType, ref nowModelNo) == false)
                    {
                        // 型式名が機器仕様一覧に存在しない場合でも「カメラ」として扱う
                        if (Lorvolin.Bus.AdminConsole.AcCommon.DeviceInfoBasic.IsModelCameraBB((Lorvolin.Bus.AdminConsole.AcCommon.SystemAdmin.ModelCamera)nowModelNo) == false)
                        {
                            target.DevType = (int)Lorvolin.Bus.AdminConsole.AcCommon.SystemAdmin.eSaDeviceKinds.Camera;
                            target.ModelNo = (int)Lorvolin.Bus.AdminConsole.AcCommon.SystemAdmin.ModelCamera.MODEL_CAMERA_132;
                            bGenericCamera = true;
                        }
                        else
                        {
                            target.DeviceState = Lorvolin.Bus.AdminConsole.AcCommon.SystemAdmin.eProgressDeviceStates.Finished;
                            target.Result = (5005 << 16) | 3015; // 無効なモデル
                            m_CallbackChangedExecuteState(target);
                            return;
                        }
                    }

                    if (bGenericCamera == false)
                    {
                        // ModelNameから型式名取得した場合、型式末尾に(L) または(S1)が付加される為
                        string strModelName = target.ModelName + getInfo.suffix;
                        int nowDevTypeByAlteType1 = -1;
                        int nowModelNoByAlteType1 = -1;
                        Lorvolin.Bus.AdminConsole.AcCommon.DeviceInfoBasic.ChangeModelNo(strModelName, ref nowDevTypeByAlteType1, ref nowModelNoByAlteType1);

                        // The connection is rejected when the device type changed, or when the
                        // model number matches neither the stored model nor the one derived from
                        // name plus suffix. For example, with stored 10, reported 12 and
                        // name+suffix giving 12, the device is accepted because the suffixed
                        // lookup agrees.
                        if (target.DevType != nowDevType || (target.ModelNo != nowModelNo && nowModelNoByAlteType1 != nowModelNo))
                        {
                            bNormalModelName = false;
                        }
                        target.DevType = nowDevType;
                        target.ModelNo = nowModelNo;
                    }

                    // The identity fields are copied even when the model check failed, so the
                    // mismatch result below still shows what the device reported.
                    target.Version = getInfo.ver;
                    target.ModelName = getInfo.name;
                    target.AltName = getInfo.altname;
                    target.MacAddr = Lorvolin.Bus.AdminConsole.AcCommon.ConvertMAC.ToByteArry(getInfo.mac);
                    target.SerialNo = getInfo.serialNo;
                    target.Suffix = getInfo.suffix;
                    target.CertExpiratDate = getInfo.certExpiratDate;
                    target.Firmware = getInfo.firmware;
                    target.IsDbRegCamera = getInfo.isDbRegCamera;
                    target.IsSaveLoadFlag = getInfo.isSaveLoadFlag;

                    if (bNormalModelName == true)
                    { // OK
                        // 表示更新
                        m_CallbackChangedExecuteState(target);

                        // FAILOVERモード確認
                        if (target.DevType == (int)Defines.DEVICE_TYPE.RECORDER && Lorvolin.Bus.AdminConsole.AcCommon.DeviceInfoBasic.IsModelRecorderNx((Lorvolin.Bus.AdminConsole.AcCommon.SystemAdmin.ModelRecorder)target.ModelNo) == true)
                        {
                            RecCtrl rec = new RecCtrl();
                            int val = -1;
                            rec.FailOverStateGet(target.IpAddress, target.HttpPort, target.UserName, target.Password, target.Https, ref val);
                            target.FailOverState = val;
                        }
                    }
                    else
                    {
                        target.DeviceState = Lorvolin.Bus.AdminConsole.AcCommon.SystemAdmin.eProgressDeviceStates.Finished;
                        target.Result = (5005 << 16) | 5007; // 接続先の機器が異なっている
                        m_CallbackChangedExecuteState(target);
                        return;
                    }
                }

                // 相違モデル判定
                if (Lorvolin.Bus.AdminConsole.AcCommon.DeviceInfoBasic.IsModelCameraBB((Lorvolin.Bus.AdminConsole.AcCommon.SystemAdmin.ModelCamera)target.ModelNo) == true)
                {
                    target.Result = (5005 << 16) | 3015;
                    target.DeviceState = Lorvolin.Bus.AdminConsole.AcCommon.SystemAdmin.eProgressDeviceStates.Finished;
                    m_CallbackChangedExecuteState(target);
                }
                else if ((target.DevType != (int)Defines.DEVICE_TYPE.CAMERA)
                         && (target.DevType != (int)Defines.DEVICE_TYPE.VIEWLOG)
                         && (target.DevType != (int)Defines.DEVICE_TYPE.RECORDER))
                {
                    target.Result = (5005 << 16) | 3015; // カメラと異なるタイプ
                    target.DeviceState = Lorvolin.Bus.AdminConsole.AcCommon.SystemAdmin.eProgressDeviceStates.Finished;
                    m_CallbackChangedExecuteState(target);
                }
                else
                {
                    target.Result = (200 << 16) | 28046;
                    m_CallbackChangedExecuteState(target);

                    // 追加設定(Authentication等)のデータアップロード
                    dsd.ExecuteInfo = (int)Defines.DEV_SETTING_SELECT.IEEE802_EAP;
                    dsd.HttpMethodsType = (int)DevSettingData.HTTP_METHODS_OPTION.PUT;

                    try
                    {
                        d = new DeviceCtrl();
                        TargetDeviceInfo tmpAllTargetDevInfo = new TargetDeviceInfo();

                        // キャンセル確認
                        if (IsCanceled(cancelToken, target))
                        {
                            target.DeviceState = Lorvolin.Bus.AdminConsole.AcCommon.SystemAdmin.eProgressDeviceStates.Finished;
                            target.Result = (18001 << 16) | 5060;
                            m_CallbackChangedExecuteState(target);
                            return;
                        }

                        // アップロード
                        if ((int)Defines.DEVICE_TYPE.CAMERA == target.DevType) // カメラ
                        {
                            DeviceCtrl dc = null;
                            // CreateInstance picks a DeviceCtrl implementation into dc for this
                            // kind, model and a firmware version that matches or is later. A
                            // failed category aborts through the catch with a 5005 result.
                            nResErrCode = CreateInstance((Lorvolin.Bus.AdminConsole.AcCommon.SystemAdmin.eSaDeviceKinds)target.DevType, target.ModelNo, FindVersion.IsMatchOrLater, getInfo.ver, ref dc);
                            nNowDevType = (int)(nResErrCode >> 16);
                            if (5000 == nNowDevType || 200 == nNowDevType || 3000 == nNowDevType
                                || 13000 == nNowDevType || 18000 == nNowDevType || 19000 == nNowDevType
                                || 25000 == nNowDevType || 28000 == nNowDevType)
                                // 有効無効エラー。(DLL呼出し成功(HTTPレスポンス取得成功なら正常))
                            {
                                // 継続
                            }
                            else
                            {
                                throw new AdminConsoleException(MakeDllRetCode(5005, GetDllErrDetail(nResErrCode)));
                            }

                            // GetSerialNo refreshes getInfo.serialNo by ref. The finally block
                            // copies that value to target.SerialNo whatever the outcome.
                            nResErrCode = GetSerialNo((Lorvolin.Bus.AdminConsole.AcCommon.SystemAdmin.eSaDeviceKinds)target.DevType, target.ModelNo, getInfo.ver, target.IpAddress, target.HttpPort, target.UserName,
                                target.Password, ref getInfo.serialNo, target.Https);

                            // Outside the accepted categories, this call aborts only for detail
                            // 25007 here or detail 401 below. Any other detail carries on to the
                            // upload.
                            UInt32 u = (UInt32)(nResErrCode >> 16);
                            nNowDevType = (int)u;
                            if (5000 == nNowDevType || 200 == nNowDevType || 3000 == nNowDevType
                                || 13000 == nNowDevType || 18000 == nNowDevType || 19000 == nNowDevType
                                || 25000 == nNowDevType || 28000 == nNowDevType)
                            {
                                // 有効無効エラー。(DLL呼出し成功(HTTPレスポンス取得成功なら正常))
                            }
                            else if (25007 == (nResErrCode & 0x0000ffff))
                            {
                                throw new AdminConsoleException(MakeDllRetCode(5005, GetDllErrDetail(nResErrCode)));
                            }

                            nNowDevType = (int)u;
                            if (5000 == nNowDevType || 200 == nNowDevType || 3000 == nNowDevType
                                || 13000 == nNowDevType || 18000 == nNowDevType || 19000 == nNowDevType
                                || 25000 == nNowDevType || 28000 == nNowDevType)
                            {
                                // 有効無効エラー。(DLL呼出し成功(HTTPレスポンス取得成功なら正常))
                            }
                            else if (401 == (nResErrCode & 0x0000ffff))
                            {
                                throw new AdminConsoleException(MakeDllRetCode(5005, GetDllErrDetail(nResErrCode)));
                            }

                            // 0x00000bc7 is 3015, the same detail used for the invalid-model
                            // result earlier.
                            if (DeviceInfoBasic.IsModelCameraBB((Lorvolin.Bus.AdminConsole.AcCommon.SystemAdmin.ModelCamera)target.ModelNo) == true)
                            {
                                // 相違モデル判定
                                throw new AdminConsoleException(MakeDllRetCode(5005, 0x00000bc7));
                            }

                            // The upload uses the dc instance from CreateInstance, so model- and
                            // version-specific behaviour comes from that object rather than this
                            // one.
                            nResErrCode = dc.UploadPropertySendCameraCGI(target.IpAddress, target.HttpPort, target.FtpPort, dsd, null, ref getInfo, target.Https);

                            nNowDevType = (int)(nResErrCode >> 16);
                            if (5000 == nNowDevType || 200 == nNowDevType || 3000 == nNowDevType
                                || 13000 == nNowDevType || 18000 == nNowDevType || 19000 == nNowDevType
                                || 25000 == nNowDevType || 28000 == nNowDevType)
                            {
                                // 有効無効エラー。(DLL呼出し成功(HTTPレスポンス取得成功なら正常))
                            }
                            else
                            {
                                throw new AdminConsoleException(MakeDllRetCode(5005, GetDllErrDetail(nResErrCode)));
                            }

                            // The success code is set only after the upload's category passes the
                            // accepted-value check.
                            target.Result = (5000 << 16) | 25000;
                        }
                        else if (target.DevType == (int)Defines.DEVICE_TYPE.RECORDER) // レコーダ
                        {
                            // A recorder gets no upload; it finishes at once with this result. The
                            // finally block then reports again with the same code.
                            target.DeviceState = Lorvolin.Bus.AdminConsole.AcCommon.SystemAdmin.eProgressDeviceStates.Finished;
                            target.Result = (25000 << 16) | 25000; // 有効でない機器に対して書き込みを行った
                            m_CallbackChangedExecuteState(target);
                        }

                        // Flash書き込み前にスリープ
                        Thread.Sleep(500);

                        // m_bOnDownUploadError is static and set by ThreadUserAuthConfiguration,
                        // so its value depends on whether a setup job on any device has hit an
                        // AdminConsoleException.
                        if (m_bOnDownUploadError == true)
                        {
                            ret = (25001 << 16) | 25002;
                        }
                        else
                        {
                            ret = (25000 << 16) | 25000;
                        }

                    }
                    catch (AdminConsoleException ace)
                    {
                        // An AdminConsoleException carries an already packed code from
                        // MakeDllRetCode, which becomes the device result unchanged.
                        err = ace;
                        SharedInstance.AppLog.Write(AppLogCtrl.LogLevel.ALL, target.ModelName, ConvertIp.ToString(target.IpAddress.GetAddressBytes()), "証明書の管理", "ThreadIEEE802CgiSend", "AdminConsoleException", err.ToString(), "");
                        if (null != target)
                        {
                            target.Result = err.ErrorCode;
                        }
                    }
                    catch (Exception e)
                    {
                        exception = e;
                        SharedInstance.AppLog.Write(AppLogCtrl.LogLevel.ALL, target.ModelName, ConvertIp.ToString(target.IpAddress.GetAddressBytes()), "証明書の管理", "ThreadIEEE802CgiSend", "Exception", exception.ToString(), "");
                        if (null != target)
                        {
                            // An unexpected exception is reduced to one fixed code. The details go
                            // only to the application log written just above.
                            target.Result = (5005 << 16) | 25002;
                        }
                    }
                    finally
                    {
                        // This finally runs after success, both catches and the early return on
                        // cancellation, so the caller always receives a last callback with a
                        // finished state.
                        target.DeviceState = Lorvolin.Bus.AdminConsole.AcCommon.SystemAdmin.eProgressDeviceStates.Finished;
                        if (null != getInfo)
                        {
                            target.SerialNo = getInfo.serialNo;
                        }
                        m_CallbackChangedExecuteState(target);
                    }
                }
            }
            else
            {
                // GetInfo failed: the lower detail is kept and the upper half is forced to 5005.
                // For example, detail 401 becomes (5005 << 16) | 401, which is 328,008,081.
                if ((target.Result & 0x0000ffff) == 401)
                {
                    target.Result = (5005 << 16) | 401;
                    target.DeviceState = Lorvolin.Bus.AdminConsole.AcCommon.SystemAdmin.eProgressDeviceStates.Finished;
                    m_CallbackChangedExecuteState(target);
                }
                else if ((target.Result & 0x0000ffff) == 403)
                {
                    target.Result = (5005 << 16) | 403;
                    target.DeviceState = Lorvolin.Bus.AdminConsole.AcCommon.SystemAdmin.eProgressDeviceStates.Finished;
                    m_CallbackChangedExecuteState(target);
                }
                else
                {
                    int detail = target.Result & 0x0000ffff;
                    // For details 28057 and 28058, the certificate expiry date from getInfo is
                    // also copied so it can be shown with the error.
                    if (28057 == detail || 28058 == detail)
                    {
                        target.Result = (target.Result & 0x0000ffff) | (5005 << 16);
                        target.DeviceState = Lorvolin.Bus.AdminConsole.AcCommon.SystemAdmin.eProgressDeviceStates.Finished;
                        target.CertExpiratDate = getInfo.certExpiratDate;
                        m_CallbackChangedExecuteState(target);
                    }
                    else
                    {
                        target.Result = (target.Result & 0x0000ffff) | (5005 << 16);
                        target.DeviceState = Lorvolin.Bus.AdminConsole.AcCommon.SystemAdmin.eProgressDeviceStates.Finished;
                        m_CallbackChangedExecuteState(target);
                    }
                }
            }
        }

        /// <summary>
        /// 管理者初期設定（スレッド毎に実行）
        /// </summary>
        /// <param name="threadParm">スレッドの起動時に渡すパラメータ</param>
        public static void ThreadUserAuthConfiguration(object threadParm)
        {
            TargetDeviceInfo target = null;
            AdminConsoleException err = null;
            Exception exception = null;
            int ret = -1;
            RecCtrl recCtrl = null;
            CamCtrl camCtrl = null;

            // Unlike the 802.1X job, the array order here is target, callback, cancel source,
            // settings, and no ping or device-information query is made first.
            object[] parms = (object[])threadParm;
            target = (TargetDeviceInfo)parms[0];
            DeviceCtrl.DelegateCallbackChangedExecuteState m_CallbackChangedExecuteState = (DeviceCtrl.DelegateCallbackChangedExecuteState)parms[1];
            CancellationTokenSource cancelToken = (CancellationTokenSource)parms[2];
            DevSettingData dsd = (DevSettingData)parms[3];

            target.DeviceState = Lorvolin.Bus.AdminConsole.AcCommon.SystemAdmin.eProgressDeviceStates.Processing;

            // 表示更新
            m_CallbackChangedExecuteState(target);

            // Cancellation is checked once before any device call. After setup starts, the job
            // runs to completion.
            if (IsCanceled(cancelToken, target))
            {
                target.DeviceState = Lorvolin.Bus.AdminConsole.AcCommon.SystemAdmin.eProgressDeviceStates.Finished;
                target.Result = (18001 << 16) | 5060;
                m_CallbackChangedExecuteState(target);
                return;
            }

            try
            {
                // Type and model come from the stored target values, not from a fresh query, so
                // they must already be correct when the thread starts.
                if (target.DevType == (int)Defines.DEVICE_TYPE.RECORDER)
                {
                    recCtrl = new RecCtrl();
                    ret = recCtrl.UserAuthConfiguration(target.IpAddress, target.HttpPort, target.UserName, target.Password, dsd, target.Https);
                    int res = ret >> 16;
                    if (5000 == res || 200 == res || 3000 == res
                        || 13000 == res || 18000 == res || 19000 == res
                        || 25000 == res || 28000 == res)
                        // 有効無効エラー。(DLL呼出し成功(HTTPレスポンス取得成功なら正常))
                    {
                        // 継続
                    }
                    else
                    {
                        // A failed category is turned into a 7007 result that keeps the lower
                        // detail from GetDllErrDetail, then handled by the catch below.
                        throw new AdminConsoleException(MakeDllRetCode(7007, GetDllErrDetail(ret)));
                    }
                }
                else if (target.DevType == (int)Defines.DEVICE_TYPE.CAMERA)
                {
                    camCtrl = new CamCtrl();

                    // BB camera models use a separate setup routine. All other cameras, including
                    // generic ones, use the standard one.
                    if (DeviceInfoBasic.IsModelCameraBB((Lorvolin.Bus.AdminConsole.AcCommon.SystemAdmin.ModelCamera)target.ModelNo) == true)
                    {
                        ret = camCtrl.UserAuthConfiguration_BB(target.IpAddress, target.HttpPort, target.UserName, target.Password, dsd, target.Https);
                    }
                    else
                    {
                        ret = camCtrl.UserAuthConfiguration(target.IpAddress, target.HttpPort, target.UserName, target.Password, dsd, target.Https);
                    }

                    int res = ret >> 16;
                    if (5000 == res || 200 == res || 3000 == res
                        || 13000 == res || 18000 == res || 19000 == res
                        || 25000 == res || 28000 == res)
                        // 有効無効エラー。(DLL呼出し成功(HTTPレスポンス取得成功なら正常))
                    {
                        // 継続
                    }
                    else
                    {
                        throw new AdminConsoleException(MakeDllRetCode(7007, GetDllErrDetail(ret)));
                    }
                }

                // A device that is neither recorder nor camera makes no call and still ends with
                // this success code.
                target.Result = (5000 << 16) | 5000;
            }
            catch (AdminConsoleException ace)
            {
                err = ace;
                SharedInstance.AppLog.Write(AppLogCtrl.LogLevel.ALL, target.ModelName, ConvertIp.ToString(target.IpAddress.GetAddressBytes()), "管理者初期設定", "ThreadUserAuthConfiguration", "AdminConsoleException", err.ToString(), "");
                if (null != target)
                {
                    target.Result = err.ErrorCode;
                }
                // Only this catch sets the shared static flag. The generic Exception path below
                // leaves it unchanged, and this method never clears it.
                m_bOnDownUploadError = true;
            }
            catch (Exception e)
            {
                exception = e;
                SharedInstance.AppLog.Write(AppLogCtrl.LogLevel.ALL, target.ModelName, ConvertIp.ToString(target.IpAddress.GetAddressBytes()), "管理者初期設定", "ThreadUserAuthConfiguration", "Exception", exception.ToString(), "");
                if (null != target)
                {
                    // An unexpected exception gets a fixed 7007 code, keeping the category used by
                    // the setup failures above.
                    target.Result = (7007 << 16) | 5002;
                }
            }
            finally
            {
                if (null != target)
                {
                    // The state is set to SUCCESS on every path, so the callback always closes out
                    // the device's progress display.
                    target.DeviceState = Lorvolin.Bus.AdminConsole.AcCommon.SystemAdmin.eProgressDeviceStates.Finished;

                    // 更新
                    m_CallbackChangedExecuteState(target);
                }
            }
        }
        #endregion
    }
}
