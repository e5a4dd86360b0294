/*
 * These are the jobs for camera extension apps: reading app info, requesting and registering
 * unlock keys, managing app packages, IoT extension modules, and AI onsite or encoder data. The
 * thread-based jobs fill a DevSettingData with apps built from the options. They pass it through
 * the slot array from ExtensionInstallParameter, or an equivalent array, to a DeviceCtrl thread,
 * and then print what the thread left in it using PrintApps. JobExtApp and JobAiOnsite make direct
 * DeviceCtrl or CamCtrl calls instead and print their result codes or HTTP responses. The Install
 * alias names the slot enum shared by the key and IoT threads.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using Lorvolin.Bus.AdminConsole.AcCamCtrl;
using Lorvolin.Bus.AdminConsole.AcCommon;
using Lorvolin.Bus.AdminConsole.AcForms;
using Lorvolin.Bus.AdminConsole.AcRecCamCtrl;
using Lorvolin.Bus.AdminConsole.AcSettingCtrl;
using Install = Lorvolin.Bus.AdminConsole.AcRecCamCtrl.DeviceCtrl.eThreadParmGetExtensionInstall;

namespace Lorvolin.Bus.AdminConsole
{
    public static partial class Program
    {
        /// <summary>
        /// J17: 拡張アプリ情報 (インストール済みアプリ・設定・解除キーの登録状態) を読む
        /// </summary>
        private static bool JobExtInfo()
        {
            TargetDeviceInfo dev = IdentifiedDevice(out DeviceCtrl.StGetInfo info);
            // The discarded out value is the camera key map from --set. Only the settings data is
            // needed here.
            DevSettingData dsd = Settings(out _);
            object[] p = new object[(int)DeviceCtrl.eThreadParmGetExtensionInfo.Max];
            p[(int)DeviceCtrl.eThreadParmGetExtensionInfo.DeviceInfo] = dev;
            p[(int)DeviceCtrl.eThreadParmGetExtensionInfo.DevSettingData] = dsd;
            p[(int)DeviceCtrl.eThreadParmGetExtensionInfo.Callback] = new DeviceCtrl.DelegateCallbackChangedExecuteState(OnStateChanged);
            p[(int)DeviceCtrl.eThreadParmGetExtensionInfo.CheckBoxPing] = !Flag("no-ping");
            p[(int)DeviceCtrl.eThreadParmGetExtensionInfo.CancelTokenSrc] = new CancellationTokenSource();
            bool success = RunThread(DeviceCtrl.ThreadExtensionApiInfo, p, dev);
            // The thread writes the app list into dsd, so it is printed after RunThread returns.
            PrintApps(dsd, DevSettingData.DeviceProperty.ExtensionAppInfo);
            return success;
        }

        /// <summary>
        /// J18: 解除キーの発行をキーサーバ (--key-server URL、2つ目は予備) に要求する。
        /// カメラID と アプリは機器から読み、--activation AKNO:REGISTID のアプリを加える
        /// </summary>
        private static bool JobExtKeyGet()
        {
            TargetDeviceInfo dev = Device();
            List<string> servers = Opts("key-server");
            // With no --key-server given, the job falls through to RequiredOpt for that option
            // name.
            if (0 == servers.Count)
            {
                RequiredOpt("key-server");
            }
            DevSettingData dsd = Settings(out _);
            // The camera ID and the installed apps are read into dsd synchronously before the key
            // thread runs. If that read fails, the job ends with its result code.
            int result = DeviceCtrl.GetExtensionApiInfo(dev, dsd, out _);
            if (!DeviceCtrl.IsSuccess(result))
            {
                return PrintResult(result);
            }
            object apps = null;
            dsd.GetItemValue(DevSettingData.DeviceProperty.ExtensionAppInfo, ref apps);
            // A missing property becomes an empty list. A non-null value must be an
            // ExtensionAppInfo array for the cast to succeed.
            List<ExtensionAppInfo> list = new List<ExtensionAppInfo>((ExtensionAppInfo[])apps ?? new ExtensionAppInfo[0]);
            foreach (string pair in Opts("activation"))
            {
                // The split is at the first colon, so "AK1:RG:9" gives AkNo "AK1" and CryptNo
                // "RG:9". A pos of 0 or less rejects both a missing colon and an empty AKNO. An
                // empty REGISTID, as in "AK1:", is accepted.
                int pos = pair.IndexOf(':');
                if (pos <= 0)
                {
                    throw new ArgumentException("--activation takes AKNO:REGISTID: " + pair);
                }
                list.Add(new ExtensionAppInfo { AkNo = pair.Substring(0, pos), CryptNo = pair.Substring(pos + 1) });
            }
            // The device apps and the --activation apps are written back together so the key
            // thread sees both.
            dsd.SetItemValue(DevSettingData.DeviceProperty.ExtensionAppInfo, list.ToArray());
            object[] p = ExtensionInstallParameter(dev, dsd, null);
            // The first server is primary and the last is secondary. With one server, both slots
            // hold the same URL; with three, the middle one is not used.
            p[(int)Install.KMSServerURL] = servers[0];
            p[(int)Install.KMSServerURL_Secondary] = servers[servers.Count - 1];
            bool success = RunThread(DeviceCtrl.ThreadExtensionApiKeyGet, p, dev);
            // ResultExt is read from dev after the thread finishes.
            s_out.WriteLine("resultExt={0}", dev.ResultExt);
            PrintApps(dsd, DevSettingData.DeviceProperty.ExtensionAppInfo);
            return success;
        }

        /// <summary>
        /// J19: 解除キー (--key、複数可) をカメラに登録し、登録キー一覧を読み直す
        /// </summary>
        private static bool JobExtKeyRegist()
        {
            TargetDeviceInfo dev = IdentifiedDevice(out DeviceCtrl.StGetInfo info);
            int result;
            // Each --key becomes an app entry with only RegistrationKey set. For example, two
            // --key options give two entries.
            List<ExtensionAppInfo> apps = Opts("key").ConvertAll(key => new ExtensionAppInfo { RegistrationKey = key });
            if (0 == apps.Count)
            {
                RequiredOpt("key");
            }
            DevSettingData dsd = Settings(out _);
            dsd.SetItemValue(DevSettingData.DeviceProperty.ExtensionAppInfo, apps.ToArray());
            // IotSetType is null because this is not an IoT operation.
            bool success = RunThread(DeviceCtrl.ThreadExtensionApiKeyRegist, ExtensionInstallParameter(dev, dsd, null), dev);
            s_out.WriteLine("registeredFuncIds={0}", dev.KMS_FuncID);
            int count = 0;
            Dictionary<string, List<string>> keys = null;
            // The key list is re-read directly from the camera after registration. If keys comes
            // back null, nothing is listed, and each function ID prints one line per key.
            result = DeviceCtrl.GetRegKeyListDetail(dev.IpAddress, dev.HttpPort, dev.UserName, dev.Password, ref count, ref keys, dev.Https);
            s_out.WriteLine("regCount={0}", count);
            foreach (KeyValuePair<string, List<string>> item in keys ?? new Dictionary<string, List<string>>())
            {
                item.Value.ForEach(key => s_out.WriteLine("regKey funcId={0} key={1}", item.Key, key));
            }
            return success && DeviceCtrl.IsSuccess(result);
        }

        /// <summary>
        /// J20: 拡張アプリの管理 (--action list|config|install|update|start|stop|uninstall|restart、--file パッケージ、--app インストールID)
        /// </summary>
        private static bool JobExtApp()
        {
            TargetDeviceInfo dev = Device();
            DeviceCtrl.StGetInfo info;
            int result = Identify(dev, out info);
            string action = RequiredOpt("action");
            // The result is checked after --action is read, so a missing --action is handled by
            // RequiredOpt before any identification result is printed.
            if (!DeviceCtrl.IsSuccess(result))
            {
                return PrintResult(result);
            }
            DeviceCtrl ctrl = null;
            // The controller is always created for the Camera kind. The cast at the next step
            // needs the returned instance to be a CamCtrl, or it throws an InvalidCastException.
            result = DeviceCtrl.CreateInstance(SystemAdmin.eSaDeviceKinds.Camera, dev.ModelNo, ref ctrl);
            if (!DeviceCtrl.IsSuccess(result))
            {
                return PrintResult(result);
            }
            CamCtrl cam = (CamCtrl)ctrl;
            string fault = string.Empty, config = string.Empty;
            switch (action)
            {
                case "list":
                    DevSettingData dsd = Settings(out _);
                    result = DeviceCtrl.GetExtensionApiInfo(dev, dsd, out _);
                    PrintApps(dsd, DevSettingData.DeviceProperty.ExtensionAppInfo);
                    break;
                case "config":
                    // --app gives the install ID whose configuration text is fetched into config.
                    result = DeviceCtrl.GetAppliConfigDetail(dev.IpAddress, dev.HttpPort, dev.UserName, dev.Password, ref config, dev.Https, RequiredOpt("app"));
                    s_out.WriteLine("config={0}", config);
                    break;
                case "install":
                    result = cam.InstallKmsApplicationS2(dev.IpAddress, dev.HttpPort, dev.UserName, dev.Password, Path.GetFullPath(RequiredOpt("file")), dev.Https);
                    break;
                case "update":
                    result = cam.UpdateKmsApplicationS2(dev.IpAddress, dev.HttpPort, dev.UserName, dev.Password, Path.GetFullPath(RequiredOpt("file")), dev.Https, RequiredOpt("app"));
                    break;
                case "start":
                    result = DeviceCtrl.StartExtApplication(dev.IpAddress, dev.HttpPort, dev.UserName, dev.Password, RequiredOpt("app"), dev.Https);
                    break;
                case "stop":
                    result = DeviceCtrl.StopExtApplication(dev.IpAddress, dev.HttpPort, dev.UserName, dev.Password, RequiredOpt("app"), dev.Https);
                    break;
                case "uninstall":
                    // The fault code string filled by the uninstall call is printed whatever the
                    // result.
                    result = DeviceCtrl.AppliUninstall(dev.IpAddress, dev.HttpPort, dev.UserName, dev.Password, RequiredOpt("app"), ref fault, dev.Https);
                    s_out.WriteLine("faultCode={0}", fault);
                    break;
                case "restart":
                    result = cam.KmsCameraRestart(dev.IpAddress, dev.HttpPort, dev.UserName, dev.Password, dev.Https);
                    break;
                default:
                    throw new ArgumentException("--action takes list|config|install|update|start|stop|uninstall|restart: " + action);
            }
            return PrintResult(result);
        }

        /// <summary>
        /// J21: IoT 拡張モジュール (--action mode|install|update|uninstall|setting|key、--value コンテナモード、--file モジュール、
        /// --app 機能ID と --key 登録キー (ステーションのアプリ、同じ順))
        /// </summary>
        private static bool JobIot()
        {
            TargetDeviceInfo dev = IdentifiedDevice(out DeviceCtrl.StGetInfo info);
            string action = RequiredOpt("action");
            DeviceCtrl.eThreadCamIotSetType type;
            switch (action)
            {
                case "mode": type = DeviceCtrl.eThreadCamIotSetType.ExtModuleSet; break;
                // install and update share the same thread type and are told apart by the
                // InstallOrUpdate slot set further down.
                case "install": case "update": type = DeviceCtrl.eThreadCamIotSetType.ExtModuleInstall; break;
                case "uninstall": type = DeviceCtrl.eThreadCamIotSetType.ExtModuleUninstall; break;
                case "setting": type = DeviceCtrl.eThreadCamIotSetType.ExtModuleSpecificSetting; break;
                case "key": type = DeviceCtrl.eThreadCamIotSetType.ExtModuleKeyEntry; break;
                default: throw new ArgumentException("--action takes mode|install|update|uninstall|setting|key: " + action);
            }
            DevSettingData dsd = Settings(out _);
            // エッジコンテナ対応は機器の設定データで判定する
            string setdata = null;
            // Only the EXT_CONTAINER_SUPPORT key is fetched. Its text becomes dsd.Setdata for the
            // thread to examine.
            DeviceCtrl.GetDataByKey(dev, new[] { "EXT_CONTAINER_SUPPORT" }, ref setdata);
            dsd.Setdata = setdata;
            List<string> funcIds = Opts("app"), keys = Opts("key");
            // --app and --key are paired by position. For example, --app 10 --app 20 --key K1
            // gives (10, K1) and (20, ""); keys beyond the number of --app entries are dropped.
            ExtensionAppInfo[] apps = new ExtensionAppInfo[funcIds.Count];
            for (int i = 0; i < apps.Length; i++)
            {
                apps[i] = new ExtensionAppInfo { FuncId = funcIds[i], RegistrationKey = i < keys.Count ? keys[i] : string.Empty };
            }
            dsd.SetItemValue(DevSettingData.DeviceProperty.StationIotExtSetting, apps);
            // Opt returns null when --value is absent, so the container mode can be null.
            dev.IotExtContainerMode = Opt("value");
            dev.FirmwarePath1 = null == Opt("file") ? null : Path.GetFullPath(Opt("file"));
            // Result is reset to the normal-end value before the thread runs, and the thread
            // reports through dev.
            dev.Result = AppConst.RESULT_NORMAL_END;
            // The ping choice is stored in the static DeviceCtrl.ChkBoxPing as well as in the
            // CheckBoxPing slot.
            DeviceCtrl.ChkBoxPing = !Flag("no-ping");
            object[] p = ExtensionInstallParameter(dev, dsd, type);
            // The slot is true for install, false for update and null for every other action.
            p[(int)Install.InstallOrUpdate] = "install" == action ? (object)true : "update" == action ? (object)false : null;
            bool success = RunThread(DeviceCtrl.ThreadSetIotDataCgiSend, p, dev);
            object version = null;
            // The IoT version and extension status are read from dsd after the thread, then the
            // station app list is printed.
            dsd.GetItemValue(DevSettingData.DeviceProperty.IotVersion, ref version);
            s_out.WriteLine("iotVersion={0} iotExtStatus={1}", version, dsd.IotExtStatus);
            PrintApps(dsd, DevSettingData.DeviceProperty.StationIotExtSetting);
            return success;
        }

        /// <summary>
        /// J22: AI オンサイト / AI エンコーダのデータと機器連携データ (--action send|get|list|start|stop|link、--app インストールID、
        /// send: --file 学習ファイル または --value データ (--encoder でエンコーダ向け)、get: --value ファイルID で --out に保存、
        /// start/stop: --export で書出し (既定は取込み)、link: --value setdata の値)
        /// </summary>
        private static bool JobAiOnsite()
        {
            TargetDeviceInfo dev = Device();
            string action = RequiredOpt("action");
            string response = null, file = Opt("file"), value = Opt("value");
            // httpState stays -1 for calls that do not report a status, namely link and the two
            // --value send paths.
            int httpState = -1;
            bool success;
            switch (action)
            {
                case "link":
                    success = DeviceCtrl.SendDeviceLinkData(dev.IpAddress, dev.HttpPort, dev.UserName, dev.Password, dev.Https, RequiredOpt("value"));
                    break;
                case "send":
                    // --file takes priority over --value. --encoder matters only when no file is
                    // given, and then selects the encoder call.
                    success = null != file
                        ? DeviceCtrl.HttpPostAiOnsiteFile(dev.IpAddress, dev.HttpPort, dev.UserName, dev.Password, dev.Https, RequiredOpt("app"), Path.GetFullPath(file), Path.GetFileName(file), ref httpState, ref response)
                        : Flag("encoder")
                        ? DeviceCtrl.SendAiEncoderAdamData(dev.IpAddress, dev.HttpPort, dev.UserName, dev.Password, dev.Https, RequiredOpt("value"), RequiredOpt("app"), ref response)
                        : DeviceCtrl.SendAiOnsiteAdamData(dev.IpAddress, dev.HttpPort, dev.UserName, dev.Password, dev.Https, RequiredOpt("value"), RequiredOpt("app"), ref response);
                    break;
                case "start":
                case "stop":
                    // Import is the default, and --export switches to export. The last flag is
                    // true for start and false for stop.
                    success = DeviceCtrl.HttpPostAiOnsiteFileStartOrStop(dev.IpAddress, dev.HttpPort, dev.UserName, dev.Password, dev.Https, RequiredOpt("app"), !Flag("export"), "start" == action, ref httpState, ref response);
                    break;
                case "list":
                    success = DeviceCtrl.HttpGetAiOnsiteListModelOrAll(dev.IpAddress, dev.HttpPort, dev.UserName, dev.Password, dev.Https, RequiredOpt("app"), ref httpState, ref response);
                    break;
                case "get":
                    // Without --value, get fetches the app's data into response, with no file
                    // transfer.
                    if (null == value)
                    {
                        success = DeviceCtrl.HttpGetAiOnsiteData(dev.IpAddress, dev.HttpPort, dev.UserName, dev.Password, dev.Https, RequiredOpt("app"), ref httpState, ref response);
                        break;
                    }
                    Stream stream = null;
                    success = DeviceCtrl.GetAiOnsiteFiles(dev.IpAddress, dev.HttpPort, dev.UserName, dev.Password, dev.Https, RequiredOpt("app"), ref httpState, value, ref response, ref stream);
                    if (success)
                    {
                        // Only the last path segment of --value names the output file. For
                        // example, a/b.bin is saved as <out>/b.bin.
                        string path = Path.Combine(OutDir(), Path.GetFileName(value));
                        // Both using blocks dispose the device stream and the new file once the
                        // copy ends.
                        using (stream)
                        using (FileStream output = File.Create(path))
                        {
                            stream.CopyTo(output);
                        }
                        s_out.WriteLine("file={0}", path);
                    }
                    break;
                default:
                    throw new ArgumentException("--action takes send|get|list|start|stop|link: " + action);
            }
            // The response is trimmed. A null response prints as empty.
            s_out.WriteLine("httpStatus={0} response={1}", httpState, response?.Trim());
            s_out.WriteLine("result={0}", success ? "success" : "failure");
            return success;
        }

        /// <summary>
        /// 解除キー・IoT スレッドの引数 (eThreadParmGetExtensionInstall の順)
        /// </summary>
        private static object[] ExtensionInstallParameter(TargetDeviceInfo dev, DevSettingData dsd, DeviceCtrl.eThreadCamIotSetType? type)
        {
            // Slots not set here, such as the key-server URLs, stay null until the caller fills
            // them.
            object[] p = new object[(int)Install.Max];
            p[(int)Install.DeviceInfo] = dev;
            p[(int)Install.DevSettingData] = dsd;
            p[(int)Install.Callback] = new DeviceCtrl.DelegateCallbackChangedExecuteState(OnStateChanged);
            p[(int)Install.CheckBoxPing] = !Flag("no-ping");
            p[(int)Install.CancelTokenSrc] = new CancellationTokenSource();
            // null marks a key job. The IoT job passes its chosen set type.
            p[(int)Install.IotSetType] = type;
            return p;
        }

        /// <summary>
        /// 設定データのアプリ一覧 (2ch目以降は DevicePropertyCh.ExtensionInfo) と各アプリの設定を表示する
        /// </summary>
        private static void PrintApps(DevSettingData dsd, DevSettingData.DeviceProperty prop)
        {
            object value = null;
            dsd.GetItemValue(DevSettingData.DeviceProperty.MprId, ref value);
            s_out.WriteLine("mprId={0}", value);
            // Channel 1 reads the property the caller passes. Channel 2 and later read the
            // per-channel ExtensionInfo at index ch - 2, so channel 2 uses index 0. When
            // ChannelNum is 0, only mprId is printed.
            for (int ch = 1; ch <= dsd.ChannelNum; ch++)
            {
                value = null;
                if (1 == ch)
                {
                    dsd.GetItemValue(prop, ref value);
                }
                else
                {
                    dsd.GetItemValue(DevSettingData.DevicePropertyCh.ExtensionInfo, ref value, ch - 2);
                }
                // A channel whose value is null prints no app lines.
                foreach (ExtensionAppInfo app in (ExtensionAppInfo[])value ?? new ExtensionAppInfo[0])
                {
                    s_out.WriteLine("app ch={0} funcId={1} kind={2} installId={3} version={4} trial={5} keyState={6} key={7}",
                        ch, app.FuncId, app.ExtKind, app.InstallId, app.AplVersion, app.RemainTraialTime, app.RegKeyState, app.RegistrationKey);
                    ExtensionAppInfo.AplConfig config = app.AplConfigInfo;
                    // A config line is printed only when the app has response text.
                    if (0 < config.CgiString.Length)
                    {
                        s_out.Write("config installId={0} version={1}.{2}", app.InstallId, config.MajorVersion, config.MinorVersion);
                        foreach (KeyValuePair<string, List<string>> item in config.AplConfigDict)
                        {
                            // Index 1 of each entry is printed. An entry with fewer than two items
                            // throws an ArgumentOutOfRangeException.
                            s_out.Write(" {0}={1}", item.Key, item.Value[1]);
                        }
                        s_out.WriteLine();
                    }
                }
            }
        }
    }
}
