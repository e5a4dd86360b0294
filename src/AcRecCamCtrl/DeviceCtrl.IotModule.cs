/*
 * Runs one IoT extension-module operation against a single camera on a worker thread and reports
 * every step through a callback. The thread method checks the camera can be pinged and is not
 * cancelled, reads its info, confirms the model matches and is supported, and checks the stored
 * IoT ID. It then dispatches on the operation type to one of the static helpers: set container
 * mode, install, version-up, uninstall, specific setting or registration key. After a successful
 * set, install or uninstall it refreshes the stored edge-container and application state. Every
 * helper returns a packed result code, and the caller accepts it only if its upper 16 bits are in
 * one fixed list of main codes.
 */
using System;
using System.Data.OleDb;
using System.IO;
using System.Net.NetworkInformation;
using Lorvolin.Bus.AdminConsole.AcCamCtrl;
using Lorvolin.Bus.AdminConsole.AcCommon;
using static Lorvolin.Bus.AdminConsole.AcCommon.SystemAdmin;
using Lorvolin.Bus.AdminConsole.AcForms;
using Lorvolin.Bus.AdminConsole.AcProtocol;
using Lorvolin.Bus.AdminConsole.AcSettingCtrl;

namespace Lorvolin.Bus.AdminConsole.AcRecCamCtrl
{
    public partial class DeviceCtrl
    {
        //-----------------------------------------------------
        public static void ThreadSetIotDataCgiSend(object threadParm)
        {
            const bool _true = true;
            const string PROC_NAME = "ThreadSetIotDataCgiSend";
            string procName = null;

            // Power ONスレッドパラメータブロック取り出し
            object[] _params = (object[])threadParm;
            // threadParm must be an object[] whose slots 0, 1, 2, 5 and 8 hold the device info,
            // the settings data, the progress callback, the cancellation source and the operation
            // type; slot 4 is read only for installs. These casts sit outside any try, so a wrong
            // type in a slot throws InvalidCastException before any callback is made.
            TargetDeviceInfo devInfo = (TargetDeviceInfo)_params[0];
            DevSettingData camera = (DevSettingData)_params[1];
            DelegateCallbackChangedExecuteState callbackMethod = (DelegateCallbackChangedExecuteState)_params[2];
            System.Threading.CancellationTokenSource cancel = (System.Threading.CancellationTokenSource)_params[5];
            eThreadCamIotSetType type = (eThreadCamIotSetType)_params[8];

            procName = "IOT設定機能";

            // The sequence runs only if the caller left Result at RESULT_NORMAL_END; any other
            // value is sent back unchanged, with the state set to stop.
            if (AppConst.RESULT_NORMAL_END != devInfo.Result)
            {
                // スレッド実行エラー
                devInfo.DeviceState = eProgressDeviceStates.Finished;
                callbackMethod(devInfo);
                return;
            }
            // Each callback call reports the current DeviceState and Result of the same devInfo
            // object, so Result is set before each call to show which step is running.
            devInfo.DeviceState = eProgressDeviceStates.Processing;
            devInfo.Result = AppConst.RESULT_NORMAL_END;
            callbackMethod(devInfo);

            // The ping step is optional and controlled by the static m_ChkBoxPing flag; when it is
            // off, the sequence goes straight to the cancellation check.
            if (m_ChkBoxPing == _true)
            {
                devInfo.Result = AppConst.PROGRESS_PING_TRY;
                callbackMethod(devInfo);

                // One PingControl is created on first use and then reused by every later call of
                // this thread method.
                if (null == s_DevCtrl)
                {
                    s_DevCtrl = new PingControl();
                }

                s_DevCtrl.PingDevices(devInfo);

                // A failed ping also sets ExistPingErr, so the caller can tell a ping failure
                // apart from other stops.
                if (false == PingControl.IsSuccess(devInfo.Result))
                {
                    // スレッド実行エラー
                    devInfo.DeviceState = eProgressDeviceStates.Finished;
                    devInfo.ExistPingErr = true;
                    callbackMethod(devInfo);
                    return;
                }
            }
            // Cancellation is checked only here in this method; once the camera info request
            // starts, the sequence no longer looks at cancel.
            if (_true == IsCanceled(cancel, devInfo))
            {
                devInfo.DeviceState = eProgressDeviceStates.Finished;
                devInfo.Result = AppConst.RESULT_ERROR_CANCELED;
                callbackMethod(devInfo);
                return;
            }

            //-------------------------------------------
            // GET /cgi-bin/getinfo によりカメラ情報を取得し
            // DeviceInfoを初期化
            //-------------------------------------------
            devInfo.Result = AppConst.PROGRESS_GETINFO_TRY;
            callbackMethod(devInfo);
            StGetInfo stGetInfo = null;
            int devType = -1;
            int mdlNo = -1;
            // GetInfo returns a packed result code and fills stGetInfo by reference; stGetInfo may
            // still be null even when the main code is accepted.
            devInfo.Result = GetInfo(devInfo, ref stGetInfo);

            int iMainResult;
            // The main code sits in the upper 16 bits. For example, a result of (200 << 16) | 5 =
            // 13107205 gives 13107205 >> 16 = 200, which is in the accepted list.
            iMainResult = devInfo.Result >> 16;

            // The same list of accepted main codes is repeated in the later checks and in the
            // helpers, so a change to it must be made in every copy.
            if (5000 == iMainResult || 200 == iMainResult || 3000 == iMainResult || 13000 == iMainResult
                || 18000 == iMainResult
                || 19000 == iMainResult
                || 25000 == iMainResult
                || 28000 == iMainResult)
            {
                // When stGetInfo is null, the model comparison is skipped, mdlNo stays -1, and the
                // supported-model check below decides using that value.
                if (null != stGetInfo) // NULL以外のときはName取得ok
                {
                    bool _IsExistModel = _true;

                    // ChangeModelNo maps the reported name and alternate name to a device type and
                    // model number; if it finds no match, the sequence stops as an unknown model.
                    if (false == DeviceInfoBasic.ChangeModelNo(stGetInfo.name, stGetInfo.altname,
                            ref devType, ref mdlNo))
                    {
                        devInfo.DeviceState = eProgressDeviceStates.Finished;
                        devInfo.Result = AppConst.RESULT_ERROR_NOT_EXIST_MODEL;
                        callbackMethod(devInfo);
                        return;
                    }

                    // A second lookup uses the stored ModelName plus the suffix the camera
                    // reports. Its subMdlNoWithRemoteKeyword gives a second model number that also
                    // counts as a match.
                    string altNameWithRemoteKeyword = devInfo.ModelName + stGetInfo.suffix;
                    int subMdlNo = -1;
                    int subMdlNoWithRemoteKeyword = -1;

                    DeviceInfoBasic.ChangeModelNo(altNameWithRemoteKeyword, ref subMdlNo, ref subMdlNoWithRemoteKeyword);
                    // The stored device matches only if the type is equal and the model number
                    // equals either the stored ModelNo or the suffixed lookup. For example, stored
                    // ModelNo 7, reported 9 and suffixed lookup 9 still counts as a match.
                    if ((devInfo.DevType != devType) ||
                        (((devInfo.ModelNo != mdlNo) && (subMdlNoWithRemoteKeyword != mdlNo))))
                    {
                        _IsExistModel = false;
                    }
                    // devInfo is overwritten with the camera's reported values even when the model
                    // does not match, so the stop callback below carries what the camera actually
                    // reported.
                    devInfo.DevType = devType;
                    devInfo.ModelNo = mdlNo;

                    devInfo.Version = stGetInfo.ver;

                    devInfo.ModelName = stGetInfo.name;
                    devInfo.AltName = stGetInfo.altname;
                    devInfo.MacAddr = ConvertMAC.ToByteArry(stGetInfo.mac);
                    devInfo.SerialNo = stGetInfo.serialNo;
                    devInfo.Suffix = stGetInfo.suffix;
                    devInfo.CertExpiratDate = stGetInfo.certExpiratDate;

                    devInfo.Firmware = stGetInfo.firmware;
                    devInfo.IsDbRegCamera = stGetInfo.isDbRegCamera;
                    devInfo.IsSaveLoadFlag = stGetInfo.isSaveLoadFlag;

                    if (true == _IsExistModel)
                    {
                        callbackMethod(devInfo);
                    }
                    else
                    {
                        // 見つからない機種はシーケンス終了
                        devInfo.DeviceState = eProgressDeviceStates.Finished;
                        // This literal result code marks a model mismatch and is kept separate
                        // from RESULT_ERROR_NOT_EXIST_MODEL, which is used for unmapped or
                        // unsupported models.
                        devInfo.Result = 1837306767;
                        callbackMethod(devInfo);
                        return;
                    }
                }

                //-------------------------------------------------
                // 対象機種チェック
                //-------------------------------------------------
                if (false == DeviceInfoBasic.IsModelKMS((ModelCamera)mdlNo)) //SetIOT対象外機種
                {
                    // 見つからない機種はシーケンス終了
                    devInfo.DeviceState = eProgressDeviceStates.Finished;
                    // A model rejected by IsModelKMS stops here without any IoT HTTP request and
                    // with exactly one callback.
                    devInfo.Result = AppConst.RESULT_ERROR_NOT_EXIST_MODEL;
                    callbackMethod(devInfo);
                }
                else
                {
                    // The finally block always sets the stop state and calls back. Paths inside
                    // the try that already made a callback, such as the IoT ID mismatch, therefore
                    // report twice.
                    try
                    {
                        object iotId = new object();
                        // The IoT ID stored in the settings data is read as object and cast to
                        // string. An exception from the cast or from anything else in the try ends
                        // up in the general catch.
                        camera.GetItemValue(DevSettingData.DeviceProperty.IotId, ref iotId);

                        string strIotId = (string)iotId;
                        // The IoT ID check fails only when both MprId and the stored ID are
                        // non-empty and differ; if either is empty, the check is skipped.
                        if (false == string.IsNullOrEmpty(devInfo.MprId) &&
                            false == string.IsNullOrEmpty(strIotId) &&
                            0 != devInfo.MprId.CompareTo(strIotId))
                        {
                            // IOTID比較(CSVファイルのIOTID)
                            // スレッド実行エラー
                            devInfo.DeviceState = eProgressDeviceStates.Finished;
                            devInfo.Result = AppConst.RESULT_ERROR_MPRID_MMISMATCH;
                            callbackMethod(devInfo);

                            string ipAddress = "";
                            SharedInstance.AppLog.Write(AppLogCtrl.LogLevel.Error, devInfo.ModelName, ConvertIp.ToString(devInfo.IpAddress.GetAddressBytes()),
                                procName,
                                PROC_NAME,
                                "MPRIDが不一致",
                                ipAddress,
                                ipAddress);
                            return;
                        }

                        // camCtrl carries the port and admin credentials. It is passed where
                        // IotModuleUseSet expects a DeviceCtrl, and its GetKeywordString is later
                        // handed to the settings data.
                        CamCtrl camCtrl = new CamCtrl();
                        camCtrl.m_nHttpPortNo = devInfo.HttpPort;
                        camCtrl.m_strAdminUserName = devInfo.UserName;
                        camCtrl.m_strAdminPassword = devInfo.Password;

                        // IoTModuleのセット(拡張モジュール管理画面 別画面対応仕様_20221129.docx)
                        int httpResult2 = -1;
                        // If type matches none of the branches, httpResult2 stays -1. Then -1 >>
                        // 16 is -1, which is not accepted, so the thread returns and the finally
                        // block reports Result -1.
                        if (type == eThreadCamIotSetType.ExtModuleSet)
                        {
                            httpResult2 = IotModuleUseSet(camCtrl, camera, devInfo);
                        }

                        // IoTModuleのインストール(拡張モジュール管理画面 別画面対応仕様_20221129.docx)
                        else if (type == eThreadCamIotSetType.ExtModuleInstall)
                        {
                            // If slot 4 is null, no install is attempted and the -1 result path
                            // applies. A value of true performs a fresh install with isUpdate
                            // false. False runs the stop, install and start version-up sequence.
                            object unInstall = _params[4];
                            if (null != unInstall)
                            {
                                devInfo.Result = AppConst.PROGRESS_EXTMODULE_INSTALL_TRY;
                                callbackMethod(devInfo);
                                bool bUnInstall = Convert.ToBoolean(unInstall);

                                if (true == bUnInstall)
                                {
                                    httpResult2 = IotModuleInstall(camera, devInfo, false);
                                }
                                else
                                {
                                    httpResult2 = IotModuleVersionUp(camera, devInfo);
                                }
                            }
                        }
                        // IoTModuleのアンインストール(拡張モジュール管理画面 別画面対応仕様_20221129.docx)
                        else if (type == eThreadCamIotSetType.ExtModuleUninstall)
                        {
                            devInfo.Result = AppConst.PROGRESS_EXTMODULE_UNINSTALL_TRY;
                            callbackMethod(devInfo);

                            httpResult2 = IotModuleUnInstall(camera, devInfo);
                        }

                        // IoTModuleの個別設定(拡張モジュール管理画面 別画面対応仕様_20221129.docx)
                        else if (type == eThreadCamIotSetType.ExtModuleSpecificSetting)
                        {
                            httpResult2 = IotModuleSpecificSetting(camera, devInfo);
                        }

                        // IoTModuleの登録キー入力(拡張モジュール管理画面 別画面対応仕様_20221129.docx)
                        else if (type == eThreadCamIotSetType.ExtModuleKeyEntry)
                        {
                            // The registration-key step receives the callback as well as the
                            // device and settings, unlike the other helpers.
                            httpResult2 = IotSetRegistrationKey(devInfo, camera, callbackMethod);
                        }

                        // The helper's code becomes the final Result. If its main code is not
                        // accepted, the thread returns and the finally block reports that code
                        // with the stop state.
                        devInfo.Result = httpResult2;
                        int iMainResult2 = devInfo.Result >> 16;

                        if (5000 != iMainResult2 &&
                            200 != iMainResult2 &&
                            3000 != iMainResult2 &&
                            13000 != iMainResult2 &&
                            18000 != iMainResult2 &&
                            19000 != iMainResult2 &&
                            25000 != iMainResult2 &&
                            28000 != iMainResult2)
                        {
                            // スレッド実行エラー
                            return;
                        }

                        // IoTModuleのセット成功時
                        if (type == eThreadCamIotSetType.ExtModuleSet
                            || type == eThreadCamIotSetType.ExtModuleInstall
                            || type == eThreadCamIotSetType.ExtModuleUninstall)
                        {
                            // The settings data gets camCtrl's keyword lookup as a delegate and
                            // uses it to refresh whether edge containers are supported, before the
                            // branch below reads that flag.
                            System.Func<string, string, string> method3 = camCtrl.GetKeywordString;
                            camera.UpdateIsSupportEdgeContainer(method3);

                            // IOTモジュールの設定一覧(モデル、バージョン)取得.
                            string iotName = string.Empty;
                            string iotStatus = string.Empty;
                            // With edge-container support, the application info, extension name,
                            // extension status, application list and registration keys are re-read
                            // from the camera. Without it, the stored IoT state is reset instead.
                            if (true == camera.IsSupportEdgeContainerEqualsOn())
                            {
                                // インストール済みアプリケーション
                                GetIotAppInfo(camera, devInfo);

                                // Extensionモジュール名
                                GetIotExtName(devInfo.IpAddress,
                                    devInfo.HttpPort, devInfo.UserName, devInfo.Password,
                                    ref iotName, devInfo.Https);

                                // IOT状態取得
                                GetIotExtStatus(devInfo.IpAddress,
                                    devInfo.HttpPort, devInfo.UserName, devInfo.Password,
                                    ref iotStatus, devInfo.Https);

                                // IOTアプリケーション一覧取得
                                GetIotApplicationList(camera, devInfo);

                                // 登録キーリストの取得(IoTModuleのインストール等成功後に実施)
                                IotGetRegistrationKeyList(devInfo, ref camera);
                            }
                            else
                            {
                                // クラウドアプリケーション初期化
                                object objCloudApp = new object();
                                // The stored IotAppInfo value is cast to an ExtensionAppInfo
                                // array. Each entry keeps its identity but loses its install ID,
                                // key state and registration key before the array is written back.
                                camera.GetItemValue(DevSettingData.DeviceProperty.StationIotExtSetting,
                                    ref objCloudApp);

                                ExtensionAppInfo[] cloudApp = (ExtensionAppInfo[])objCloudApp;

                                foreach (ExtensionAppInfo app in cloudApp)
                                {
                                    app.InstallId = "";
                                    app.RegKeyState = 0;
                                    app.RegistrationKey = "";
                                }
                                camera.SetItemValue(DevSettingData.DeviceProperty.StationIotExtSetting,
                                    cloudApp);

                                // IotId
                                camera.SetItemValue(DevSettingData.DeviceProperty.IotId,
                                    String.Empty);

                                // iotSlotTotal
                                camera.SetItemValue(DevSettingData.DeviceProperty.IotSlotTotal,
                                    Int32.MaxValue);

                                // iotSlotCurrent
                                camera.SetItemValue(DevSettingData.DeviceProperty.IotSlotCurrent,
                                    Int32.MaxValue);

                                // iotVersion
                                camera.SetItemValue(DevSettingData.DeviceProperty.IotVersion,
                                    String.Empty);
                            }

                            // In the non-supporting branch, iotName and iotStatus are still empty
                            // strings, so the edge-container state is updated with empty values.
                            camera.UpdateEdgeContainer(iotName, iotStatus);
                        }

                    }
                    catch (AdminConsoleException e)
                    {
                        // HTTP実施例外
                        string logModelName = String.Empty;
                        string logIpaddress = String.Empty;
                        if (null != devInfo)
                        {
                            // The exception's ErrorCode becomes the reported Result, so callers
                            // see the code raised inside the HTTP helpers instead of a generic
                            // one.
                            devInfo.Result = e.ErrorCode;
                            logModelName = devInfo.ModelName;
                            logIpaddress = ConvertIp.ToString(devInfo.IpAddress.GetAddressBytes());
                        }

                        // Only this catch sets the static m_bOnDownUploadError flag; the general
                        // catch below leaves it unchanged.
                        m_bOnDownUploadError = true;
                        SharedInstance.AppLog.Write(AppLogCtrl.LogLevel.Error, logModelName, logIpaddress,
                            procName,
                            PROC_NAME,
                            "AdminConsoleException", e.ToString(), "");
                    }
                    catch (Exception e)
                    {
                        // HTTP実施例外(AdminConsoleException以外の想定外例外条件)
                        string logModelName = String.Empty;
                        string logIpaddress = String.Empty;
                        if (null != devInfo)
                        {
                            // Any other exception is reported as RESULT_ERROR_UNKOWN_LAN_PORT,
                            // with the full exception text written to the error log.
                            devInfo.Result = AppConst.RESULT_ERROR_UNKOWN_LAN_PORT;
                            logModelName = devInfo.ModelName;
                            logIpaddress = ConvertIp.ToString(devInfo.IpAddress.GetAddressBytes());
                        }

                        SharedInstance.AppLog.Write(AppLogCtrl.LogLevel.Error, logModelName, logIpaddress,
                            procName,
                            PROC_NAME,
                            "Exception", e.ToString(), "");
                    }
                    finally
                    {
                        // スレッド実行終了
                        if (null != devInfo)
                        {
                            // This is the single final callback for every path that entered the
                            // try, including early returns and both catches.
                            devInfo.DeviceState = eProgressDeviceStates.Finished;
                            if (null != callbackMethod)
                            {
                                callbackMethod(devInfo);
                            }
                        }
                    }
                }
            }
            else
            {
                // カメラ情報取得失敗
                int statusCode = devInfo.Result & AppConst.FILTER_VALUE;
                // The low part of the failed result, isolated by FILTER_VALUE, picks the code:
                // unauthorized and 403 each map to a fixed literal code.
                if (HttpConst.UnAutorized == statusCode)
                {
                    devInfo.Result = 1837302161;
                    devInfo.DeviceState = eProgressDeviceStates.Finished;
                    callbackMethod(devInfo);
                }
                else if (403 == statusCode)
                {
                    devInfo.Result = 1837302163;
                    devInfo.DeviceState = eProgressDeviceStates.Finished;
                    callbackMethod(devInfo);
                }
                else
                {
                    // Any other status is OR-ed into a fixed literal code, so the reported Result
                    // still contains the original status bits.
                    devInfo.Result = statusCode | 1837301760;
                    devInfo.DeviceState = eProgressDeviceStates.Finished;
                    // For these two statuses, the certificate expiry date from the info response
                    // is copied into devInfo before the stop is reported.
                    if (28057 == statusCode || 28058 == statusCode)
                    {
                        devInfo.CertExpiratDate = stGetInfo.certExpiratDate;
                    }
                    callbackMethod(devInfo);
                }
            }
        }

