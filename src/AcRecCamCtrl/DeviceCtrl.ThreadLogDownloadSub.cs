/*
 * Runs one device through a fixed chain of stages and reports each change through a callback:
 * ping, identity check, log download, settings download, snapshot and scene download. Every stage
 * writes a packed 32-bit code into targetDevice.Result. The upper 16 bits hold a category and the
 * lower 16 bits hold a detail, and each stage compares the category with the same list of accepted
 * values. doLogoutInfo carries identity from GetInfo and is then replaced by each download call
 * through its out parameter, so later stages read what the most recent step returned. Cancellation
 * is checked only between stages, and any failing stage sets Finished, reports and returns.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using Lorvolin.Bus.AdminConsole.AcCommon;

namespace Lorvolin.Bus.AdminConsole.AcRecCamCtrl
{
    public partial class DeviceCtrl
    {
        /// <summary>
        /// DL/UL前情報収集用関数
        /// </summary>
        /// <param name="threadParameter">
        ///   0:Bus.AdminConsole.AcCommon.TargetDeviceInfo
        ///   1:string
        ///   2:Bus.AdminConsole.AcSettingCtrl.DevSettingData
        ///   3:DelegateCallbackChangedExecuteState
        ///   4:bool
        ///   5:bool
        ///   6:bool
        ///   7:bool
        ///   8:bool
        ///   9:CancellationTokenSource
        ///   10:bool
        /// </param>
        public static void ThreadLogDownloadSub(object threadParameter)
        {
            // Index 10 is read before anything else and goes into a static field, not a local. It
            // is therefore set even when the device turns out to be null and the method returns.
            // Being static, it holds one value for the whole class, and any later call of this
            // method overwrites it.
            m_JPEGDownload640Fixed = (bool)(((object[])threadParameter)[10]);
            int nRetCode = -1;
            // The parameter is an object array with fixed positions: 0 device, 1 output root
            // folder, 2 setting data, 3 progress callback, 4 to 8 the switches for info/ping, log,
            // settings, snapshot and scene, 9 the cancellation source, 10 the flag read above. A
            // wrong type in any slot throws InvalidCastException here, before any progress is
            // reported.
            object[] parameter = (object[])threadParameter;
            Bus.AdminConsole.AcCommon.TargetDeviceInfo targetDevice = (Bus.AdminConsole.AcCommon.TargetDeviceInfo)parameter[0];
            string strPath = (string)parameter[1];
            Bus.AdminConsole.AcSettingCtrl.DevSettingData devSetting = ((Bus.AdminConsole.AcSettingCtrl.DevSettingData)parameter[2]);
            DelegateCallbackChangedExecuteState updateState = ((DelegateCallbackChangedExecuteState)parameter[3]);
            bool bDownloadInfo = ((bool)parameter[4]);
            bool bDownloadLog = ((bool)parameter[5]);
            bool bDownloadProperty = ((bool)parameter[6]);
            bool bDownloadCameraImage = (bool)(((object[])threadParameter)[7]);
            bool bDownloadStatistics = (bool)(((object[])threadParameter)[8]);
            CancellationTokenSource ctSource = (CancellationTokenSource)(((object[])threadParameter)[9]);
            // AI extension app info is collected only when settings are downloaded. The app list
            // built from it is passed to DownloadProperty and is read nowhere else in this method.
            bool bGetAIAppInfo = bDownloadProperty;
            // With no device there is nothing to report against, so the method returns without
            // calling updateState.
            if (targetDevice == null)
            {
                return;
            }
            // This is seeded with the version and model name the device carried on entry. GetInfo
            // overwrites both on targetDevice further down, but the AI data keeps the values from
            // before the connection.
            AIPropertyData aiPropertyData = new AIPropertyData();
            aiPropertyData.AI_VMD_Fw_Version = targetDevice.Version;
            aiPropertyData.AI_VMD_ModelName = targetDevice.ModelName;
            // Clearing the ping-error flag and the five stage flags lets the same TargetDeviceInfo
            // be run again. Each ResultN is set back to true when its stage is entered or
            // deliberately skipped: 1 info, 2 log, 3 settings, 4 snapshot, 5 scene.
            targetDevice.ExistPingErr = false;
            targetDevice.Result1 = false;
            targetDevice.Result2 = false;
            targetDevice.Result3 = false;
            targetDevice.Result4 = false;
            targetDevice.Result5 = false;
            // nResult2 keeps the code the device held on entry. When ping runs, it is replaced by
            // the ping result.
            int nResult2 = targetDevice.Result;
            targetDevice.DeviceState = Bus.AdminConsole.AcCommon.SystemAdmin.eProgressDeviceStates.Processing;
            // Every updateState call hands the caller the same mutable object. Callers therefore
            // see whatever DeviceState and Result hold at that moment, which is why each stage
            // sets Result before calling it.
            updateState(targetDevice);
            //PING実行
            if (bDownloadInfo == true)
            {
                // Ping_Process is published before the ping, so the caller shows the ping stage
                // while PingDevices is still running.
                targetDevice.Result = (int)Bus.AdminConsole.AcCommon.AdminConsoleResultDll.Ping_Process;
                updateState(targetDevice);
                // The PingControl is created on first use and kept in a static field, so every
                // later call, from any thread, reuses that one instance.
                if (s_DevCtrl == null)
                {
                    Bus.AdminConsole.AcForms.PingControl pingCltr = new Bus.AdminConsole.AcForms.PingControl();
                    s_DevCtrl = pingCltr;
                }
                // PingDevices leaves its outcome in targetDevice.Result, which is the value the
                // IsSuccess test below reads.
                s_DevCtrl.PingDevices(targetDevice);
                if (!Bus.AdminConsole.AcForms.PingControl.IsSuccess(targetDevice.Result))
                {
                    // A failed ping is final. The device is reported as Finished with Cnct_Error,
                    // and ExistPingErr marks it as unreachable for the caller. No login is
                    // attempted.
                    targetDevice.DeviceState = Bus.AdminConsole.AcCommon.SystemAdmin.eProgressDeviceStates.Finished;
                    targetDevice.ExistPingErr = true;
                    targetDevice.Result = (int)Bus.AdminConsole.AcCommon.AdminConsoleResultDll.Cnct_Error;
                    updateState(targetDevice);
                    return;
                }
                nResult2 = targetDevice.Result;
            }
            // This first cancellation check sits after ping and before login, so a cancel
            // requested during the ping stops the run before any credentials are sent.
            if (IsCanceled(ctSource, targetDevice) == true)
            {
                targetDevice.DeviceState = Bus.AdminConsole.AcCommon.SystemAdmin.eProgressDeviceStates.Finished;
                targetDevice.Result = (int)Bus.AdminConsole.AcCommon.AdminConsoleResultDll.Cnl_Exec___User___;
                updateState(targetDevice);
                return;
            }
            //情報取得
            targetDevice.Result = (int)Bus.AdminConsole.AcCommon.AdminConsoleResultDll.Cnct_Process;
            updateState(targetDevice);
            targetDevice.Result = nResult2;
            StGetInfo doLogoutInfo = null;
            int devType = -1;
            int modelNo = (int)SystemAdmin.ModelCamera.Unknown;
            // GetInfo logs in and fills doLogoutInfo with the identity read from the device. For a
            // result of (7 << 16) | 12, the switch below sees category 7 and the detail checks see
            // 12. Result1 is marked as soon as the info stage has run, whatever its outcome.
            targetDevice.Result = GetInfo(targetDevice, ref doLogoutInfo);
            targetDevice.Result1 = true;
            int errorType = targetDevice.Result >> 16;
            // The listed categories count as usable and go straight on to the identity checks. Any
            // other category is first tested for the 401, 403 and certificate-chain details. If
            // none of those match, execution still continues, and the doLogoutInfo null check
            // below decides what happens.
            switch (errorType)
            {
                case (int)Bus.AdminConsole.AcCommon.AdminConsoleResultDll.Value.Success:
                case (int)Bus.AdminConsole.AcCommon.AdminConsoleResultDll.Value.Warning:
                case (int)Bus.AdminConsole.AcCommon.AdminConsoleResultDll.Value.Cancel:
                case (int)Bus.AdminConsole.AcCommon.AdminConsoleResultDll.Value.Device:
                case (int)Bus.AdminConsole.AcCommon.AdminConsoleResultDll.Value.DeviceNow:
                case (int)Bus.AdminConsole.AcCommon.AdminConsoleResultDll.Value.DeviceUse:
                case (int)Bus.AdminConsole.AcCommon.AdminConsoleResultDll.Value.DeviceSize:
                case (int)Bus.AdminConsole.AcCommon.AdminConsoleResultDll.Value.DeviceUnmatch:
                    break;
                default:
                    // An HTTP 401 detail becomes the authentication-cancel code OR-ed with the 401
                    // detail, so the caller receives both parts in one value. The run ends here.
                    if ((targetDevice.Result & 65535) == (int)Bus.AdminConsole.AcCommon.AdminConsoleResultDll.Error_DeviceAccess_401Unauthorized)
                    {
                        targetDevice.Result = ((int)Bus.AdminConsole.AcCommon.AdminConsoleResultDll.Cnl_Logn_Authenti_Error) | ((int)Bus.AdminConsole.AcCommon.AdminConsoleResultDll.Error_DeviceAccess_401Unauthorized);
                        targetDevice.DeviceState = Bus.AdminConsole.AcCommon.SystemAdmin.eProgressDeviceStates.Finished;
                        updateState(targetDevice);
                        return;
                    }
                    else if ((targetDevice.Result & 65535) == (int)Bus.AdminConsole.AcCommon.AdminConsoleResultDll.Error_DeviceAccess_403Forbidden)
                    {
                        // An HTTP 403 detail is handled the same way as 401, but is paired with
                        // the access-deny cancel code.
                        targetDevice.Result = ((int)Bus.AdminConsole.AcCommon.AdminConsoleResultDll.Cnl_Logn_AccessDeny_Error) | ((int)Bus.AdminConsole.AcCommon.AdminConsoleResultDll.Error_DeviceAccess_403Forbidden);
                        targetDevice.DeviceState = Bus.AdminConsole.AcCommon.SystemAdmin.eProgressDeviceStates.Finished;
                        updateState(targetDevice);
                        return;
                    }
                    else
                    {
                        // 期限切れ証明書の場合
                        int conttupleErrorCode = targetDevice.Result & 65535;
                        // Only the two certificate-chain warning details are singled out here. Any
                        // other detail reaches the break below and processing continues.
                        if ((((int)AdminConsoleResultDll.Value.Warning_CertificateChain == conttupleErrorCode)
                           || ((int)AdminConsoleResultDll.Value.Warning_CertificateChainTrust == conttupleErrorCode)))
                        {
                            var resultOld = targetDevice.Result;

                            // The detail is kept and the category is forced to 5005. For detail 21
                            // the stored value is 21 | (5005 << 16) = 21 + 328,007,680 =
                            // 328,007,701. The expiry date is copied from doLogoutInfo so the
                            // caller can show it alongside that result.
                            targetDevice.Result = (resultOld & 65535) | (5005 << 16);
                            targetDevice.DeviceState = Bus.AdminConsole.AcCommon.SystemAdmin.eProgressDeviceStates.Finished;

                            targetDevice.CertExpiratDate = doLogoutInfo.certExpiratDate;
                            updateState(targetDevice);
                            return;
                        }
                    }
                    break;
            }
            //情報判断
            Bus.AdminConsole.AcCommon.TargetDeviceInfo modelInfo = null;
            // A non-null doLogoutInfo means GetInfo returned identity data, so the camera/recorder
            // path follows. A null one sends the device to the check at the else branch, which may
            // route it to the storage path.
            if (doLogoutInfo != null)
            {
                bool bCheck = true;
                // ChangeModelNo maps the reported name and alternate name to a device kind and
                // model number. The devType and modelNo found here are passed to every later
                // download call.
                if (Bus.AdminConsole.AcCommon.DeviceInfoBasic.ChangeModelNo(doLogoutInfo.name, doLogoutInfo.altname, ref devType, ref modelNo))
                {
                    // 入力されたモデル名情報をデバイス種別情報とモデル番号情報に変換できた。
                    string name_MAC_ext = targetDevice.ModelName + doLogoutInfo.suffix;

                    // The registered model name plus the reported suffix is resolved on its own.
                    // That lets a unit whose suffixed name maps to the reported model pass the
                    // comparison below.
                    int devType_from_suffix = -1;
                    int modelNo_from_suffix = -1;
                    Bus.AdminConsole.AcCommon.DeviceInfoBasic.ChangeModelNo(name_MAC_ext, ref devType_from_suffix, ref modelNo_from_suffix);

                    // A mismatch is a different kind, or a different model that the suffixed name
                    // does not explain. Example: registered ModelNo 7, reported 9. If the name
                    // plus suffix resolves to 9 the device passes; if it resolves to 8 or fails
                    // with -1, bCheck becomes false.
                    if ((targetDevice.DevType != devType) || ((targetDevice.ModelNo != modelNo) && (modelNo_from_suffix != modelNo)))
                    {
                        bCheck = false;
                    }

                    // The stored kind and model are overwritten before bCheck is acted on. A
                    // device rejected as mismatched therefore ends the run carrying the reported
                    // values.
                    targetDevice.DevType = devType;
                    targetDevice.ModelNo = modelNo;
                }
                else if (Bus.AdminConsole.AcCommon.DeviceInfoBasic.IsModelCameraBB((Bus.AdminConsole.AcCommon.SystemAdmin.ModelCamera)modelNo))
                {
                    // 版違いのモデル名情報をデバイス種別情報とモデル番号情報に変換できた。
                    targetDevice.DeviceState = Bus.AdminConsole.AcCommon.SystemAdmin.eProgressDeviceStates.Finished;
                    targetDevice.Result = ((int)Bus.AdminConsole.AcCommon.AdminConsoleResultDll.Dev_Typ_Model_No_Unknown_error) | ((int)Bus.AdminConsole.AcCommon.AdminConsoleResultDll.Cnl_Logn_Device_Detail_Unknown_error);
                    updateState(targetDevice);
                    return;
                }
                else
                {
                    // バーコードは未対応だが、型名には未対応のデバイス
                    targetDevice.DevType = (int)Bus.AdminConsole.AcCommon.SystemAdmin.eSaDeviceKinds.Camera;
                    targetDevice.ModelNo = (int)SystemAdmin.ModelCamera.MODEL_CAMERA_132;
                }

                // Identity fields are copied for every device that reaches this point, including
                // one about to be rejected. The final report therefore shows what the device said
                // about itself.
                targetDevice.Version = doLogoutInfo.ver;
                targetDevice.ModelName = doLogoutInfo.name;
                targetDevice.AltName = doLogoutInfo.altname;
                // The MAC address arrives as text in doLogoutInfo and is stored as bytes.
                targetDevice.MacAddr = Bus.AdminConsole.AcCommon.ConvertMAC.ToByteArry(doLogoutInfo.mac);
                targetDevice.SerialNo = doLogoutInfo.serialNo;
                targetDevice.CertExpiratDate = doLogoutInfo.certExpiratDate;
                targetDevice.IsUxFlg = doLogoutInfo.isUxFlg;
                targetDevice.Firmware = doLogoutInfo.firmware;
                targetDevice.IsDbRegCamera = doLogoutInfo.isDbRegCamera;
                targetDevice.IsSaveLoadFlag = doLogoutInfo.isSaveLoadFlag;
                // Only a device that passed the comparison is reported with its new identity and
                // goes on to the optional recorder and AI queries. A mismatch goes to the else
                // branch and ends with Dev_Typ_Model_No_Unmatch_Error.
                if (bCheck == true)
                {
                    updateState(targetDevice);

                    //レコーダ情報取得
                    if ((targetDevice.DevType == (int)Bus.AdminConsole.AcCommon.SystemAdmin.eSaDeviceKinds.Recorder) &&
                       (Bus.AdminConsole.AcCommon.DeviceInfoBasic.IsModelRecorderNx((Bus.AdminConsole.AcCommon.SystemAdmin.ModelRecorder)targetDevice.ModelNo) == true))
                    {
                        // For Nx recorders the fail-over state is read right after login and
                        // stored on the device. The return value of FailOverStateGet is not
                        // examined, so FailOverState is stored whatever the call returned.
                        Bus.AdminConsole.AcRecCtrl.RecCtrl recCtrl = new Bus.AdminConsole.AcRecCtrl.RecCtrl();
                        int FailOverState = -1;
                        recCtrl.FailOverStateGet(targetDevice.IpAddress
                            , targetDevice.HttpPort
                            , targetDevice.UserName
                            , targetDevice.Password
                            , targetDevice.Https
                            , ref FailOverState);
                        targetDevice.FailOverState = FailOverState;
                    }
                    // AI app data is gathered only for cameras whose model counts as AI, and only
                    // when settings are to be downloaded.
                    if ((targetDevice.DevType == (int)Bus.AdminConsole.AcCommon.SystemAdmin.eSaDeviceKinds.Camera) &&
                        (Bus.AdminConsole.AcCommon.DeviceInfoBasic.IsModelAI((Bus.AdminConsole.AcCommon.SystemAdmin.ModelCamera)targetDevice.ModelNo) == true) &&
                        (bGetAIAppInfo == true))
                    {
                        Dictionary<string, List<string>> extensionData = null;
                        // GetExtensionApiInfo receives devSetting and runs before the
                        // ExtensionInfo reads from devSetting below. Its dictionary output is not
                        // used in this method, only its return code.
                        int apiRetCode = GetExtensionApiInfo(targetDevice, devSetting, out extensionData);
                        int uiRet = apiRetCode >> 16;
                        // The same list of accepted categories is used as elsewhere. Any other
                        // category keeps the lower 16 detail bits and forces the category to 5005,
                        // as in the certificate case above, and the run ends.
                        if ((uiRet != (int)Bus.AdminConsole.AcCommon.AdminConsoleResultDll.Value.Success) &&
                            (uiRet != (int)Bus.AdminConsole.AcCommon.AdminConsoleResultDll.Value.Warning) &&
                            (uiRet != (int)Bus.AdminConsole.AcCommon.AdminConsoleResultDll.Value.Cancel) &&
                            (uiRet != (int)Bus.AdminConsole.AcCommon.AdminConsoleResultDll.Value.Device) &&
                            (uiRet != (int)Bus.AdminConsole.AcCommon.AdminConsoleResultDll.Value.DeviceNow) &&
                            (uiRet != (int)Bus.AdminConsole.AcCommon.AdminConsoleResultDll.Value.DeviceUse) &&
                            (uiRet != (int)Bus.AdminConsole.AcCommon.AdminConsoleResultDll.Value.DeviceSize) &&
                            (uiRet != (int)Bus.AdminConsole.AcCommon.AdminConsoleResultDll.Value.DeviceUnmatch))
                        {
                            targetDevice.DeviceState = Bus.AdminConsole.AcCommon.SystemAdmin.eProgressDeviceStates.Finished;
                            targetDevice.Result = (apiRetCode & 65535) | (5005 << 16);
                            updateState(targetDevice);
                            return;
                        }
                        // GetItemValue fills the object by ref. A null result means there is no
                        // device-level extension data, and the list step is skipped.
                        object resObjAppInfo = new object();
                        devSetting.GetItemValue(AcSettingCtrl.DevSettingData.DeviceProperty.ExtensionAppInfo, ref resObjAppInfo);
                        if (resObjAppInfo != null)
                        {
                            AcSettingCtrl.ExtensionAppInfo[] resObjAppInfoDic = (AcSettingCtrl.ExtensionAppInfo[])resObjAppInfo;
                            int cnt = resObjAppInfoDic.Length;
                            if (cnt > 0)
                            {
                                for (int i = 0; i < cnt; i++)
                                {
                                    // Only entries with a non-empty install ID and download
                                    // enabled become AIAppInfo items. An empty array, or one whose
                                    // entries are all disabled, adds nothing.
                                    if ((!string.IsNullOrEmpty(resObjAppInfoDic[i].InstallId)) && (resObjAppInfoDic[i].EnableDownload == true))
                                    {
                                        AIAppInfo aiApp = new AIAppInfo();
                                        aiApp.AI_Ext_InstallID = resObjAppInfoDic[i].InstallId;
                                        aiApp.AI_Ext_Version = resObjAppInfoDic[i].AplVersion;
                                        aiApp.AI_Ext_Kind = resObjAppInfoDic[i].ExtKind.ToUpper(System.Globalization.CultureInfo.CurrentCulture);
                                        // On a unit with more than one channel, the device-level
                                        // apps are tagged as channel 1. On a single-channel unit,
                                        // InstalledCh keeps the default value of AIAppInfo.
                                        if (devSetting.ChannelNum > 1)
                                        {
                                            aiApp.AI_Ext_InstalledCh = 1;
                                        }
                                        aiPropertyData.AppList.Add(aiApp);
                                    }
                                }
                            }
                        }
                        // Channel entries are read with index i and tagged as channel i + 2,
                        // because channel 1 is the device level. With ChannelNum 3 the loop runs
                        // for i = 0 and 1, tagging channels 2 and 3. With ChannelNum 1 or 0 it
                        // does not run at all.
                        for (int i = 0; i < devSetting.ChannelNum - 1; i++)
                        {
                            resObjAppInfo = new object();
                            devSetting.GetItemValue(AcSettingCtrl.DevSettingData.DevicePropertyCh.ExtensionInfo, ref resObjAppInfo, i);
                            if (resObjAppInfo != null)
                            {
                                AcSettingCtrl.ExtensionAppInfo[] resObjAppInfoDic = (AcSettingCtrl.ExtensionAppInfo[])resObjAppInfo;
                                int cnt = resObjAppInfoDic.Length;
                                if (cnt > 0)
                                {
                                    for (int j = 0; j < cnt; j++)
                                    {
                                        if ((!string.IsNullOrEmpty(resObjAppInfoDic[j].InstallId)) && (resObjAppInfoDic[j].EnableDownload == true))
                                        {
                                            AIAppInfo aiApp = new AIAppInfo();
                                            aiApp.AI_Ext_InstallID = resObjAppInfoDic[j].InstallId;
                                            aiApp.AI_Ext_Version = resObjAppInfoDic[j].AplVersion;
                                            aiApp.AI_Ext_Kind = resObjAppInfoDic[j].ExtKind.ToUpper(System.Globalization.CultureInfo.CurrentCulture);
                                            aiApp.AI_Ext_InstalledCh = i + 2;
                                            aiPropertyData.AppList.Add(aiApp);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                else
                {
                    // This is the mismatch outcome chosen by the comparison above. It is reported
                    // as Finished, and no downloads are attempted.
                    targetDevice.DeviceState = Bus.AdminConsole.AcCommon.SystemAdmin.eProgressDeviceStates.Finished;
                    targetDevice.Result = (int)Bus.AdminConsole.AcCommon.AdminConsoleResultDll.Dev_Typ_Model_No_Unmatch_Error;
                    updateState(targetDevice);
                    return;
                }
            }
            else
            {
                // With no identity, the lower 16 bits of the GetInfo result decide the route. A
                // detail of 100 or more, other than the storage Login code, ends the run with the
                // result unchanged. A smaller detail, or Login, leads to a storage attempt.
                // Example: detail 50 goes to storage; detail 120 finishes.
                int infoError = targetDevice.Result & 65535;
                if ((((int)Bus.AdminConsole.AcCommon.SystemAdmin.eSaStorageErr.Login) != infoError) && (100 <= infoError))
                {
                    targetDevice.DeviceState = Bus.AdminConsole.AcCommon.SystemAdmin.eProgressDeviceStates.Finished;
                    updateState(targetDevice);
                    return;
                }
                // バーコードでストレージ取得
                modelInfo = targetDevice;
            }
            // This second cancellation check falls between identity and the log download.
            if (IsCanceled(ctSource, targetDevice) == true)
            {
                targetDevice.DeviceState = Bus.AdminConsole.AcCommon.SystemAdmin.eProgressDeviceStates.Finished;
                targetDevice.Result = (int)Bus.AdminConsole.AcCommon.AdminConsoleResultDll.Cnl_Exec___User___;
                updateState(targetDevice);
                return;
            }
            //LOG
            if (bDownloadLog == true)
            {
                // Log_Process is announced and Result2 is set before the download starts, so the
                // flag records that the stage was entered whatever its outcome.
                targetDevice.Result = (int)Bus.AdminConsole.AcCommon.AdminConsoleResultDll.Log_Process;
                updateState(targetDevice);
                targetDevice.Result2 = true;
                // modelInfo is set only on the storage route, so null here means the
                // camera/recorder download.
                if (modelInfo == null)
                {
                    // カメラ、レコーダーダウンロード
                    try
                    {
                        // DownloadLog overwrites doLogoutInfo through its out parameter. From here
                        // on, the settings, snapshot and scene stages read name, version and
                        // serial number from whatever this call returned, not from GetInfo.
                        nRetCode = DownloadLog(targetDevice.IpAddress, targetDevice.HttpPort, targetDevice.FtpPort, targetDevice.TelnetPort, targetDevice.UserName, targetDevice.Password, strPath, targetDevice.ModelName, targetDevice.Https, devType, modelNo, ref doLogoutInfo, targetDevice.RecHttpsPort);
                        targetDevice.SerialNo = doLogoutInfo.serialNo;
                        // Any accepted category is normalised to a plain 200 << 16, which is
                        // 13,107,200. Any other category is thrown, so the catch below logs it and
                        // keeps the original code.
                        int nErrorType1 = nRetCode >> 16;
                        switch (nErrorType1)
                        {
                            case (int)Bus.AdminConsole.AcCommon.AdminConsoleResultDll.Value.Success:
                            case (int)Bus.AdminConsole.AcCommon.AdminConsoleResultDll.Value.Warning:
                            case (int)Bus.AdminConsole.AcCommon.AdminConsoleResultDll.Value.Cancel:
                            case (int)Bus.AdminConsole.AcCommon.AdminConsoleResultDll.Value.Device:
                            case (int)Bus.AdminConsole.AcCommon.AdminConsoleResultDll.Value.DeviceNow:
                            case (int)Bus.AdminConsole.AcCommon.AdminConsoleResultDll.Value.DeviceUse:
                            case (int)Bus.AdminConsole.AcCommon.AdminConsoleResultDll.Value.DeviceSize:
                            case (int)Bus.AdminConsole.AcCommon.AdminConsoleResultDll.Value.DeviceUnmatch:
                                nRetCode = (200 << 16);
                                break;
                            default:
                                throw new Bus.AdminConsole.AcCommon.AdminConsoleException(nRetCode);
                        }
                    }
                    catch (Bus.AdminConsole.AcCommon.AdminConsoleException err)
                    {
                        Bus.AdminConsole.AcCommon.SharedInstance.AppLog.Write(Bus.AdminConsole.AcCommon.AppLogCtrl.LogLevel.Error,
                                        targetDevice.ModelName,
                                        Bus.AdminConsole.AcCommon.ConvertIp.ToString(targetDevice.IpAddress.GetAddressBytes()),
                                        "ファイルのダウンロード",
                                        "ThreadLogDownloadSub(ThreadDownloadLog)",
                                        "AdminConsoleException",
                                        err.ToString());
                        // The exception carries the code it was thrown with, so the device result
                        // keeps the specific failure rather than a generic one.
                        nRetCode = err.ErrorCode;
                    }
                    catch (Exception err)
                    {
                        Bus.AdminConsole.AcCommon.SharedInstance.AppLog.Write(Bus.AdminConsole.AcCommon.AppLogCtrl.LogLevel.Error,
                                        targetDevice.ModelName,
                                        Bus.AdminConsole.AcCommon.ConvertIp.ToString(targetDevice.IpAddress.GetAddressBytes()),
                                        "ファイルのダウンロード",
                                        "ThreadLogDownloadSub(ThreadDownloadLog)",
                                        "Exception",
                                        err.ToString());
                        // Exceptions other than AdminConsoleException are logged and then reduced
                        // to Error_Unknown.
                        nRetCode = (int)Bus.AdminConsole.AcCommon.AdminConsoleResultDll.Error_Unknown;
                    }
                    finally
                    {
                        // Result is written in finally, so every exit from the try, including both
                        // catches, leaves the device holding this stage's code.
                        targetDevice.Result = nRetCode;
                    }
                }
                else
                {
                    // ストレージ用
                    Bus.AdminConsole.AcProtocol.ProtocolTelnet pro = new Bus.AdminConsole.AcProtocol.ProtocolTelnet();
                    string strDirName = string.Empty;
                    string strAllResult = string.Empty;
                    try
                    {
                        string strIpPort = string.Empty;
                        // Connect logs in and returns text in strIpPort, which is then searched
                        // for model keywords. A failed connect is wrapped under Error_Storage by
                        // MakeDllRetCode, which marks the unit as not being a storage device.
                        nRetCode = pro.Connect(targetDevice.IpAddress, targetDevice.TelnetPort, (int)Bus.AdminConsole.AcProtocol.ProtocolCommon.ConnectTimeOut.S15_0, targetDevice.UserName, targetDevice.Password, null, ref strIpPort);
                        if (!pro.IsSuccess(nRetCode))
                        {
                            // 失敗したら、ストレージではない
                            throw new Bus.AdminConsole.AcCommon.AdminConsoleException(MakeDllRetCode((int)Bus.AdminConsole.AcCommon.AdminConsoleResultDll.Error_Storage, nRetCode));
                        }

                        // Loadのために取得
                        if (!m_xmlDeviceInformation.ContainsKey(Bus.AdminConsole.AcCommon.SystemAdmin.eSaDeviceKinds.Storage))
                        {
                            // 取れなかった
                            throw new Bus.AdminConsole.AcCommon.AdminConsoleException(MakeDllRetCode((int)Bus.AdminConsole.AcCommon.AdminConsoleResultDll.Error_Storage, (int)Bus.AdminConsole.AcCommon.AdminConsoleResultDll.Storage_ModelNo_Error));
                        }

                        // The model is found by matching strIpPort against the keywords of each
                        // XML entry listed under Storage. The entry's position in that list
                        // becomes the ModelMNO value, so the list order must follow that enum.
                        Bus.AdminConsole.AcCommon.SystemAdmin.ModelMNO devModel = Bus.AdminConsole.AcCommon.SystemAdmin.ModelMNO.NONE;
                        XmlDeviceInfomationMNO xmlDev = null;

                        int nIndex = 0;
                        foreach (XmlDeviceInfomation xmlDevInfo in m_xmlDeviceInformation[Bus.AdminConsole.AcCommon.SystemAdmin.eSaDeviceKinds.Storage])
                        {
                            // Null entries, and entries without keywords, are skipped but still
                            // advance nIndex. This keeps every later entry's position aligned with
                            // ModelMNO.
                            if (xmlDevInfo == null)
                            {
                                nIndex++;
                                continue;
                            }

                            // Each entry is cast to the MNO type. An entry of another type throws
                            // InvalidCastException, which the general catch turns into
                            // Error_Unknown.
                            xmlDev = (XmlDeviceInfomationMNO)xmlDevInfo;
                            if (xmlDev.DistinctKeyword == null)
                            {
                                nIndex++;
                                continue;
                            }

                            foreach (string strDist in xmlDev.DistinctKeyword)
                            {
                                // The search is a case-insensitive substring match. The first
                                // entry with any matching keyword wins, and its model name
                                // replaces the one the device carried.
                                if (0 <= strIpPort.IndexOf(strDist, StringComparison.CurrentCultureIgnoreCase))
                                {
                                    devModel = (Bus.AdminConsole.AcCommon.SystemAdmin.ModelMNO)nIndex;
                                    targetDevice.ModelName = xmlDev.ModelName;
                                    break;
                                }
                            }

                            if (devModel != Bus.AdminConsole.AcCommon.SystemAdmin.ModelMNO.NONE)
                            {
                                break;
                            }

                            nIndex++;
                        }

                        // If no keyword matched in any entry, the unit cannot be identified and
                        // the stage fails with Storage_ModelNo_Error under Error_Storage.
                        if (devModel == Bus.AdminConsole.AcCommon.SystemAdmin.ModelMNO.NONE)
                        {
                            // 判定できない
                            throw new Bus.AdminConsole.AcCommon.AdminConsoleException(MakeDllRetCode((int)Bus.AdminConsole.AcCommon.AdminConsoleResultDll.Error_Storage, (int)Bus.AdminConsole.AcCommon.AdminConsoleResultDll.Storage_ModelNo_Error));
                        }

                        //ディレクトリ作成
                        strDirName = Path.Combine(strPath, string.Format("{0}_{1}", targetDevice.ModelName, Bus.AdminConsole.AcCommon.ConvertIp.ToString(targetDevice.IpAddress.GetAddressBytes())));
                        // The output folder is strPath\ModelName_IP, using the model name from the
                        // matched XML entry. CreateDirectory does nothing if the folder already
                        // exists.
                        Directory.CreateDirectory(strDirName);

                        // デバイス種別判断
                        targetDevice.DevType = (int)Bus.AdminConsole.AcCommon.SystemAdmin.eSaDeviceKinds.Storage;

                        // exeファイルのファイル名を読込
                        var ListFile = new List<string>();
                        // The command script named by the matched entry is read from DataPath one
                        // line at a time. A read failure is logged and ends the stage with
                        // Error_Unknown, so no commands are sent.
                        try
                        {
                            using (System.IO.StreamReader file = System.IO.File.OpenText(Path.Combine(Bus.AdminConsole.AcCommon.SharedInstance.DataPath, xmlDev.FileNameDownloadLogCommand)))
                            {
                                var line = string.Empty;
                                while ((line = file.ReadLine()) != null)
                                {
                                    ListFile.Add(line);
                                }
                                file.Close();
                            }
                        }
                        catch (Exception err)
                        {
                            Bus.AdminConsole.AcCommon.SharedInstance.AppLog.WriteOld(err.ToString());
                            nRetCode = (int)Bus.AdminConsole.AcCommon.AdminConsoleResultDll.Error_Unknown;
                            throw new Bus.AdminConsole.AcCommon.AdminConsoleException(nRetCode);
                        }

                        // These are the markers the script may contain. $Crlf must be tested
                        // before $Cr, because "$Cr" is the start of "$Crlf" and would otherwise
                        // match first and add only a CR.
                        var CommandResponse_ResponseWaitTime = "ResponseWaitTime";  //RESPONSEWAITTIME。応答OK・NGに関わらず指定時間待ち
                        var CommandResponse_Wait = "$Wait";                         //WAIT。指定時間待つことを記入するための文字列
                        var CommandResponse_Crlf = "$Crlf";                         //改行に変換してコマンド送信
                        var CommandResponse_Cr = "$Cr";                             //改行に変換してコマンド送信
                        var CommandResponse_Lf = "$Lf";                             //改行に変換してコマンド送信
                        var CommandResponse_SkipLog = "$SkipLog";                   //「LOGIN:」「PASSWORD:」を含む応答値はファイルへの出力なし
                        var tmpStr = string.Empty;
                        bool isSkipLog = false;

                        string strCmd = null;
                        foreach (var item in ListFile)
                        {
                            strCmd = item;
                            isSkipLog = false;
                            // Each line starts with a 5000 ms wait value and no skip flag. Only a
                            // ResponseWaitTime option changes the wait.
                            int epoctime = 5000;
                            bool isResponseSpecified = false;

                            //「コマンド, 応答待機, レスポンス」みたいなcsvの1行分
                            //「応答OK / キー ( 最大応答待機時間,応答すべき内容 )」
                            int tmppos = item.LastIndexOf(",", StringComparison.CurrentCultureIgnoreCase);
                            // The last comma splits a line into command and options, so commas
                            // inside the command are kept. A line that ends in a comma has nothing
                            // after it, counts as having no options, and keeps the comma in the
                            // text sent.
                            if (0 <= tmppos)
                            {
                                // 「,」で分けて、2個目が、「Respon_OK / 応答待期時間 ( timeout値 , レスポンス1 & レスポンス2 & レスポンス3 )」
                                if ((tmppos + 1) < item.Length)
                                {
                                    // The options are split on '&', and each part is checked for
                                    // one marker in the order listed. Example: "show
                                    // log,ResponseWaitTime3000&$Crlf" sends "show log\r\n" with a
                                    // wait value of 3000.
                                    tmpStr = item.Substring(tmppos + 1);//Respon_OK / 応答待期時間 ( timeout値 , レスポンス1 & レスポンス2 & レスポンス3 )
                                    strCmd = item.Substring(0, tmppos);//このあとに、\rか\nを追加してコマンド送信する

                                    //応答文が複数文にわたるケースのパラメータ取得
                                    foreach (string tmpRes in tmpStr.Split(new char[] { '&' }))
                                    {
                                        var pos = 0;
                                        if (0 <= (pos = tmpRes.IndexOf(CommandResponse_ResponseWaitTime, StringComparison.CurrentCultureIgnoreCase)))
                                        {
                                            var tmpSP = tmpRes.Length - pos;
                                            // The value is the text after "ResponseWaitTime",
                                            // which is 16 characters long. For
                                            // "ResponseWaitTime3000", pos is 0 and the length is
                                            // 20, so Substring(16, 4) gives "3000". Surrounding
                                            // spaces parse; anything non-numeric gives 5000.
                                            // Unlike $Wait, no upper limit is applied.
                                            var tmpS0 = tmpRes.Substring(CommandResponse_ResponseWaitTime.Length + pos, tmpSP - CommandResponse_ResponseWaitTime.Length);
                                            epoctime = (int.TryParse(tmpS0, out epoctime) ? epoctime : 5000);
                                        }
                                        else if (0 <= (pos = tmpRes.IndexOf(CommandResponse_Crlf, StringComparison.CurrentCultureIgnoreCase)))
                                        {
                                            strCmd = string.Concat(strCmd, "\r\n");
                                        }
                                        else if (0 <= (pos = tmpRes.IndexOf(CommandResponse_Cr, StringComparison.CurrentCultureIgnoreCase)))
                                        {
                                            strCmd = string.Concat(strCmd, "\r");
                                        }
                                        else if (0 <= (pos = tmpRes.IndexOf(CommandResponse_Lf, StringComparison.CurrentCultureIgnoreCase)))
                                        {
                                            strCmd = string.Concat(strCmd, "\n");
                                        }
                                        else if (0 <= (pos = tmpRes.IndexOf(CommandResponse_SkipLog, StringComparison.CurrentCultureIgnoreCase)))
                                        {
                                            // The command is still sent. Its response is left out
                                            // of CommandResults.txt, which keeps responses to
                                            // login or password prompts out of the file.
                                            isSkipLog = true;
                                            //応答内容はファイルへの出力なし
                                        }
                                    }
                                    // Once any option part is present, the line counts as
                                    // specified, which bypasses the $Wait and in-place marker
                                    // handling below.
                                    isResponseSpecified = true;
                                }
                            }

                            if (isResponseSpecified == false)
                            {
                                //Wait指定
                                int tmppos1 = item.IndexOf(CommandResponse_Wait, StringComparison.CurrentCultureIgnoreCase);
                                if (0 <= tmppos1)
                                {
                                    // "$Wait" is 5 characters long, so "$Wait2000" sleeps 2000 ms.
                                    // Values over 60000 are cut to 60000 and unparseable ones give
                                    // 5000. Nothing is sent for that line, and Thread.Sleep does
                                    // not watch the cancellation token.
                                    var tmpSP = item.Length - tmppos1;
                                    var tmpS0 = item.Substring(CommandResponse_Wait.Length + tmppos1, tmpSP - CommandResponse_Wait.Length);
                                    int epocTime = 0;
                                    if (!int.TryParse(tmpS0, out epocTime))
                                        epocTime = 5000;
                                    else
                                        epocTime = (60000 < epocTime) ? 60000 : epocTime;
                                    System.Threading.Thread.Sleep(epocTime);

                                    //次行へ
                                    continue;
                                }

                                // On lines without options, the markers are replaced wherever they
                                // appear, so a line break can also sit in the middle of a command.
                                int tmppos2 = item.IndexOf(CommandResponse_Crlf, StringComparison.CurrentCultureIgnoreCase);
                                if (0 <= tmppos2)
                                {
                                    strCmd = item.Replace(CommandResponse_Crlf, "\r\n");
                                }

                                tmppos2 = strCmd.IndexOf(CommandResponse_Cr, StringComparison.CurrentCultureIgnoreCase);
                                if (0 <= tmppos2)
                                {
                                    strCmd = strCmd.Replace(CommandResponse_Cr, "\r");
                                }

                                tmppos2 = strCmd.IndexOf(CommandResponse_Lf, StringComparison.CurrentCultureIgnoreCase);
                                if (0 <= tmppos2)
                                {
                                    strCmd = strCmd.Replace(CommandResponse_Lf, "\n");
                                }
                            }

                            // 4.コマンド送信
                            var strResult = string.Empty;
                            // SendCommand gets epoctime as its wait value, 5000 unless an option
                            // changed it. A failed command is skipped and the script carries on,
                            // so one bad line does not stop the remaining commands.
                            nRetCode = pro.SendCommand(strCmd, epoctime, ref strResult);
                            if (!pro.IsSuccess(nRetCode))
                            {
                                continue;
                            }

                            // 5.内容確認(？)
                            if (isSkipLog == false)
                            {
                                // Responses build up in memory in script order and are written out
                                // only in the finally block.
                                strAllResult += strResult;
                            }
                        }
                        // Success is set once the whole script has been replayed, whether or not
                        // individual commands failed.
                        nRetCode = (int)Bus.AdminConsole.AcCommon.AdminConsoleResultDll.Success;
                    }
                    catch (Bus.AdminConsole.AcCommon.AdminConsoleException err)
                    {
                        Bus.AdminConsole.AcCommon.SharedInstance.AppLog.Write(Bus.AdminConsole.AcCommon.AppLogCtrl.LogLevel.Error,
                                        targetDevice.ModelName,
                                        Bus.AdminConsole.AcCommon.ConvertIp.ToString(targetDevice.IpAddress.GetAddressBytes()),
                                        "ファイルのダウンロード",
                                        "ThreadLogDownloadSub(ThreadDownloadLogMNO)",
                                        "AdminConsoleException",
                                        err.ToString());
                        // As on the camera/recorder path, the thrown code, such as the
                        // Error_Storage wrap, becomes the stage result.
                        nRetCode = err.ErrorCode;
                    }
                    catch (Exception err)
                    {
                        Bus.AdminConsole.AcCommon.SharedInstance.AppLog.Write(Bus.AdminConsole.AcCommon.AppLogCtrl.LogLevel.Error,
                                        targetDevice.ModelName,
                                        Bus.AdminConsole.AcCommon.ConvertIp.ToString(targetDevice.IpAddress.GetAddressBytes()),
                                        "ファイルのダウンロード",
                                        "ThreadLogDownloadSub(ThreadDownloadLogMNO)",
                                        "Exception",
                                        err.ToString());
                        nRetCode = (int)Bus.AdminConsole.AcCommon.AdminConsoleResultDll.Error_Unknown;
                    }
                    finally
                    {
                        try
                        {
                            // The file is written only if at least one response was collected.
                            // Text is collected only after the folder is created, so a non-empty
                            // buffer always has a folder to go into. A write failure replaces the
                            // code with Error_Storage_CreateFile.
                            if (!string.IsNullOrEmpty(strAllResult))
                            {
                                System.IO.StreamWriter sw = new System.IO.StreamWriter(Path.Combine(strDirName, "CommandResults.txt"));
                                sw.Write(strAllResult);
                                sw.Close();
                            }
                        }
                        catch (Exception err)
                        {
                            Bus.AdminConsole.AcCommon.SharedInstance.AppLog.Write(Bus.AdminConsole.AcCommon.AppLogCtrl.LogLevel.Error,
                                            targetDevice.ModelName,
                                            Bus.AdminConsole.AcCommon.ConvertIp.ToString(targetDevice.IpAddress.GetAddressBytes()),
                                            "ファイルのダウンロード",
                                            "ThreadLogDownloadSub(ThreadDownloadLogMNO)",
                                            "Exception",
                                            err.ToString());
                            nRetCode = (int)Bus.AdminConsole.AcCommon.AdminConsoleResultDll.Error_Storage_CreateFile;
                        }

                        //切断
                        if (true == pro.IsConnected())
                        {
                            // Disconnecting in finally closes the telnet session on every exit
                            // path that follows a connect, including early throws.
                            pro.Disconnect();
                        }

                        // The stage code is stored before the shared category check below reads
                        // nRetCode.
                        targetDevice.Result = nRetCode;
                    }
                }
                // Both log paths meet here. A failing category ends the run, keeping the Result
                // already stored by the finally block.
                int nErrorType3 = nRetCode >> 16;
                switch (nErrorType3)
                {
                    case (int)Bus.AdminConsole.AcCommon.AdminConsoleResultDll.Value.Success:
                    case (int)Bus.AdminConsole.AcCommon.AdminConsoleResultDll.Value.Warning:
                    case (int)Bus.AdminConsole.AcCommon.AdminConsoleResultDll.Value.Cancel:
                    case (int)Bus.AdminConsole.AcCommon.AdminConsoleResultDll.Value.Device:
                    case (int)Bus.AdminConsole.AcCommon.AdminConsoleResultDll.Value.DeviceNow:
                    case (int)Bus.AdminConsole.AcCommon.AdminConsoleResultDll.Value.DeviceUse:
                    case (int)Bus.AdminConsole.AcCommon.AdminConsoleResultDll.Value.DeviceSize:
                    case (int)Bus.AdminConsole.AcCommon.AdminConsoleResultDll.Value.DeviceUnmatch:
                        //成功
                        break;
                    default:
                        {
                            targetDevice.DeviceState = Bus.AdminConsole.AcCommon.SystemAdmin.eProgressDeviceStates.Finished;
                            updateState(targetDevice);
                            return;
                        }
                }
            }
            else
            {
                // A skipped log stage still reports Success and sets Result2, so the caller sees
                // every requested stage as done.
                targetDevice.Result = (int)Bus.AdminConsole.AcCommon.AdminConsoleResultDll.Success;
                targetDevice.Result2 = true;
                updateState(targetDevice);
            }

            // Storage, Bloom and X2Cube units get no settings, snapshot or scene stages. They
            // finish at the else branch with Success once the log stage is done.
            if ((targetDevice.DevType != (int)Bus.AdminConsole.AcCommon.SystemAdmin.eSaDeviceKinds.Storage) &&
                (targetDevice.DevType != (int)Bus.AdminConsole.AcCommon.SystemAdmin.eSaDeviceKinds.Bloom) &&
                (targetDevice.DevType != (int)Bus.AdminConsole.AcCommon.SystemAdmin.eSaDeviceKinds.X2Cube))
            {
                // This third cancellation check sits between the log and settings stages.
                if (IsCanceled(ctSource, targetDevice) == true)
                {
                    targetDevice.DeviceState = Bus.AdminConsole.AcCommon.SystemAdmin.eProgressDeviceStates.Finished;
                    targetDevice.Result = (int)Bus.AdminConsole.AcCommon.AdminConsoleResultDll.Cnl_Exec___User___;
                    updateState(targetDevice);
                    return;
                }
                if (bDownloadProperty == true)
                {
                    // Prop_Process and Result3 mark that the settings stage has been entered
                    // before any folder or network work.
                    targetDevice.Result = (int)Bus.AdminConsole.AcCommon.AdminConsoleResultDll.Prop_Process;
                    updateState(targetDevice);
                    targetDevice.Result3 = true;
                    string strDirName = string.Empty;
                    try
                    {
                        // Settings go to strPath\Model_IP_vVersion\Settings, with "UX" appended to
                        // the model name when the flag is set. The flag is read from the last
                        // doLogoutInfo, which comes from DownloadLog or, if no log was fetched,
                        // from GetInfo.
                        strDirName = Path.Combine(strPath, string.Format(null, "{0:s}_{1:s}_v{2:s}", targetDevice.ModelName, targetDevice.IpAddress, targetDevice.Version));
                        if (doLogoutInfo.isUxFlg == true)
                        {
                            strDirName = Path.Combine(strPath, string.Format(null, "{0:s}_{1:s}_v{2:s}", targetDevice.ModelName + "UX", targetDevice.IpAddress, targetDevice.Version));
                        }
                        strDirName = Path.Combine(strDirName, "Settings");
                        if (!Directory.Exists(strDirName))
                        {
                            Directory.CreateDirectory(strDirName);
                        }
                        if (targetDevice.DevType == (int)Bus.AdminConsole.AcCommon.SystemAdmin.eSaDeviceKinds.Recorder)
                        {
                            // Only these recorder model numbers support settings download. Any
                            // other recorder ends the run with Error_Unimplement before a
                            // connection is made.
                            if ((targetDevice.ModelNo != 12) &&
                                (targetDevice.ModelNo != 14) &&
                                (targetDevice.ModelNo != 13) &&
                                (targetDevice.ModelNo != 15) &&
                                (targetDevice.ModelNo != 16) &&
                                (targetDevice.ModelNo != 17) &&
                                (targetDevice.ModelNo != 18) &&
                                (targetDevice.ModelNo != 19) &&
                                (targetDevice.ModelNo != 20) &&
                                (targetDevice.ModelNo != 21) &&
                                (targetDevice.ModelNo != 22) &&
                                (targetDevice.ModelNo != 23) &&
                                (targetDevice.ModelNo != 24) &&
                                (targetDevice.ModelNo != 25) &&
                                (targetDevice.ModelNo != 26) &&
                                (targetDevice.ModelNo != 27) &&
                                (targetDevice.ModelNo != 32) &&
                                (targetDevice.ModelNo != 28) &&
                                (targetDevice.ModelNo != 29) &&
                                (targetDevice.ModelNo != 30) &&
                                (targetDevice.ModelNo != 31) &&
                                (targetDevice.ModelNo != 3) &&
                                (targetDevice.ModelNo != 10) &&
                                (targetDevice.ModelNo != 11))
                            {
                                targetDevice.Result = nRetCode = (int)Bus.AdminConsole.AcCommon.AdminConsoleResultDll.Error_Unimplement;
                                targetDevice.DeviceState = Bus.AdminConsole.AcCommon.SystemAdmin.eProgressDeviceStates.Finished;
                                updateState(targetDevice);
                                return;
                            }
                            try
                            {
                                DeviceCtrl dev = null;
                                // CreateInstance is called for this kind, model and reported
                                // version, using IsMatchOrLater. Only its return code is used
                                // here: a failing category is thrown to the catch, which stops the
                                // settings stage.
                                nRetCode = CreateInstance((Bus.AdminConsole.AcCommon.SystemAdmin.eSaDeviceKinds)targetDevice.DevType, targetDevice.ModelNo, FindVersion.IsMatchOrLater, doLogoutInfo.ver, ref dev);
                                int errorType9 = nRetCode >> 16;
                                switch (errorType9)
                                {
                                    case (int)Bus.AdminConsole.AcCommon.AdminConsoleResultDll.Value.Success:
                                    case (int)Bus.AdminConsole.AcCommon.AdminConsoleResultDll.Value.Warning:
                                    case (int)Bus.AdminConsole.AcCommon.AdminConsoleResultDll.Value.Cancel:
                                    case (int)Bus.AdminConsole.AcCommon.AdminConsoleResultDll.Value.Device:
                                    case (int)Bus.AdminConsole.AcCommon.AdminConsoleResultDll.Value.DeviceNow:
                                    case (int)Bus.AdminConsole.AcCommon.AdminConsoleResultDll.Value.DeviceUse:
                                    case (int)Bus.AdminConsole.AcCommon.AdminConsoleResultDll.Value.DeviceSize:
                                    case (int)Bus.AdminConsole.AcCommon.AdminConsoleResultDll.Value.DeviceUnmatch:
                                        break;
                                    default:
                                        throw new Bus.AdminConsole.AcCommon.AdminConsoleException(nRetCode);
                                }
                                //レコーダ情報取得
                                if (Bus.AdminConsole.AcCommon.DeviceInfoBasic.IsModelRecorderNx((Bus.AdminConsole.AcCommon.SystemAdmin.ModelRecorder)targetDevice.ModelNo) == true)
                                {
                                    // The fail-over state is read again and is also stored in
                                    // m_nFailOverState. That is a static field, because this
                                    // method is static, so it holds the most recent value for the
                                    // whole class.
                                    Bus.AdminConsole.AcRecCtrl.RecCtrl recCtrl = new Bus.AdminConsole.AcRecCtrl.RecCtrl();
                                    int FailOverState = -1;
                                    recCtrl.FailOverStateGet(targetDevice.IpAddress
                                        , targetDevice.HttpPort
                                        , targetDevice.UserName
                                        , targetDevice.Password
                                        , targetDevice.Https
                                        , ref FailOverState);
                                    targetDevice.FailOverState = FailOverState;
                                    m_nFailOverState = FailOverState;
                                }
                                //長押しPWのrecorderはデバイスOnlineチェックが必要
                                if (19 == targetDevice.ModelNo)
                                {
                                    if (true == bDownloadLog)
                                    {
                                        // 1000 * 90 is a 90,000 ms wait before the serial number
                                        // is read. It applies only to model 19, and only when the
                                        // log stage was requested in this run.
                                        System.Threading.Thread.Sleep(1000 * 90);
                                    }
                                }
                                // GetSerialNo writes into doLogoutInfo.serialNo. Failures are
                                // ignored except detail 3026, which is thrown and ends the
                                // settings stage.
                                nRetCode = GetSerialNo((Bus.AdminConsole.AcCommon.SystemAdmin.eSaDeviceKinds)devType, modelNo, doLogoutInfo.ver, targetDevice.IpAddress, targetDevice.HttpPort, targetDevice.UserName, targetDevice.Password, ref doLogoutInfo.serialNo, targetDevice.Https);
                                int errorType2 = nRetCode >> 16;
                                switch (errorType2)
                                {
                                    case (int)Bus.AdminConsole.AcCommon.AdminConsoleResultDll.Value.Success:
                                    case (int)Bus.AdminConsole.AcCommon.AdminConsoleResultDll.Value.Warning:
                                    case (int)Bus.AdminConsole.AcCommon.AdminConsoleResultDll.Value.Cancel:
                                    case (int)Bus.AdminConsole.AcCommon.AdminConsoleResultDll.Value.Device:
                                    case (int)Bus.AdminConsole.AcCommon.AdminConsoleResultDll.Value.DeviceNow:
                                    case (int)Bus.AdminConsole.AcCommon.AdminConsoleResultDll.Value.DeviceUse:
                                    case (int)Bus.AdminConsole.AcCommon.AdminConsoleResultDll.Value.DeviceSize:
                                    case (int)Bus.AdminConsole.AcCommon.AdminConsoleResultDll.Value.DeviceUnmatch:
                                        break;
                                    default:
                                        if ((nRetCode & 65535) == 3026)
                                        {
                                            throw new Bus.AdminConsole.AcCommon.AdminConsoleException(nRetCode);
                                        }
                                        break;
                                }
                                // DownloadProperty writes into the Settings folder and receives
                                // the AI app list built during the identity stage. It also
                                // replaces doLogoutInfo again.
                                nRetCode = DownloadProperty(targetDevice.IpAddress, targetDevice.HttpPort, targetDevice.FtpPort, targetDevice.UserName, targetDevice.Password, strDirName, targetDevice.ModelName, targetDevice.Https, devType, modelNo, out doLogoutInfo, aiPropertyData, targetDevice.RecHttpsPort);
                                int errorType5 = nRetCode >> 16;
                                switch (errorType5)
                                {
                                    case (int)Bus.AdminConsole.AcCommon.AdminConsoleResultDll.Value.Success:
                                    case (int)Bus.AdminConsole.AcCommon.AdminConsoleResultDll.Value.Warning:
                                    case (int)Bus.AdminConsole.AcCommon.AdminConsoleResultDll.Value.Cancel:
                                    case (int)Bus.AdminConsole.AcCommon.AdminConsoleResultDll.Value.Device:
                                    case (int)Bus.AdminConsole.AcCommon.AdminConsoleResultDll.Value.DeviceNow:
                                    case (int)Bus.AdminConsole.AcCommon.AdminConsoleResultDll.Value.DeviceUse:
                                    case (int)Bus.AdminConsole.AcCommon.AdminConsoleResultDll.Value.DeviceSize:
                                    case (int)Bus.AdminConsole.AcCommon.AdminConsoleResultDll.Value.DeviceUnmatch:
                                        break;
                                    default:
                                        throw new Bus.AdminConsole.AcCommon.AdminConsoleException(nRetCode);
                                }

                                // After settings succeed, the stage reports plain Success, so a
                                // warning category from a sub-call does not reach the caller.
                                nRetCode = (int)Bus.AdminConsole.AcCommon.AdminConsoleResultDll.Success;
                            }
                            catch (Bus.AdminConsole.AcCommon.AdminConsoleException err)
                            {
                                Bus.AdminConsole.AcCommon.SharedInstance.AppLog.Write(Bus.AdminConsole.AcCommon.AppLogCtrl.LogLevel.Error,
                                                targetDevice.ModelName,
                                                Bus.AdminConsole.AcCommon.ConvertIp.ToString(targetDevice.IpAddress.GetAddressBytes()),
                                                "ファイルのダウンロード",
                                                "ThreadLogDownloadSub(ThreadDownloadProperty)",
                                                "AdminConsoleException",
                                                err.ToString());
                                nRetCode = err.ErrorCode;
                            }
                            catch (Exception err)
                            {
                                Bus.AdminConsole.AcCommon.SharedInstance.AppLog.Write(Bus.AdminConsole.AcCommon.AppLogCtrl.LogLevel.Error,
                                                targetDevice.ModelName,
                                                Bus.AdminConsole.AcCommon.ConvertIp.ToString(targetDevice.IpAddress.GetAddressBytes()),
                                                "ファイルのダウンロード",
                                                "ThreadLogDownloadSub(ThreadDownloadProperty)",
                                                "Exception",
                                                err.ToString());
                                nRetCode = (int)Bus.AdminConsole.AcCommon.AdminConsoleResultDll.Error_Unknown;
                            }
                            finally
                            {
                            }
                        }
                        else if (targetDevice.DevType == (int)Bus.AdminConsole.AcCommon.SystemAdmin.eSaDeviceKinds.Camera)
                        {
                            // Settings are fetched only for cameras that are not BB models, and
                            // only if the AI check does not report AIVMDFixed; the Maxim model is
                            // exempt from that AI test.
                            if ((Bus.AdminConsole.AcCommon.DeviceInfoBasic.IsModelCameraBB((SystemAdmin.ModelCamera)targetDevice.ModelNo) == false) &&
                                ((Bus.AdminConsole.AcCommon.DeviceInfoBasic.IsModelUniphierS((Bus.AdminConsole.AcCommon.SystemAdmin.ModelCamera)targetDevice.ModelNo) != Bus.AdminConsole.AcCommon.SystemAdmin.eExistAI.AIVMDFixed) ||
                                 (targetDevice.ModelNo == (int)Bus.AdminConsole.AcCommon.SystemAdmin.ModelCamera.Maxim)))
                            {
                                try
                                {
                                    nRetCode = DownloadProperty(targetDevice.IpAddress, targetDevice.HttpPort, targetDevice.FtpPort, targetDevice.UserName, targetDevice.Password, strDirName, targetDevice.ModelName, targetDevice.Https, devType, modelNo, out doLogoutInfo, aiPropertyData, targetDevice.RecHttpsPort);
                                    // The serial number comes from the doLogoutInfo just returned
                                    // by DownloadProperty.
                                    targetDevice.SerialNo = doLogoutInfo.serialNo;
                                    int nErrorType6 = nRetCode >> 16;
                                    switch (nErrorType6)
                                    {
                                        case (int)Bus.AdminConsole.AcCommon.AdminConsoleResultDll.Value.Success:
                                        case (int)Bus.AdminConsole.AcCommon.AdminConsoleResultDll.Value.Warning:
                                        case (int)Bus.AdminConsole.AcCommon.AdminConsoleResultDll.Value.Cancel:
                                        case (int)Bus.AdminConsole.AcCommon.AdminConsoleResultDll.Value.Device:
                                        case (int)Bus.AdminConsole.AcCommon.AdminConsoleResultDll.Value.DeviceNow:
                                        case (int)Bus.AdminConsole.AcCommon.AdminConsoleResultDll.Value.DeviceUse:
                                        case (int)Bus.AdminConsole.AcCommon.AdminConsoleResultDll.Value.DeviceSize:
                                        case (int)Bus.AdminConsole.AcCommon.AdminConsoleResultDll.Value.DeviceUnmatch:
                                            break;
                                        default:
                                            throw new Bus.AdminConsole.AcCommon.AdminConsoleException(nRetCode);
                                    }

                                    nRetCode = (int)Bus.AdminConsole.AcCommon.AdminConsoleResultDll.Success;
                                }
                                catch (Bus.AdminConsole.AcCommon.AdminConsoleException err)
                                {
                                    Bus.AdminConsole.AcCommon.SharedInstance.AppLog.Write(Bus.AdminConsole.AcCommon.AppLogCtrl.LogLevel.Error,
                                                    targetDevice.ModelName,
                                                    Bus.AdminConsole.AcCommon.ConvertIp.ToString(targetDevice.IpAddress.GetAddressBytes()),
                                                    "ファイルのダウンロード",
                                                    "ThreadLogDownloadSub(ThreadDownloadCameraProperty)",
                                                    "AdminConsoleException",
                                                    err.ToString());
                                    nRetCode = err.ErrorCode;
                                }
                                catch (Exception err)
                                {
                                    Bus.AdminConsole.AcCommon.SharedInstance.AppLog.Write(Bus.AdminConsole.AcCommon.AppLogCtrl.LogLevel.Error,
                                                    targetDevice.ModelName,
                                                    Bus.AdminConsole.AcCommon.ConvertIp.ToString(targetDevice.IpAddress.GetAddressBytes()),
                                                    "ファイルのダウンロード",
                                                    "ThreadLogDownloadSub(ThreadDownloadCameraProperty)",
                                                    "Exception",
                                                    err.ToString());
                                    nRetCode = (int)Bus.AdminConsole.AcCommon.AdminConsoleResultDll.Error_Unknown;
                                }
                                finally
                                {
                                }
                            }
                            else
                            {
                                // Cameras outside that set get Error_Unimplement. Whether that
                                // ends the run is decided by the category check below.
                                nRetCode = (int)Bus.AdminConsole.AcCommon.AdminConsoleResultDll.Error_Unimplement;
                            }
                        }
                        else
                        {
                            // A device kind that is neither recorder nor camera gets
                            // Error_Resource_Device_ModelNo, which the category check below then
                            // judges.
                            nRetCode = (int)Bus.AdminConsole.AcCommon.AdminConsoleResultDll.Error_Resource_Device_ModelNo;
                        }
                        // There is a 500 ms pause after every path through the settings try,
                        // before the code is stored in finally.
                        System.Threading.Thread.Sleep(500);
                    }
                    catch (Exception err)
                    {
                        Bus.AdminConsole.AcCommon.SharedInstance.AppLog.Write(Bus.AdminConsole.AcCommon.AppLogCtrl.LogLevel.Error,
                                        targetDevice.ModelName,
                                        Bus.AdminConsole.AcCommon.ConvertIp.ToString(targetDevice.IpAddress.GetAddressBytes()),
                                        "ファイルのダウンロード",
                                        "ThreadLogDownloadSub(DownloadProperty)",
                                        "Exception",
                                        err.ToString());
                        // This catch handles failures outside the inner try blocks, such as folder
                        // creation, and turns them into Error_Unknown.
                        nRetCode = (int)Bus.AdminConsole.AcCommon.AdminConsoleResultDll.Error_Unknown;
                    }
                    finally
                    {
                        targetDevice.Result = nRetCode;
                    }
                    // Any stage code with a failing category ends the run, keeping the stored
                    // Result.
                    int nErrorType7 = nRetCode >> 16;
                    switch (nErrorType7)
                    {
                        case (int)Bus.AdminConsole.AcCommon.AdminConsoleResultDll.Value.Success:
                        case (int)Bus.AdminConsole.AcCommon.AdminConsoleResultDll.Value.Warning:
                        case (int)Bus.AdminConsole.AcCommon.AdminConsoleResultDll.Value.Cancel:
                        case (int)Bus.AdminConsole.AcCommon.AdminConsoleResultDll.Value.Device:
                        case (int)Bus.AdminConsole.AcCommon.AdminConsoleResultDll.Value.DeviceNow:
                        case (int)Bus.AdminConsole.AcCommon.AdminConsoleResultDll.Value.DeviceUse:
                        case (int)Bus.AdminConsole.AcCommon.AdminConsoleResultDll.Value.DeviceSize:
                        case (int)Bus.AdminConsole.AcCommon.AdminConsoleResultDll.Value.DeviceUnmatch:
                            break;
                        default:
                            {
                                targetDevice.DeviceState = Bus.AdminConsole.AcCommon.SystemAdmin.eProgressDeviceStates.Finished;
                                updateState(targetDevice);
                                return;
                            }
                    }
                }
                else
                {
                    // Skipped settings are reported as Success with Result3 set, the same as a
                    // skipped log.
                    targetDevice.Result = (int)Bus.AdminConsole.AcCommon.AdminConsoleResultDll.Success;
                    targetDevice.Result3 = true;
                    updateState(targetDevice);
                }
            } // end if ((targetDevice.DevType != (int)Bus.AdminConsole.AcCommon.SystemAdmin.eSaDeviceKinds.Storage) &&...
            else
            {
                // This is the end of the run for storage-type units. The log stage has already
                // succeeded, so the final report is Success.
                targetDevice.Result = (int)Bus.AdminConsole.AcCommon.AdminConsoleResultDll.Success;
                targetDevice.DeviceState = Bus.AdminConsole.AcCommon.SystemAdmin.eProgressDeviceStates.Finished;
                updateState(targetDevice);
                return;
            }
            // 画像ダウンロード
            if ((targetDevice.DevType != (int)Bus.AdminConsole.AcCommon.SystemAdmin.eSaDeviceKinds.Recorder) &&
                (targetDevice.ModelNo != 145))
            {
                // Recorders and model 145 skip both snapshot and scene stages and finish at the
                // else branch. Everything else checks cancellation first.
                if (IsCanceled(ctSource, targetDevice) == true)
                {
                    targetDevice.DeviceState = Bus.AdminConsole.AcCommon.SystemAdmin.eProgressDeviceStates.Finished;
                    targetDevice.Result = (int)Bus.AdminConsole.AcCommon.AdminConsoleResultDll.Cnl_Exec___User___;
                    updateState(targetDevice);
                    return;
                }
                if (bDownloadCameraImage == true)
                {
                    // Pict_Process and Result4 are set before any snapshot work starts.
                    targetDevice.Result = (int)Bus.AdminConsole.AcCommon.AdminConsoleResultDll.Pict_Process;
                    updateState(targetDevice);
                    targetDevice.Result4 = true;
                    try
                    {
                        if (targetDevice.DevType == (int)Bus.AdminConsole.AcCommon.SystemAdmin.eSaDeviceKinds.Camera)
                        {
                            // Snapshots go to strPath\Model_IP_vVersion, with no "UX" suffix and
                            // no Settings subfolder. A UX camera's snapshot can therefore land in
                            // a different folder from its settings.
                            string filepath = Path.Combine(strPath, string.Format(null, "{0:s}_{1:s}_v{2:s}", targetDevice.ModelName, targetDevice.IpAddress, targetDevice.Version));
                            if (!Directory.Exists(filepath))
                            {
                                Directory.CreateDirectory(filepath);
                            }
                            try
                            {
                                // BB cameras use CamCtrl. The encryption state is read from that
                                // instance's field after the call and copied to the device.
                                if (Bus.AdminConsole.AcCommon.DeviceInfoBasic.IsModelCameraBB((SystemAdmin.ModelCamera)targetDevice.ModelNo) == true)
                                {
                                    AcCamCtrl.CamCtrl camCtrl = new AcCamCtrl.CamCtrl();
                                    nRetCode = camCtrl.GetSnapshotCameraImage(targetDevice.IpAddress, targetDevice.HttpPort, targetDevice.UserName, targetDevice.Password, filepath, ref doLogoutInfo, targetDevice.Https);
                                    int nEncrptState = camCtrl.m_nEncryptState;
                                    targetDevice.EncryptState = nEncrptState;
                                    int nErrorType8 = nRetCode >> 16;
                                    switch (nErrorType8)
                                    {
                                        case (int)Bus.AdminConsole.AcCommon.AdminConsoleResultDll.Value.Success:
                                        case (int)Bus.AdminConsole.AcCommon.AdminConsoleResultDll.Value.Warning:
                                        case (int)Bus.AdminConsole.AcCommon.AdminConsoleResultDll.Value.Cancel:
                                        case (int)Bus.AdminConsole.AcCommon.AdminConsoleResultDll.Value.Device:
                                        case (int)Bus.AdminConsole.AcCommon.AdminConsoleResultDll.Value.DeviceNow:
                                        case (int)Bus.AdminConsole.AcCommon.AdminConsoleResultDll.Value.DeviceUse:
                                        case (int)Bus.AdminConsole.AcCommon.AdminConsoleResultDll.Value.DeviceSize:
                                        case (int)Bus.AdminConsole.AcCommon.AdminConsoleResultDll.Value.DeviceUnmatch:
                                            break;
                                        default:
                                            // A failing BB snapshot is rewrapped as
                                            // Error_DeviceAccess_Snapshot with the detail taken
                                            // from GetDllErrDetail.
                                            throw new Bus.AdminConsole.AcCommon.AdminConsoleException(MakeDllRetCode((int)Bus.AdminConsole.AcCommon.AdminConsoleResultDll.Error_DeviceAccess_Snapshot, GetDllErrDetail(nRetCode)));
                                    }
                                }
                                else
                                {
                                    // nCurrentState is an out argument, so its starting value is
                                    // discarded. The device receives whatever encryption state the
                                    // call returns.
                                    int nCurrentState = targetDevice.EncryptState;
                                    nRetCode = GetSnapshotCameraImage(targetDevice.IpAddress, targetDevice.HttpPort, targetDevice.UserName, targetDevice.Password, filepath, targetDevice.Https, devType, modelNo, out doLogoutInfo, out nCurrentState);
                                    targetDevice.EncryptState = nCurrentState;
                                    int nErrorType8 = nRetCode >> 16;
                                    switch (nErrorType8)
                                    {
                                        case (int)Bus.AdminConsole.AcCommon.AdminConsoleResultDll.Value.Success:
                                        case (int)Bus.AdminConsole.AcCommon.AdminConsoleResultDll.Value.Warning:
                                        case (int)Bus.AdminConsole.AcCommon.AdminConsoleResultDll.Value.Cancel:
                                        case (int)Bus.AdminConsole.AcCommon.AdminConsoleResultDll.Value.Device:
                                        case (int)Bus.AdminConsole.AcCommon.AdminConsoleResultDll.Value.DeviceNow:
                                        case (int)Bus.AdminConsole.AcCommon.AdminConsoleResultDll.Value.DeviceUse:
                                        case (int)Bus.AdminConsole.AcCommon.AdminConsoleResultDll.Value.DeviceSize:
                                        case (int)Bus.AdminConsole.AcCommon.AdminConsoleResultDll.Value.DeviceUnmatch:
                                            break;
                                        default:
                                            throw new Bus.AdminConsole.AcCommon.AdminConsoleException(nRetCode);
                                    }
                                }

                                nRetCode = (int)Bus.AdminConsole.AcCommon.AdminConsoleResultDll.Success;
                            }
                            catch (Bus.AdminConsole.AcCommon.AdminConsoleException err)
                            {
                                Bus.AdminConsole.AcCommon.SharedInstance.AppLog.Write(Bus.AdminConsole.AcCommon.AppLogCtrl.LogLevel.Error,
                                                targetDevice.ModelName,
                                                Bus.AdminConsole.AcCommon.ConvertIp.ToString(targetDevice.IpAddress.GetAddressBytes()),
                                                "ファイルのダウンロード",
                                                "ThreadLogDownloadSub(ThreadGetSnapshotCameraImage)",
                                                "AdminConsoleException",
                                                err.ToString());
                                nRetCode = err.ErrorCode;
                            }
                            catch (Exception err)
                            {
                                Bus.AdminConsole.AcCommon.SharedInstance.AppLog.Write(Bus.AdminConsole.AcCommon.AppLogCtrl.LogLevel.Error,
                                                targetDevice.ModelName,
                                                Bus.AdminConsole.AcCommon.ConvertIp.ToString(targetDevice.IpAddress.GetAddressBytes()),
                                                "ファイルのダウンロード",
                                                "ThreadLogDownloadSub(ThreadGetSnapshotCameraImage)",
                                                "Exception",
                                                err.ToString());
                                // Unexpected exceptions during the snapshot become
                                // Error_DeviceAccess_Snapshot rather than Error_Unknown.
                                nRetCode = MakeDllRetCode((int)Bus.AdminConsole.AcCommon.AdminConsoleResultDll.Error_DeviceAccess_Snapshot, 0);
                            }
                            finally
                            {
                            }
                        }
                        else
                        {
                            // A non-camera device gets this fixed code, and the category check
                            // below decides whether the run stops.
                            nRetCode = 459213767;
                        }

                    }
                    catch (Exception err)
                    {
                        Bus.AdminConsole.AcCommon.SharedInstance.AppLog.Write(Bus.AdminConsole.AcCommon.AppLogCtrl.LogLevel.Error,
                                        targetDevice.ModelName,
                                        Bus.AdminConsole.AcCommon.ConvertIp.ToString(targetDevice.IpAddress.GetAddressBytes()),
                                        "ファイルのダウンロード",
                                        "ThreadLogDownloadSub(DownloadSnapshotCameraImage)",
                                        "Exception",
                                        err.ToString());
                        nRetCode = (int)Bus.AdminConsole.AcCommon.AdminConsoleResultDll.Error_Unknown;
                    }
                    finally
                    {
                        // The snapshot code is stored in finally, covering both the inner and
                        // outer catch paths.
                        targetDevice.Result = nRetCode;
                    }
                    int nErrorType9 = nRetCode >> 16;
                    switch (nErrorType9)
                    {
                        case (int)Bus.AdminConsole.AcCommon.AdminConsoleResultDll.Value.Success:
                        case (int)Bus.AdminConsole.AcCommon.AdminConsoleResultDll.Value.Warning:
                        case (int)Bus.AdminConsole.AcCommon.AdminConsoleResultDll.Value.Cancel:
                        case (int)Bus.AdminConsole.AcCommon.AdminConsoleResultDll.Value.Device:
                        case (int)Bus.AdminConsole.AcCommon.AdminConsoleResultDll.Value.DeviceNow:
                        case (int)Bus.AdminConsole.AcCommon.AdminConsoleResultDll.Value.DeviceUse:
                        case (int)Bus.AdminConsole.AcCommon.AdminConsoleResultDll.Value.DeviceSize:
                        case (int)Bus.AdminConsole.AcCommon.AdminConsoleResultDll.Value.DeviceUnmatch:
                            break;
                        default:
                            {
                                targetDevice.DeviceState = Bus.AdminConsole.AcCommon.SystemAdmin.eProgressDeviceStates.Finished;
                                updateState(targetDevice);
                                return;
                            }
                    }
                }
                else
                {
                    // A skipped snapshot still sets Success and Result4, but updateState is not
                    // called until a later stage reports.
                    targetDevice.Result = (int)Bus.AdminConsole.AcCommon.AdminConsoleResultDll.Success;
                    targetDevice.Result4 = true;
                }
                // This final cancellation check sits between the snapshot and scene stages.
                if (IsCanceled(ctSource, targetDevice) == true)
                {
                    targetDevice.DeviceState = Bus.AdminConsole.AcCommon.SystemAdmin.eProgressDeviceStates.Finished;
                    targetDevice.Result = (int)Bus.AdminConsole.AcCommon.AdminConsoleResultDll.Cnl_Exec___User___;
                    updateState(targetDevice);
                    return;
                }
                // The statistics switch drives the scene-settings download. Stat_Process and
                // Result5 mark that the stage has been entered.
                if (bDownloadStatistics == true)
                {
                    targetDevice.Result = (int)Bus.AdminConsole.AcCommon.AdminConsoleResultDll.Stat_Process;
                    updateState(targetDevice);
                    targetDevice.Result5 = true;
                    try
                    {
                        if (targetDevice.DevType == (int)Bus.AdminConsole.AcCommon.SystemAdmin.eSaDeviceKinds.Camera)
                        {
                            // Only non-BB cameras whose AI check reports BBEN get scene settings.
                            // Other cameras get a model error.
                            if ((Bus.AdminConsole.AcCommon.DeviceInfoBasic.IsModelCameraBB((SystemAdmin.ModelCamera)targetDevice.ModelNo) == false) &&
                                (Bus.AdminConsole.AcCommon.DeviceInfoBasic.IsModelUniphierS((Bus.AdminConsole.AcCommon.SystemAdmin.ModelCamera)targetDevice.ModelNo) == Bus.AdminConsole.AcCommon.SystemAdmin.eExistAI.BBEN))
                            {
                                DeviceCtrl sceneDev = null;
                                int devTypeScene = (int)Bus.AdminConsole.AcCommon.SystemAdmin.eSaDeviceKinds.Camera;
                                int modelNoScene = 0;
                                // The name and alternate name come from the most recent
                                // doLogoutInfo, so the model is resolved again here instead of
                                // reusing devType and modelNo.
                                if (!Bus.AdminConsole.AcCommon.DeviceInfoBasic.ChangeModelNo(doLogoutInfo.name, doLogoutInfo.altname, ref devTypeScene, ref modelNoScene))
                                {
                                    // The error code depends on what else was requested. If the
                                    // scene stage is the only download,
                                    // Error_Resource_Device_ModelNo is used; if any log, settings
                                    // or snapshot download was requested, Error_Resource_ModelNo
                                    // is used.
                                    if ((bDownloadLog == false) && (bDownloadProperty == false) && (bDownloadCameraImage == false))
                                    {
                                        nRetCode = (int)Bus.AdminConsole.AcCommon.AdminConsoleResultDll.Error_Resource_Device_ModelNo;
                                    }
                                    else
                                    {
                                        nRetCode = (int)Bus.AdminConsole.AcCommon.AdminConsoleResultDll.Error_Resource_ModelNo;
                                    }
                                }
                                else
                                {
                                    // An instance is first requested without a version. Only when
                                    // that fails is the call repeated with the reported version
                                    // and IsMatchOrLater.
                                    nRetCode = CreateInstance((Bus.AdminConsole.AcCommon.SystemAdmin.eSaDeviceKinds)devTypeScene, modelNoScene, ref sceneDev);
                                    int errorType10 = nRetCode >> 16;
                                    switch (errorType10)
                                    {
                                        case (int)Bus.AdminConsole.AcCommon.AdminConsoleResultDll.Value.Success:
                                        case (int)Bus.AdminConsole.AcCommon.AdminConsoleResultDll.Value.Warning:
                                        case (int)Bus.AdminConsole.AcCommon.AdminConsoleResultDll.Value.Cancel:
                                        case (int)Bus.AdminConsole.AcCommon.AdminConsoleResultDll.Value.Device:
                                        case (int)Bus.AdminConsole.AcCommon.AdminConsoleResultDll.Value.DeviceNow:
                                        case (int)Bus.AdminConsole.AcCommon.AdminConsoleResultDll.Value.DeviceUse:
                                        case (int)Bus.AdminConsole.AcCommon.AdminConsoleResultDll.Value.DeviceSize:
                                        case (int)Bus.AdminConsole.AcCommon.AdminConsoleResultDll.Value.DeviceUnmatch:
                                            break;
                                        default:
                                            nRetCode = CreateInstance((Bus.AdminConsole.AcCommon.SystemAdmin.eSaDeviceKinds)devTypeScene, modelNoScene, FindVersion.IsMatchOrLater, doLogoutInfo.ver, ref sceneDev);
                                            break;
                                    }
                                }
                                // bSceneReady opens the download only for an accepted category.
                                // Otherwise the CreateInstance code is left in nRetCode and is
                                // judged by the final check.
                                bool bSceneReady = false;
                                int errorType11 = nRetCode >> 16;
                                switch (errorType11)
                                {
                                    case (int)Bus.AdminConsole.AcCommon.AdminConsoleResultDll.Value.Success:
                                    case (int)Bus.AdminConsole.AcCommon.AdminConsoleResultDll.Value.Warning:
                                    case (int)Bus.AdminConsole.AcCommon.AdminConsoleResultDll.Value.Cancel:
                                    case (int)Bus.AdminConsole.AcCommon.AdminConsoleResultDll.Value.Device:
                                    case (int)Bus.AdminConsole.AcCommon.AdminConsoleResultDll.Value.DeviceNow:
                                    case (int)Bus.AdminConsole.AcCommon.AdminConsoleResultDll.Value.DeviceUse:
                                    case (int)Bus.AdminConsole.AcCommon.AdminConsoleResultDll.Value.DeviceSize:
                                    case (int)Bus.AdminConsole.AcCommon.AdminConsoleResultDll.Value.DeviceUnmatch:
                                        bSceneReady = true;
                                        break;
                                    default:
                                        break;
                                }
                                if (bSceneReady == true)
                                {
                                    // Scene files share the snapshot folder and also ignore the UX
                                    // flag.
                                    string sceneDirName = Path.Combine(strPath, string.Format(null, "{0:s}_{1:s}_v{2:s}", targetDevice.ModelName, targetDevice.IpAddress, targetDevice.Version));
                                    if (!Directory.Exists(sceneDirName))
                                    {
                                        Directory.CreateDirectory(sceneDirName);
                                    }
                                    try
                                    {
                                        string strSceneFile = string.Empty;
                                        // DownloadSceneProperty runs on the instance from
                                        // CreateInstance and replaces doLogoutInfo once more. The
                                        // scene file name it returns is not used here.
                                        nRetCode = sceneDev.DownloadSceneProperty(targetDevice.IpAddress, targetDevice.HttpPort, targetDevice.FtpPort, targetDevice.UserName, targetDevice.Password, sceneDirName, targetDevice.ModelName, ref strSceneFile, ref doLogoutInfo, targetDevice.Https, targetDevice.RecHttpsPort);
                                        targetDevice.SerialNo = doLogoutInfo.serialNo;
                                        int nErrorType12 = nRetCode >> 16;
                                        switch (nErrorType12)
                                        {
                                            case (int)Bus.AdminConsole.AcCommon.AdminConsoleResultDll.Value.Success:
                                            case (int)Bus.AdminConsole.AcCommon.AdminConsoleResultDll.Value.Warning:
                                            case (int)Bus.AdminConsole.AcCommon.AdminConsoleResultDll.Value.Cancel:
                                            case (int)Bus.AdminConsole.AcCommon.AdminConsoleResultDll.Value.Device:
                                            case (int)Bus.AdminConsole.AcCommon.AdminConsoleResultDll.Value.DeviceNow:
                                            case (int)Bus.AdminConsole.AcCommon.AdminConsoleResultDll.Value.DeviceUse:
                                            case (int)Bus.AdminConsole.AcCommon.AdminConsoleResultDll.Value.DeviceSize:
                                            case (int)Bus.AdminConsole.AcCommon.AdminConsoleResultDll.Value.DeviceUnmatch:
                                                break;
                                            default:
                                                throw new Bus.AdminConsole.AcCommon.AdminConsoleException(nRetCode);
                                        }

                                        nRetCode = (int)Bus.AdminConsole.AcCommon.AdminConsoleResultDll.Success;
                                    }
                                    catch (Bus.AdminConsole.AcCommon.AdminConsoleException err)
                                    {
                                        Bus.AdminConsole.AcCommon.SharedInstance.AppLog.Write(Bus.AdminConsole.AcCommon.AppLogCtrl.LogLevel.Error,
                                                        targetDevice.ModelName,
                                                        Bus.AdminConsole.AcCommon.ConvertIp.ToString(targetDevice.IpAddress.GetAddressBytes()),
                                                        "ファイルのダウンロード",
                                                        "ThreadLogDownloadSub(DownloadCameraSceneProperty)",
                                                        "AdminConsoleException",
                                                        err.ToString());
                                        nRetCode = err.ErrorCode;
                                    }
                                    catch (Exception err)
                                    {
                                        Bus.AdminConsole.AcCommon.SharedInstance.AppLog.Write(Bus.AdminConsole.AcCommon.AppLogCtrl.LogLevel.Error,
                                                        targetDevice.ModelName,
                                                        Bus.AdminConsole.AcCommon.ConvertIp.ToString(targetDevice.IpAddress.GetAddressBytes()),
                                                        "ファイルのダウンロード",
                                                        "ThreadLogDownloadSub(DownloadCameraSceneProperty)",
                                                        "Exception",
                                                        err.ToString());
                                        nRetCode = (int)Bus.AdminConsole.AcCommon.AdminConsoleResultDll.Error_Unknown;
                                    }
                                    finally
                                    {
                                    }
                                }
                            }
                            else
                            {
                                // Cameras that fail the BB/BBEN test get the same choice of model
                                // error as a failed name conversion.
                                if ((bDownloadLog == false) && (bDownloadProperty == false) && (bDownloadCameraImage == false))
                                {
                                    nRetCode = (int)Bus.AdminConsole.AcCommon.AdminConsoleResultDll.Error_Resource_Device_ModelNo;
                                }
                                else
                                {
                                    nRetCode = (int)Bus.AdminConsole.AcCommon.AdminConsoleResultDll.Error_Resource_ModelNo;
                                }
                            }
                        }
                        else
                        {
                            // This is the same fixed code as in the snapshot stage, used for
                            // non-camera devices.
                            nRetCode = 459213767;
                        }
                    }
                    catch (Exception err)
                    {
                        Bus.AdminConsole.AcCommon.SharedInstance.AppLog.Write(Bus.AdminConsole.AcCommon.AppLogCtrl.LogLevel.Error,
                                        targetDevice.ModelName,
                                        Bus.AdminConsole.AcCommon.ConvertIp.ToString(targetDevice.IpAddress.GetAddressBytes()),
                                        "ファイルのダウンロード",
                                        "ThreadLogDownloadSub(DownloadCameraSceneProperty)",
                                        "Exception",
                                        err.ToString());
                        nRetCode = (int)Bus.AdminConsole.AcCommon.AdminConsoleResultDll.Error_Unknown;
                    }
                    finally
                    {
                        // The scene code is stored in finally before the category check reads it.
                        targetDevice.Result = nRetCode;
                    }
                    int nErrorType10 = nRetCode >> 16;
                    switch (nErrorType10)
                    {
                        case (int)Bus.AdminConsole.AcCommon.AdminConsoleResultDll.Value.Success:
                        case (int)Bus.AdminConsole.AcCommon.AdminConsoleResultDll.Value.Warning:
                        case (int)Bus.AdminConsole.AcCommon.AdminConsoleResultDll.Value.Cancel:
                        case (int)Bus.AdminConsole.AcCommon.AdminConsoleResultDll.Value.Device:
                        case (int)Bus.AdminConsole.AcCommon.AdminConsoleResultDll.Value.DeviceNow:
                        case (int)Bus.AdminConsole.AcCommon.AdminConsoleResultDll.Value.DeviceUse:
                        case (int)Bus.AdminConsole.AcCommon.AdminConsoleResultDll.Value.DeviceSize:
                        case (int)Bus.AdminConsole.AcCommon.AdminConsoleResultDll.Value.DeviceUnmatch:
                            //成功
                            break;
                        default:
                            {
                                targetDevice.DeviceState = Bus.AdminConsole.AcCommon.SystemAdmin.eProgressDeviceStates.Finished;
                                updateState(targetDevice);
                                return;
                            }
                    }
                }
                else
                {
                    // A skipped scene stage is Success with Result5 set. Finished is then reported
                    // by the lines below.
                    targetDevice.Result = (int)Bus.AdminConsole.AcCommon.AdminConsoleResultDll.Success;
                    targetDevice.Result5 = true;
                }
                // This is the only place where a camera that completes every stage is reported as
                // Finished. Result keeps the last stage's code.
                targetDevice.DeviceState = Bus.AdminConsole.AcCommon.SystemAdmin.eProgressDeviceStates.Finished;
                updateState(targetDevice);
            }
            else
            {
                // Recorders and model 145 are forced to Success here, replacing any warning
                // category left by the settings stage.
                targetDevice.Result = (int)Bus.AdminConsole.AcCommon.AdminConsoleResultDll.Success;
                targetDevice.DeviceState = Bus.AdminConsole.AcCommon.SystemAdmin.eProgressDeviceStates.Finished;
                updateState(targetDevice);
            }
            return;
        }
    }
}
