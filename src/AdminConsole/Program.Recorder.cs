/*
 * Runs the recorder jobs: fail-over state, plus the recorder halves of upload and firmware update.
 * RecorderCtrl fetches getinfo data and a RecCtrl matched to model and version. UploadRecorder and
 * FirmUpRecorder print the code and stop if that step fails; otherwise they pass the same info by
 * ref into the RecCtrl call. JobFailOver starts StartFailOverState on its own thread, waits for
 * it, and reads the outcome from the device object.
 */
using System;
using System.IO;
using System.Threading;
using Lorvolin.Bus.AdminConsole.AcCommon;
using Lorvolin.Bus.AdminConsole.AcRecCamCtrl;
using Lorvolin.Bus.AdminConsole.AcRecCtrl;

namespace Lorvolin.Bus.AdminConsole
{
    public static partial class Program
    {
        /// <summary>
        /// J24: レコーダのフェールオーバ状態 (DeviceCtrl.StartFailOverState、完了通知は CallbackChangedExecuteState へ)
        /// </summary>
        private static bool JobFailOver()
        {
            TargetDeviceInfo dev = Device();
            DeviceCtrl ctrl = new DeviceCtrl();
            ctrl.CallbackChangedExecuteState = new DeviceCtrl.DelegateCallbackChangedExecuteState(OnStateChanged);
            // Join blocks until the fail-over thread ends, so FailOverState and Result are read
            // only after it has finished.
            ctrl.StartFailOverState(dev, new CancellationTokenSource()).Join();
            s_out.WriteLine("failover={0}", dev.FailOverState);
            return PrintResult(dev.Result);
        }

        /// <summary>
        /// J28 (レコーダ): 設定ファイル file を機種の UploadProperty で書き込む (JobUpload が識別後に呼ぶ)
        /// </summary>
        private static bool UploadRecorder(TargetDeviceInfo dev, string file)
        {
            DeviceCtrl.StGetInfo info;
            RecCtrl rec;
            // info is reused below: its cgiLogDownload is printed, and it is passed by ref to
            // UploadProperty.
            int result = RecorderCtrl(dev, out info, out rec);
            if (!DeviceCtrl.IsSuccess(result))
            {
                return PrintResult(result);
            }
            s_out.WriteLine("model={0} version={1} cgi={2} file={3}", dev.ModelName, dev.Version, info.cgiLogDownload, Path.GetFullPath(file));
            // Only IOException is turned into an error line and false; any other exception
            // propagates to the caller.
            try
            {
                result = rec.UploadProperty(dev.IpAddress, dev.HttpPort, dev.FtpPort, dev.UserName, dev.Password, file, dev.ModelName, ref info, dev.Https, dev.RecHttpsPort);
            }
            catch (IOException ex)
            {
                // CGI 送信の機種は読めないファイルを例外で返す
                s_out.WriteLine("error: {0}", ex.Message);
                return false;
            }
            return PrintResult(result);
        }

        /// <summary>
        /// J27 (レコーダ): ファーム更新。file がシステム、--os / --extend が OS (アップデータ) と拡張のファイル (JobFirmUp が識別後に呼ぶ)
        /// </summary>
        private static bool FirmUpRecorder(TargetDeviceInfo dev, string file)
        {
            DeviceCtrl.StGetInfo info;
            RecCtrl rec;
            int result = RecorderCtrl(dev, out info, out rec);
            if (!DeviceCtrl.IsSuccess(result))
            {
                return PrintResult(result);
            }
            string os = Opt("os"), extend = Opt("extend");
            // os and extend are null when their options are missing, and composite formatting
            // prints them as empty.
            s_out.WriteLine("model={0} version={1} system={2} os={3} extend={4}", dev.ModelName, dev.Version, file, os, extend);
            return PrintResult(rec.UpdateFirmware(dev.IpAddress, dev.HttpPort, dev.UserName, dev.Password, file, os, extend, dev.ModelName, ref info, dev.Https));
        }

        /// <summary>
        /// 識別済みレコーダの機器情報 (CGI 取得方式などは getinfo から) と機種・版数の制御クラス
        /// </summary>
        private static int RecorderCtrl(TargetDeviceInfo dev, out DeviceCtrl.StGetInfo info, out RecCtrl rec)
        {
            DeviceCtrl ctrl = null;
            // info starts as null so GetInfo can fill it by ref; if GetInfo fails, no control is
            // created and its code is returned.
            info = null;
            int result = DeviceCtrl.GetInfo(dev, ref info);
            if (DeviceCtrl.IsSuccess(result))
            {
                result = DeviceCtrl.CreateInstance(SystemAdmin.eSaDeviceKinds.Recorder, dev.ModelNo, DeviceCtrl.FindVersion.IsMatchOrLater, dev.Version, ref ctrl);
            }
            // rec is null when creation failed, and both callers check the result code before
            // using it.
            rec = ctrl as RecCtrl;
            return result;
        }
    }
}
