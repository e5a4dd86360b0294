/*
 * Extension-app information read for the settings, key and log jobs: the camera ID (MPR ID), the
 * installed application list and the registration keys the camera holds, merged into the
 * DevSettingData app arrays. Also the fixed result codes of the admin-reset and LPR threads and the
 * public start of the per-device Easy IP detail set (ThreadSetEasyIpDetail).
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading;
using System.Web.Script.Serialization;
using Lorvolin.Bus.AdminConsole.AcCommon;
using Lorvolin.Bus.AdminConsole.AcSettingCtrl;

namespace Lorvolin.Bus.AdminConsole.AcRecCamCtrl
{
    public partial class DeviceCtrl
    {
        /// <summary>
        /// 管理者設定解除・識別結果取得スレッドの結果コード
        /// </summary>
        public static class progressResult
        {
            /// <summary>開始</summary>
            public const int Initial = 0;
            /// <summary>キャンセルにより中断</summary>
            public const int SkipByAbend = (18001 << 16) | 5060;
            /// <summary>成功</summary>
            public const int Success = (5000 << 16) | 5000;
            /// <summary>想定外のエラー</summary>
            public const int UnknownError = (7007 << 16) | 5002;
        }

        /// <summary>
        /// カメラの Easy IP 詳細設定 (devSettingData の CameraTitle) をスレッドで開始する。
        /// 要求件数 m_RequestAsyncCnt を数え、進捗は CallbackChangedExecuteState に通知する。
        /// </summary>
        /// <param name="target">対象カメラ(結果は Result に入る)</param>
        /// <param name="cts">キャンセル</param>
        /// <param name="devSettingData">設定する値</param>
        /// <returns>開始したスレッド</returns>
        public Thread StartSetEasyIpDetail(TargetDeviceInfo target, CancellationTokenSource cts, DevSettingData devSettingData)
        {
            // The pending-request counter is shared with other threads, so it is raised under the
            // RequestAsync lock, and this happens before the worker thread is created.
            Lock(LockKids.RequestAsync, true);
            m_RequestAsyncCnt++;
            Lock(LockKids.RequestAsync, false);
            Thread thread = new Thread(ThreadSetEasyIpDetail);
            // ThreadSetEasyIpDetail gets a single object array, so it must unpack the items in
            // this order: target, progress callback
            // (CallbackChangedExecuteStateDownUploadProperties), cancellation source, settings.
            thread.Start(new object[] { target, new DelegateCallbackChangedExecuteState(CallbackChangedExecuteStateDownUploadProperties), cts, devSettingData });
            return thread;
        }

        /// <summary>
        /// 拡張アプリ情報を取得し、設定データに反映する。
        /// MprId にカメラID、ModelNo に機種番号、ExtensionAppInfo (2ch目以降は DevicePropertyCh.ExtensionInfo) に
        /// インストール済みアプリ (機能IDで既存の要素を更新し、無ければ追加)・その設定 (MakeUserAppInfo) と解除キーの登録状態を入れる
        /// </summary>
        /// <param name="devInfo">対象機器</param>
        /// <param name="devSetting">設定データ</param>
        /// <param name="dicRegKey">カメラが持つ解除キー (機能ID → 解除キー。"-1" はアプリに紐付かないキー)</param>
        /// <returns>eDevCtrlResult の値</returns>
        public static int GetExtensionApiInfo(TargetDeviceInfo devInfo, DevSettingData devSetting, out Dictionary<string, List<string>> dicRegKey)
        {
            // Every early return leaves dicRegKey null; it is set only on the success path at the
            // end.
            dicRegKey = null;
            string cameraId = string.Empty;
            // Three camera reads run in order: camera ID, installed app list, then registration
            // keys. The first one that fails returns its code, and devSetting is not touched.
            int ret = GetCameraIdDetail(devInfo.IpAddress, devInfo.HttpPort, devInfo.UserName, devInfo.Password, ref cameraId, devInfo.Https, false);
            if ((int)eDevCtrlResult.Success != ret)
            {
                return ret;
            }
            string appliList = string.Empty;
            ret = GetAppliListDetail(devInfo.IpAddress, devInfo.HttpPort, devInfo.UserName, devInfo.Password, ref appliList, devInfo.Https);
            if ((int)eDevCtrlResult.Success != ret)
            {
                return ret;
            }
            int regCount = 0;
            Dictionary<string, List<string>> regKeys = new Dictionary<string, List<string>>();
            ret = GetRegKeyListDetail(devInfo.IpAddress, devInfo.HttpPort, devInfo.UserName, devInfo.Password, ref regCount, ref regKeys, devInfo.Https);
            if ((int)eDevCtrlResult.Success != ret)
            {
                return ret;
            }

            // Writing to devSetting starts only after all three reads have succeeded.
            devSetting.SetItemValue(DevSettingData.DeviceProperty.MprId, cameraId);
            devSetting.ModelNo = devInfo.ModelNo;

            // The camera's keys are keyed again by decimal function ID so they match the decimal
            // FuncId stored on each app below. If two hex keys give the same number, such as "A1"
            // and "00A1" (both "161"), the later entry replaces the earlier one.
            Dictionary<string, List<string>> keysByFuncId = new Dictionary<string, List<string>>();
            foreach (KeyValuePair<string, List<string>> item in regKeys)
            {
                keysByFuncId[ToDecimalFuncId(item.Key)] = item.Value;
            }
            CadamAppListData appData;
            try
            {
                // MaxJsonLength is raised to int.MaxValue so that a long app list does not go over
                // the serializer's default length limit. A parse error is logged and reported as
                // ServDevGetParameter.
                appData = new JavaScriptSerializer { MaxJsonLength = int.MaxValue }.Deserialize<CadamAppListData>(appliList);
            }
            catch (Exception ex)
            {
                SharedInstance.AppLog.WriteOld(ex.ToString());
                return (int)eDevCtrlResult.ServDevGetParameter;
            }
            if (null == appData || null == appData.AppList)
            {
                return (int)eDevCtrlResult.ServDevGetParameter;
            }
            foreach (CadamAppListDetailData app in appData.AppList)
            {
                // Entries with no function ID or no AppInfo block are skipped, not treated as
                // errors.
                if (null == app || string.IsNullOrEmpty(app.FuncId) || null == app.AppInfo)
                {
                    continue;
                }
                string funcId = ToDecimalFuncId(app.FuncId);
                int ch;
                // A channel that is missing, not numeric, or below 1 goes to channel 1. For
                // example, "0" becomes 1 and "3" stays 3.
                if (!int.TryParse(app.AppInfo.Channel, out ch) || ch < 1)
                {
                    ch = 1;
                }
                // ChannelNum only ever grows, up to the highest channel seen. Apps on channel 3
                // raise it to at least 3.
                devSetting.ChannelNum = Math.Max(devSetting.ChannelNum, ch);
                // The returned instance is updated in place by the assignments below and by
                // MakeUserAppInfo.
                ExtensionAppInfo info = FindOrAddExtensionApp(devSetting, ch, funcId);
                info.ExtKind = app.AppType;
                info.InstallId = app.AppInfo.InstallId;
                info.AplVersion = app.AppInfo.Version;
                int remain;
                // A remaining trial time that is not numeric is stored as 0.
                info.RemainTraialTime = int.TryParse(app.AppInfo.RemainTrialTime, out remain) ? remain : 0;
                // Download is enabled only when the camera reported an install ID.
                info.EnableDownload = !string.IsNullOrEmpty(info.InstallId);
                MakeUserAppInfo(devInfo, ref info, ch);
            }

            // 解除キーの登録状態: カメラが自分の機能IDで持っていれば登録済(1)
            object obj = null;
            // This pass reads only the channel 1 array. Entries stored per channel under
            // DevicePropertyCh.ExtensionInfo are not visited.
            devSetting.GetItemValue(DevSettingData.DeviceProperty.ExtensionAppInfo, ref obj);
            foreach (ExtensionAppInfo info in (ExtensionAppInfo[])obj ?? new ExtensionAppInfo[0])
            {
                List<string> keys;
                // If the camera has keys for the app's function ID, the state becomes 1 and the
                // first key is kept, but only when no key is set yet. If it has none, a state of 1
                // goes back to 0 and any other state is left unchanged.
                if (keysByFuncId.TryGetValue(info.FuncId, out keys) && 0 < keys.Count)
                {
                    info.RegKeyState = 1;
                    if (string.IsNullOrEmpty(info.RegistrationKey))
                    {
                        info.RegistrationKey = keys[0];
                    }
                }
                else if (1 == info.RegKeyState)
                {
                    info.RegKeyState = 0;
                }
            }
            // The returned dictionary uses decimal function IDs and also keeps the "-1" entry for
            // keys not tied to any app.
            dicRegKey = keysByFuncId;
            return (int)eDevCtrlResult.Success;
        }

        /// <summary>
        /// カメラが16進で返す機能IDを10進の文字列にする (例 "00A1" → "161")。"-1" (アプリなし) と16進でないものはそのまま
        /// </summary>
        private static string ToDecimalFuncId(string funcId)
        {
            int value;
            // For example, "1F" becomes "31", while "G1" is returned unchanged because it is not
            // valid hex.
            return ("-1" != funcId && int.TryParse(funcId, NumberStyles.HexNumber, null, out value)) ? value.ToString() : funcId;
        }

        /// <summary>
        /// 設定データのアプリ配列 (ch1 は ExtensionAppInfo、ch2以降は DevicePropertyCh.ExtensionInfo[ch-2]) から
        /// 機能IDの一致する要素を返す。無ければ配列に追加して返す
        /// </summary>
        private static ExtensionAppInfo FindOrAddExtensionApp(DevSettingData devSetting, int ch, string funcId)
        {
            object obj = null;
            // Channel 1 uses the device-level array. Channel n uses per-channel index n-2, so
            // channel 2 reads index 0.
            if (1 == ch)
            {
                devSetting.GetItemValue(DevSettingData.DeviceProperty.ExtensionAppInfo, ref obj);
            }
            else
            {
                devSetting.GetItemValue(DevSettingData.DevicePropertyCh.ExtensionInfo, ref obj, ch - 2);
            }
            // The array is copied into a list so an element can be appended. A missing array
            // counts as empty.
            List<ExtensionAppInfo> apps = new List<ExtensionAppInfo>((ExtensionAppInfo[])obj ?? new ExtensionAppInfo[0]);
            // This is an exact string match on the decimal function ID, and the first match wins.
            ExtensionAppInfo found = apps.Find(a => a.FuncId == funcId);
            if (null != found)
            {
                return found;
            }
            // A new entry carries only its function ID. The caller fills in the other fields.
            found = new ExtensionAppInfo { FuncId = funcId };
            apps.Add(found);
            // The whole enlarged array is written back, replacing the stored array for that
            // channel.
            if (1 == ch)
            {
                devSetting.SetItemValue(DevSettingData.DeviceProperty.ExtensionAppInfo, apps.ToArray());
            }
            else
            {
                devSetting.SetItemValue(DevSettingData.DevicePropertyCh.ExtensionInfo, apps.ToArray(), ch - 2);
            }
            return found;
        }
    }
}
