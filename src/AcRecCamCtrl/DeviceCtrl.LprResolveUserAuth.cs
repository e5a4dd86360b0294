/*
 * Runs two device jobs on worker threads; each unpacks an object array passed as the thread
 * parameter, reports progress by passing a shared TargetDeviceInfo to a callback, and stops early
 * when IsCanceled reports cancellation. ThreadResolveUserAuthConfiguration picks RecCtrl or
 * CamCtrl by device type to reset the administrator account and turns the high 16 bits of the
 * returned code into success or an AdminConsoleException. ThreadLprResultGet resets CamCtrl's
 * static state, starts its analysis thread, then polls LprResultGet on a fixed cycle until
 * cancelled. It then stamps and copies the collected results and saves them to a file. Both log
 * failures and set m_bOnDownUploadError on AdminConsoleException.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using Lorvolin.Bus.AdminConsole.AcCommon;
using Lorvolin.Bus.AdminConsole.AcSettingCtrl;
using Lorvolin.Bus.AdminConsole.AcRecCtrl;
using static Lorvolin.Bus.AdminConsole.AcCommon.AppLogCtrl;
using static Lorvolin.Bus.AdminConsole.AcCommon.DeviceInfoBasic;
using Lorvolin.Bus.AdminConsole.AcCamCtrl;
using static Lorvolin.Bus.AdminConsole.AcCommon.ConvertIp;
using static Lorvolin.Bus.AdminConsole.AcCommon.SystemAdmin;

namespace Lorvolin.Bus.AdminConsole.AcRecCamCtrl
{
    /// <summary>
    /// デバイス制御共通ロジック(録画・カメラ)
    /// </summary>
    public partial class DeviceCtrl
    {
        /// <summary>
        /// 管理者ユーザ初期アカウント化をスレッド実行する
        /// </summary>
        /// <param name="threadParm">パラメータ</param>
        public static void ThreadResolveUserAuthConfiguration(object threadParm)
        {
            // Compared with IsCanceled's return, so a true result means the job must stop before
            // touching the device.
            bool TASK_END = true;

            TargetDeviceInfo objTargetDevInfo = null;
            RecCtrl recCtrl = null;
            CamCtrl camCtrl = null;

            int iReturn;
            int iRetErrCode;
            Exception exException = null;
            DevSettingData devSetData;

            object[] paramArray;
            // Expected layout: [0] TargetDeviceInfo, [1] progress callback, [2]
            // CancellationTokenSource, [3] DevSettingData; a different layout fails here with
            // InvalidCastException before any try block catches it.
            paramArray = (object[])threadParm;                         // スレッドパラメータを配列キャスト

            // Param1 : 設定データ
            objTargetDevInfo = (TargetDeviceInfo)paramArray[0];
            // Param2 : コールバック
            DelegateCallbackChangedExecuteState objFuncCallBack = (DelegateCallbackChangedExecuteState)paramArray[1];
            //Param3 : キャンセル
            CancellationTokenSource objCancelSource = (CancellationTokenSource)paramArray[2];
            //Param4 : 設定情報
            devSetData = (DevSettingData)paramArray[3];

            // The Start report goes out before the cancellation check, so the UI sees every device
            // start even when it is skipped straight away.
            objTargetDevInfo.DeviceState = eProgressDeviceStates.Processing;
            objTargetDevInfo.Result = progressResult.Initial;
            objFuncCallBack(objTargetDevInfo);

            // キャンセル情報確認
            if (IsCanceled(objCancelSource, objTargetDevInfo) == TASK_END)
            {
                // A cancelled job still ends in Complete, with SkipByAbend telling it apart from a
                // real result; the return skips the try block, so no device call is made.
                objTargetDevInfo.DeviceState = eProgressDeviceStates.Finished;
                objTargetDevInfo.Result = progressResult.SkipByAbend;
                objFuncCallBack(objTargetDevInfo);
                return;
            }

            try
            {
                // A DevType that is neither Recorder nor Camera makes no device call and falls
                // through to Success.
                if (objTargetDevInfo.DevType == (int)SystemAdmin.eSaDeviceKinds.Recorder)
                {
                    recCtrl = new RecCtrl();
                    iReturn = recCtrl.ResolveUserAuthConfiguration(
                        objTargetDevInfo.IpAddress,
                        objTargetDevInfo.HttpPort,
                        objTargetDevInfo.UserName,
                        objTargetDevInfo.Password, devSetData, objTargetDevInfo.Https);
                    // The error category sits in the upper 16 bits; casting to uint first makes
                    // the shift fill with zeros, so a negative return still yields a value from 0
                    // to 65535 instead of a negative number. Example: (3000 << 16) | 5 shifts down
                    // to 3000, AccessFailure, which is tolerated.
                    iRetErrCode = unchecked((int)((uint)iReturn >> 16));
                    if (iRetErrCode != (int)eReturnDll.Success
                        && iRetErrCode != (int)eReturnDll.AccessFailure     // DLLエラーコード 3000: 転送失敗
                        && iRetErrCode != (int)eReturnDll.Connection_Refused_Ipv4    // DLLエラーコード 13000: Connection refused(IPv4)
                        && iRetErrCode != (int)eReturnDll.Destination_Unreachable_Ipv4    // DLLエラーコード 18000: Destination Unreachable(IPv4)
                        && iRetErrCode != (int)eReturnDll.Connection_Refused_Ipv6    // DLLエラーコード 19000: Connection refused(IPv6)
                        && iRetErrCode != (int)eReturnDll.Destination_Unreachable_Ipv6    // DLLエラーコード 25000: Destination Unreachable(IPv6)
                        && iRetErrCode != (int)eReturnDll.ContentsError     // DLLエラーコード 5000: サーバーから想定外レスポンス
                        && iRetErrCode != (int)eReturnDll.Connect_Error     // DLLエラーコード 28000: 通信失敗（その他）
                        )
                    {
                        throw new AdminConsoleException(AppUICtrl.MakeDllRetCode((int)AppUICtrl.eReturnAppUi.NG_DEV_RES, AppUICtrl.GetDllErrDetail(iReturn)));
                    }
                }
                else if (objTargetDevInfo.DevType == (int)SystemAdmin.eSaDeviceKinds.Camera)
                {
                    // Cameras go through one of two CamCtrl entry points chosen by IsModelCameraBB
                    // on the model number; both take the same arguments and return the same packed
                    // code.
                    camCtrl = new CamCtrl();
                    // モデル名を判別し、認証処理を分ける
                    if (DeviceInfoBasic.IsModelCameraBB((ModelCamera)objTargetDevInfo.ModelNo) == true)
                    {
                        iReturn = camCtrl.ResolveUserAuthConfiguration_BB(
                            objTargetDevInfo.IpAddress,
                            objTargetDevInfo.HttpPort,
                            objTargetDevInfo.UserName,
                            objTargetDevInfo.Password, devSetData, objTargetDevInfo.Https);
                    }
                    else
                    {
                        iReturn = camCtrl.ResolveUserAuthConfiguration(
                            objTargetDevInfo.IpAddress,
                            objTargetDevInfo.HttpPort,
                            objTargetDevInfo.UserName,
                            objTargetDevInfo.Password, devSetData, objTargetDevInfo.Https);
                    }

                    // Same high-16-bit decode and tolerated-code list as the recorder branch, so
                    // recorders and cameras are judged alike.
                    iRetErrCode = unchecked((int)((uint)iReturn >> 16));
                    if (iRetErrCode != (int)eReturnDll.Success
                        && iRetErrCode != (int)eReturnDll.AccessFailure     // DLLエラーコード 3000: 転送失敗
                        && iRetErrCode != (int)eReturnDll.Connection_Refused_Ipv4    // DLLエラーコード 13000: Connection refused(IPv4)
                        && iRetErrCode != (int)eReturnDll.Destination_Unreachable_Ipv4    // DLLエラーコード 18000: Destination Unreachable(IPv4)
                        && iRetErrCode != (int)eReturnDll.Connection_Refused_Ipv6    // DLLエラーコード 19000: Connection refused(IPv6)
                        && iRetErrCode != (int)eReturnDll.Destination_Unreachable_Ipv6    // DLLエラーコード 25000: Destination Unreachable(IPv6)
                        && iRetErrCode != (int)eReturnDll.ContentsError     // DLLエラーコード 5000: サーバーから想定外レスポンス
                        && iRetErrCode != (int)eReturnDll.Connect_Error     // DLLエラーコード 28000: 通信失敗（その他）
                        )
                    {
                        throw new AdminConsoleException(AppUICtrl.MakeDllRetCode((int)AppUICtrl.eReturnAppUi.NG_DEV_RES, AppUICtrl.GetDllErrDetail(iReturn)));
                    }
                }

                // Reached only when no exception was thrown, which includes the tolerated failure
                // categories above.
                objTargetDevInfo.Result = progressResult.Success;
            }
            catch (AdminConsoleException stAdminEx)
            {
                // Logs with the device's model name and formatted IP so the failing device can be
                // found in the log.
                SharedInstance.AppLog.Write(LogLevel.Level_2, objTargetDevInfo.ModelName, ConvertIp.ToString(objTargetDevInfo.IpAddress.GetAddressBytes()), "管理者初期設定",
                   "ThreadResolveUserAuthConfiguration", "AdminConsoleException", stAdminEx.ToString(), "");
                if (null != objTargetDevInfo)
                {
                    objTargetDevInfo.Result = stAdminEx.ErrorCode;
                }
                // Only AdminConsoleException sets this static flag; the general Exception branch
                // below leaves it unchanged.
                m_bOnDownUploadError = true;
            }
            catch (Exception ex)
            {
                // Any other exception, such as a failed cast of ModelNo, is logged in full and
                // mapped to UnknownError.
                exException = ex;
                SharedInstance.AppLog.Write(LogLevel.Level_2, objTargetDevInfo.ModelName, ConvertIp.ToString(objTargetDevInfo.IpAddress.GetAddressBytes()), "管理者初期設定",
                  "ThreadResolveUserAuthConfiguration", "Exception", exException.ToString(), "");
                if (null != objTargetDevInfo)
                {
                    objTargetDevInfo.Result = progressResult.UnknownError;
                }
            }
            finally
            {
                if (null != objTargetDevInfo)
                {
                    // Complete is set on every path through the try block, including exceptions,
                    // so the caller always sees the device finish.
                    objTargetDevInfo.DeviceState = eProgressDeviceStates.Finished;

                    // The closing callback fires only when the high 16 bits of Result match none
                    // of the listed categories; when they match one, DeviceState is set to
                    // Complete but no callback is made here.
                    if (unchecked((int)((uint)objTargetDevInfo.Result >> 16)) != (int)eReturnDll.ContentsError &&
                        unchecked((int)((uint)objTargetDevInfo.Result >> 16)) != (int)eReturnDll.Success &&
                        unchecked((int)((uint)objTargetDevInfo.Result >> 16)) != (int)eReturnDll.AccessFailure &&
                        unchecked((int)((uint)objTargetDevInfo.Result >> 16)) != (int)eReturnDll.Connection_Refused_Ipv4 &&
                        unchecked((int)((uint)objTargetDevInfo.Result >> 16)) != (int)eReturnDll.Destination_Unreachable_Ipv4 &&
                        unchecked((int)((uint)objTargetDevInfo.Result >> 16)) != (int)eReturnDll.Connection_Refused_Ipv6 &&
                        unchecked((int)((uint)objTargetDevInfo.Result >> 16)) != (int)eReturnDll.Destination_Unreachable_Ipv6 &&
                        unchecked((int)((uint)objTargetDevInfo.Result >> 16)) != (int)eReturnDll.Connect_Error)
                        objFuncCallBack(objTargetDevInfo);
                }

            }

        }

        /// <summary>
        /// 識別結果取得をスレッド実行する
        /// </summary>
        /// <param name="threadParm">パラメータ</param>
        public static void ThreadLprResultGet(object threadParm)
        {
            // Same meaning as in ThreadResolveUserAuthConfiguration: compared with IsCanceled's
            // return.
            bool TASK_END = true;

            TargetDeviceInfo objTargetDevInfo = null;
            Exception exException = null;
            AdminConsoleException stAdminEx = null;
            DevSettingData devSetData = null;
            // Counts poll cycles whose return category is outside the listed set; the total
            // becomes MissCount and MissingCount and is passed to SaveLprResultFile.
            int iTimeSlept = 0;

            Dictionary<String, String> dicOutputCsvResource = null;

            object[] paramArray;
            // Slots used here are [0] device, [2] settings, [4] callback, [5] cancel source, [6]
            // output directory and [11] a string dictionary; the whole array also goes to
            // StartLprResultAnalysisThread, which reads its own slots.
            paramArray = (object[])threadParm;                         // スレッドパラメータを配列キャスト
            objTargetDevInfo = (TargetDeviceInfo)paramArray[0];
            // コールバックパラメータ
            DelegateCallbackChangedExecuteState objFuncCallBack = (DelegateCallbackChangedExecuteState)paramArray[4];
            //Param5 : キャンセル
            CancellationTokenSource objCancelSource = (CancellationTokenSource)paramArray[5];
            devSetData = (DevSettingData)paramArray[2];
            string strFilePath = (string)paramArray[6];
            dicOutputCsvResource = (Dictionary<string, string>)paramArray[11];

            // Result is not reset here, unlike in ThreadResolveUserAuthConfiguration, so it keeps
            // the caller's value until the try block sets it.
            objTargetDevInfo.DeviceState = eProgressDeviceStates.Processing;
            objFuncCallBack(objTargetDevInfo);
            // キャンセル情報確認
            if (IsCanceled(objCancelSource, objTargetDevInfo) == TASK_END)
            {
                objTargetDevInfo.DeviceState = eProgressDeviceStates.Finished;
                objTargetDevInfo.Result = progressResult.SkipByAbend;
                objFuncCallBack(objTargetDevInfo);
                return;
            }

            try
            {
                int iReturn = 0;
                int iResultNum;
                int iRetErrCode;
                bool bSaveFailed = false;

                if (objTargetDevInfo.DevType == (int)SystemAdmin.eSaDeviceKinds.Camera)
                {
                    // Only camera jobs create the output directory; CreateDirectory also creates
                    // any missing parent folders.
                    if (!Directory.Exists(strFilePath))
                    {
                        // ディレクトリ作成
                        Directory.CreateDirectory(strFilePath);
                    }

                    CamCtrl camCtrl = new CamCtrl();
                    // Start time recorded just before polling begins; it is written into every
                    // saved result and into the file.
                    CamCtrl.startTime = string.Format(DateTime.Now.ToString(@"yyyy-MM-ddTHH:mm:ss.ffZ"));
                    CamCtrl.endTime = string.Empty;
                    // These CamCtrl fields are static, so they are reset before each run;
                    // otherwise results, the index and the miss count from an earlier run would
                    // carry over into this one.
                    CamCtrl.m_ResultArrayByteList = new List<byte[]>();
                    camCtrl.m_listResultInfo = new List<LprResultInfo>();
                    CamCtrl.m_LprIsCancel = false;
                    CamCtrl.m_ResultArrayByteListIndex = 0;
                    CamCtrl.m_MissCount = 0;
                    // LprResultAnalysisが呼び出される前にStartLprResultAnalysisThreadが実行されている
                    camCtrl.StartLprResultAnalysisThread(paramArray);
                    // LprResult.cgi取得処理開始前にカメラモード取得
                    CamCtrl.m_CameraMode = camCtrl.GetCameraResolutionKind(
                        objTargetDevInfo.IpAddress,
                        objTargetDevInfo.HttpPort,
                        objTargetDevInfo.UserName,
                        objTargetDevInfo.Password, objTargetDevInfo.Https);

                    // Chooses which settings slot holds the extension-app array: the base index,
                    // or the base index plus 5 when the edge container setting is on.
                    bool bContainsEdgePeriodically = devSetData.IsSupportEdgeContainerEqualsOn();
                    object objExtAppInfo = new object();
                    //設定情報を取得　bContainsEdge=False:	355:拡張アプリ情報。 bContainsEdge=true:	360:拡張アプリ情報。
                    devSetData.GetItemValue(DevSettingData.DeviceProperty.ExtensionAppInfo + (bContainsEdgePeriodically ? 5 : 0), ref objExtAppInfo);
                    // When the array is missing, the method logs and returns from inside the try
                    // block; the finally block still reports Complete, but Result is never set to
                    // Success.
                    if (objExtAppInfo == null)
                    {
                        string strThreadName = "識別結果取得スレッド";
                        SharedInstance.AppLog.Write(LogLevel.Level_2, objTargetDevInfo.ModelName, ConvertIp.ToString(objTargetDevInfo.IpAddress.GetAddressBytes()),
                            strThreadName, strThreadName, "Exception", "extAppInfoObj == nullptr", System.String.Empty);
                        return;
                    }
                    ExtensionAppInfo[] extAppInfoArry = (ExtensionAppInfo[])objExtAppInfo;
                    bool IsTopDownFill = false;
                    // Only the first XAE202 entry counts; when there is none, IsTopDownFill stays
                    // false for the file save.
                    foreach (ExtensionAppInfo e in extAppInfoArry)
                    {
                        if (e.ExtKind.Equals(EXTKIND_XAE202))
                        {
                            IsTopDownFill = e.IsNumberCatch_Fix_MultiPtHttpHead;
                            break;
                        }
                    }
                    // Ends only through the cancellation branch below; errors from LprResultGet
                    // are counted, never thrown, so only an exception or cancellation leaves the
                    // loop.
                    while (true)
                    {
                        // m_LprResultNum is read again on every cycle, so a changed value takes
                        // effect on the next poll.
                        iResultNum = m_LprResultNum;
                        iReturn = camCtrl.LprResultGet(
                            objTargetDevInfo.IpAddress,
                            objTargetDevInfo.HttpPort,
                            objTargetDevInfo.UserName,
                            objTargetDevInfo.Password,
                            strFilePath, ref devSetData, iResultNum, objTargetDevInfo.Https);

                        // Same high-16-bit decode as above; a category outside the list counts as
                        // one more entry in iTimeSlept instead of stopping the job.
                        iRetErrCode = unchecked((int)((uint)iReturn >> 16));
                        if (iRetErrCode != (int)eReturnDll.ContentsError
                            && iRetErrCode != (int)eReturnDll.Success
                            && iRetErrCode != (int)eReturnDll.AccessFailure
                            && iRetErrCode != (int)eReturnDll.Connection_Refused_Ipv4
                            && iRetErrCode != (int)eReturnDll.Destination_Unreachable_Ipv4
                            && iRetErrCode != (int)eReturnDll.Connection_Refused_Ipv6
                            && iRetErrCode != (int)eReturnDll.Destination_Unreachable_Ipv6
                            && iRetErrCode != (int)eReturnDll.Connect_Error)
                        {
                            iTimeSlept++;
                        }

                        // The cycle time is in seconds; for example 2 gives Sleep(2000).
                        // Cancellation is checked only after the sleep, so stopping can take up to
                        // one full cycle plus the request time.
                        Thread.Sleep(m_LprResultCgiCycTime * 1000);
                        if (IsCanceled(objCancelSource, objTargetDevInfo) == TASK_END)
                        {
                            // Sets the static cancel flag that CamCtrl's other code can read, then
                            // records the end time and miss count before building the final
                            // results.
                            CamCtrl.m_LprIsCancel = true;
                            CamCtrl.endTime = string.Format(DateTime.Now.ToString(@"yyyy-MM-ddTHH:mm:ss.ffZ"));
                            CamCtrl.m_MissCount = iTimeSlept;
                            // With no collected results the loop ends without saving a file, and
                            // the method still reports Success.
                            if (devSetData.ListLprResultInfo == null) { break; }
                            // Each entry is stamped with the run's camera mode, start and end time
                            // and miss count, then copied field by field into a new LprResultInfo,
                            // so the list passed to the save holds entries separate from
                            // devSetData's list.
                            for (int i = 0; i < devSetData.ListLprResultInfo.Count; i++)
                            {
                                devSetData.ListLprResultInfo[i].CameraMode = CamCtrl.m_CameraMode;
                                devSetData.ListLprResultInfo[i].StartTime = CamCtrl.startTime;
                                devSetData.ListLprResultInfo[i].EndTime = CamCtrl.endTime;
                                devSetData.ListLprResultInfo[i].MissingCount = iTimeSlept;
                                LprResultInfo LastLprResultInfo = new LprResultInfo();
                                LastLprResultInfo.Area = devSetData.ListLprResultInfo[i].Area;
                                LastLprResultInfo.AreaIn = devSetData.ListLprResultInfo[i].AreaIn;
                                LastLprResultInfo.AreaTimeDiff = devSetData.ListLprResultInfo[i].AreaTimeDiff;
                                LastLprResultInfo.BrightDiff = devSetData.ListLprResultInfo[i].BrightDiff;
                                LastLprResultInfo.CameraMode = devSetData.ListLprResultInfo[i].CameraMode;
                                LastLprResultInfo.Detected = devSetData.ListLprResultInfo[i].Detected;
                                LastLprResultInfo.EndTime = devSetData.ListLprResultInfo[i].EndTime;
                                LastLprResultInfo.FourNumber = devSetData.ListLprResultInfo[i].FourNumber;
                                LastLprResultInfo.InOut = devSetData.ListLprResultInfo[i].InOut;
                                LastLprResultInfo.Jpeg = devSetData.ListLprResultInfo[i].Jpeg;
                                LastLprResultInfo.JpegSavePath = devSetData.ListLprResultInfo[i].JpegSavePath;
                                LastLprResultInfo.Level_Hi = devSetData.ListLprResultInfo[i].Level_Hi;
                                LastLprResultInfo.Level_Lo = devSetData.ListLprResultInfo[i].Level_Lo;
                                LastLprResultInfo.MissingCount = devSetData.ListLprResultInfo[i].MissingCount;
                                LastLprResultInfo.Plate_Lpoint = devSetData.ListLprResultInfo[i].Plate_Lpoint;
                                LastLprResultInfo.Plate_Rpoint = devSetData.ListLprResultInfo[i].Plate_Rpoint;
                                LastLprResultInfo.Plate_Width = devSetData.ListLprResultInfo[i].Plate_Width;
                                LastLprResultInfo.PlateCountID = devSetData.ListLprResultInfo[i].PlateCountID;
                                LastLprResultInfo.PlateType = devSetData.ListLprResultInfo[i].PlateType;
                                LastLprResultInfo.Ppm = devSetData.ListLprResultInfo[i].Ppm;
                                LastLprResultInfo.Pref = devSetData.ListLprResultInfo[i].Pref;
                                LastLprResultInfo.RecogTime = devSetData.ListLprResultInfo[i].RecogTime;
                                LastLprResultInfo.Score = devSetData.ListLprResultInfo[i].Score;
                                LastLprResultInfo.StartTime = devSetData.ListLprResultInfo[i].StartTime;
                                LastLprResultInfo.ThreeNumber = devSetData.ListLprResultInfo[i].ThreeNumber;
                                LastLprResultInfo.TypeHiragana = devSetData.ListLprResultInfo[i].TypeHiragana;
                                camCtrl.m_listResultInfo.Add(LastLprResultInfo);
                            }
                            
                            // Tells the UI that polling is over and the result file is being
                            // written.
                            objTargetDevInfo.DeviceState = eProgressDeviceStates.ProcessResultFile;
                            objFuncCallBack(objTargetDevInfo);

                            // A failed save is logged and the job ends with UnknownError.
                            if (!camCtrl.SaveLprResultFile(strFilePath, camCtrl.m_listResultInfo, CamCtrl.m_CameraMode, CamCtrl.startTime, CamCtrl.endTime, iTimeSlept, IsTopDownFill))
                            {
                                bSaveFailed = true;
                                SharedInstance.AppLog.Write(LogLevel.Level_2, objTargetDevInfo.ModelName, 
                                    ConvertIp.ToString(objTargetDevInfo.IpAddress.GetAddressBytes()), "ResultFileファイルの保存み", "ThreadResolveUserAuthConfiguration", "Exception", "", "SaveLprResultFile");
                            }

                            // Emptied after saving so the instance list and the static byte list
                            // do not hold this run's data afterwards.
                            camCtrl.m_listResultInfo.Clear();
                            CamCtrl.m_ResultArrayByteList.Clear();
                            break;
                        }

                    }
                }

                // Also reached for non-camera devices, which skip all polling.
                objTargetDevInfo.Result = bSaveFailed ? progressResult.UnknownError : progressResult.Success;
            }
            catch (AdminConsoleException exAdmin)
            {
                // Saved to stAdminEx so the log call and the error code below use the same object;
                // the static error flag is set as in ThreadResolveUserAuthConfiguration.
                stAdminEx = exAdmin;
                SharedInstance.AppLog.Write(LogLevel.Level_2, objTargetDevInfo.ModelName, ConvertIp.ToString(objTargetDevInfo.IpAddress.GetAddressBytes()), "識別結果取得",
                    "ThreadLprResultGet", "AdminConsoleException", stAdminEx.ToString(), "");
                if (null != objTargetDevInfo)
                {
                    objTargetDevInfo.Result = stAdminEx.ErrorCode;
                }
                m_bOnDownUploadError = true;
            }
            catch (Exception ex)
            {
                // Any other exception, including I/O errors from creating the directory, maps to
                // UnknownError without setting m_bOnDownUploadError.
                exException = ex;
                SharedInstance.AppLog.Write(LogLevel.Level_2, objTargetDevInfo.ModelName, ConvertIp.ToString(objTargetDevInfo.IpAddress.GetAddressBytes()), "識別結果取得",
                  "ThreadLprResultGet", "Exception", exException.ToString(), "");
                if (null != objTargetDevInfo)
                {
                    objTargetDevInfo.Result = progressResult.UnknownError;
                }
            }
            finally
            {
                if (null != objTargetDevInfo)
                {
                    // Unlike ThreadResolveUserAuthConfiguration, this method always sends the
                    // final Complete callback, whatever the result code.
                    objTargetDevInfo.DeviceState = eProgressDeviceStates.Finished;
                    objFuncCallBack(objTargetDevInfo);
                }

            }

        }

    }
}
