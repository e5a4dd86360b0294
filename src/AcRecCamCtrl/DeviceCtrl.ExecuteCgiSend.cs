/*
 * Runs one device's processing on a worker thread, unpacking seven arguments from an object array
 * and reporting every stage by calling the progress callback with the same TargetDeviceInfo. It
 * optionally pings the device, checks for cancellation, reads identity through get_info and
 * classifies the device as camera or recorder, and for NX recorders it also reads failover state.
 * Cameras then receive the setting sheet upload, while recorders are ended at once. Results are
 * packed ints: the high 16 bits are a group value checked against a fixed accepted list, and the
 * low 16 bits carry a detail. After the final report, the flag of the executed setting item is
 * cleared.
 */
using System;
using System.Linq;
using System.Net.Sockets;
using System.Net.Cache;
using System.Runtime.CompilerServices;

using System.Threading;

using Lorvolin.Bus.AdminConsole.AcCommon;
using Lorvolin.Bus.AdminConsole.AcSettingCtrl;
using Lorvolin.Bus.AdminConsole.AcRecCtrl;
using Lorvolin.Bus.AdminConsole.AcDocument;
using static Lorvolin.Bus.AdminConsole.AcCommon.SystemAdmin;
using static Lorvolin.Bus.AdminConsole.AcCommon.DeviceInfoBasic;
using Lorvolin.Bus.AdminConsole.AcForms;
using static Lorvolin.Bus.AdminConsole.AcForms.Transmission;
using Lorvolin.Bus.AdminConsole.AcDocument.SettingSheet;
using static Lorvolin.Bus.AdminConsole.AcDocument.SettingSheet.SettingSheet;

