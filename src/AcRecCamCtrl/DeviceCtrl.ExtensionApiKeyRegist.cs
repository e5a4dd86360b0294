/*
 * Runs on a worker thread and registers extension-app unlock keys on one camera, reporting each
 * state change through the callback passed in the parameter array. The steps run in a fixed order:
 * an optional ping, a cancellation check, a device-info read with an identity check, and then,
 * inside a try block, a key-list read, a management-ID comparison, sending each eligible own key
 * and at most one partner key, and a second key-list read to confirm them. Every failure sets
 * DeviceState and Result on the shared TargetDeviceInfo, calls the callback and returns. Result
 * values are split into two 16-bit halves: the upper half is tested against a set of accepted
 * values, and the lower half is kept as the detail code.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Lorvolin.Bus.AdminConsole.AcCommon;
using Lorvolin.Bus.AdminConsole.AcSettingCtrl;
using Lorvolin.Bus.AdminConsole.AcForms;

namespace Lorvolin.Bus.AdminConsole.AcRecCamCtrl {
    /// <summary>
    /// 機器制御クラス。
    /// </summary>
    public partial class DeviceCtrl {
        #region 拡張アプリ解除キー関連

        /// <summary>
        /// 拡張アプリ解除キー登録処理(非同期処理実行クラス)
        /// </summary>
        /// <param name="threadParm"></param>
        public static void ThreadExtensionApiKeyRegist( object threadParm )
        {
            #region ローカル変数宣言

            // メソッド名
            string strMethodName = "ThreadExtensionApiKeyRegist";
            // 動作概略
            string strSubject = "解除キーの登録";

            // Progress callback. Every exit path calls it after changing targetDeviceInfo, so the
            // caller sees the same object updated step by step rather than receiving a new result
            // object.
            DelegateCallbackChangedExecuteState changedExecuteState;
            TargetDeviceInfo targetDeviceInfo;
            DevSettingData devSettingData;

            // The raw parameter array. Elements 0, 1, 2, 3, 5 and 8 are read here; the other slots
            // are not touched by this method.
            object[] objReceive;

            int retVal;
            // App list read from devSettingData. It is read once before registration and again
            // after the confirming key-list read, and the two readings are matched by array index.
            ExtensionAppInfo[] extensionAppInfos = null;

            // Only decides whether the ping check runs. Real cancellation is detected through
            // cancellationTokenSource via IsCanceled.
            bool bCancel;
            CancellationTokenSource cancellationTokenSource;

            #endregion

            #region ローカル変数初期化(nullより)

            objReceive = null;

            extensionAppInfos = null;

            // These hold caught exceptions only so they can be logged and their error code copied
            // into Result.
            AdminConsoleException ex = null;
            Exception exception = null;
            #endregion

            #region メイン処理

            #region 引数を取得

            // The caller must pass an object[] of at least nine elements, in this order:
            // TargetDeviceInfo, DevSettingData, the callback, a boxed bool at 3, a
            // CancellationTokenSource at 5, and a boxed eThreadCamIotSetType or null at 8. Any
            // other layout throws here, before the try block, so the catch handlers below never
            // see it.
            objReceive = (object[])threadParm;

            //オブジェクト取得
            targetDeviceInfo = (TargetDeviceInfo)objReceive[0];
            devSettingData = (DevSettingData)objReceive[1];
            changedExecuteState = (DelegateCallbackChangedExecuteState)objReceive[2];
            bCancel = (bool)objReceive[3];
            cancellationTokenSource =( CancellationTokenSource) objReceive[5];

            //拡張アプリ一括登録
            bool bUseDoubleQuotes = false;

            // Element 8 is optional. Only eThreadCamIotSetType.ExtModuleKeyEntry turns on
            // bUseDoubleQuotes for both AddRegKey calls; null or any other value leaves it false.
            if (null != objReceive[8])
            {
                bUseDoubleQuotes = (eThreadCamIotSetType.ExtModuleKeyEntry == (eThreadCamIotSetType)objReceive[8]) ? true : false;
            }

            #endregion

            #region デバイスステータスの取得

            // Running is reported before any network traffic, so the caller shows the device as
            // busy while the ping and the reads are in progress.
            targetDeviceInfo.DeviceState = SystemAdmin.eProgressDeviceStates.Processing;
            changedExecuteState(targetDeviceInfo);

            #endregion

            #region 接続
            //------------------------------------------
            //"Ping" による死活確認
            //------------------------------------------
            if (true == bCancel)
            {
                //Ping
                if (null == s_DevCtrl)
                {
                    // s_DevCtrl is a static field because this method is static, so one
                    // PingControl is created on first use and then shared by every call.
                    s_DevCtrl = new PingControl();
                }
                // IsSuccess is applied to targetDeviceInfo.Result right after PingDevices, so the
                // ping outcome comes back in that same field.
                s_DevCtrl.PingDevices(targetDeviceInfo);
                if (true == PingControl.IsSuccess(targetDeviceInfo.Result))
                {
                    targetDeviceInfo.ExistPingErr = false;
                }
                else
                {
                    // Unreachable device: marks the ping error, clears FirmUpdate, reports and
                    // returns. This path is outside the try block, so the finally handler's last
                    // report does not run.
                    targetDeviceInfo.DeviceState = SystemAdmin.eProgressDeviceStates.Finished;
                    targetDeviceInfo.ExistPingErr = true;
                    targetDeviceInfo.Result = 0x7D34654;
                    targetDeviceInfo.FirmUpdate = false;
                    changedExecuteState(targetDeviceInfo);
                    return;
                }
            }
            // キャンセル済
            if (true == IsCanceled(cancellationTokenSource, targetDeviceInfo))
            {
                // Cancelled before the device was queried: an error is reported and the else
                // branch is skipped, so nothing more happens.
                targetDeviceInfo.DeviceState = SystemAdmin.eProgressDeviceStates.Finished;
                targetDeviceInfo.Result = 0x465113C4;
                changedExecuteState(targetDeviceInfo);
            }
            else
            {
                // Intermediate progress code reported just before the device-info read.
                targetDeviceInfo.Result = 0xC86D7C;
                changedExecuteState(targetDeviceInfo);

                #endregion 接続

                #region デバイス情報取得

                // Both numbers stay -1 when info comes back null, and the later IsModelKMS check
                // then runs with -1.
                StGetInfo info = null;
                int nDevType = -1;
                int nModelNo = -1;

                // デバイス情報取得
                targetDeviceInfo.Result = GetInfo(targetDeviceInfo, ref info);
                // Result1 is set true whatever GetInfo returned.
                targetDeviceInfo.Result1 = true;

                // The uint cast makes the shift fill with zeros, so a Result with the top bit set
                // gives a positive upper half (for example 0x80000000 gives 32768) and not a
                // negative number.
                int iErrCd = (int)((uint)targetDeviceInfo.Result >> 16);

                // Only these eight upper-half values count as a successful read. For example, an
                // upper half of 5000 with a lower half of 401 passes, while an upper half of 4000
                // with a lower half of 401 takes the 401 branch below.
                if (200 != iErrCd
                    && 3000 != iErrCd
                    && 5000 != iErrCd
                    && 13000 != iErrCd
                    && 18000 != iErrCd
                    && 19000 != iErrCd
                    && 25000 != iErrCd
                    && 28000 != iErrCd
                    )
                {
                    //Basic認証
                    if ((targetDeviceInfo.Result & 0xFFFF) == 401)
                    {
                        // The 401 and 403 cases each replace Result with their own fixed code, and
                        // the lower half is not kept.
                        targetDeviceInfo.Result = 0x6D700191;
                        targetDeviceInfo.DeviceState = SystemAdmin.eProgressDeviceStates.Finished;
                        changedExecuteState(targetDeviceInfo);
                    }
                    //管理者権限無し
                    else if ((targetDeviceInfo.Result & 0xFFFF) == 403)
                    {
                        targetDeviceInfo.Result = 0x6D700193;
                        targetDeviceInfo.DeviceState = SystemAdmin.eProgressDeviceStates.Finished;
                        changedExecuteState(targetDeviceInfo);
                    }
                    //決められてないIDとPASだと上記にたどり着かない
                    else if (((targetDeviceInfo.Result & 0xFFFF) == 28057) || ((targetDeviceInfo.Result & 0xFFFF) == 28058))
                    {
                        // Keeps the lower 16 bits and ORs in a fixed upper half, so a detail of
                        // 28057 is still 28057 in the reported Result.
                        targetDeviceInfo.Result = (targetDeviceInfo.Result & 0xFFFF) | 0x138D0000;
                        targetDeviceInfo.DeviceState = SystemAdmin.eProgressDeviceStates.Finished;
                        // Only this branch copies the certificate expiry date from info onto the
                        // target before reporting.
                        targetDeviceInfo.CertExpiratDate = info.certExpiratDate;
                        changedExecuteState(targetDeviceInfo);
                    }
                    else
                    {
                        targetDeviceInfo.Result = (targetDeviceInfo.Result & 0xFFFF) | 0x138D0000;
                        targetDeviceInfo.DeviceState = SystemAdmin.eProgressDeviceStates.Finished;
                        changedExecuteState(targetDeviceInfo);
                    }
                }
                else
                {
                    #region デバイス情報を取得した場合

                    // A null info skips the whole identity check and goes straight to the
                    // IsModelKMS gate.
                    if (null != info)
                    {
                        // bErr stays true while the camera matches the expected identity; false
                        // marks a mismatch.
                        bool bErr = true;

                        //!< DevType, ModelName, MACの整合性を再確認
                        if (!DeviceInfoBasic.ChangeModelNo(info.name, info.altname, ref nDevType, ref nModelNo))
                        {
                            // Name and altname that ChangeModelNo cannot map end the run with a
                            // fixed error code.
                            targetDeviceInfo.DeviceState = SystemAdmin.eProgressDeviceStates.Finished;
                            targetDeviceInfo.Result = 0x6D700BC7;
                            changedExecuteState(targetDeviceInfo);
                            return;
                        }

                        ///@attention 機材の型番＋suffixにて機種判定する
                        var modelName = targetDeviceInfo.ModelName + info.suffix;
                        // Second lookup using the stored ModelName plus the suffix the camera
                        // reports. It gives another way for the model number to match.
                        int devType = -1;
                        int modelNo = -1;
                        // The return value of this overload is not checked; only modelNo feeds the
                        // comparison below.
                        DeviceInfoBasic.ChangeModelNo(modelName, ref devType, ref modelNo);

                        // A mismatch is a different DevType, or a ModelNo that differs from both
                        // the stored value and the suffix-based value. Example: stored ModelNo 10,
                        // camera value 12, suffix-based value 12 gives a match.
                        if ((targetDeviceInfo.DevType != nDevType) || ((targetDeviceInfo.ModelNo != nModelNo) && (modelNo != nModelNo)))
                        {
                            bErr = false;
                        }

                        // The camera's reported identity is copied onto the target before bErr is
                        // checked, so even a mismatch error is reported with the camera's own
                        // values.
                        targetDeviceInfo.DevType = nDevType;
                        targetDeviceInfo.ModelNo = nModelNo;
                        targetDeviceInfo.Version = info.ver;
                        targetDeviceInfo.ModelName = info.name;
                        targetDeviceInfo.AltName = info.altname;
                        targetDeviceInfo.MacAddr = ConvertMAC.ToByteArry(info.mac);
                        targetDeviceInfo.SerialNo = info.serialNo;
                        targetDeviceInfo.Suffix = info.suffix;
                        targetDeviceInfo.CertExpiratDate = info.certExpiratDate;
                        targetDeviceInfo.Firmware = info.firmware;
                        targetDeviceInfo.IsDbRegCamera = info.isDbRegCamera;
                        targetDeviceInfo.IsSaveLoadFlag = info.isSaveLoadFlag;

                        // On a match the refreshed identity is reported and processing goes on; on
                        // a mismatch a fixed code is reported and the run ends.
                        if (true == bErr)
                        {
                            changedExecuteState(targetDeviceInfo);
                        }
                        else
                        {
                            targetDeviceInfo.DeviceState = SystemAdmin.eProgressDeviceStates.Finished;
                            targetDeviceInfo.Result = 0x6D70138F;
                            changedExecuteState(targetDeviceInfo);
                            return;
                        }
                    }

                    #endregion

                    // Only models accepted by IsModelKMS support key registration; the cast uses
                    // nModelNo, which is -1 if no info was read.
                    if (!DeviceInfoBasic.IsModelKMS((SystemAdmin.ModelCamera)nModelNo))
                    {
                        targetDeviceInfo.DeviceState = SystemAdmin.eProgressDeviceStates.Finished;
                        targetDeviceInfo.Result = 0x6D700BC7;
                        changedExecuteState(targetDeviceInfo);
                        return;
                    }

                    #endregion デバイス情報取得

                    // Only the steps from here on are covered by the catch handlers and the
                    // finally report.
                    try
                    {
                        #region ●独自処理
                        #region extension-api情報を取得

                        //受信データ格納用変数
                        Dictionary<string, List<string>> dicKey = null;

                        //extension-api情報を取得
                        retVal = GetExtensionApiInfo(targetDeviceInfo, devSettingData, out dicKey);

                        // dicKey maps FuncId strings to the keys the camera already holds under
                        // them; the "-1" entry lists keys that are not tied to an application.
                        // This read accepts the same eight upper-half values as the device-info
                        // read.
                        uint uiErr = (uint)retVal >> 16;
                        if ((5000 != uiErr)
                            && (200 != uiErr)
                            && (3000 != uiErr)
                            && (13000 != uiErr)
                            && (18000 != uiErr)
                            && (19000 != uiErr)
                            && (25000 != uiErr)
                            && (28000 != uiErr))
                        {
                            //基本のCGI通信処理を抜けた場合
                            targetDeviceInfo.DeviceState = SystemAdmin.eProgressDeviceStates.Finished;
                            // The lower 16 bits of retVal are kept under a fixed upper half. The
                            // raw retVal is written to the log so the full value is not lost.
                            targetDeviceInfo.Result = (retVal & 0xFFFF) | 0x6D700000;
                            changedExecuteState(targetDeviceInfo);
                            int error = retVal;
                            SharedInstance.AppLog.Write(AppLogCtrl.LogLevel.Error, targetDeviceInfo.ModelName, ConvertIp.ToString(targetDeviceInfo.IpAddress.GetAddressBytes()), strSubject, strMethodName, "機能拡張ソフトウェア情報取得失敗",
                                "エラーコード:" + error.ToString(), "");
                            return;
                        }

                        #endregion

                        #region 以前処理のMPRIDをここで撮り直す

                        // The result is cast straight to string, so a value of another type throws
                        // and ends in the general catch below.
                        object objMprId = new object();
                        string strNewMPRId = null;

                        //MPRIDを取得
                        devSettingData.GetItemValue(DevSettingData.DeviceProperty.MprId, ref objMprId);
                        strNewMPRId = (string)objMprId;

                        // The IDs are compared only when both are non-empty; an empty ID on either
                        // side skips this check.
                        if ((!string.IsNullOrEmpty(targetDeviceInfo.MprId)) &&
                            (!string.IsNullOrEmpty(strNewMPRId)) &&
                            ((0 != targetDeviceInfo.MprId.CompareTo(strNewMPRId))))
                        {
                            targetDeviceInfo.DeviceState = SystemAdmin.eProgressDeviceStates.Finished;
                            targetDeviceInfo.Result = 0x6D706D6A;
                            changedExecuteState(targetDeviceInfo);

                            string strComment = "";
                            SharedInstance.AppLog.Write(AppLogCtrl.LogLevel.Error, targetDeviceInfo.ModelName, ConvertIp.ToString(targetDeviceInfo.IpAddress.GetAddressBytes()), strSubject, strMethodName, "MPRIDが不一致", strComment, strComment);
                            return;
                        }
                        #endregion

                        #region 画面取得したFuncIDを取得

                        // bRegistKey ends up false when the app list is null or empty; both cases
                        // stop with a fixed code before any key is sent.
                        List<string> listFuncId = null;
                        bool bRegistKey = true;

                        extensionAppInfos = null;

                        object objAppInfo = new object();
                        devSettingData.GetItemValue(DevSettingData.DeviceProperty.ExtensionAppInfo, ref objAppInfo);

                        if (null != objAppInfo)
                        {
                            extensionAppInfos = (ExtensionAppInfo[])objAppInfo;

                            if (0 == extensionAppInfos.Length)
                            {
                                bRegistKey = false;
                            }
                        }
                        else
                        {
                            bRegistKey = false;
                        }

                        if (false == bRegistKey)
                        {
                            targetDeviceInfo.DeviceState = SystemAdmin.eProgressDeviceStates.Finished;
                            targetDeviceInfo.Result = 0x6D70138F;
                            changedExecuteState(targetDeviceInfo);
                            return;
                        }

                        #endregion

                        #region 解除キー登録

                        //登録前の状態を取得
                        int[] arrRegKeyState = new int[extensionAppInfos.Length];
                        // Snapshot of each app's state before registration. The confirmation loop
                        // indexes it by the same position, so it relies on the re-read list being
                        // in the same order and no longer than this one.
                        for (int i = 0; i < extensionAppInfos.Length; i++)
                        {
                            arrRegKeyState[i] = extensionAppInfos[i].RegKeyState;
                        }

                        // Number of apps that have an InstallId. A count of 1 or more, together
                        // with the model check below and an existing key list, blocks
                        // registration.
                        int nCountAppId = 0;
                        if (null != extensionAppInfos)
                        {
                            for (int k = 0; k < extensionAppInfos.Length; k++)
                            {
                                if (!string.IsNullOrEmpty(extensionAppInfos[k].InstallId))
                                {
                                    nCountAppId++;
                                }
                            }
                        }

                        // Makes sure the partner key is sent at most once, even when several
                        // entries carry one.
                        bool bPartnerKeyRegDone = false;

                        // Keys are sent in array order. The first failure returns, so earlier keys
                        // stay registered on the camera.
                        for (int i = 0; i < extensionAppInfos.Length; i++)
                        {

                            // Entries with neither an own key nor a partner key are skipped
                            // without error.
                            if (!string.IsNullOrEmpty(extensionAppInfos[i].RegistrationKey) || !string.IsNullOrEmpty(extensionAppInfos[i].PartnerRegistrationKey))
                            {
                                string myKey = string.Empty;
                                string partnerKey = string.Empty;

                                // Hyphens are removed, so "AB12-CD34" becomes "AB12CD34"; the
                                // camera's key lists are compared against this stripped form.
                                if (!string.IsNullOrEmpty(extensionAppInfos[i].RegistrationKey))
                                    myKey = extensionAppInfos[i].RegistrationKey.Replace("-", "");
                                if (!string.IsNullOrEmpty(extensionAppInfos[i].PartnerRegistrationKey))
                                    partnerKey = extensionAppInfos[i].PartnerRegistrationKey.Replace("-", "");

                                // The partner key is handled only inside this block, so an entry
                                // whose RegistrationKey is exactly "" sends neither key.
                                if (extensionAppInfos[i].RegistrationKey != string.Empty)
                                {
                                    // Only states 2 and 0 lead to registration; any other state,
                                    // for example 1, leaves the entry untouched.
                                    if ((extensionAppInfos[i].RegKeyState == 2) ||
                                        (extensionAppInfos[i].RegKeyState == 0))
                                    {
                                        // An entry with FuncId exactly "" is refused when its
                                        // partner state is neither 2 nor 0.
                                        if ("" == (extensionAppInfos[i].FuncId) &&
                                            (extensionAppInfos[i].PartnerRegKeyState != 2 &&
                                            extensionAppInfos[i].PartnerRegKeyState != 0))
                                        {
                                            targetDeviceInfo.DeviceState = SystemAdmin.eProgressDeviceStates.Finished;
                                            targetDeviceInfo.Result = 0x6D706D70;
                                            changedExecuteState(targetDeviceInfo);

                                            string strComment = "";
                                            SharedInstance.AppLog.Write(AppLogCtrl.LogLevel.Error, targetDeviceInfo.ModelName, ConvertIp.ToString(targetDeviceInfo.IpAddress.GetAddressBytes()),
                                                strSubject, strMethodName, "FuncID未指定", strComment, strComment);
                                            return;
                                        }
                                        //HiSiliconチップを搭載してて、1枚でもアプリ未登録カメラ以外があるならば
                                        if ((true == DeviceInfoBasic.IsModelHiSilicon(targetDeviceInfo.ModelName)) && (1 <= nCountAppId))
                                        {
                                            // For models that pass the ModelName chip check, with
                                            // at least one InstallId present, any existing
                                            // key-list entry means another app's key is already
                                            // stored, so the run stops.
                                            if ((null != dicKey) && (0 < dicKey.Count))
                                            {
                                                targetDeviceInfo.DeviceState = SystemAdmin.eProgressDeviceStates.Finished;
                                                targetDeviceInfo.Result = 0x6D706D7A;
                                                changedExecuteState(targetDeviceInfo);

                                                string strComment = "";
                                                SharedInstance.AppLog.Write(AppLogCtrl.LogLevel.Error, targetDeviceInfo.ModelName, ConvertIp.ToString(targetDeviceInfo.IpAddress.GetAddressBytes()),
                                                    strSubject, strMethodName, "HiSiliconで既に別アプリの解除キーが登録済み", strComment, strComment);
                                                return;
                                            }

                                        }


                                        // Before sending, the app-less "-1" list is checked so
                                        // that neither key is sent again.
                                        if ((null != dicKey) && (true == dicKey.ContainsKey("-1")))
                                        {
                                            listFuncId = dicKey["-1"];

                                            // An app-less list that is present but empty is
                                            // treated as corrupt key-list data.
                                            if (listFuncId.Count <= 0)
                                            {
                                                targetDeviceInfo.DeviceState = SystemAdmin.eProgressDeviceStates.Finished;
                                                targetDeviceInfo.Result = 0x6D706D71;
                                                changedExecuteState(targetDeviceInfo);

                                                string strComment = "";
                                                SharedInstance.AppLog.Write(AppLogCtrl.LogLevel.Error, targetDeviceInfo.ModelName, ConvertIp.ToString(targetDeviceInfo.IpAddress.GetAddressBytes()), strSubject,
                                                    strMethodName, "アプリケーション無し解除キーリストが存在するが、解除キーが存在しない(解除Key一覧データ異常)", strComment, strComment);
                                                return;
                                            }

                                            // A match with either the own key or the partner key
                                            // ends the run as already registered.
                                            for (int j = 0; j < listFuncId.Count; j++)
                                            {
                                                if (0 == myKey.CompareTo(listFuncId[j]))
                                                {
                                                    targetDeviceInfo.DeviceState = SystemAdmin.eProgressDeviceStates.Finished;
                                                    targetDeviceInfo.Result = 0x6D706D71;
                                                    changedExecuteState(targetDeviceInfo);

                                                    string strComment = "";
                                                    SharedInstance.AppLog.Write(AppLogCtrl.LogLevel.Error, targetDeviceInfo.ModelName, ConvertIp.ToString(targetDeviceInfo.IpAddress.GetAddressBytes()), strSubject,
                                                        strMethodName, "送信する解除Keyが既に登録されている", strComment, strComment);
                                                    return;
                                                }

                                                if (0 == partnerKey.CompareTo(listFuncId[j]))
                                                {
                                                    targetDeviceInfo.DeviceState = SystemAdmin.eProgressDeviceStates.Finished;
                                                    targetDeviceInfo.Result = 0x6D706D71;
                                                    changedExecuteState(targetDeviceInfo);

                                                    string strComment = "";
                                                    SharedInstance.AppLog.Write(AppLogCtrl.LogLevel.Error, targetDeviceInfo.ModelName, ConvertIp.ToString(targetDeviceInfo.IpAddress.GetAddressBytes()), strSubject, strMethodName, "送信する解除Keyが既に登録されている" ,strComment, strComment);
                                                    return;
                                                }
                                            }
                                        }

                                        // 送信データ生成（解除キー登録）

                                        if (!string.IsNullOrEmpty(myKey))
                                        {
                                            string sFaultCode = string.Empty;
                                            string strSessionId = string.Empty;
                                            // Sends the stripped own key over HTTP or HTTPS using
                                            // the target's credentials; the session ID that comes
                                            // back is not used.
                                            retVal = AddRegKey(targetDeviceInfo.IpAddress, targetDeviceInfo.HttpPort, targetDeviceInfo.UserName, targetDeviceInfo.Password
                                                , myKey, ref strSessionId, ref sFaultCode, targetDeviceInfo.Https, bUseDoubleQuotes);
                                            // Only upper halves 5000 and 28000 count as success
                                            // here. On failure, an empty fault code keeps the
                                            // lower 16 bits of retVal under a fixed upper half,
                                            // "6" gives the wrong-key code, and any other number
                                            // gives the generic code. A non-numeric fault code
                                            // makes int.Parse throw into the general catch.
                                            uint uiCode = (uint)retVal >> 16;
                                            if ((5000 != uiCode) && (28000 != uiCode))
                                            {
                                                //基本のCGI通信処理を抜けた場合
                                                if (true == string.IsNullOrEmpty(sFaultCode))
                                                {
                                                    targetDeviceInfo.DeviceState = SystemAdmin.eProgressDeviceStates.Finished;
                                                    targetDeviceInfo.Result = (retVal & 0xFFFF) | 0x6D700000;
                                                    changedExecuteState(targetDeviceInfo);

                                                    SharedInstance.AppLog.Write(AppLogCtrl.LogLevel.Error, targetDeviceInfo.ModelName, ConvertIp.ToString(targetDeviceInfo.IpAddress.GetAddressBytes()), strSubject,
                                                        strMethodName, "解除キーの登録に失敗", "FaultCode:" + sFaultCode, "");
                                                    return;
                                                }
                                                else
                                                {
                                                    //解除キーの誤りの場合
                                                    if (6 == int.Parse(sFaultCode))
                                                    {
                                                        targetDeviceInfo.DeviceState = SystemAdmin.eProgressDeviceStates.Finished;
                                                        targetDeviceInfo.Result = 0x6D706D6D;
                                                        changedExecuteState(targetDeviceInfo);

                                                        //解除キーの誤りの場合
                                                        SharedInstance.AppLog.Write(AppLogCtrl.LogLevel.Error, targetDeviceInfo.ModelName, ConvertIp.ToString(targetDeviceInfo.IpAddress.GetAddressBytes()), strSubject,
                                                            strMethodName, "解除キーが間違っている、または異なる解除キーが既に登録されています", "FaultCode:" + sFaultCode, "");
                                                        return;
                                                    }
                                                    else
                                                    {
                                                        targetDeviceInfo.DeviceState = SystemAdmin.eProgressDeviceStates.Finished;
                                                        targetDeviceInfo.Result = 0x6D706D71;
                                                        changedExecuteState(targetDeviceInfo);

                                                        SharedInstance.AppLog.Write(AppLogCtrl.LogLevel.Error, targetDeviceInfo.ModelName, ConvertIp.ToString(targetDeviceInfo.IpAddress.GetAddressBytes()), strSubject,
                                                            strMethodName, "解除キーの登録に失敗", "FaultCode:" + sFaultCode, "");
                                                        return;
                                                    }
                                                }
                                            }
                                        }
                                        // The partner key is sent once, using PartnerRegKeyState
                                        // for the same 2-or-0 check, and goes through the same
                                        // success and fault-code handling as the own key.
                                        if (!string.IsNullOrEmpty(partnerKey) && !bPartnerKeyRegDone)
                                        {
                                            //相手方解除キー登録
                                            if ((extensionAppInfos[i].PartnerRegKeyState == 2) ||
                                                (extensionAppInfos[i].PartnerRegKeyState == 0))
                                            {
                                                string strPartnerFaultCode = string.Empty;
                                                string strPartnerSessionId = string.Empty;
                                                retVal = AddRegKey(targetDeviceInfo.IpAddress, targetDeviceInfo.HttpPort, targetDeviceInfo.UserName, targetDeviceInfo.Password
                                                    , partnerKey, ref strPartnerSessionId, ref strPartnerFaultCode, targetDeviceInfo.Https, bUseDoubleQuotes);
                                                uint uiCode = (uint)retVal >> 16;
                                                if ((5000 != uiCode) && (28000 != uiCode))
                                                {
                                                    //基本のCGI通信処理を抜けた場合
                                                    if (true == string.IsNullOrEmpty(strPartnerFaultCode))
                                                    {
                                                        targetDeviceInfo.DeviceState = SystemAdmin.eProgressDeviceStates.Finished;
                                                        targetDeviceInfo.Result = (retVal & 0xFFFF) | 0x6D700000;
                                                        changedExecuteState(targetDeviceInfo);

                                                        SharedInstance.AppLog.Write(AppLogCtrl.LogLevel.Error, targetDeviceInfo.ModelName, ConvertIp.ToString(targetDeviceInfo.IpAddress.GetAddressBytes()), strSubject,
                                                            strMethodName, "解除キーの登録に失敗", "FaultCode:" + strPartnerFaultCode, "");
                                                        return;
                                                    }
                                                    else
                                                    {
                                                        //解除キーの誤りの場合
                                                        if (6 == int.Parse(strPartnerFaultCode))
                                                        {
                                                            targetDeviceInfo.DeviceState = SystemAdmin.eProgressDeviceStates.Finished;
                                                            targetDeviceInfo.Result = 0x6D706D6D;
                                                            changedExecuteState(targetDeviceInfo);

                                                            //解除キーの誤りの場合
                                                            SharedInstance.AppLog.Write(AppLogCtrl.LogLevel.Error, targetDeviceInfo.ModelName, ConvertIp.ToString(targetDeviceInfo.IpAddress.GetAddressBytes()), strSubject,
                                                                strMethodName, "解除キーが間違っている、または異なる解除キーが既に登録されています", "FaultCode:" + strPartnerFaultCode, "");
                                                            return;
                                                        }
                                                        else
                                                        {
                                                            targetDeviceInfo.DeviceState = SystemAdmin.eProgressDeviceStates.Finished;
                                                            targetDeviceInfo.Result = 0x6D706D71;
                                                            changedExecuteState(targetDeviceInfo);

                                                            SharedInstance.AppLog.Write(AppLogCtrl.LogLevel.Error, targetDeviceInfo.ModelName, ConvertIp.ToString(targetDeviceInfo.IpAddress.GetAddressBytes()), strSubject,
                                                                strMethodName, "解除キーの登録に失敗", "FaultCode:" + strPartnerFaultCode, "");
                                                            return;
                                                        }
                                                    }
                                                }
                                                // 成功
                                                bPartnerKeyRegDone = true;
                                            }
                                        }
                                    }
                                }
                            }
                        }

                        #endregion

                        #region 登録結果の確認

                        //解除キーリスト取得
                        int nRegKeyStateCount = 0;
                        // Key list read again after sending, to confirm what the camera now holds.
                        dicKey = null;
                        retVal = GetExtensionApiInfo(targetDeviceInfo, devSettingData, out dicKey);
                        uint uiCode2 = (uint)retVal >> 16;
                        // This read accepts only upper halves 5000 and 28000, fewer values than
                        // the first read.
                        if ((5000 != uiCode2) && (28000 != uiCode2))
                        {
                            //基本のCGI通信処理を抜けた場合
                            targetDeviceInfo.DeviceState = SystemAdmin.eProgressDeviceStates.Finished;
                            targetDeviceInfo.Result = (retVal & 0xFFFF) | 0x6D700000;
                            changedExecuteState(targetDeviceInfo);

                            int error = retVal;
                            SharedInstance.AppLog.Write(AppLogCtrl.LogLevel.Error, targetDeviceInfo.ModelName, ConvertIp.ToString(targetDeviceInfo.IpAddress.GetAddressBytes()), strSubject
                                , strMethodName, "[後処理]解除キーリスト取得失敗", "エラーコード:" + error.ToString(), "");
                            return;
                        }

                        // A successful read with no dictionary ends the run as failed
                        // confirmation.
                        if (null == dicKey)
                        {
                            targetDeviceInfo.DeviceState = SystemAdmin.eProgressDeviceStates.Finished;
                            targetDeviceInfo.Result = 0x6D706D71;
                            changedExecuteState(targetDeviceInfo);
                            string strComment = "";
                            SharedInstance.AppLog.Write(AppLogCtrl.LogLevel.Error, targetDeviceInfo.ModelName, ConvertIp.ToString(targetDeviceInfo.IpAddress.GetAddressBytes()), strSubject, strMethodName, "[後処理]解除キーリスト取得失敗", strComment, strComment);
                            return;
                        }

                        int nRegedCount = 0;

                        // The app list is fetched again after the key-list read; it is cast
                        // without a null check.
                        objAppInfo = new object();
                        devSettingData.GetItemValue(DevSettingData.DeviceProperty.ExtensionAppInfo, ref objAppInfo);
                        extensionAppInfos = (ExtensionAppInfo[])objAppInfo;

                        string strNormalApp = string.Empty;
                        bool bCheckCamera = false;

                        // Confirmation loop. Each app with a key whose state before registration
                        // was 2 or 0 adds one to the expected count. Its stripped key is then
                        // searched for in every FuncId list except "-1".
                        for (int i = 0; i < extensionAppInfos.Length; i++)
                        {
                            //check whether the Camera already registered or set as free app key
                            bCheckCamera = false;
                            if (!string.IsNullOrEmpty(extensionAppInfos[i].RegistrationKey))
                            {
                                int nFlag = arrRegKeyState[i];
                                if ((nFlag == 2)
                                    || (nFlag == 0))
                                {
                                    nRegKeyStateCount++;

                                    // Only the first matching FuncId list counts; bCheckCamera
                                    // breaks out of both loops after a match.
                                    foreach (string strKey in dicKey.Keys)
                                    {
                                        if (strKey.Equals("-1"))
                                        {
                                            continue;
                                        }

                                        listFuncId = dicKey[strKey];
                                        for (int j = 0; j < listFuncId.Count; j++)
                                        {
                                            if (0 == extensionAppInfos[i].RegistrationKey.Replace("-", "").CompareTo(listFuncId[j]))
                                            {
                                                // A match on an app now in state 1 counts as
                                                // confirmed, and its FuncId is appended to
                                                // strNormalApp. A match under a different FuncId
                                                // also counts, and clears the entry's
                                                // RegistrationKey in memory. A match under its own
                                                // FuncId with another state does not count.
                                                if (extensionAppInfos[i].RegKeyState == 1)
                                                {
                                                    if (strNormalApp == string.Empty)
                                                    {
                                                        strNormalApp = extensionAppInfos[i].FuncId;
                                                    }
                                                    else
                                                    {
                                                        strNormalApp = strNormalApp + ("," + extensionAppInfos[i].FuncId);
                                                    }
                                                    nRegedCount++;
                                                }
                                                else if (!strKey.Equals(extensionAppInfos[i].FuncId))
                                                {
                                                    nRegedCount++;
                                                    extensionAppInfos[i].RegistrationKey = "";
                                                }
                                                bCheckCamera = true;
                                                break;
                                            }
                                        }

                                        if (true == bCheckCamera)
                                        {
                                            break;
                                        }
                                    }

                                    // Checked after each eligible app, so the first one not
                                    // confirmed stops the run. Example: two eligible apps with
                                    // only one found gives 2 expected against 1 confirmed, which
                                    // is an error.
                                    if (nRegKeyStateCount != nRegedCount)
                                    {
                                        targetDeviceInfo.DeviceState = SystemAdmin.eProgressDeviceStates.Finished;
                                        targetDeviceInfo.Result = 0x6D706D71;
                                        changedExecuteState(targetDeviceInfo);

                                        string strComment = "";
                                        SharedInstance.AppLog.Write(AppLogCtrl.LogLevel.Error, targetDeviceInfo.ModelName, ConvertIp.ToString(targetDeviceInfo.IpAddress.GetAddressBytes()), strSubject,
                                            strMethodName, "送信した解除Keyと取得した解除Keyが一致していない", strComment, strComment);
                                        return;
                                    }
                                }
                            }

                        }
                        // Final comparison of the expected count against the confirmed count; a
                        // mismatch here is reported with the wrong-key code and not the mismatch
                        // code.
                        if (nRegKeyStateCount != nRegedCount)
                        {
                            targetDeviceInfo.DeviceState = SystemAdmin.eProgressDeviceStates.Finished;
                            targetDeviceInfo.Result = 0x6D706D6D;
                            changedExecuteState(targetDeviceInfo);

                            string strComment = "";
                            SharedInstance.AppLog.Write(AppLogCtrl.LogLevel.Error, targetDeviceInfo.ModelName, ConvertIp.ToString(targetDeviceInfo.IpAddress.GetAddressBytes()), strSubject,
                                strMethodName, "既に異なる解除キーが登録済", strComment, strComment);
                            return;
                        }

                        // For models accepted by IsModelAI, checked by devSettingData.ModelNo,
                        // this worker thread blocks for FirmVerUpWaitTimeInternal seconds,
                        // converted to milliseconds.
                        if (true == DeviceInfoBasic.IsModelAI((SystemAdmin.ModelCamera)devSettingData.ModelNo))
                        {
                            //AI機能システムコール対応->アップデート後少し待つ
                            Thread.Sleep(devSettingData.FirmVerUpWaitTimeInternal * 1000);
                        }

                        // Comma-joined FuncIds of the confirmed state-1 apps, for example "A,B";
                        // it stays empty when none matched.
                        targetDeviceInfo.KMS_FuncID = strNormalApp;
                        targetDeviceInfo.Result = 0xC86DAE;

                        #endregion
                        #endregion
                    }
                    catch (AdminConsoleException acex)
                    {
                        // A library error keeps its own ErrorCode as the Result and sets the
                        // shared static m_bOnDownUploadError flag; the full exception text is
                        // logged.
                        ex = acex;
                        string strModeName = string.Empty;
                        string stripAdd = string.Empty;

                        if (null != targetDeviceInfo)
                        {
                            targetDeviceInfo.Result = ex.ErrorCode;
                            strModeName = targetDeviceInfo.ModelName;
                            stripAdd = ConvertIp.ToString(targetDeviceInfo.IpAddress.GetAddressBytes());
                        }
                        m_bOnDownUploadError = true;
                        SharedInstance.AppLog.Write(AppLogCtrl.LogLevel.Error, strModeName, stripAdd, strSubject, strMethodName, "AdminConsoleException", ex.ToString(), "");
                    }
                    catch (Exception exp)
                    {
                        // Any other exception gets a fixed code, and m_bOnDownUploadError is left
                        // unchanged.
                        exception = exp;
                        string strModeName = string.Empty;
                        string stripAdd = string.Empty;

                        if (null != targetDeviceInfo)
                        {
                            targetDeviceInfo.Result = 0x6D70138A;
                            strModeName = targetDeviceInfo.ModelName;
                            stripAdd = ConvertIp.ToString(targetDeviceInfo.IpAddress.GetAddressBytes());
                        }

                        SharedInstance.AppLog.Write(AppLogCtrl.LogLevel.Error, strModeName, stripAdd, strSubject, strMethodName, "Exception", exception.ToString(), "");
                    }
                    finally
                    {
                        #region 終了処理

                        // Runs on every exit from the try block, including each early return, and
                        // pushes one last report through the callback; a null target or a null
                        // callback skips it.
                        if (null != targetDeviceInfo)
                        {
                            targetDeviceInfo.DeviceState = SystemAdmin.eProgressDeviceStates.Finished;

                            if (null != changedExecuteState)
                            {
                                changedExecuteState(targetDeviceInfo);
                            }
                        }

                        #endregion
                    }
                }
            }

            #endregion
        }

        #endregion
    }
}
