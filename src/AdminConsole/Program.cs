/*
 * The start of the admin console's device-control layer on the command line. It does what the
 * console did at start-up (shared settings, log file, library init) and then runs the one job that
 * its first argument names, the way the console's screens ran it for one device: it builds the
 * TargetDeviceInfo from the options, fills the job's parameter array in the slot order of the
 * enums in DeviceCtrl.Delegates.cs, runs the Thread* body on a thread with a CancellationTokenSource and
 * prints every callback. The exit code is 0 when the job ends in success, 1 otherwise.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Threading;
using Lorvolin.Bus.AdminConsole.AcCommon;
using Lorvolin.Bus.AdminConsole.AcRecCamCtrl;
using Lorvolin.Bus.AdminConsole.AcSettingCtrl;

namespace Lorvolin.Bus.AdminConsole
{
    /// <summary>
    /// 管理コンソールの起動クラス (コマンドライン 1 回につきジョブ 1 つ)
    /// </summary>
    public static partial class Program
    {
        /// <summary>
        /// コマンド名 → (ジョブ, 使い方)
        /// </summary>
        private static readonly Dictionary<string, KeyValuePair<Func<bool>, string>> s_commands = new Dictionary<string, KeyValuePair<Func<bool>, string>>
        {
            { "getinfo",      Job(JobGetInfo,        "identify a device (model, version, MAC, serial)") },
            { "reboot",       Job(JobReboot,         "--action reboot|serial|openport|closeport [--port-type ftp|telnet]") },
            { "logdownload",  Job(JobLogDownload,    "info, logs, settings, snapshot, scene into --out [--no-log --no-settings --no-snapshot --scene --jpeg640]") },
            { "camlog",       Job(JobCamLog,         "diagnostic log download into --out") },
            { "loganalysis",  Job(JobLogAnalysis,    "boot count and active time from the log archive into --out [--clock-rework]") },
            { "cgisend",      Job(JobCgiSend,        "send settings --set NAME=VALUE ... with diff check, read-back saved to --out") },
            { "sheetsend",    Job(JobSheetSend,      "send setting-sheet items --set NAME=VALUE ...") },
            { "initsettings", Job(JobInitSettings,   "reset settings to initial") },
            { "adjustsend",   Job(JobAdjustSend,     "push saved adjustment values --set NAME=VALUE ...") },
            { "adjustbackup", Job(JobAdjustBackup,   "back up adjustment values into --out") },
            { "cgilist",      Job(JobCgiList,        "send the CGI list --file (one CGI a line) [--post], responses to --out/Response.txt") },
            { "ieee8021x",    Job(JobIeee8021x,      "IEEE 802.1X settings --set NAME=VALUE ...") },
            { "upload",       Job(JobUpload,         "load a settings file --file [--type settings|scene|language]") },
            { "sdbackup",     Job(JobSdBackup,       "memory-card settings backup") },
            { "easyip",       Job(JobEasyIp,         "Easy-IP detail set --set CameraTitle=...") },
            { "failover",     Job(JobFailOver,       "recorder fail-over state") },
            { "firmselect",   Job(JobFirmSelect,     "choose firmware from --dir for the device or --model/--version [--bises --type T --search S --state-transition]") },
            { "firmup",       Job(JobFirmUp,         "firmware update with --file, or the one firmselect picks from --dir; recorders: --file SYSTEM --os FILE --extend FILE (any of them)") },
            { "extinfo",      Job(JobExtInfo,        "extension-app information") },
            { "extkeyget",    Job(JobExtKeyGet,      "fetch unlock keys from --key-server URL") },
            { "extkeyregist", Job(JobExtKeyRegist,   "register unlock keys --key KEY ...") },
            { "extapp",       Job(JobExtApp,         "--action list|config|install|update|start|stop|uninstall|restart [--file --app]") },
            { "iot",          Job(JobIot,            "--action mode|install|update|uninstall|setting|key [--file --value]") },
            { "aionsite",     Job(JobAiOnsite,       "--action send|get|list|start|stop|link [--file --value]") },
            { "cert",         Job(JobCert,           "--action csr|key|ca|install|info|delete|download [--file F --pfx-password P | --dir D]") },
            { "adminsetup",   Job(JobAdminSetup,     "initial administrator setup --new-user --new-password") },
            { "adminreset",   Job(JobAdminReset,     "reset/resolve the administrator account") },
            { "audio",        Job(JobAudio,          "--action register|delete --no N --set MAX_SIZE_AUDIO_FILE=N --set DIGOTAL_BROACAST_FILEFILTER=wav [--file --name --comment]") },
            { "lpr",          Job(JobLpr,            "collect licence-plate results for --seconds into --out [--cycle S --num N]") },
            { "mno",          Job(JobMno,            "--action mac|flash|aging|reboot [--value N] [--model MnoMc1NewFw|MnoMc2NewFw]") },
        };

        /// <summary>オプション (--name value、値なしは "true")</summary>
        private static Dictionary<string, List<string>> s_options;

        /// <summary>出力先</summary>
        private static TextWriter s_out = Console.Out;

        /// <summary>
        /// Pairs a job body with its usage text so each command-table entry stays on one line; the
        /// table key is the command name given as the first argument.
        /// </summary>
        private static KeyValuePair<Func<bool>, string> Job(Func<bool> job, string usage)
        {
            return new KeyValuePair<Func<bool>, string>(job, usage);
        }

        public static int Main(string[] args)
        {
            // Main always writes to the console, while Run takes the writer as a parameter so the
            // same jobs can print to any TextWriter.
            return Run(args, Console.Out);
        }

        /// <summary>
        /// コマンドラインを実行する
        /// </summary>
        /// <returns>0:成功 1:失敗・使い方の誤り</returns>
        public static int Run(string[] args, TextWriter output)
        {
            // s_out and s_options are static and read by every job, helper and callback printer,
            // so Run sets them before anything else, and two Run calls must not overlap.
            s_out = output;
            // Options are parsed only when the first argument is a known command; an empty
            // argument list, an unknown command or a malformed option (ParseOptions gives null)
            // all end in the usage text with exit code 1.
            s_options = (0 < args.Length && s_commands.ContainsKey(args[0])) ? ParseOptions(args) : null;
            if (null == s_options)
            {
                Usage();
                return 1;
            }
            try
            {
                // Setup runs before the job so the shared paths, log and DeviceCtrl statics are in
                // place when the job body calls the library; a non-numeric --telnet-port or
                // --timeout already throws here and is reported by the catch below.
                Setup();
                // The job's bool becomes the exit code: true gives 0, false gives 1.
                return s_commands[args[0]].Key() ? 0 : 1;
            }
            catch (AdminConsoleException ex)
            {
                // A job can end early by throwing AdminConsoleException with a library result
                // code, as IdentifiedDevice does when GetInfo fails; the code is printed as the
                // same final result line a finished job prints.
                PrintResult(ex.ErrorCode);
            }
            catch (Exception ex) when (ex is ArgumentException || ex is FormatException || ex is OverflowException || ex is IOException || ex is UnauthorizedAccessException)
            {
                // Only these exception types, which bad options, bad --set text or file access
                // raise, become an error line; any other exception is not caught here and leaves
                // Run.
                s_out.WriteLine("error: {0}", ex.Message);
            }
            // Reached only through one of the two catches, so every handled error exits with 1.
            return 1;
        }

        private static void Usage()
        {
            s_out.WriteLine("usage: AdminConsole.exe <command> --ip ADDR [--http-port N] [--ftp-port N] [--telnet-port N] [--https-port N]");
            s_out.WriteLine("                        [--user U] [--password W] [--https] [--no-ping] [--timeout MS] [--out DIR] [options]");
            s_out.WriteLine("commands:");
            foreach (KeyValuePair<string, KeyValuePair<Func<bool>, string>> cmd in s_commands)
            {
                // {0,-13} pads the command name to 13 characters so the usage texts line up in one
                // column.
                s_out.WriteLine("  {0,-13} {1}", cmd.Key, cmd.Value.Value);
            }
        }

        private static Dictionary<string, List<string>> ParseOptions(string[] args)
        {
            Dictionary<string, List<string>> options = new Dictionary<string, List<string>>();
            // Starts at 1 because args[0] is the command name that Run has already checked.
            for (int i = 1; i < args.Length; i++)
            {
                if (!args[i].StartsWith("--") || 2 == args[i].Length)
                {
                    return null;
                }
                string name = args[i].Substring(2);
                string value = (i + 1 < args.Length && !args[i + 1].StartsWith("--")) ? args[++i] : "true";
                if (!options.ContainsKey(name))
                {
                    options[name] = new List<string>();
                }
                // Repeated options accumulate in order: "--set A=1 --set B=2" gives
                // set=["A=1","B=2"], and Opts returns the whole list while Opt returns only the
                // last entry.
                options[name].Add(value);
            }
            return options;
        }

        /// <summary>
        /// 起動時の共有設定とライブラリ初期化
        /// </summary>
        private static void Setup()
        {
            // Data is looked up next to the executable, while the per-user folder holding the log
            // defaults to LocalApplicationData\AdminConsole and can be moved with --appdata.
            SharedInstance.DataPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data");
            SharedInstance.AppDataPath = Opt("appdata", Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "AdminConsole"));
            // The folder has to exist before AppLogCtrl is given a log file path inside it.
            Directory.CreateDirectory(SharedInstance.AppDataPath);
            SharedInstance.AppLog = new AppLogCtrl(Path.Combine(SharedInstance.AppDataPath, "AdminConsole.log"));
            SharedInstance.EnableLog = true;
            // The same --telnet-port also goes into each device built by Device(), so the shared
            // default and the device port agree.
            SharedInstance.DefaultPortNoTelnet = OptInt("telnet-port", 23);
            // 設定アップロード時の除外チェック (UploadCamParam の添字): コンソールの既定どおり除外なし
            DeviceCtrl.UploadCam = new bool[Enum.GetValues(typeof(DeviceCtrl.UploadCamParam)).Length];
            // --timeout sets both the send and the receive timeout to the same value, and both are
            // 0 without it.
            DeviceCtrl.HttpSendTimeout = OptInt("timeout", 0);
            DeviceCtrl.HttpRecvTimeout = OptInt("timeout", 0);
            DeviceCtrl.CreateStaticVariables();
        }

        private static string Opt(string name, string defaultValue = null)
        {
            List<string> values;
            // The last occurrence wins, so "--out a --out b" gives "b"; an option given without a
            // value reads as "true".
            return s_options.TryGetValue(name, out values) ? values[values.Count - 1] : defaultValue;
        }

        private static List<string> Opts(string name)
        {
            List<string> values;
            return s_options.TryGetValue(name, out values) ? values : new List<string>();
        }

        private static int OptInt(string name, int defaultValue)
        {
            string value = Opt(name);
            // int.Parse throws FormatException or OverflowException on bad text such as "--timeout
            // abc", and also on a value-less option, which reads as "true"; Run turns either into
            // an error line.
            return null == value ? defaultValue : int.Parse(value);
        }

        private static bool Flag(string name)
        {
            // Matches the "true" that ParseOptions stores for a value-less option, so "--https"
            // and "--https true" set the flag but "--https yes" does not.
            return "true" == Opt(name);
        }

        private static string RequiredOpt(string name)
        {
            string value = Opt(name);
            // A required option given without a value reads as "true" and is refused like a
            // missing one, so "--ip --user U" fails here rather than in IPAddress.Parse.
            if (null == value || "true" == value)
            {
                throw new ArgumentException("--" + name + " is required");
            }
            return value;
        }

        /// <summary>
        /// オプションから対象機器を作る
        /// </summary>
        private static TargetDeviceInfo Device()
        {
            TargetDeviceInfo dev = new TargetDeviceInfo();
            // IPAddress.Parse throws FormatException on a malformed address, which Run reports as
            // an error line.
            dev.IpAddress = IPAddress.Parse(RequiredOpt("ip"));
            // Each port falls back to the value the new TargetDeviceInfo already holds, so absent
            // options keep its constructor's defaults.
            dev.HttpPort = OptInt("http-port", dev.HttpPort);
            dev.FtpPort = OptInt("ftp-port", dev.FtpPort);
            dev.TelnetPort = OptInt("telnet-port", dev.TelnetPort);
            dev.RecHttpsPort = OptInt("https-port", dev.RecHttpsPort);
            dev.UserName = Opt("user", dev.UserName);
            dev.Password = Opt("password", dev.Password);
            dev.Https = Flag("https");
            dev.ModelName = Opt("model", dev.ModelName);
            // Unlike the other fields, Version is set to empty when --version is absent rather
            // than keeping its prior value; Identify overwrites it with the device's version on
            // success.
            dev.Version = Opt("version", string.Empty);
            return dev;
        }

        /// <summary>
        /// 機器から情報を取得し、コンソールの機器一覧と同じく種別・機種番号・機種名・版数・MAC・シリアルを機器に入れる
        /// </summary>
        /// <returns>GetInfo の結果</returns>
        private static int Identify(TargetDeviceInfo dev, out DeviceCtrl.StGetInfo info)
        {
            info = null;
            // GetInfo fills info by ref; the device fields are copied only on success, so on
            // failure dev keeps the option values and info may still be null.
            int result = DeviceCtrl.GetInfo(dev, ref info);
            if (DeviceCtrl.IsSuccess(result))
            {
                int devType = -1, modelNo = -1;
                // devType and modelNo start at -1 and are passed by ref, so whatever ChangeModelNo
                // leaves in them is stored as DevType and ModelNo.
                DeviceInfoBasic.ChangeModelNo(info.name, info.altname, ref devType, ref modelNo);
                dev.DevType = devType;
                dev.ModelNo = modelNo;
                dev.ModelName = info.name;
                dev.AltName = info.altname;
                dev.Version = info.ver;
                dev.MacAddr = ConvertMAC.ToByteArry(info.mac);
                dev.SerialNo = info.serialNo;
            }
            return result;
        }

        /// <summary>
        /// オプションの機器を識別する。識別できなければ GetInfo の結果でジョブを終える
        /// </summary>
        private static TargetDeviceInfo IdentifiedDevice(out DeviceCtrl.StGetInfo info)
        {
            TargetDeviceInfo dev = Device();
            int result = Identify(dev, out info);
            if (!DeviceCtrl.IsSuccess(result))
            {
                // Throwing skips the rest of the job; Run's catch prints this GetInfo result as
                // the final line and exits with 1.
                throw new AdminConsoleException(result);
            }
            return dev;
        }

        /// <summary>
        /// 出力フォルダ (--out、既定は作業フォルダ)
        /// </summary>
        private static string OutDir()
        {
            // A relative --out is resolved against the working directory, which is also the
            // default ("."); the folder is created if missing so jobs can write into it at once.
            string dir = Path.GetFullPath(Opt("out", "."));
            Directory.CreateDirectory(dir);
            return dir;
        }

        /// <summary>
        /// 機器の状態変化の通知を表示する
        /// </summary>
        private static void OnStateChanged(TargetDeviceInfo dev)
        {
            // Callbacks come from the job thread, so each state line is written while holding a
            // lock on the writer object itself, which keeps callback lines whole.
            lock (s_out)
            {
                s_out.WriteLine("state={0} result={1}", dev.DeviceState, FormatResult(dev.Result));
            }
        }

        private static string FormatResult(int result)
        {
            // Shows the raw code beside the class and detail parts the library extracts from it,
            // in the form "code (class C, detail D)".
            return string.Format("{0} (class {1}, detail {2})", result, DeviceCtrl.GetDllErrClass(result), DeviceCtrl.GetDllErrDetail(result));
        }

        /// <summary>
        /// Thread* 本体をスレッドで実行し、終了を待って結果を表示する
        /// </summary>
        private static bool RunThread(ParameterizedThreadStart body, object[] parameter, TargetDeviceInfo dev)
        {
            // The job body gets the parameter array as its object argument; Join blocks until the
            // body ends, so dev.Result is read only after the thread has finished.
            Thread thread = new Thread(body);
            thread.Start(parameter);
            thread.Join();
            return PrintResult(dev.Result);
        }

        /// <summary>
        /// 最終結果を表示する
        /// </summary>
        private static bool PrintResult(int result)
        {
            // The same line ends the output whether the job thread finished or an
            // AdminConsoleException was caught.
            bool success = DeviceCtrl.IsSuccess(result);
            s_out.WriteLine("result={0} {1}", FormatResult(result), success ? "success" : "failure");
            return success;
        }

        /// <summary>
        /// --set NAME=VALUE の設定値から設定データを作る
        /// </summary>
        /// <param name="cameraKeys">DeviceProperty 以外の名前 (カメラの設定キー)</param>
        private static DevSettingData Settings(out Dictionary<string, string> cameraKeys)
        {
            DevSettingData dsd = new DevSettingData();
            cameraKeys = new Dictionary<string, string>();
            // User and password are always set first, as empty strings when absent; any --set
            // naming the same property is applied after them.
            dsd.SetItemValue(DevSettingData.DeviceProperty.eProp_UserId, Opt("user", string.Empty));
            dsd.SetItemValue(DevSettingData.DeviceProperty.eProp_Password, Opt("password", string.Empty));
            foreach (string item in Opts("set"))
            {
                int pos = item.IndexOf('=');
                // pos <= 0 rejects both a missing '=' and an empty name such as "=5"; an empty
                // value ("NAME=") is allowed.
                if (pos <= 0)
                {
                    throw new ArgumentException("--set takes NAME=VALUE: " + item);
                }
                // Only the first '=' splits, so "A=b=c" gives name "A" and value "b=c".
                string name = item.Substring(0, pos), text = item.Substring(pos + 1);
                DevSettingData.DeviceProperty prop;
                int number;
                bool flag;
                // Enum.TryParse is case-sensitive here and also accepts a numeric name, so "--set
                // 3=x" maps to DeviceProperty value 3; any other name goes to cameraKeys, where a
                // repeated name keeps its last value.
                if (!Enum.TryParse(name, out prop))
                {
                    cameraKeys[name] = text;
                }
                else if (int.TryParse(text, out number))
                {
                    dsd.SetItemValue(prop, number);
                }
                else if (bool.TryParse(text, out flag))
                {
                    dsd.SetItemValue(prop, flag);
                }
                else
                {
                    dsd.SetItemValue(prop, text);
                }
            }
            return dsd;
        }
    }
}