namespace Lorvolin.Bus.AdminConsole.AcRecCamCtrl
{
    public partial class DeviceCtrl
    {
        /// <summary>
        /// Request the device list from camera or recorder.
        /// </summary>
        /// <param name="threadParm">Parameter for exec camera or recoder cgi</param>
        public static void ThreadExecuteCgiSend(Object threadParm)
        {
            int   nResultCd;
            TargetDeviceInfo oDeviceData = null;
            TargetDeviceInfo oInitDeviceData = null;
            DeviceCtrl oDevCtrl = null;
            AdminConsoleException oExceptAc = null;
            Exception exceptNet = null;

            // The argument must be an object array with at least seven entries in exactly this
            // order, because each slot is cast directly. A wrong shape throws here, outside the
            // try block.
            Object[] arrTypeParam = (Object[])threadParm;

            oDeviceData = (TargetDeviceInfo)arrTypeParam[0];
            StGetInfo getInfo = (StGetInfo)arrTypeParam[1];
            DevSettingData settingSheet = (DevSettingData)arrTypeParam[2];
            bool execCheckPing = (bool)arrTypeParam[3];
            DelegateCallbackChangedExecuteState oProgress = (DelegateCallbackChangedExecuteState)arrTypeParam[4];
            CancellationTokenSource cancelTokenSrc = (CancellationTokenSource)arrTypeParam[5];
            String target = (String)arrTypeParam[6];

            // 開始状態を報告
            oDeviceData.DeviceState = SystemAdmin.eProgressDeviceStates.Processing;
            // The first report marks the device as Processing before any network work starts.
            oProgress(oDeviceData);

            if (true == execCheckPing)
            {
                // The ping controller lives in a static field that is created on first use and
                // then shared by every call of this method.
                if (null == s_DevCtrl)
                {
                    s_DevCtrl = new PingControl();
                }
                s_DevCtrl.PingDevices(oDeviceData);
            
                // ping結果NGの場合
                if (false == PingControl.IsSuccess(oDeviceData.Result))
                {
                    // On a ping failure, Result keeps the value PingDevices wrote, and
                    // ExistPingErr lets the listener tell this end apart from a get_info failure.
                    oDeviceData.DeviceState = SystemAdmin.eProgressDeviceStates.Finished;
                    oDeviceData.ExistPingErr = true;
                    oProgress(oDeviceData);
                    return;
                }
            }

            // [キャンセルされていた場合]
            if (true == IsCanceled(cancelTokenSrc, oDeviceData))
            {
                // 終了状態を報告
                oDeviceData.DeviceState = SystemAdmin.eProgressDeviceStates.Finished;
                // Cancellation ends the device with a fixed result code and skips the setting-flag
                // cleanup at the bottom.
                oDeviceData.Result = 1179718596;
                oProgress(oDeviceData);
                return;
            }

            // This intermediate code is reported so the listener sees that the ping stage has
            // passed before get_info runs.
            oDeviceData.Result = 13135228;
            oProgress(oDeviceData);

            int nCgiRet;
            int nRs;
            int nRet;
            nRs = -1;
            nRet = -1;
            nCgiRet = -1;

            // CGI(/cgi-bin/get_info)iを実行する
            oDeviceData.Result = GetInfo(oDeviceData, ref getInfo);
            // Result1 is set after get_info whatever GetInfo returned.
            oDeviceData.Result1 = true;
            
            int flag = 0;
            // An arithmetic shift isolates the group value. For example, 0x00010191 (65937) gives
            // a flag of 1 and a low half of 401.
            flag = oDeviceData.Result >> 16;

            // A group outside the accepted list ends the device here, with the detail kept under
            // group 5005 as the other send threads do; for example 401 gives 328008081.
            if ((flag != 5000) && 
                (flag != 200) &&
                (flag != 3000) &&
                (flag != 13000) &&
                (flag != 18000) &&
                (flag != 19000) &&
                (flag != 25000) &&
                (flag != 28000))
            {
                oDeviceData.Result = MakeDllRetCode(5005, oDeviceData.Result & 0xFFFF);
                oDeviceData.DeviceState = SystemAdmin.eProgressDeviceStates.Finished;
                oProgress(oDeviceData);
                return;
            }

            if (null != getInfo)
            {
                // decide recoder or camera
                if (ChangeModelNo(getInfo.name ,getInfo.altname ,ref nRs , ref nRet))
                {
                    oDeviceData.DevType = nRs;
                    oDeviceData.ModelNo = nRet;
                }
                else if (true == IsModelCameraBB((ModelCamera)nRet))
                {
                    oDeviceData.Result = 328010695;
                    oDeviceData.DeviceState = SystemAdmin.eProgressDeviceStates.Finished;
                    oProgress(oDeviceData);
                    return;
                }
                else
                {
                    // Camera/Recoder以外はCameraとして扱う
                    oDeviceData.DevType = (int)eSaDeviceKinds.Camera;
                    oDeviceData.ModelNo = (int)ModelCamera.MODEL_CAMERA_WV_X6533LN;
                }
                oDeviceData.Version = getInfo.ver;
                oDeviceData.ModelName = getInfo.name;
                oDeviceData.AltName = getInfo.altname;
                // The MAC text from get_info is converted to bytes before it is stored.
                oDeviceData.MacAddr = ConvertMAC.ToByteArry(getInfo.mac);
                oDeviceData.SerialNo = getInfo.serialNo;
                oDeviceData.Suffix = getInfo.suffix;
                oDeviceData.Firmware = getInfo.firmware;
                oDeviceData.IsDbRegCamera = getInfo.isDbRegCamera;
                oDeviceData.IsSaveLoadFlag = getInfo.isSaveLoadFlag;

                // The identity is reported before the failover query, which makes a further HTTP
                // call.
                oProgress(oDeviceData);

                // 録画装置で且つ録画装置がNXシリーズの場合はフェールオーバー状態を取得し、機種情報に反映を行う
                if ((int)eSaDeviceKinds.Recorder == oDeviceData.DevType
                     && true == IsModelRecorderNx((ModelRecorder)oDeviceData.ModelNo))
                {
                    RecCtrl recCtrl = new RecCtrl();
                    int iFailOverState = -1;
                    recCtrl.FailOverStateGet(oDeviceData.IpAddress, oDeviceData.HttpPort, oDeviceData.UserName, oDeviceData.Password, oDeviceData.Https, ref iFailOverState);
                    oDeviceData.FailOverState = iFailOverState;
                }
            }

            // NoDef passes this check. For NoDef, neither branch in the try block runs, so the
            // device ends with the code set just below.
            if ((int)eSaDeviceKinds.Camera != oDeviceData.DevType 
                && (int)eSaDeviceKinds.NoDef != oDeviceData.DevType 
                && (int)eSaDeviceKinds.Recorder != oDeviceData.DevType)
            {
                // カメラでも録画装置でもない場合はその旨を表すエラーコードを設定
                oDeviceData.Result = 328010695;
                oDeviceData.DeviceState = SystemAdmin.eProgressDeviceStates.Finished;
                oProgress(oDeviceData);
                return;
            }
            oDeviceData.Result = 13135246;
            oProgress(oDeviceData);

            // The sheet is set to basic logging and the HTTP PUT method before the upload uses it.
            settingSheet.ExecuteInfo = (int)SettingSheet.LogType.Basic;
            settingSheet.HttpMethodsType = (int)DevSettingData.HTTP_METHODS_OPTION.PUT;

            try
            {
                // 初期データを任意で作成
                oDevCtrl  = new DeviceCtrl();
                oInitDeviceData = new TargetDeviceInfo();

                // [キャンセルされていた場合]
                if (true == IsCanceled(cancelTokenSrc, oDeviceData))
                {
                    // 終了状態を報告
                    oDeviceData.DeviceState = SystemAdmin.eProgressDeviceStates.Finished;
                    oDeviceData.Result = 1179718596;
                    oProgress(oDeviceData);
                    return;
                }

                //Add ver2.5 2014/12/26 start
                if ((int)eSaDeviceKinds.Camera == oDeviceData.DevType)
                {
                    DeviceCtrl amCtrl = null;
                    // CreateInstance picks a handler for this kind, model and version (matching or
                    // later). A group value outside the accepted list aborts with group 5005 and
                    // the detail taken from nRs.
                    nRs = CreateInstance(
                            (eSaDeviceKinds)oDeviceData.DevType,
                            oDeviceData.ModelNo,
                            DeviceCtrl.FindVersion.IsMatchOrLater,
                            getInfo.ver,
                            ref amCtrl);
                    int iFlag = nRs >> 16;
                    if (5000 != iFlag
                        && 200 != iFlag
                        && 3000 != iFlag
                        && 13000 != iFlag
                        && 18000 != iFlag
                        && 19000 != iFlag
                        && 25000 != iFlag
                        && 28000 != iFlag)
                    {
                        throw new AdminConsoleException(DeviceCtrl.MakeDllRetCode(5005, DeviceCtrl.GetDllErrDetail(nRs)));
                    }
                    // The serial number is read into getInfo.serialNo. Among failing groups, only
                    // the details 25007 and 401 abort; any other failure continues on to the
                    // upload.
                    nRs = GetSerialNo(
                        (eSaDeviceKinds)oDeviceData.DevType,
                        oDeviceData.ModelNo,
                        getInfo.ver,
                        oDeviceData.IpAddress,
                        oDeviceData.HttpPort,
                        oDeviceData.UserName,
                        oDeviceData.Password,
                        ref getInfo.serialNo,
                        oDeviceData.Https);

                    uint ret = (uint)(nRs >> 16);
                    int retRs = nRs & 0xFFFF;
                    if (5000 != (int)ret
                        && 200 != (int)ret
                        && 3000 != (int)ret
                        && 13000 != (int)ret
                        && 18000 != (int)ret
                        && 19000 != (int)ret
                        && 25000 != (int)ret
                        && 28000 != (int)ret)
                    {
                        if (25007 == retRs || 401 == retRs)
                        {
                            throw new AdminConsoleException(DeviceCtrl.MakeDllRetCode(5005, DeviceCtrl.GetDllErrDetail(nRs)));
                        }
                    }
                    if (true == IsModelCameraBB((ModelCamera)oDeviceData.ModelNo))
                    {
                        // BB cameras are refused with the fixed detail 3015.
                        throw new AdminConsoleException(DeviceCtrl.MakeDllRetCode(5005, 3015));
                    }

                    // カメラへの属性情報の設定(一括操作機能を利用)
                    nCgiRet = amCtrl.UploadPropertySendCameraCGI(
                        oDeviceData.IpAddress,
                        oDeviceData.HttpPort,
                        oDeviceData.FtpPort,
                        settingSheet,
                        null,
                        ref getInfo,
                        oDeviceData.Https);

                    int flag1 = nCgiRet >> 16;
                    if (5000 != flag1
                        && 200 != flag1
                        && 3000 != flag1
                        && 13000 != flag1
                        && 18000 != flag1
                        && 19000 != flag1
                        && 25000 != flag1
                        && 28000 != flag1)
                    {
                        throw new AdminConsoleException(
                            MakeDllRetCode(5005, GetDllErrDetail(nCgiRet)));
                    }
                    // This success code is what the finally block reports for a camera.
                    oDeviceData.Result = 327705000;

                }

                else if ((int)SystemAdmin.eSaDeviceKinds.Recorder == oDeviceData.DevType)
                {
                    // [録画装置の場合]

                    // 録画装置の場合は、一括設定、一括保存をサポートしてない

                    // 終了状態を報告
                    oDeviceData.DeviceState = SystemAdmin.eProgressDeviceStates.Finished;
                    // Recorders report End here and then again from the finally block, so the
                    // listener receives two End reports.
                    oDeviceData.Result = 1638425000;
                    oProgress(oDeviceData);
                }

                // The pause comes before reading m_bOnDownUploadError, which this static method
                // can reach only as static state shared across threads.
                System.Threading.Thread.Sleep(500);
                if (true == m_bOnDownUploadError)
                {
                    nResultCd = 1638490538;
                }
                else
                {
                    nResultCd = 1638425000;
                }

            }

            catch (AdminConsoleException exceptAc)
            {
                oExceptAc = exceptAc;
                AcCommon.SharedInstance.AppLog.WriteOld(oExceptAc.ToString());  // ログ出力
                if (null != oDeviceData)
                {
                    // The exception's own error code becomes the device result.
                    oDeviceData.Result = exceptAc.ErrorCode;
                }
            }

            catch (Exception exceptNet1)
            {
                exceptNet = exceptNet1;
                AcCommon.SharedInstance.AppLog.WriteOld(exceptNet.ToString());  // ログ出力
                if (null != oDeviceData)
                {
                    // Any other exception is logged and mapped to a single fixed result code.
                    oDeviceData.Result = 328032682;
                }
            }

            finally
            {
                // This block runs on every path out of the try block, including its returns, so
                // each device always gets a final End report.
                oDeviceData.DeviceState = SystemAdmin.eProgressDeviceStates.Finished;
                if (null != getInfo)
                {
                    // When getInfo is non-null, its serial number is copied into the device data.
                    oDeviceData.SerialNo = getInfo.serialNo;
                }
                oProgress(oDeviceData);
            }
            // This code runs only when the try block completed or an exception was caught. The
            // returns earlier in the method skip it.
            int nActionState = -1;
            // 実行した結果をおぼえておく
            if (settingSheet.FindExecuteItem(out nActionState) && nActionState != -1)
            {
                // Action codes 323 to 329 each clear their matching setting item to 0. Any other
                // code leaves the sheet unchanged.
                switch (nActionState)
                {
                    case 323:
                        settingSheet.SetItemValue(DevSettingData.DeviceProperty.setting_common_time_and_zone, (int)0);
                        break;
                    case 324:
                        settingSheet.SetItemValue(DevSettingData.DeviceProperty.setting_common_user, (int)0);
                        break;
                    case 325:
                        settingSheet.SetItemValue(DevSettingData.DeviceProperty.setting_network_ipv4, (int)0);
                        break;
                    case 326:
                        settingSheet.SetItemValue(DevSettingData.DeviceProperty.setting_common_network, (int)0);
                        break;
                    case 327:
                        settingSheet.SetItemValue(DevSettingData.DeviceProperty.setting_camera_view, (int)0);
                        break;
                    case 328:
                        settingSheet.SetItemValue(DevSettingData.DeviceProperty.setting_sub_camera_view, (int)0);
                        break;
                    case 329:
                        settingSheet.SetItemValue(DevSettingData.DeviceProperty.setting_sensor_input, (int)0);
                        break;
                    default:
                        break;
                }
            }
        }
    }
}
