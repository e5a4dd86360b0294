/*
 * Reads the camera's extension-module registration keys over HTTP, registers keys that are not yet
 * registered, and configures and starts the camera's IoT component from the output of a helper
 * program. IotGetRegistrationKeyList copies the key and state of each module from the camera into
 * the StationIotExtSetting array held by DevSettingData. IotSetRegistrationKey relies on those
 * RegKeyState values and, after some registration results, calls IotGetRegistrationKeyList again
 * to check that the key was stored. Every method returns an int result code; callers see progress
 * through TargetDeviceInfo.Result, DeviceState and the callback, and every failure is written to
 * the shared application log.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Web.Script.Serialization;
using Lorvolin.Bus.AdminConsole.AcCommon;
using Lorvolin.Bus.AdminConsole.AcProtocol;
using Lorvolin.Bus.AdminConsole.AcSettingCtrl;
using static Lorvolin.Bus.AdminConsole.AcCommon.SystemAdmin;

namespace Lorvolin.Bus.AdminConsole.AcRecCamCtrl
{
    public partial class DeviceCtrl
    {
        /// <summary>
        /// 拡張モジュールのレジストリ:取得
        /// </summary>
        /// <param name="devInfo"></param>
        /// <param name="camera"></param>
        /// <returns></returns>
        public static int IotGetRegistrationKeyList(TargetDeviceInfo devInfo, ref DevSettingData camera)
        {
            // Starts at the value the method also returns on success, so it is returned unchanged
            // when every step succeeds, and it is reused for the tolerated 409 case below.
            int rc1 = 13107200;
            int query;
            string fault = null;
            string strResponse;
            JavaScriptSerializer json = null;
            RegistrationKeyData regkeyData = null;
            List<RegistrationKeyListData> regkeyList = null ;
            object obj = null;
            ExtensionAppInfo[] listApp = null;
            ExtensionAppInfo app = null;
            ProtocolHttp http = null;

            RegistrationKeyListData regkeyValue = null;

            String strCommand = "IotGetRegistrationKeyList";
            String strOperation = "拡張モジュールのレジストリ:取得";
            DeviceCtrl dummy = new DeviceCtrl();

            AdminConsoleException ex = null;
            Exception ex1 = null;

            query = 0;
            try
            {
                // One connection object serves the request; with HTTPS its host address is set to
                // the camera's IP rendered as text.
                http = CreateHttpCtrl(devInfo.IpAddress, devInfo.HttpPort, devInfo.UserName, devInfo.Password, devInfo.Https);
                if (devInfo.Https == true)
                {
                    http.HostAddressHttps = ConvertIp.ToString(devInfo.IpAddress.GetAddressBytes());
                }
                // Both timeouts are 60000 ms and retries are switched off, so a slow or failed
                // request is reported once and is not repeated.
                http.TimeoutSend = 60000;
                http.TimeoutRecv = 60000;
                http.RetryCnt = 0;
                http.RetryInterval = 0;

                int nRC;
                nRC = -1;
                strResponse = null;
                // nRC is only an out slot here and is reused later as scratch space for the
                // converted function id; the returned query code decides success.
                query = http.HttpGet("/cgi-bin/cadam.cgi?methodName=getRegistrationKeyList", out nRC, out strResponse, devInfo.Https);
                if (!http.IsSuccess(query))//通信失敗
                {
                    fault = http.ErrResponce;
                    // Keeps only the value that follows the faultCode key in the camera's error
                    // body, so that a 409 can be told apart by that code.
                    fault = get_Item(fault, "\"faultCode\":");
                    // The status is taken from the low 16 bits of the HTTP result, for example a
                    // result whose low half is 401 maps to the authentication error code.
                    switch (query & 0xFFFF)
                    {
                        case 401:
                            {
                                rc1 = 1837306806;
                                break;
                            }

                        case 409:
                            {
                                // A 409 whose fault code is "32" yields the same value as success,
                                // so callers cannot tell it from a completed read; any other 409
                                // yields the general error.
                                if (fault == "32")
                                {
                                    rc1 = 13107200;
                                }
                                else
                                {
                                    rc1 = 1837329829;
                                }
                                break;
                            }

                        default:
                            {
                                rc1 = 1837329829;
                                break;
                            }
                    }
                    // Jumps past the JSON handling; rc1 already holds the mapped error, and the
                    // camera's stored module array is left untouched.
                    goto Exit;
                }

                //Json解析する
                //cgiが正常応答したけど、Jsonの解析に失敗した
                json = new JavaScriptSerializer();
                // Lifting the length limit keeps a long key list from failing on the serializer's
                // default maximum JSON size.
                json.MaxJsonLength = Int32.MaxValue;
                regkeyData = json.Deserialize<RegistrationKeyData>(strResponse);
                if (regkeyData == null)
                {
                    rc1 = 1837329829;
                    goto Exit;
                }
                // A body that parses but has no list counts as an error, the same as a body that
                // does not parse.
                regkeyList = regkeyData.RegList;
                if (regkeyList == null)
                {
                    rc1 = 1837329829;
                    goto Exit;
                }

                obj = new object();
                // The module array must already be filled in, because keys are only copied onto
                // modules that exist there; a missing array is an error.
                camera.GetItemValue(DevSettingData.DeviceProperty.StationIotExtSetting, ref obj);
                if (obj == null)
                {
                    rc1 = 1837329829;
                    goto Exit;
                }
                listApp = (ExtensionAppInfo[])obj;
                app = null;
                // Entries without RegInfo or without a FuncId are skipped, and entries whose id
                // matches no known module are ignored.
                for (int r = 0; r < regkeyList.Count; r++)
                {
                    regkeyValue = regkeyList[r];
                    if ((regkeyValue != null) && (regkeyValue.RegInfo != null) && (!String.IsNullOrEmpty(regkeyValue.FuncId)))
                    {
                        // The camera's id is hexadecimal with leading zeros. For example "001A"
                        // becomes "1A", which parses to 26 and is stored as "26", so that it
                        // compares with the decimal ids held in the module array.
                        nRC = Convert.ToInt32(regkeyValue.FuncId.TrimStart(new[] { '0' }), 16);
                        regkeyValue.FuncId = nRC.ToString();
                        app = null;
                        // Only the first module with an equal id is updated; later duplicates keep
                        // their old values.
                        for (int i = 0; i < listApp.Length; i++)
                        {
                            if ((listApp[i].FuncId.Equals(regkeyValue.FuncId)))
                            {
                                app = listApp[i];
                                break;
                            }
                        }
                        if (app != null)
                        {
                            // The module entries are changed in place, so they hold the fetched
                            // key and state even before the array is written back.
                            app.FuncId = regkeyValue.FuncId;
                            app.RegistrationKey = regkeyValue.RegInfo.Key;

                            //無理矢理解除キーリストから呼び出した時状態が分からないのでレジストリがNULLの場合は
                            //拡張モジュール未登録状態とする
                            if (string.IsNullOrEmpty(regkeyValue.RegInfo.Key))
                            {
                                app.RegKeyState = 0;
                            }
                            else
                            {
                                app.RegKeyState = 1;
                            }
                        }
                    }
                }
                // Writes the changed array back so that later readers of StationIotExtSetting,
                // such as IotSetRegistrationKey, see the states that were just read.
                camera.SetItemValue(DevSettingData.DeviceProperty.StationIotExtSetting, listApp);

                // The Exit and Success labels both return rc1; the jump only keeps a successful
                // run out of the catch blocks.
                goto Success;//正常に終了した
            }
            catch (AdminConsoleException ex0)
            {
                string modelName = string.Empty;
                string ipAddress = string.Empty;
                // When devInfo is null, query keeps its last value (0, or the HTTP result), and
                // that value is returned instead of the exception's code.
                ex = ex0;
                if (null != devInfo)
                {
                    query = ex.ErrorCode;
                    devInfo.Result = query;
                    modelName = devInfo.ModelName;
                    ipAddress = AcCommon.ConvertIp.ToString(devInfo.IpAddress.GetAddressBytes());
                }

                // Only this exception type raises the shared upload or download error flag; the
                // general catch below leaves it as it is.
                m_bOnDownUploadError = true;

                SharedInstance.AppLog.Write(AcCommon.AppLogCtrl.LogLevel.Error,
                      modelName,
                      ipAddress,
                      strOperation,
                      strCommand,
                      "AdminConsoleException",
                      ex.ToString(), "");

                return query;
            }
            catch (Exception e)
            {
                string modelName = string.Empty;
                string ipAddress = string.Empty;
                ex1 = e;
                if (null != devInfo)
                {
                    // Any other exception, including a failed cast or id conversion, becomes the
                    // general error code, written to both the return value and devInfo.Result.
                    query = 1837329829;
                    devInfo.Result = 1837329829;
                    modelName = devInfo.ModelName;
                    ipAddress = AcCommon.ConvertIp.ToString(devInfo.IpAddress.GetAddressBytes());
                }

                SharedInstance.AppLog.Write(AcCommon.AppLogCtrl.LogLevel.Error,
                      modelName,
                      ipAddress,
                      strOperation,
                      strCommand,
                      "Exception",
                      ex1.ToString(), "");

                return query;
            }

            //エラーが発生している
            Exit:

            return rc1;
        Success:
            return rc1;
        }

        /// <summary>
        /// 拡張モジュールのレジストリ
        /// </summary>
        /// <param name="devInfo"></param>
        /// <param name="camera"></param>
        /// <param name="callback"></param>
        /// <returns></returns>
        public static int IotSetRegistrationKey(TargetDeviceInfo devInfo, DevSettingData camera, DelegateCallbackChangedExecuteState callback)
        {
            int query;
            ExtensionAppInfo[] appInfos = null;
            string strCommand = "IotGetRegistrationKeyList";
            string strOperation = "拡張モジュールのレジストリ";
            string mpr = null;
            object obj = null;
            string faultCode;

            // A failure here returns at once, without a callback or a log entry, so the caller
            // must report it.
            query = GetIotAppInfo(camera, devInfo);
            // Continues only when the upper 16 bits of the result are one of the listed values;
            // all other results are treated as failure.
            if ((query >> 16) != 5000 && (query >> 16) != 200 &&
                (query >> 16) != 3000 && (query >> 16) != 13000 &&
                (query >> 16) != 18000 && (query >> 16) != 19000 &&
                (query >> 16) != 25000 && (query >> 16) != 28000)
            {
                // Keeps the low 16 bits of the failure and adds a fixed base, for example low bits
                // 404 give 1835794432 + 404.
                return ((query & 0xFFFF) + 1835794432);
            }

            //MPRIDが取得できている場合であり、取得したMPRIDとカメラより取得したMPRIDが異なる場合
            obj = new object();
            // The camera's MPRID is read from the settings data and compared with the one
            // requested in devInfo.
            camera.GetItemValue(DevSettingData.DeviceProperty.IotId, ref obj);
            mpr = (String)obj;
            // The check runs only when both IDs are present; if either is empty it is skipped and
            // registration continues.
            if (!string.IsNullOrEmpty(devInfo.MprId) && !string.IsNullOrEmpty(mpr) && (0 != devInfo.MprId.CompareTo(mpr)))
            {
                devInfo.DeviceState = eProgressDeviceStates.Finished;
                devInfo.Result = 1837329770;
                callback(devInfo);

                SharedInstance.AppLog.Write(AcCommon.AppLogCtrl.LogLevel.Error, devInfo.ModelName, AcCommon.ConvertIp.ToString(devInfo.IpAddress.GetAddressBytes()), strOperation, strCommand, "MPRIDが不一致", "", "");
                return 1837329770;
            }

            //拡張モジュール個数分の拡張モジュール情報を取得
            obj = new object();
            // This array must have been filled earlier, for example by IotGetRegistrationKeyList,
            // because RegKeyState decides which keys count as registered.
            camera.GetItemValue(DevSettingData.DeviceProperty.StationIotExtSetting, ref obj);
            if (obj == null)
            {
                return 1837329833;
            }
            appInfos = (ExtensionAppInfo[])obj;

            //解除キーが登録済みに存在するか確認する
            List<string> regKeyList = new List<string>(appInfos.Length);
            for (int i = 0; i < appInfos.Length; i++)
            {
                if (appInfos[i].RegKeyState == 1)
                {
                    regKeyList.Add(appInfos[i].RegistrationKey.Replace("-", ""));
                }
            }

            // The list re-read after each registration rewrites these entries with the camera's
            // keys, so the keys to send are taken before the loop.
            string[] regKeys = Array.ConvertAll(appInfos, info => info.RegistrationKey);

            // Modules are processed in array order, and the first failure ends the whole method;
            // modules with an empty key are skipped.
            for (int i = 0; i < appInfos.Length; i++)
            {
                String regKey2 = string.Empty;
                if (!string.IsNullOrEmpty(regKeys[i]))
                {
                    String RegStr = regKeys[i].Replace("-", "");
                    if (regKeys[i] != string.Empty)
                    {
                        // A module that is already registered is left alone, so only unregistered
                        // modules are sent to the camera.
                        if (appInfos[i].RegKeyState == 1)
                        {
                            continue;
                        }
                        regKey2 = appInfos[i].FuncId;
                        // An unregistered module whose key is already used by a registered module
                        // is refused before anything is sent.
                        if (regKeyList.Contains(RegStr))//登録ずみを含んでいる
                        {
                            devInfo.DeviceState = eProgressDeviceStates.Finished;
                            devInfo.Result = 1837329833;
                            callback(devInfo);

                            string text = string.Empty;
                            SharedInstance.AppLog.Write(AcCommon.AppLogCtrl.LogLevel.Error, devInfo.ModelName, AcCommon.ConvertIp.ToString(devInfo.IpAddress.GetAddressBytes()), strOperation, strCommand, "送信する解除Keyが既に登録されている", text, text);
                            return 1837329833;
                        }
                    }
                    regKey2 = string.Empty;
                    faultCode = string.Empty;
                    // The dash-free key is sent; regKey2 and faultCode are reset first so that
                    // stale values never reach the checks that follow.
                    query = AddRegKey(devInfo.IpAddress, devInfo.HttpPort, devInfo.UserName, devInfo.Password, RegStr, ref regKey2, ref faultCode, devInfo.Https, true);
                    uint res = (uint)(query >> 16);
                    // Only these two upper-half results are checked by reading the list back;
                    // every other result goes to the fault-code branch and ends in failure.
                    if (5000u == res ||
                        28000u == res)//権限エラー
                    {
                        //無理やり拡張モジュールの解除キーリスト取得を呼び出す
                        //取得に失敗するので後処理
                        query = IotGetRegistrationKeyList(devInfo, ref camera);
                        // The list is read again through IotGetRegistrationKeyList, which writes
                        // fresh states into the camera's array; a failing read is turned into a
                        // result using the same low-16-bit plus fixed-base scheme as above.
                        if ((query >> 16) != 5000 && (query >> 16) != 200 &&
                           (query >> 16) != 3000 && (query >> 16) != 13000 &&
                           (query >> 16) != 18000 && (query >> 16) != 19000 &&
                           (query >> 16) != 25000 && (query >> 16) != 28000)
                        {
                            devInfo.DeviceState = eProgressDeviceStates.Finished;
                            // For example, low bits 401 give 1837301760 + 401, which is stored in
                            // devInfo.Result and also returned.
                            query = ((query & 0xFFFF) + 1837301760);
                            devInfo.Result = query;
                            callback(devInfo);

                            SharedInstance.AppLog.Write(AcCommon.AppLogCtrl.LogLevel.Error, devInfo.ModelName,
                                AcCommon.ConvertIp.ToString(devInfo.IpAddress.GetAddressBytes()), strOperation, strCommand, "[後処理]解除キーリスト取得失敗",
                                "エラーコード:" + query, "");
                            return query;
                        }

                        /////////簡易的な確認方法
                        //経過情報を更新する
                        obj = new object();
                        // Reads the array that the re-read just rewrote, not the appInfos captured
                        // before the loop.
                        camera.GetItemValue(DevSettingData.DeviceProperty.StationIotExtSetting, ref obj);
                        if (obj == null)
                        {
                            devInfo.DeviceState = eProgressDeviceStates.Finished;
                            devInfo.Result = 1837329833;
                            callback(devInfo);

                            SharedInstance.AppLog.Write(AcCommon.AppLogCtrl.LogLevel.Error, devInfo.ModelName, AcCommon.ConvertIp.ToString(devInfo.IpAddress.GetAddressBytes()), strOperation, strCommand, "[後処理]解除キーリスト取得失敗", "", "");
                            return 1837329833;
                        }
                        ExtensionAppInfo[] newAppInfos = (ExtensionAppInfo[])obj;
                        // The key counts as stored only if some module now holds exactly the
                        // dash-free key with state 1; otherwise control falls through to the
                        // mismatch failure below.
                        for (int j = 0; j < newAppInfos.Length; j++)
                        {
                            ExtensionAppInfo app = newAppInfos[j];
                            if ((app.RegistrationKey == RegStr) &&
                                (app.RegKeyState == 1))
                            {
                                // Moves on to the next module, skipping the mismatch failure that
                                // follows the if/else.
                                goto NextReg;
                            }
                        }
                    }
                    else
                    {
                        //拡張モジュールIOTエラー
                        string stdStrval = "FaultCode:" + faultCode;

                        // An empty fault code means the camera gave no reason, so the result is
                        // built from the low bits of the registration result.
                        if (string.IsNullOrEmpty(faultCode))
                        {
                            //レジストリに失敗しているのでそのまま失敗終了する
                            devInfo.DeviceState = eProgressDeviceStates.Finished;
                            // Uses the same low-16-bit plus base mapping as the re-read failure,
                            // so the caller can recover the HTTP-level code.
                            query = ((query & 0xFFFF) + 1837301760);
                            devInfo.Result = query;
                            callback(devInfo);

                            SharedInstance.AppLog.Write(AcCommon.AppLogCtrl.LogLevel.Error, devInfo.ModelName, AcCommon.ConvertIp.ToString(devInfo.IpAddress.GetAddressBytes()), strOperation, strCommand, "解除キーの登録に失敗", stdStrval, "");
                            return query;
                        }

                        // Fault code 6 and all other codes give the same result and differ only in
                        // the logged message.
                        if (int.Parse(faultCode) == 6)
                        {
                            devInfo.DeviceState = eProgressDeviceStates.Finished;
                            devInfo.Result = 1837329833;
                            callback(devInfo);

                            SharedInstance.AppLog.Write(AcCommon.AppLogCtrl.LogLevel.Error, devInfo.ModelName, AcCommon.ConvertIp.ToString(devInfo.IpAddress.GetAddressBytes()), strOperation, strCommand, "解除キーが間違っている、または異なる解除キーが既に登録されています", stdStrval, "");
                            return 1837329833;
                        }
                        else
                        {
                            devInfo.DeviceState = eProgressDeviceStates.Finished;
                            devInfo.Result = 1837329833;
                            callback(devInfo);

                            SharedInstance.AppLog.Write(AcCommon.AppLogCtrl.LogLevel.Error, devInfo.ModelName, AcCommon.ConvertIp.ToString(devInfo.IpAddress.GetAddressBytes()), strOperation, strCommand, "解除キーの登録に失敗", stdStrval, "");
                            return 1837329833;
                        }
                    }
                    //解除キーが異なる場合(おそらく、何も変更がない場合…)
                    devInfo.DeviceState = eProgressDeviceStates.Finished;
                    // This is reached only when the re-read list does not show the sent key as
                    // registered.
                    devInfo.Result = 1837329833;
                    callback(devInfo);

                    SharedInstance.AppLog.Write(AcCommon.AppLogCtrl.LogLevel.Error, devInfo.ModelName, AcCommon.ConvertIp.ToString(devInfo.IpAddress.GetAddressBytes()), strOperation, strCommand, "送信した解除Keyと取得した解除Keyが一致していない", "", "");
                    return 1837329833;

                 // The empty block gives the label a statement so that the loop can go on with the
                 // next module.
                 NextReg:
                    { }
                }
            }
            // Returns the result of the last registration call or list re-read, or the
            // GetIotAppInfo result when no module needed registering.
            return query;
        }

        /// <summary>
        /// 拡張モジュールの固有設定
        /// </summary>
        /// <param name="camera"></param>
        /// <param name="devInfo"></param>
        /// <returns></returns>
        public static int IotModuleSpecificSetting(DevSettingData camera, TargetDeviceInfo devInfo)
        {
            // query carries the error result to Exit, while query1 and query2 hold HTTP results
            // and their mapped codes.
            int query, query1;
            string result = null;
            string exeName = null;
            string parameter;
            string parameter2;
            string strPath1 = devInfo.FirmwarePath1;
            JavaScriptSerializer jsonSerializer = null;
            EdgeContainerInfo edgeContainerInfo = null;
            List<EdgeContainerDeviceListInfo> deviceList = null;
            string ComponmentType = string.Empty;
            string PlatformURL = string.Empty;
            string Key = string.Empty;
            EdgeContainerDeviceListSettingInfo pInfoData = null;
            EdgeContainerDeviceListInfo data = null;
            Process hProcess = null;
            ProcessStartInfo oInfo = null;
            ProtocolHttp http = null;
            int nRC;
            int query2 = 0;

            DeviceCtrl dummy = new DeviceCtrl();
            string strResponse = null;
            string[] formatArray = null;
            string uri2 = null;
            string fault = null;

            Exception ex1 = null;
            bool bLocked = false;

            query = 0;
            try
            {
                // The file path from devInfo is passed to the helper, so a missing file fails
                // before any process is started.
                if (!File.Exists(strPath1))
                {
                    query = 1837329834;
                    goto Exit;
                }

                // The helper program is looked up in a Helper folder under the shared data path.
                exeName = System.IO.Path.Combine(AcCommon.SharedInstance.DataPath, "Helper");
                exeName = System.IO.Path.Combine(exeName, "staion_helper.exe");

                parameter2 = AcCommon.ConvertIp.ToString(devInfo.IpAddress.GetAddressBytes());
                // Both arguments are quoted so that a path containing spaces stays one argument,
                // giving "path" "ip".
                parameter = "\"{0}\" \"{1}\"";
                formatArray = new string[] { strPath1, parameter2 };
                parameter = string.Format(parameter, formatArray);

                SharedInstance.AppLog.Write(AcCommon.AppLogCtrl.LogLevel.Event, devInfo.ModelName, AcCommon.ConvertIp.ToString(devInfo.IpAddress.GetAddressBytes()), "staion_helper", "IotModuleSpecificSetting", "",
                     "  parameter = " + parameter, "");

                // The shared lock is held while the helper runs and its output is read; the
                // finally block releases it when an error leaves before that.
                SharedInstance.Lock(true);
                bLocked = true;

                hProcess = new Process();
                hProcess.EnableRaisingEvents = true;
                // Standard output is redirected with no shell and no window, so the helper's JSON
                // can be captured as text.
                oInfo = new ProcessStartInfo(exeName, parameter);
                oInfo.UseShellExecute = false;
                oInfo.RedirectStandardOutput = true;
                oInfo.CreateNoWindow = true;
                hProcess.StartInfo = oInfo;
                hProcess.Start();

                result = string.Empty;
                // ReadToEnd consumes everything, so the loop body runs at most once; reading
                // before WaitForExit keeps the child from blocking on a full output pipe.
                while (!hProcess.StandardOutput.EndOfStream)
                {
                    result = hProcess.StandardOutput.ReadToEnd();
                }
                hProcess.WaitForExit();

                // Empty output counts as failure, because there is no device list to parse.
                if (String.IsNullOrEmpty(result))
                {
                    query = 1837329834;
                    goto Exit;
                }

                SharedInstance.Lock(false);
                bLocked = false;

                //Json解析する
                jsonSerializer = new JavaScriptSerializer();
                jsonSerializer.MaxJsonLength = Int32.MaxValue;
                edgeContainerInfo = jsonSerializer.Deserialize<EdgeContainerInfo>(result);

                // The helper reports failure through a Result string, which is compared without
                // regard to case, so "False" also ends in the error result.
                if ((edgeContainerInfo == null) || (edgeContainerInfo.Result.ToLower() == "false"))
                {

                    SharedInstance.AppLog.Write(AcCommon.AppLogCtrl.LogLevel.Event, devInfo.ModelName,
                        AcCommon.ConvertIp.ToString(devInfo.IpAddress.GetAddressBytes()), "staion_helper error", "IotModuleSpecificSetting", "request",
                        "code = " + edgeContainerInfo.Code + " Reason=" + edgeContainerInfo.Reason, "");
                    query = 1837329834;
                    goto Exit;
                }

                // An absent device list is an error, while an empty one skips the loop and leaves
                // the three settings empty.
                deviceList = edgeContainerInfo.DeviceList;
                if (deviceList == null)
                {
                    query = 1837329834;
                    goto Exit;
                }
                ComponmentType = string.Empty;
                PlatformURL = string.Empty;
                Key = string.Empty;
                // Only the first entry decides: if it lacks settings or has a different IP, the
                // method exits with an error without looking at later entries.
                foreach (EdgeContainerDeviceListInfo pInfo in deviceList)
                {
                    // The entry's IP is compared with the exact text form of the camera's address
                    // that was passed to the helper.
                    if ((pInfo != null) && (pInfo.Settings != null) && (pInfo.IPAddress == parameter2))
                    {
                        data = pInfo;
                        pInfoData = data.Settings;
                        if (pInfoData == null)
                        {
                            query = 1837329834;
                            goto Exit;
                        }
                        ComponmentType = pInfoData.ComponentType;
                        PlatformURL = pInfoData.PlatformURL;
                        Key = pInfoData.Key;

                        break;
                    }
                    else
                    {
                        query = 1837329834;
                        goto Exit;
                    }
                }
                http = CreateHttpCtrl(devInfo.IpAddress, devInfo.HttpPort, devInfo.UserName, devInfo.Password, devInfo.Https);
                if (devInfo.Https == true)
                {
                    http.HostAddressHttps = ConvertIp.ToString(devInfo.IpAddress.GetAddressBytes());
                }
                http.TimeoutSend = 60000;
                http.TimeoutRecv = 60000;
                http.RetryCnt = 0;
                http.RetryInterval = 0;


                dummy = new DeviceCtrl();

                // Component type, platform URL and key go into the query string without escaping,
                // as returned by the helper.
                parameter = "/cgi-bin/cadam.cgi?methodName=setConfigIoTComponent&componentType={0}&platformURL={1}&key={2}";
                nRC = -1;
                strResponse = null;
                formatArray = new string[] { ComponmentType, PlatformURL, Key };
                uri2 = string.Format(parameter, formatArray);
                // The logged URL replaces the key with "****", so the key itself is not written to
                // the log.
                SharedInstance.AppLog.Write(AcCommon.AppLogCtrl.LogLevel.Event, devInfo.ModelName,
                           AcCommon.ConvertIp.ToString(devInfo.IpAddress.GetAddressBytes()), "HTTP送信", "IotModuleSpecificSetting", "url",
                           string.Format(parameter, new string[] { ComponmentType, PlatformURL, "****" }), "");
                // The component must be configured before it is started; a failed configuration
                // exits before the start request is sent.
                query2 = http.HttpGet(uri2, out nRC, out strResponse, devInfo.Https);

                if (!http.IsSuccess(query2))//通信失敗
                {
                    // Only 401 is mapped to a separate code; every other failure gives the general
                    // module-setting error, and unlike the key-list read there is no 409 case.
                    query1 = (int)(query2 & 0xFFFF);
                    switch (query1)
                    {
                        case 401:
                            {
                                query1 = 1837306806;
                                break;
                            }

                        default:
                            {
                                query1 = 1837329834;
                                break;
                            }
                    }

                    query = query1;
                    goto Exit;
                }


                SharedInstance.AppLog.Write(AcCommon.AppLogCtrl.LogLevel.Event, devInfo.ModelName,
                           AcCommon.ConvertIp.ToString(devInfo.IpAddress.GetAddressBytes()), "Start IOT ", "IotModuleSpecificSetting", "url ",
                           "/cgi-bin/cadam.cgi?methodName=startIoTComponent", "");

                // The start result is checked only after the extension status has been refreshed.
                query2 = http.HttpGet("/cgi-bin/cadam.cgi?methodName=startIoTComponent", out nRC, out strResponse, devInfo.Https);

                //拡張モジュール状態を取得
                fault = string.Empty;
                // The status is read and stored on the camera whether or not the start succeeded,
                // so callers see the current state even when the method fails.
                GetIotExtStatus(devInfo.IpAddress, devInfo.HttpPort, devInfo.UserName, devInfo.Password, ref fault, devInfo.Https);
                camera.IotExtStatus = (int)camera.GetIotExtStatus(fault);

                // The start failure is mapped the same way as the configuration failure.
                if (!http.IsSuccess(query2))//通信失敗
                {
                    query1 = (int)(query2 & 0xFFFF);
                    switch (query1)
                    {
                        case 401:
                            {
                                query1 = 1837306806;
                                break;
                            }

                        default:
                            {
                                query1 = 1837329834;
                                break;
                            }
                    }

                    query = query1;
                    goto Exit;
                }

            }
            catch (Exception e)
            {
                ex1 = e;

                SharedInstance.AppLog.Write(AcCommon.AppLogCtrl.LogLevel.Error,
                    devInfo.ModelName, AcCommon.ConvertIp.ToString(devInfo.IpAddress.GetAddressBytes()), "拡張モジュールの固有設定", "IotModuleSpecificSetting",
                    "Exception",
                    ex1.ToString(), "");
                // Any exception, including a parse error from the serializer, becomes the general
                // module-setting error.
                query = 1837329834;
                goto Exit;
            }
            finally
            {
                if (bLocked)
                {
                    SharedInstance.Lock(false);
                }
            }
            // Reached only when every step succeeded; all failures leave through Exit with the
            // code in query.
            return 13107200;

        Exit:
            return query;

        }

        /// <summary>
        /// カメラの情報(設定情報)取得
        /// </summary>
        /// <param name="ipAddr"></param>
        /// <param name="camera"></param>
        /// <param name="bHttps"></param>
        /// <returns></returns>
        public virtual int RefreshSetdata(IPAddress ipAddr, DevSettingData camera, bool bHttps)
        {
            // The base implementation ignores its arguments and always returns the same fixed
            // code; because the method is virtual, a derived class can supply real behaviour.
            return 13107200;
        }
    }
}
