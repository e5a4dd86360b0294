/*
 * Runs on a worker thread to push saved camera adjustment settings to one device, reporting each
 * stage through a progress callback. The thread argument is an object array whose slots, in a
 * fixed order, carry the target, a device-info buffer, the settings, a ping flag, the callback, a
 * cancellation source and a string. The target object is shared with the caller: its DeviceState
 * and Result are set before every callback, and every exit path finishes with DeviceState END.
 * Control passes through an optional ping, a cancel check, a device-info read, model checks, a
 * second cancel check, instance creation, a serial read and then the upload, with any failure
 * turned into a result code.
 */
using System;
using System.Threading;
using Ionic.Zip;
using System.Windows.Forms;
using Lorvolin.Bus.AdminConsole.AcCommon;
using static Lorvolin.Bus.AdminConsole.AcCommon.SystemAdmin;
using Lorvolin.Bus.AdminConsole.AcSettingCtrl;
using Lorvolin.Bus.AdminConsole.AcForms;
using Lorvolin.Bus.AdminConsole.AcRecCtrl;
using System.Web.Script.Serialization;

namespace Lorvolin.Bus.AdminConsole.AcRecCamCtrl
{
    public partial class DeviceCtrl
    {
        /// <summary>
        /// Thread entry point; threadParm must be an object[] of at least seven elements holding
        /// the types cast below, or a cast throws before any callback fires.
        /// </summary>
        public static void ThreadEIAdjustCgiSend(object threadParm)
        {
            const bool ON = true;
            TargetDeviceInfo target = null;
            DeviceCtrl devCtrl = null;
            StGetInfo s = null;
            DevSettingData devSetData;
            bool pingFlag = false;
            DelegateCallbackChangedExecuteState callBackChangedProgress;
            TargetDeviceInfo target_up = null;
            AdminConsoleException aex = null;
            Exception ex = null;
            CancellationTokenSource cancellationTokenSource;
            // retCD holds each call's packed return code: its upper 16 bits are compared against
            // an accepted list, and its lower 16 bits against specific values.
            int retCD = -1, devType_get = -1, modelNo_get = -1, result = -1;
            string executeWay;

            object[] data = (object[])threadParm;
            target = (TargetDeviceInfo)data[0];
            s = (StGetInfo)data[1];
            devSetData = (DevSettingData)data[2];
            pingFlag = (bool)data[3];
            callBackChangedProgress = (DelegateCallbackChangedExecuteState)data[4];
            cancellationTokenSource = (CancellationTokenSource)data[5];
            executeWay = (string)data[6];

            // The first callback reports START before any network call is made.
            target.DeviceState = eProgressDeviceStates.Processing;
            callBackChangedProgress(target);

            if (ON == pingFlag)
            {
                // The PingControl is created on first use and then reused from the static field by
                // later runs.
                if (null == s_DevCtrl)
                {
                    s_DevCtrl = new PingControl();
                }
                s_DevCtrl.PingDevices(target);
                // A failed ping ends the run at once with ExistPingErr set, so neither the info
                // read nor the upload is tried.
                if (!PingControl.IsSuccess(target.Result))
                {
                    target.DeviceState = eProgressDeviceStates.Finished;
                    target.ExistPingErr = true;
                    callBackChangedProgress(target);
                    return;
                }
            }

            // The cancel path stores a fixed code and, like every other exit, leaves DeviceState
            // END.
            if (ON == IsCanceled(cancellationTokenSource, target))
            {
                target.DeviceState = eProgressDeviceStates.Finished;
                target.Result = 1179718596;
                callBackChangedProgress(target);
            }
            else
            {
                target.Result = GetInfo(target, ref s);
                target.Result1 = true;

                // Casting to uint before the shift stops sign extension on negative codes; for
                // example 0x00C80191 gives an upper half of 200 and a lower half of 401.
                ushort resultp0 = (ushort)((uint)target.Result >> 16);
                // The run aborts when the upper half is outside the accepted list, keeping the
                // lower half under group 5005 (401 gives 328008081); in the example above the
                // upper half 200 is accepted, so the run continues.
                if (resultp0 != 5000
                    && resultp0 != 200
                    && resultp0 != 3000
                    && resultp0 != 13000
                    && resultp0 != 18000
                    && resultp0 != 19000
                    && resultp0 != 25000
                    && resultp0 != 28000)
                {
                    target.Result = MakeDllRetCode(5005, 0xFFFF & target.Result);
                    target.DeviceState = eProgressDeviceStates.Finished;
                    callBackChangedProgress(target);
                    return;
                }
                // When s is null after GetInfo, the identity fields are not copied and the DevType
                // check below uses whatever the caller had set.
                if (s != null)
                {
                    // When ChangeModelNo returns false, the model number it left is tested: a
                    // non-BB result falls back to DevType 1 and BB_SPW631, while a BB result ends
                    // the run with the same code used for the later model refusals.
                    if (false == DeviceInfoBasic.ChangeModelNo(s.name, s.altname, ref devType_get, ref modelNo_get))
                    { 
                        if (false == DeviceInfoBasic.IsModelCameraBB((ModelCamera)modelNo_get))
                        {
                            target.DevType = 1;
                            target.ModelNo = (int)ModelCamera.BB_SPW631;
                        }
                        else
                        {
                            target.DeviceState = eProgressDeviceStates.Finished;
                            target.Result = 328010695;                                
                            callBackChangedProgress(target);
                            return;
                        }
                    }
                    else
                    {
                        target.DevType = devType_get;
                        target.ModelNo = modelNo_get;
                    }
                    target.Version = s.ver;
                    target.ModelName = s.name;
                    target.AltName = s.altname;
                    target.MacAddr = ConvertMAC.ToByteArry(s.mac);
                    target.SerialNo = s.serialNo;
                    target.Suffix = s.suffix;
                    target.Firmware = s.firmware;
                    target.IsDbRegCamera = s.isDbRegCamera;
                    target.IsSaveLoadFlag = s.isSaveLoadFlag;
                    // The caller receives the identity read so far while DeviceState is still
                    // START.
                    callBackChangedProgress(target);
                    // The failover state is fetched only for DevType 0 recorders of the Nx family;
                    // failoverstate stays -1 if the call leaves it unset.
                    if (0 == target.DevType && DeviceInfoBasic.IsModelRecorderNx((ModelRecorder)target.ModelNo))
                    {
                        RecCtrl recCtrl = new RecCtrl();
                        int failoverstate = -1;
                        recCtrl.FailOverStateGet(target.IpAddress, target.HttpPort, target.UserName, target.Password, target.Https, ref failoverstate);

                        target.FailOverState = failoverstate;
                    }
                }

                // Only DevType 1 goes on to the upload; any other type is refused in the else
                // branch at the end.
                if (target.DevType == 1)
                {
                    if (null == s)
                    {
                        target.DeviceState = eProgressDeviceStates.Finished;
                        callBackChangedProgress(target);
                        return;
                    }
                    // BB and H.265 models are refused with the same code before any settings are
                    // prepared.
                    if (DeviceInfoBasic.IsModelCameraBB((ModelCamera)target.ModelNo))
                    {
                        target.Result = 328010695;
                        target.DeviceState = eProgressDeviceStates.Finished;
                        callBackChangedProgress(target);
                        return;
                    }
                    if(DeviceInfoBasic.IsModelH265((ModelCamera)target.ModelNo))
                    {
                        target.Result = 328010695;
                        target.DeviceState = eProgressDeviceStates.Finished;
                        callBackChangedProgress(target);
                        return;
                    }

                    // The settings are marked as a camera adjustment save sent with the PUT
                    // method.
                    devSetData.ExecuteInfo = (ushort)DevSettingData.eExecuteInfo.EXEC_CAMERA_ADJUSTMENT_SAVE;
                    devSetData.HttpMethodsType = (int)DevSettingData.HTTP_METHODS_OPTION.PUT;
                    try
                    {
                        devCtrl = new DeviceCtrl();
                        target_up = new TargetDeviceInfo();
                        // This second cancel check sits just before the device calls; its return
                        // still passes through finally, which sends the END callback again and
                        // copies the serial number.
                        if (ON == IsCanceled(cancellationTokenSource, target))
                        {
                            target.DeviceState = eProgressDeviceStates.Finished;
                            target.Result = 1179718596;
                            callBackChangedProgress(target);
                            return;
                        }
                        if (1 == target.DevType)
                        {
                            // CreateInstance fills versionCtrl through its ref parameter from the
                            // kind, model, firmware version and the FindVersion.IsMatchOrLater
                            // rule, and the upload later calls through that instance.
                            DeviceCtrl versionCtrl = null;

                            // カメラ初期情報設定
                            retCD = CreateInstance(
                                (eSaDeviceKinds)target.DevType,
                                target.ModelNo,
                                FindVersion.IsMatchOrLater,
                                s.ver,
                                ref versionCtrl);

                            // An upper half outside the accepted list throws an
                            // AdminConsoleException whose code MakeDllRetCode builds from 5005 and
                            // the detail of retCD; the catch below copies that code into Result.
                            ushort result2 = (ushort)((uint)retCD >> 16 & 0xffff);
                            if (result2 != 5000 && result2 != 200 && result2 != 3000 && result2 != 13000 && result2 != 18000 && result2 != 19000 && result2 != 25000 && result2 != 28000)
                            {
                            
                                throw new AdminConsoleException(
                            MakeDllRetCode(5005, GetDllErrDetail(retCD)));
                            }

                            // 実機シリアルがNULLの場合取得する(BB?モデルの場合)
                            retCD = GetSerialNo(
                                (eSaDeviceKinds)target.DevType,
                                target.ModelNo,
                                s.ver,
                                target.IpAddress,
                                target.HttpPort,
                                target.UserName,
                                target.Password,
                                ref s.serialNo,
                                target.Https);

                            // GetSerialNo writes the serial back into s.serialNo; here a rejected
                            // upper half aborts only when the lower half is 25007.
                            ushort result3 = (ushort)((uint)retCD >> 16 & 0xffff);
                            if (result3 != 5000 && result3 != 200 && result3 != 3000 && result3 != 13000 && result3 != 18000 && result3 != 19000 && result3 != 25000 && result3 != 28000)
                            {
                                if (25007 == (retCD & 0xFFFF))
                                {
                                    throw new AdminConsoleException(
                                        MakeDllRetCode(5005, GetDllErrDetail(retCD)));
                                }
                            }

                            // The same upper-half test is repeated, this time aborting only on a
                            // lower half of 401; any other failure from GetSerialNo falls through
                            // to the upload.
                            ushort result4 = (ushort)((uint)retCD >> 16 & 0xffff);
                            if (result4 != 5000 && result4 != 200 && result4 != 3000 && result4 != 13000 && result4 != 18000 && result4 != 19000 && result4 != 25000 && result4 != 28000)
                            {
                                if (401 == (retCD & 0xFFFF))
                                {
                                    throw new AdminConsoleException(
                                        MakeDllRetCode(5005, GetDllErrDetail(retCD)));
                                }
                            }

                            if (DeviceInfoBasic.IsModelCameraBB((ModelCamera)target.ModelNo))
                            {
                                // BB*の場合、カメラ個別設定はしない
                                throw new AdminConsoleException(
                                    MakeDllRetCode(5005, 3015));
                            }
                            // The settings are sent through the instance created above, with null
                            // for the argument after them and s passed by ref.
                            retCD = versionCtrl.UploadPropertySendCameraCGI(
                                target.IpAddress,
                                target.HttpPort,
                                target.FtpPort,
                                devSetData,
                                null, ref s,
                                target.Https);

                            // Any upper half outside the accepted list aborts the run, just as
                            // after CreateInstance.
                            ushort result5 = (ushort)((uint)retCD >> 16 & 0xffff);
                            if (result5 != 5000 && result5 != 200 && result5 != 3000 && result5 != 13000 && result5 != 18000 && result5 != 19000 && result5 != 25000 && result5 != 28000)
                            {
                                throw new AdminConsoleException(
                                    MakeDllRetCode(5005, GetDllErrDetail(retCD)));
                            }
                            // This code is reached only when every check above has passed, and it
                            // stays in Result when finally reports END.
                            target.Result = 327705000;

                        }
                        else if (0 == target.DevType)
                        {
                            target.DeviceState = eProgressDeviceStates.Finished;
                            target.Result = 1638425000;
                            callBackChangedProgress(target);
                        }

                        // After a half-second pause, result is chosen from the static
                        // m_bOnDownUploadError flag.
                        Thread.Sleep(500);
                        if (ON == m_bOnDownUploadError)
                        {
                            result = 1638490538;
                        }
                        else
                        {
                            result = 1638425000;
                        }

                    }
                    catch (AdminConsoleException ex2)
                    {
                        // Errors thrown above carry their own code, and it replaces Result so the
                        // caller sees the code built from the failing step.
                        aex = ex2;
                        SharedInstance.AppLog.WriteOld(aex.ToString());

                        if (null != target)
                        {
                            target.Result = aex.ErrorCode;
                        }
                    }
                    catch (Exception ex2)
                    {
                        // Any other exception is logged and mapped to a single fixed code.
                        ex = ex2;
                        SharedInstance.AppLog.WriteOld(ex.ToString());

                        if (null != target)
                        {
                            target.Result = 328032682;
                        }
                    }
                    finally
                    {
                        // finally runs on success, after both catches and on the early cancel
                        // return, so END is the last state reported from the try block.
                        target.DeviceState = eProgressDeviceStates.Finished;
                        if (null != s)
                        {
                            // The serial that GetSerialNo may have updated is copied back even
                            // after a failure.
                            target.SerialNo = s.serialNo;
                        }
                        callBackChangedProgress(target);

                    }
                }
                else
                {
                    // Types other than 1 are refused with the same code as the BB and H.265
                    // models.
                    target.Result = 328010695;
                    target.DeviceState = eProgressDeviceStates.Finished;
                    callBackChangedProgress(target);
                }

            }
        }
    }
}