        /// <summary>
        /// IotModuleのセット
        /// </summary>
        /// <param name="devCtrl">カメラオブジェクト</param>
        /// <param name="camera">デバイス設定データ(全体)</param>
        /// <param name="devInfo">対象デバイス情報</param>
        public static int IotModuleUseSet(DeviceCtrl devCtrl, DevSettingData camera, TargetDeviceInfo devInfo)
        {
            const bool _true = true;
            // HTTP_GET通信処理////////////////////////////////////////////////////////
            int result;
            // Sets the extension-container mode with one GET to the setdata CGI, then reloads the
            // full settings into camera through RefreshSetdata. Either failure is mapped to a
            // setting-mode error code instead of being passed through.
            ProtocolHttp protocolHttp;
            // Httpクラスインスタンス化
            protocolHttp = CreateHttpCtrl(devInfo.IpAddress, devInfo.HttpPort, devInfo.UserName, devInfo.Password, devInfo.Https);
            // With HTTPS, the host address is also set as the dotted IP string taken from the
            // address bytes.
            if (devInfo.Https == _true)
            {
                protocolHttp.HostAddressHttps = ConvertIp.ToString(devInfo.IpAddress.GetAddressBytes());
            }
            protocolHttp.TimeoutSend = AppConst.TM_WEBRESPONCE;
            protocolHttp.TimeoutRecv = AppConst.TM_WEBRESPONCE;
            // Retries are turned off, so one failed request or timeout ends the step at once.
            protocolHttp.RetryCnt = 0;
            protocolHttp.RetryInterval = 0;

            int httpStatus = -1;
            string postResponse = null;
            // For example, IotExtContainerMode 1 produces "/cgi-bin/setdata?EXT_CONTAINER_MODE=1".
            string url = string.Format("/cgi-bin/setdata?EXT_CONTAINER_MODE={0}", devInfo.IotExtContainerMode);
            result = protocolHttp.HttpGet(url, out httpStatus, out postResponse, devInfo.Https);

            // HTTP異常終了時//////////////////////////////////////////////////////
            if (false == protocolHttp.IsSuccess(result))
            {
                // Unauthorized maps to the UNAUTHORIZED code; every other failure status maps to
                // the STONEOS_ERR code.
                int statusCode = result & AppConst.FILTER_VALUE;
                int retErrCode;
                if (HttpConst.UnAutorized != statusCode)
                {
                    retErrCode = AppConst.RESULT_ERROR_IOT_SETTING_MODE_NG_STONEOS_ERR;
                }
                else
                {
                    retErrCode = AppConst.RESULT_ERROR_IOT_SETTING_MODE_NG_UNAUTHORIZED;
                }
                return retErrCode;
            }
            //////////////////////////////////////////////////////////////////////

            // 設定ファイル一式取得(GetData CGI)///////////////////////////////////
            result = devCtrl.RefreshSetdata(devInfo.IpAddress, camera, devInfo.Https);

            // Whatever RefreshSetdata returns is not passed on: an unaccepted main code becomes
            // STONEOS_ERR, and an accepted one becomes RESULT_NORMAL_END.
            int iMainResult2 = result >> 16;
            if (5000 != iMainResult2 &&
                200 != iMainResult2 &&
                3000 != iMainResult2 &&
                13000 != iMainResult2 &&
                18000 != iMainResult2 &&
                19000 != iMainResult2 &&
                25000 != iMainResult2 &&
                28000 != iMainResult2)
            {
                return AppConst.RESULT_ERROR_IOT_SETTING_MODE_NG_STONEOS_ERR;
            }

            return AppConst.RESULT_NORMAL_END;
        }
        /// <summary>
        /// IoTModuleのインストール/バージョンアップ
        /// </summary>
        public static int IotModuleInstall(DevSettingData camera, TargetDeviceInfo devInfo, bool isUpdate)
        {
            //HTTP_POST通信処理////////////////////////////////////////////////////
            int result;
            // Posts the module file at FirmwarePath1 to the camera. isUpdate is false for a fresh
            // install and true when called from the version-up sequence. Timeout, retry and HTTPS
            // host settings stay as CreateHttpCtrl leaves them.
            ProtocolHttp protocolHttp;
            int retErrCode;

            int httpStatus = -1;
            string postResponse = null;

            MemoryStream contents1;
            contents1 = new MemoryStream();
            //Header1
            string filePath1;
            // Install/Versionup時にファイルをチェック
            filePath1 = devInfo.FirmwarePath1;
            //カメラ情報の初期化
            DeviceCtrl devCtrlObj = new DeviceCtrl();
            try
            {
                // A missing file returns the same literal failure code as a failed post, without
                // contacting the camera.
                if (false == File.Exists(filePath1))
                {
                    return 1837329831;
                }
                // Httpクラスインスタンス化
                protocolHttp = CreateHttpCtrl(devInfo.IpAddress, devInfo.HttpPort, devInfo.UserName, devInfo.Password, devInfo.Https);

                // HTTP_POST実施
                httpStatus = -1;
                postResponse = String.Empty;
                // The file path, the isUpdate flag and the HTTPS choice are all handed to
                // HttpPostIotInstall along with the CADAM CGI command.
                result = protocolHttp.HttpPostIotInstall(HttpConst.CmdCgiCadam, filePath1,
                    isUpdate, devInfo.Https, out httpStatus, out postResponse);

                // HTTP戻り値
                if (false == protocolHttp.IsSuccess(result))
                {
                    // Only unauthorized gets its own code; every other failure status returns the
                    // generic install failure code.
                    int statusCode = result & AppConst.FILTER_VALUE;
                    switch (statusCode)
                    {
                        case HttpConst.UnAutorized: //認証エラー
                            retErrCode = AppConst.RESULT_ERROR_IOT_SETTING_MODE_NG_UNAUTHORIZED;
                            break;
                        default:
                            retErrCode = 1837329831;
                            break;
                    }
                    return retErrCode;
                }
            }
            finally
            {
                // The memory stream is closed on every exit, including the missing-file return.
                contents1.Close();
            }
            return AppConst.RESULT_NORMAL_END;
        }
        /// <summary>
        /// IotModuleのアンインストール
        /// </summary>
        /// <param name="camera">デバイス設定データ(全体)</param>
        /// <param name="devInfo">対象デバイス情報</param>
        public static int IotModuleUnInstall(DevSettingData camera, TargetDeviceInfo devInfo)
        {
            const bool _true = true;
            //HTTP_POST通信処理////////////////////////////////////////////////////
            int result;
            // Uninstalls the module in two ordered GETs: stop the component, then uninstall it
            // with the delete-on suffix appended. If the stop fails, the uninstall request is
            // never sent.
            ProtocolHttp protocolHttp;

            int httpStatus = -1;
            string postResponse = null;

            // Httpクラスインスタンス化
            protocolHttp = CreateHttpCtrl(devInfo.IpAddress, devInfo.HttpPort, devInfo.UserName, devInfo.Password, devInfo.Https);
            if (devInfo.Https == _true)
            {
                protocolHttp.HostAddressHttps = ConvertIp.ToString(devInfo.IpAddress.GetAddressBytes());
            }
            protocolHttp.TimeoutSend = AppConst.TM_WEBRESPONCE;
            protocolHttp.TimeoutRecv = AppConst.TM_WEBRESPONCE;
            protocolHttp.RetryCnt = 0;
            protocolHttp.RetryInterval = 0;

            // HTTP_POST実施
            //カメラのモジュールを停止
            DeviceCtrl devCtrlObj = new DeviceCtrl();

            httpStatus = -1;
            postResponse = null;
            result = protocolHttp.HttpGet(HttpConst.IotCadamMethodStopIotComponent,
                out httpStatus, out postResponse, devInfo.Https);

            // Both steps map failures the same way, unauthorized or one literal code, so the
            // returned code does not show which step failed.
            if (false == protocolHttp.IsSuccess(result))
            {
                int statusCode = result & AppConst.FILTER_VALUE;
                switch (statusCode)
                {
                    case HttpConst.UnAutorized: //認証エラー
                        return AppConst.RESULT_ERROR_IOT_SETTING_MODE_NG_UNAUTHORIZED;
                    default:
                        return 1837329832;
                }
            }

            //カメラからモジュールをアンインストール
            result = protocolHttp.HttpGet(
                HttpConst.IotCadamMethodUninstallIotComponent + HttpConst.IotCadamMethodUninstallIotComponentDeleteOn,
                out httpStatus, out postResponse, devInfo.Https);

            if (false == protocolHttp.IsSuccess(result))
            {
                int statusCode = result & AppConst.FILTER_VALUE;
                switch (statusCode)
                {
                    case HttpConst.UnAutorized: //認証エラー
                        return AppConst.RESULT_ERROR_IOT_SETTING_MODE_NG_UNAUTHORIZED;
                    default:
                        return 1837329832;
                }
            }
            return AppConst.RESULT_NORMAL_END;
        }

