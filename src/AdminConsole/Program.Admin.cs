/*
 * These are the command-line jobs for device administration: HTTPS certificates, creating or
 * resetting the administrator account, registering audio files and collecting plate-recognition
 * results. Each job resolves the target device and reads its options and Settings. It then either
 * calls DeviceCtrl static methods directly or runs a DeviceCtrl thread body through RunThread with
 * an object[] whose slots are indexed by a DeviceCtrl parameter enum. The results are written to
 * s_out as key=value lines, and the job returns true only when the device work succeeded. JobLpr
 * sets the static DeviceCtrl.LprResultCgiCycTime and LprResultNum before its thread runs, so those
 * values persist for the rest of the process.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Web;
using Lorvolin.Bus.AdminConsole.AcCamCtrl;
using Lorvolin.Bus.AdminConsole.AcCommon;
using Lorvolin.Bus.AdminConsole.AcRecCamCtrl;
using Lorvolin.Bus.AdminConsole.AcSettingCtrl;

namespace Lorvolin.Bus.AdminConsole
{
    public static partial class Program
    {
        /// <summary>
        /// cert: HTTPS 証明書の操作 (静的呼出し。設定系は get_randomnum の後に Randomnum= を付けて送る)。
        /// csr: CSR 作成 (--set 項目=値 を付ける) と作成確認、&lt;out&gt;/&lt;mac&gt;.pem への読み戻し。key: 鍵の作成と確認。
        /// install: --file の署名付き証明書 [--pfx-password] と確認。ca: --dir にある MAC 名の CA 署名証明書と確認。
        /// info: 証明書情報。delete: 署名付き証明書の削除。download: CSR を &lt;out&gt;/&lt;mac&gt;.pem へ
        /// </summary>
        private static bool JobCert()
        {
            TargetDeviceInfo dev = IdentifiedDevice(out DeviceCtrl.StGetInfo info);
            string action = RequiredOpt("action");
            // The dash-separated MAC names the PEM file that the device writes into the output
            // folder. For example, 00-11-22-33-44-55 gives <out>/00-11-22-33-44-55.pem.
            string mac = ConvertMAC.ToString(dev.MacAddr, "-");
            string pem = Path.Combine(OutDir(), mac + ".pem");
            // confirmed starts as true, so info, delete and download, which have no confirmation
            // step, are judged on done alone.
            bool done, confirmed = true;
            switch (action)
            {
                case "csr":
                    Dictionary<string, string> fields;
                    Settings(out fields);
                    string post = string.Empty;
                    // Each --set field becomes "&key=value" with the value URL-encoded. For
                    // example, CN with "a b" becomes "&CN=a+b", because HttpUtility.UrlEncode
                    // turns a space into a plus sign.
                    foreach (KeyValuePair<string, string> field in fields)
                    {
                        post += "&" + field.Key + "=" + HttpUtility.UrlEncode(field.Value);
                    }
                    // Deleting the PEM first means a file left by an earlier run is not reported
                    // as new output by the file= line at the end.
                    File.Delete(pem);
                    done = DeviceCtrl.CreateCaProcessByHttps(dev.IpAddress, dev.HttpPort, dev.UserName, dev.Password, dev.Https, post);
                    // Because of the && short-circuit, confirmation runs only when creation
                    // succeeded. Confirmation reads the CSR back into the output folder.
                    confirmed = done && DeviceCtrl.ConfirmationCaProcessByHttps(dev.IpAddress, mac, dev.HttpPort, dev.UserName, dev.Password, OutDir(), dev.Https);
                    break;
                case "key":
                    done = DeviceCtrl.CreateHttpsCrtKeyByHttps(dev.IpAddress, dev.HttpPort, dev.UserName, dev.Password, dev.Https);
                    confirmed = done && DeviceCtrl.ConfirmationCrtKeyByHttps(dev.IpAddress, dev.HttpPort, dev.UserName, dev.Password, dev.Https);
                    break;
                case "install":
                    done = DeviceCtrl.InstallPrivateKeyByHttps(dev.IpAddress, mac, dev.HttpPort, dev.UserName, dev.Password, dev.Https, RequiredOpt("file"), Opt("pfx-password"));
                    confirmed = done && DeviceCtrl.ConfirmationInstallPrivateKeyByHttps(dev.IpAddress, mac, dev.HttpPort, dev.UserName, dev.Password, dev.Https);
                    break;
                case "ca":
                    // The directory is resolved against the current directory and checked up
                    // front. A missing folder therefore fails with an ArgumentException before the
                    // device is contacted.
                    string dir = Path.GetFullPath(RequiredOpt("dir"));
                    if (!Directory.Exists(dir))
                    {
                        throw new ArgumentException("--dir not found: " + dir);
                    }
                    done = DeviceCtrl.InstallCaCertificateByHttps(dev.IpAddress, mac, dev.HttpPort, dev.UserName, dev.Password, dev.Https, dir);
                    confirmed = done && DeviceCtrl.ConfirmationInstallCaCertificateByHttps(dev.IpAddress, mac, dev.HttpPort, dev.UserName, dev.Password, dev.Https);
                    break;
                case "info":
                    DevSettingData cert = DeviceCtrl.CertificateMngConfirm(dev, string.Empty, dev.Https);
                    // done records whether CertificateMngConfirm returned data. The loop tests
                    // done, so a null result prints nothing.
                    done = null != cert;
                    // The loop visits every DeviceProperty from HttpsCrtKeyStrc to HttpsValidation
                    // in enum order. The printed items are therefore exactly the enum members that
                    // lie between those two.
                    for (DevSettingData.DeviceProperty prop = DevSettingData.DeviceProperty.HttpsCrtKeyStrc; done && prop <= DevSettingData.DeviceProperty.HttpsValidation; prop++)
                    {
                        object value = null;
                        cert.GetItemValue(prop, ref value);
                        s_out.WriteLine("{0}={1}", prop, value);
                    }
                    break;
                case "delete":
                    done = DeviceCtrl.CertificateMngDeleteCa(dev.IpAddress, dev.HttpPort, dev.UserName, dev.Password, dev.Https);
                    break;
                case "download":
                    // The stale file is removed first, so done reflects only whether this download
                    // produced the PEM.
                    File.Delete(pem);
                    DeviceCtrl.DownloadCertificateByHttps(dev.IpAddress, mac, dev.HttpPort, dev.UserName, dev.Password, OutDir(), dev.Https);
                    done = File.Exists(pem);
                    break;
                default:
                    throw new ArgumentException("--action takes csr|key|install|ca|info|delete|download: " + action);
            }
            // The path is printed only for the two actions that write the PEM, and only when the
            // file is actually there.
            if (("csr" == action || "download" == action) && File.Exists(pem))
            {
                s_out.WriteLine("file={0}", pem);
            }
            s_out.WriteLine("done={0} confirmed={1}", done, confirmed);
            return done && confirmed;
        }

        /// <summary>
        /// adminsetup: 管理者初期設定 (ThreadUserAuthConfiguration)。--new-user / --new-password を登録する (カメラ・レコーダ)
        /// </summary>
        private static bool JobAdminSetup()
        {
            // Both new credentials are required options. They are stored in the settings data that
            // the thread body reads.
            return RunUserAuth(DeviceCtrl.ThreadUserAuthConfiguration, RequiredOpt("new-user"), RequiredOpt("new-password"));
        }

        /// <summary>
        /// adminreset: 管理者の登録状態の取得・初期アカウント化 (ThreadResolveUserAuthConfiguration)
        /// </summary>
        private static bool JobAdminReset()
        {
            // Passing null credentials lets the same runner be used for the reset thread. That
            // thread gets the registration state rather than a new account.
            return RunUserAuth(DeviceCtrl.ThreadResolveUserAuthConfiguration, null, null);
        }

        /// <summary>
        /// 管理者設定スレッド (eThreadParmSetEasyIpDetail の並び) を実行し、登録状態を表示する
        /// </summary>
        private static bool RunUserAuth(ParameterizedThreadStart body, string newUser, string newPassword)
        {
            TargetDeviceInfo dev = IdentifiedDevice(out DeviceCtrl.StGetInfo info);
            Dictionary<string, string> cameraKeys;
            DevSettingData dsd = Settings(out cameraKeys);
            // These lines overwrite any user or password that came from --set. For a reset they
            // are set to null.
            dsd.UserAuth_User = newUser;
            dsd.UserAuth_Password = newPassword;
            // The array is sized by the Max member of the enum. Only the four slots assigned below
            // are filled, and the other slots stay null.
            object[] p = new object[(int)DeviceCtrl.eThreadParmSetEasyIpDetail.Max];
            p[(int)DeviceCtrl.eThreadParmSetEasyIpDetail.DeviceInfo] = dev;
            p[(int)DeviceCtrl.eThreadParmSetEasyIpDetail.Callback] = new DeviceCtrl.DelegateCallbackChangedExecuteState(OnStateChanged);
            p[(int)DeviceCtrl.eThreadParmSetEasyIpDetail.CancelTokenSrc] = new CancellationTokenSource();
            p[(int)DeviceCtrl.eThreadParmSetEasyIpDetail.DevSettingData] = dsd;
            // RunThread runs the body with p against dev and returns its success. The thread
            // records the results in dsd.
            bool success = RunThread(body, p, dev);
            object user = null;
            // The user ID and UserAuthState are read from dsd after the thread has finished, so
            // the printed line shows the state the thread left there.
            dsd.GetItemValue(DevSettingData.DeviceProperty.eProp_UserId, ref user);
            s_out.WriteLine("kind={0} userauthstate={1} user={2}", (SystemAdmin.eSaDeviceKinds)dev.DevType, dsd.UserAuthState, user);
            return success;
        }

        /// <summary>
        /// audio: メッセージ音声ファイルの登録・削除 (ThreadProAudioFileMgrSub) と getdata AUDIOFILE_* の読み戻し。
        /// 番号の上限と拡張子フィルタは --set MAX_SIZE_AUDIO_FILE=N --set DIGOTAL_BROACAST_FILEFILTER=wav
        /// </summary>
        private static bool JobAudio()
        {
            // This job uses Device, not IdentifiedDevice, so it does not obtain the identity info
            // that the other jobs get.
            TargetDeviceInfo dev = Device();
            Dictionary<string, string> cameraKeys;
            DevSettingData dsd = Settings(out cameraKeys);
            string action = RequiredOpt("action");
            if ("register" != action && "delete" != action)
            {
                throw new ArgumentException("--action takes register|delete: " + action);
            }
            object max = null, filter = null;
            dsd.GetItemValue(DevSettingData.DeviceProperty.MAX_SIZE_AUDIO_FILE, ref max);
            dsd.GetItemValue(DevSettingData.DeviceProperty.DIGOTAL_BROACAST_FILEFILTER, ref filter);
            // MAX_SIZE_AUDIO_FILE must come back from the settings as an int. For register, the
            // file filter must also be a string. If not, the job stops before contacting the
            // device.
            if (!(max is int) || ("register" == action && !(filter is string)))
            {
                throw new ArgumentException("audio needs --set MAX_SIZE_AUDIO_FILE=N (highest audio number) and, to register, --set DIGOTAL_BROACAST_FILEFILTER=EXT");
            }
            // int.Parse throws a FormatException when --no is not an integer.
            int no = int.Parse(RequiredOpt("no"));
            object[] p = new object[(int)DeviceCtrl.eThreadParmAudioFileMgrProperty.Max];
            p[(int)DeviceCtrl.eThreadParmAudioFileMgrProperty.DeviceInfo] = dev;
            p[(int)DeviceCtrl.eThreadParmAudioFileMgrProperty.DevSettingData] = dsd;
            p[(int)DeviceCtrl.eThreadParmAudioFileMgrProperty.IsRegister] = "register" == action;
            p[(int)DeviceCtrl.eThreadParmAudioFileMgrProperty.AudioNo] = no;
            p[(int)DeviceCtrl.eThreadParmAudioFileMgrProperty.Name] = Opt("name", string.Empty);
            p[(int)DeviceCtrl.eThreadParmAudioFileMgrProperty.Comment] = Opt("comment", string.Empty);
            // Only register needs a source file, resolved to a full path. Delete passes an empty
            // path.
            p[(int)DeviceCtrl.eThreadParmAudioFileMgrProperty.FilePath] = "register" == action ? Path.GetFullPath(RequiredOpt("file")) : string.Empty;
            p[(int)DeviceCtrl.eThreadParmAudioFileMgrProperty.Callback] = new DeviceCtrl.DelegateCallbackChangedExecuteState(OnStateChanged);
            // The ping check is on unless --no-ping is given.
            p[(int)DeviceCtrl.eThreadParmAudioFileMgrProperty.CheckBoxPing] = !Flag("no-ping");
            p[(int)DeviceCtrl.eThreadParmAudioFileMgrProperty.CancelTokenSrc] = new CancellationTokenSource();
            bool success = RunThread(DeviceCtrl.ThreadProAudioFileMgrSub, p, dev);
            // The audio number is used as the channel index for every per-channel property from
            // AudioFileName through AudioFileFileName. For example, --no 3 prints lines such as
            // AudioFileName3=value.
            for (DevSettingData.DevicePropertyCh prop = DevSettingData.DevicePropertyCh.AudioFileName; prop <= DevSettingData.DevicePropertyCh.AudioFileFileName; prop++)
            {
                object value = null;
                dsd.GetItemValue(prop, ref value, no);
                s_out.WriteLine("{0}{1}={2}", prop, no, value);
            }
            return success;
        }

        /// <summary>
        /// lpr: 識別結果を --seconds の間集め (ThreadLprResultGet、--cycle 秒ごとに --num 件)、--out に結果ファイルを保存し、
        /// LoadLprResultFile で読み戻す
        /// </summary>
        private static bool JobLpr()
        {
            TargetDeviceInfo dev = IdentifiedDevice(out DeviceCtrl.StGetInfo info);
            string dir = OutDir();
            Dictionary<string, string> cameraKeys;
            DevSettingData dsd = Settings(out cameraKeys);
            // The identified model name is stored in the settings data for the thread.
            dsd.SetItemValue(DevSettingData.DeviceProperty.RecCamCtrl_ModelName, dev.ModelName);
            // コンソールの機器一覧が持っていた拡張アプリ情報 (ここでは既知のものなし)
            dsd.SetItemValue(DevSettingData.DeviceProperty.ExtensionAppInfo, new ExtensionAppInfo[0]);
            // These statics are set before the thread starts, and each defaults to 1. They keep
            // their values after this job ends.
            DeviceCtrl.LprResultCgiCycTime = OptInt("cycle", 1);
            DeviceCtrl.LprResultNum = OptInt("num", 1);
            object[] p = new object[(int)DeviceCtrl.eThreadParmSendCameraCGIProperty.Max];
            p[(int)DeviceCtrl.eThreadParmSendCameraCGIProperty.DeviceInfo] = dev;
            p[(int)DeviceCtrl.eThreadParmSendCameraCGIProperty.DevSettingData] = dsd;
            p[(int)DeviceCtrl.eThreadParmSendCameraCGIProperty.Callback] = new DeviceCtrl.DelegateCallbackChangedExecuteState(OnStateChanged);
            // The timeout bounds the whole collection. The default of 10 seconds gives a token
            // that cancels after 10000 ms.
            p[(int)DeviceCtrl.eThreadParmSendCameraCGIProperty.CancelTokenSrc] = new CancellationTokenSource(OptInt("seconds", 10) * 1000);
            p[(int)DeviceCtrl.eThreadParmSendCameraCGIProperty.SavePath] = dir;
            // The thread receives an empty dictionary for its number-catch data.
            p[(int)DeviceCtrl.eThreadParmSendCameraCGIProperty.NumberCatchData] = new Dictionary<string, string>();
            bool success = RunThread(DeviceCtrl.ThreadLprResultGet, p, dev);
            List<LprResultInfo> results = new List<LprResultInfo>();
            // The results are parsed from the files the thread saved in the output folder, not
            // from anything kept in memory.
            bool loaded = new CamCtrl().LoadLprResultFile(dir, ref results);
            foreach (LprResultInfo r in results)
            {
                s_out.WriteLine("plate={0} {1} {2} {3} area={4} time={5} jpeg={6}", r.Pref, r.ThreeNumber, r.TypeHiragana, r.FourNumber, r.Area, r.RecogTime, r.JpegSavePath);
            }
            // The Result.csv path is printed whether or not the load succeeded.
            s_out.WriteLine("file={0}", Path.Combine(dir, "Result.csv"));
            s_out.WriteLine("loaded={0} count={1}", loaded, results.Count);
            return success && loaded;
        }
    }
}
