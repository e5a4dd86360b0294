/*
 * Handles the camera setting jobs built on DeviceCtrl's CGI send threads, plus direct upload,
 * memory-card backup and Easy IP. Most jobs load setting data and key mappings through Settings,
 * then build a positional parameter array in CgiSendParameter, which also identifies the device,
 * and run a Thread* body through RunThread. RunCgiSend first turns the --set values into a send
 * table with CgiCreate. JobUpload and JobSdBackup go through Camera instead, which identifies the
 * device and creates the camera control class; when no control results, they fall back to the
 * recorder upload or to printing the result. Output is key=value lines followed by the result
 * code.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using Lorvolin.Bus.AdminConsole.AcCamCtrl;
using Lorvolin.Bus.AdminConsole.AcCommon;
using Lorvolin.Bus.AdminConsole.AcRecCamCtrl;
using Lorvolin.Bus.AdminConsole.AcSettingCtrl;

namespace Lorvolin.Bus.AdminConsole
{
    public static partial class Program
    {
        /// <summary>設定データの読み戻し・バックアップの保存ファイル名 (--out の下)</summary>
        private const string SETDATA_FILE = "Setdata.txt";

        /// <summary>
        /// cgisend: --set のカメラ設定を一括設定 (CgiCreate) で送り、読み戻した設定 (&lt;out&gt;/Setdata.txt) と差分チェックする
        /// </summary>
        private static bool JobCgiSend()
        {
            Dictionary<string, string> keys;
            DevSettingData dsd = Settings(out keys);
            // Unlike RunCgiSend, no send table is built here; the conversion and CgiCreate objects
            // are placed in the array for the thread to use.
            object[] p = CgiSendParameter(dsd, Path.Combine(OutDir(), SETDATA_FILE));
            p[(int)DeviceCtrl.eThreadParmSendCameraCGIProperty.DataConversion] = new SetdataConversion(keys);
            p[(int)DeviceCtrl.eThreadParmSendCameraCGIProperty.CgiCreate] = new CgiCreate(keys);
            bool success = RunThread(DeviceCtrl.ThreadNormalCgiSend, p, (TargetDeviceInfo)p[0]);
            // The thread fills DiffErrorDeviceProperty with the keys whose read-back value did not
            // match, and one diff line is printed per key.
            foreach (string key in dsd.DiffErrorDeviceProperty)
            {
                s_out.WriteLine("diff={0}", key);
            }
            s_out.WriteLine("file={0}", dsd.SaveFilePath);
            return success;
        }

        /// <summary>sheetsend: 設定シート項目 (--set setting_*=1) と --set のカメラ設定を送る</summary>
        private static bool JobSheetSend()
        {
            // A null save path means nothing is read back and no file line is printed; the same
            // holds for the jobs below except adjustbackup.
            return RunCgiSend(DeviceCtrl.ThreadExecuteCgiSend, null);
        }

        /// <summary>initsettings: 設定の初期化 (--set のカメラ設定を送る)</summary>
        private static bool JobInitSettings()
        {
            return RunCgiSend(DeviceCtrl.ThreadEIExecCgiSend, null);
        }

        /// <summary>adjustsend: 調整値 (--set のカメラ設定) を送る</summary>
        private static bool JobAdjustSend()
        {
            return RunCgiSend(DeviceCtrl.ThreadEIAdjustCgiSend, null);
        }

        /// <summary>adjustbackup: 調整値のバックアップ。送信後に読み戻した設定データを &lt;out&gt;/Setdata.txt に保存する</summary>
        private static bool JobAdjustBackup()
        {
            // This is the only RunCgiSend caller with a save path, so its read-back lands in
            // Setdata.txt and is printed as file=.
            return RunCgiSend(DeviceCtrl.ThreadEIAdjustBackCgiSend, Path.Combine(OutDir(), SETDATA_FILE));
        }

        /// <summary>ieee8021x: IEEE 802.1X 設定 (--set のカメラ設定) を送る</summary>
        private static bool JobIeee8021x()
        {
            return RunCgiSend(DeviceCtrl.ThreadIEEE802CgiSend, null);
        }

        /// <summary>
        /// cgilist: --file の CGI (1行1つ) を GET (--post で POST) で送り、応答を &lt;out&gt;/&lt;機器フォルダ&gt;/Response.txt に保存する
        /// </summary>
        private static bool JobCgiList()
        {
            Dictionary<string, string> keys;
            DevSettingData dsd = Settings(out keys);
            // Blank lines are skipped and each kept line is trimmed, so indentation and trailing
            // spaces are not sent.
            foreach (string line in File.ReadAllLines(RequiredOpt("file")))
            {
                if (0 < line.Trim().Length)
                {
                    dsd.CGIList.Add(line.Trim());
                }
            }
            // Here SavePath is the output folder itself; the per-device folder that holds
            // Response.txt is reported back in dsd.ResponseDataPath.
            object[] p = CgiSendParameter(dsd, OutDir());
            p[(int)DeviceCtrl.eThreadParmSendCameraCGIProperty.HttpMethods] = (int)(Flag("post") ? DevSettingData.HTTP_METHODS_OPTION.POST : DevSettingData.HTTP_METHODS_OPTION.GET);
            p[(int)DeviceCtrl.eThreadParmSendCameraCGIProperty.CGIListResponseSave] = 1;
            bool success = RunThread(DeviceCtrl.ThreadCGIListCgiSend, p, (TargetDeviceInfo)p[0]);
            // If ResponseDataPath was left null, the printed path is just Response.txt.
            s_out.WriteLine("file={0}", Path.Combine(dsd.ResponseDataPath ?? string.Empty, "Response.txt"));
            return success;
        }

        /// <summary>
        /// upload: --file を機種の UploadProperty (S2 機種は UploadPropertyS2)、--type scene は UploadPropertySceneFile、
        /// --type language は UploadPropertyLanguage で送る。録画装置は設定ファイルのアップロード
        /// </summary>
        private static bool JobUpload()
        {
            // The path is made absolute once, so the same full path is both printed and sent.
            string file = Path.GetFullPath(RequiredOpt("file"));
            DeviceCtrl.StGetInfo info;
            DeviceCtrl ctrl;
            TargetDeviceInfo dev = Camera(out info, out ctrl);
            if (null == ctrl)
            {
                // A null ctrl covers failed identification, failed creation and non-camera
                // devices; only recorders continue, to UploadRecorder, which fetches getinfo
                // again.
                return (int)SystemAdmin.eSaDeviceKinds.Recorder == dev.DevType ? UploadRecorder(dev, file) : PrintResult(dev.Result);
            }
            DeviceCtrl.ChkBoxPing = !Flag("no-ping");
            s_out.WriteLine("model={0} version={1} file={2}", dev.ModelName, dev.Version, file);
            // --type defaults to settings; an unknown value throws ArgumentException after the
            // device has already been identified.
            switch (Opt("type", "settings"))
            {
                case "settings":
                    return PrintResult(ctrl.UploadPropertyByModel(dev.IpAddress, dev.HttpPort, dev.FtpPort, dev.UserName, dev.Password, file, dev.ModelName, ref info, dev.Https));
                case "scene":
                    // Scene upload casts to CamCtrl, so it works only with control classes derived
                    // from CamCtrl.
                    return PrintResult(((CamCtrl)ctrl).UploadPropertySceneFile(dev.IpAddress, dev.HttpPort, dev.UserName, dev.Password, file, dev.ModelName, dev.Https));
                case "language":
                    return PrintResult(ctrl.UploadPropertyLanguage(dev.IpAddress, dev.HttpPort, dev.FtpPort, dev.UserName, dev.Password, file, dev.ModelName, ref info, dev.Https));
                default:
                    throw new ArgumentException("--type settings|scene|language");
            }
        }

        /// <summary>
        /// sdbackup: メモリーカードへの設定バックアップ。&lt;out&gt;/&lt;機種名&gt;_&lt;IP&gt;_v&lt;版数&gt;.dat (設定ダウンロードの保存名) があれば
        /// &lt;out&gt;/SD/SETTINGS/&lt;機種&gt;.dat に写し、カメラに sdcard?cmd=bkup_settings を送る (S2 機種は SDCardChangeCameraS2)
        /// </summary>
        private static bool JobSdBackup()
        {
            DeviceCtrl.StGetInfo info;
            DeviceCtrl ctrl;
            TargetDeviceInfo dev = Camera(out info, out ctrl);
            if (null == ctrl)
            {
                return PrintResult(dev.Result);
            }
            // The SD calls receive only the address, folder, name and HTTPS flag, so credentials
            // and port are set on the control beforehand.
            ctrl.AdminUserName = dev.UserName;
            ctrl.AdminPassword = dev.Password;
            ctrl.HttpPortNo = dev.HttpPort;
            // Builds <name>_<ip>_v<ver> from getinfo data, the settings download name that the SD
            // copy looks for under --out.
            string name = string.Format("{0}_{1}_v{2}", info.name, ConvertIp.ToString(dev.IpAddress.GetAddressBytes()), info.ver);
            // S2 controls use their own SD routine; every other control is cast to CamCtrl.
            CamCtrlSetdataS2 s2 = ctrl as CamCtrlSetdataS2;
            int result = null != s2 ? s2.SDCardChangeCameraS2(dev.IpAddress, OutDir(), name, dev.Https) : ((CamCtrl)ctrl).SDCardChangeCamera(dev.IpAddress, OutDir(), name, dev.Https);
            string sd = Path.Combine(OutDir(), "SD", "SETTINGS");
            // The SD folder is listed even when the call failed, and a missing folder lists
            // nothing.
            foreach (string file in Directory.Exists(sd) ? Directory.GetFiles(sd) : new string[0])
            {
                s_out.WriteLine("file={0}", file);
            }
            return PrintResult(result);
        }

        /// <summary>easyip: Easy IP の詳細設定 (--set CameraTitle=...。DeviceCtrl.StartSetEasyIpDetail、完了通知は CallbackChangedExecuteState へ)</summary>
        private static bool JobEasyIp()
        {
            Dictionary<string, string> keys;
            DevSettingData dsd = Settings(out keys);
            TargetDeviceInfo dev = Device();
            DeviceCtrl ctrl = new DeviceCtrl();
            ctrl.CallbackChangedExecuteState = new DeviceCtrl.DelegateCallbackChangedExecuteState(OnStateChanged);
            // Join waits for the Easy IP thread, so dev.Result is printed only after it finishes.
            ctrl.StartSetEasyIpDetail(dev, new CancellationTokenSource(), dsd).Join();
            return PrintResult(dev.Result);
        }

        /// <summary>
        /// CGI 送信系の共通: --set のカメラ設定を送信テーブルにして Thread* 本体を実行する
        /// </summary>
        /// <param name="saveFilePath">送信後に設定データを読み戻して保存するファイル (null: 読み戻さない)</param>
        private static bool RunCgiSend(ParameterizedThreadStart body, string saveFilePath)
        {
            Dictionary<string, string> keys;
            DevSettingData dsd = Settings(out keys);
            // CreateCgiSendTable fills dsd's send table from the --set values before the thread
            // runs.
            new CgiCreate(keys).CreateCgiSendTable(dsd);
            // The path is kept both on dsd and in the array's SavePath slot; null turns off the
            // read-back.
            dsd.SaveFilePath = saveFilePath;
            object[] p = CgiSendParameter(dsd, saveFilePath);
            bool success = RunThread(body, p, (TargetDeviceInfo)p[0]);
            if (null != saveFilePath)
            {
                s_out.WriteLine("file={0}", saveFilePath);
            }
            return success;
        }

        /// <summary>
        /// CGI 送信系スレッドの引数 (eThreadParmSendCameraCGIProperty)。機器は機器一覧と同じく識別しておく
        /// </summary>
        private static object[] CgiSendParameter(DevSettingData dsd, string savePath)
        {
            TargetDeviceInfo dev = Device();
            DeviceCtrl.StGetInfo info;
            // Identify's return code is not checked, so the thread receives dev and info as
            // identification left them.
            Identify(dev, out info);
            // Slots not set here, such as DataConversion or HttpMethods, stay null unless the
            // caller fills them.
            object[] p = new object[(int)DeviceCtrl.eThreadParmSendCameraCGIProperty.Max];
            p[(int)DeviceCtrl.eThreadParmSendCameraCGIProperty.DeviceInfo] = dev;
            p[(int)DeviceCtrl.eThreadParmSendCameraCGIProperty.Getinfo] = info;
            p[(int)DeviceCtrl.eThreadParmSendCameraCGIProperty.DevSettingData] = dsd;
            p[(int)DeviceCtrl.eThreadParmSendCameraCGIProperty.CheckBoxPing] = !Flag("no-ping");
            p[(int)DeviceCtrl.eThreadParmSendCameraCGIProperty.Callback] = new DeviceCtrl.DelegateCallbackChangedExecuteState(OnStateChanged);
            p[(int)DeviceCtrl.eThreadParmSendCameraCGIProperty.CancelTokenSrc] = new CancellationTokenSource();
            p[(int)DeviceCtrl.eThreadParmSendCameraCGIProperty.SavePath] = savePath;
            return p;
        }

        /// <summary>
        /// 機器を識別し、カメラなら機種・版数の制御クラスを作る
        /// </summary>
        /// <param name="ctrl">カメラの制御クラス。識別・作成できない、カメラでなければ null (結果は戻り値の Result)</param>
        private static TargetDeviceInfo Camera(out DeviceCtrl.StGetInfo info, out DeviceCtrl ctrl)
        {
            TargetDeviceInfo dev = Device();
            ctrl = null;
            // Identify's code becomes dev.Result, so callers read any failure from the returned
            // device.
            dev.Result = Identify(dev, out info);
            if (DeviceCtrl.IsSuccess(dev.Result))
            {
                // A non-camera device gets the fixed MakeDllRetCode value as its result instead of
                // a control class.
                dev.Result = (int)SystemAdmin.eSaDeviceKinds.Camera != dev.DevType ? DeviceCtrl.MakeDllRetCode(5005, 3015)
                    : DeviceCtrl.CreateInstance(SystemAdmin.eSaDeviceKinds.Camera, dev.ModelNo, DeviceCtrl.FindVersion.IsMatchOrLater, dev.Version, ref ctrl);
            }
            // Clears any ctrl left behind by a failed CreateInstance, so a non-null ctrl is
            // returned only together with a success result.
            ctrl = DeviceCtrl.IsSuccess(dev.Result) ? ctrl : null;
            return dev;
        }
    }
}