        /// <summary>
        /// IoTModuleのバージョンアップ
        /// </summary>
        /// <param name="camera">デバイス設定データ(全体)</param>
        /// <param name="devInfo">対象デバイス情報</param>
        public static int IotModuleVersionUp(DevSettingData camera, TargetDeviceInfo devInfo)
        {
            const bool _true = true;
            // The key includes the quotes and colon, so it matches only when the value follows
            // directly with no space, as in "faultCode":21.
            const string FAULT_CODE_KEY = "\"faultCode\":";
            int httpResult;
            int httpResult2;
            // Performs a version-up as stop, install with isUpdate true, then start. A failure at
            // any step ends the sequence without running the later steps.
            ProtocolHttp protocolHttp;

            int httpStatus = -1;
            string postResponse = null;
            int retErrCode;
            string post;
            //モジュール更新のためのカメラからモジュール停止
            //Httpクラスインスタンス化
            protocolHttp = CreateHttpCtrl(devInfo.IpAddress, devInfo.HttpPort, devInfo.UserName, devInfo.Password, devInfo.Https);
            if (devInfo.Https == _true)
            {
                protocolHttp.HostAddressHttps = ConvertIp.ToString(devInfo.IpAddress.GetAddressBytes());
            }
            protocolHttp.TimeoutSend = AppConst.TM_WEBRESPONCE;
            protocolHttp.TimeoutRecv = AppConst.TM_WEBRESPONCE;
            protocolHttp.RetryCnt = 0;
            protocolHttp.RetryInterval = 0;

            DeviceCtrl devCtrlObj = new DeviceCtrl();

            // HTTP_POST実施////////////////////////////////////////////////////  
            // バージョンアップ時はモジュール停止
            httpResult = protocolHttp.HttpGet(
                 HttpConst.IotCadamMethodStopIotComponent,
                out httpStatus, out postResponse, devInfo.Https);
            // A failed stop returns the same literal code as a failed install, or UNAUTHORIZED on
            // an authorization error.
            if (false == protocolHttp.IsSuccess(httpResult))
            {
                int statusCode = httpResult & AppConst.FILTER_VALUE;
                switch (statusCode)
                {
                    case HttpConst.UnAutorized: //認証エラー
                        return AppConst.RESULT_ERROR_IOT_SETTING_MODE_NG_UNAUTHORIZED;
                    default:
                        return 1837329831;
                }
            }

            // モジュールをインストール////////////////////////////////////
            httpResult2 = IotModuleInstall(camera, devInfo, isUpdate: _true);
            
            // Unlike the other steps, an install result with an unaccepted main code is returned
            // unchanged, so the caller sees the install's own code.
            int iMainResult2 = httpResult2 >> 16;

            if (5000 != iMainResult2 &&
                200 != iMainResult2 &&
                3000 != iMainResult2 &&
                13000 != iMainResult2 &&
                18000 != iMainResult2 &&
                19000 != iMainResult2 &&
                25000 != iMainResult2 &&
                28000 != iMainResult2)
            {
                return httpResult2;
            }

            //モジュールを起動
            httpResult = protocolHttp.HttpGet(
                HttpConst.IotCadamMethodStartIotComponent,
                out httpStatus, out postResponse, devInfo.Https);

            if (false == protocolHttp.IsSuccess(httpResult))
            {
                int statusCode = httpResult & AppConst.FILTER_VALUE;
                post = protocolHttp.ErrResponce;
                // The two characters after the key are taken as the fault code. For example, an
                // error body {"faultCode":21} yields "21". If the key is missing or fewer than two
                // characters follow, post keeps the whole error body.
                int faultCodeIndex = (null == post) ? -1 : post.IndexOf(FAULT_CODE_KEY);
                if (0 <= faultCodeIndex && post.Length >= faultCodeIndex + FAULT_CODE_KEY.Length + 2)
                {
                    post = post.Substring(faultCodeIndex + FAULT_CODE_KEY.Length, 2);
                }
                switch (statusCode)
                {
                    case HttpConst.UnAutorized: //認証エラー
                        retErrCode = AppConst.RESULT_ERROR_IOT_SETTING_MODE_NG_UNAUTHORIZED;
                        break;

                    case HttpConst.Conflict: //モジュール起動中以外を検出して停止を要求しようとした場合 / サブネットの情報を取得できなかった場合
                        // A Conflict status whose fault code is "21" is treated as a successful
                        // start, so the version-up still reports RESULT_NORMAL_END.
                        if (post == "21")
                        {
                            retErrCode = AppConst.RESULT_NORMAL_END;
                        }
                        else
                        {
                            retErrCode = 1837329831;
                        }
                        break;

                    default:
                        retErrCode = 1837329831;
                        break;
                }
                return retErrCode;
            }
            // Success is returned only after the stop, install and start steps have all been
            // accepted.
            return AppConst.RESULT_NORMAL_END;

        }
    }
}
