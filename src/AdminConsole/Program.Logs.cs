/*
 * Runs the diagnostic collection jobs. Each job builds the device from options, identifies it, and
 * fills an object[] indexed by the thread's parameter enum. RunThread then runs the DeviceCtrl
 * thread body, with OnStateChanged as the progress callback. The array is positional: each value
 * must sit at the index its enum member names, and slots left unset stay null. Results come back
 * on the device object (paths, active time, rework flag) and as files under the output folder,
 * which PrintFiles lists relative to that folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using Lorvolin.Bus.AdminConsole.AcCommon;
using Lorvolin.Bus.AdminConsole.AcFileIO;
using Lorvolin.Bus.AdminConsole.AcRecCamCtrl;

namespace Lorvolin.Bus.AdminConsole
{
    public static partial class Program
    {
        /// <summary>
        /// 情報・ログ・設定・スナップショット・シーンの収集 (ThreadLogDownloadSub)。カメラ、レコーダ、ストレージ/MNO 共通
        /// </summary>
        private static bool JobLogDownload()
        {
            TargetDeviceInfo dev = Device();
            string root = OutDir();
            // コンソールの機器一覧と同じく識別しておく (getinfo で識別できないストレージはスレッド側のストレージ処理に任せる)
            DeviceCtrl.StGetInfo info;
            Identify(dev, out info);
            Dictionary<string, string> cameraKeys;
            // The array length comes from the enum's Max member, so every member declared before
            // Max gets a slot.
            object[] p = new object[(int)DeviceCtrl.eThreadParmDownloadLog.Max];
            p[(int)DeviceCtrl.eThreadParmDownloadLog.DeviceInfo] = dev;
            p[(int)DeviceCtrl.eThreadParmDownloadLog.SavePath] = root;
            p[(int)DeviceCtrl.eThreadParmDownloadLog.DevSettingData] = Settings(out cameraKeys);
            p[(int)DeviceCtrl.eThreadParmDownloadLog.Callback] = new DeviceCtrl.DelegateCallbackChangedExecuteState(OnStateChanged);
            // Log, settings and snapshot collection run unless their --no-* flag is given, while
            // scene collection and the fixed 640 JPEG size must be requested.
            p[(int)DeviceCtrl.eThreadParmDownloadLog.CheckBoxPing] = !Flag("no-ping");
            p[(int)DeviceCtrl.eThreadParmDownloadLog.ChkBoxLog] = !Flag("no-log");
            p[(int)DeviceCtrl.eThreadParmDownloadLog.ChkBoxSetup] = !Flag("no-settings");
            p[(int)DeviceCtrl.eThreadParmDownloadLog.ChkBox1Shot] = !Flag("no-snapshot");
            p[(int)DeviceCtrl.eThreadParmDownloadLog.ChkBoxScene] = Flag("scene");
            // A fresh token source is made for each run, and nothing in this job cancels it.
            p[(int)DeviceCtrl.eThreadParmDownloadLog.CancelTokenSrc] = new CancellationTokenSource();
            p[(int)DeviceCtrl.eThreadParmDownloadLog.JPEGDownload640Fixed] = Flag("jpeg640");
            bool success = RunThread(DeviceCtrl.ThreadLogDownloadSub, p, dev);
            // Model, version and serial are read from dev after RunThread returns, so they show
            // what the thread recorded.
            s_out.WriteLine("model={0} version={1} serial={2}", dev.ModelName, dev.Version, dev.SerialNo);
            PrintFiles(root);
            return success;
        }

        /// <summary>
        /// 診断ログのダウンロード (ThreadCamLogAnalysisPlatSub)
        /// </summary>
        private static bool JobCamLog()
        {
            TargetDeviceInfo dev = Device();
            string root = OutDir();
            DeviceCtrl.StGetInfo info;
            Identify(dev, out info);
            // This array is sized from the number of eCamLogInfoParam values rather than a Max
            // member, so every enum value has a slot.
            object[] p = new object[Enum.GetValues(typeof(eCamLogInfoParam)).Length];
            p[(int)eCamLogInfoParam.COLI_TargetDeviceInfo] = dev;
            p[(int)eCamLogInfoParam.COLI_DelegateCallbackChangedExecuteState] = new DeviceCtrl.DelegateCallbackChangedExecuteState(OnStateChanged);
            p[(int)eCamLogInfoParam.COLI_Pingflg] = !Flag("no-ping");
            p[(int)eCamLogInfoParam.COLI_DownloadDirectory] = root;
            p[(int)eCamLogInfoParam.COLI_CancellationTokenSource] = new CancellationTokenSource();
            bool success = RunThread(DeviceCtrl.ThreadCamLogAnalysisPlatSub, p, dev);
            // The thread records in dev.DownloadLogPath where it saved the log.
            s_out.WriteLine("folder={0}", dev.DownloadLogPath);
            PrintFiles(root);
            return success;
        }

        /// <summary>
        /// ログ解析: 稼働日数とクロックリワーク判定 (ThreadCamLogAnalysisSub)
        /// </summary>
        private static bool JobLogAnalysis()
        {
            TargetDeviceInfo dev = Device();
            DeviceCtrl.StGetInfo info;
            Identify(dev, out info);
            object[] p = new object[(int)DeviceCtrl.eThreadCamLogAnalysis.Max];
            p[(int)DeviceCtrl.eThreadCamLogAnalysis.DeviceInfo] = dev;
            p[(int)DeviceCtrl.eThreadCamLogAnalysis.Callback] = new DeviceCtrl.DelegateCallbackChangedExecuteState(OnStateChanged);
            p[(int)DeviceCtrl.eThreadCamLogAnalysis.CheckBoxPing] = !Flag("no-ping");
            // Logs needed for the analysis are downloaded into the --out folder.
            p[(int)DeviceCtrl.eThreadCamLogAnalysis.TempDownloadFolderName] = OutDir();
            p[(int)DeviceCtrl.eThreadCamLogAnalysis.CancelTokenSrc] = new CancellationTokenSource();
            p[(int)DeviceCtrl.eThreadCamLogAnalysis.IsClockRework] = Flag("clock-rework");
            bool success = RunThread(DeviceCtrl.ThreadCamLogAnalysisSub, p, dev);
            // Both values are set on dev by the analysis thread; --clock-rework decides whether
            // the rework check is requested.
            s_out.WriteLine("activetime={0}", dev.ActiveTime);
            s_out.WriteLine("clockrework={0}", dev.IsClockRework);
            return success;
        }

        /// <summary>
        /// 出力フォルダ以下のファイルを表示する
        /// </summary>
        private static void PrintFiles(string root)
        {
            // The listing is recursive and sorted by ordinal comparison, so the order does not
            // depend on the file system or the culture.
            string[] files = Directory.GetFiles(root, "*", SearchOption.AllDirectories);
            Array.Sort(files, StringComparer.Ordinal);
            foreach (string file in files)
            {
                // root.Length + 1 strips the folder and one separator; for example, root "out" and
                // file "out\cam\log.txt" print file=cam\log.txt, which requires root to have no
                // trailing separator.
                s_out.WriteLine("file={0}", file.Substring(root.Length + 1));
            }
        }
    }
}
