/*
 * Runs the failover, logdownload, upload and firmup commands against the "rec-nx400" and
 * "rec-nu101" device folders, and calls recorder controller methods directly. Between runs the
 * command tests rewrite answer files in the StandIn's Folder, such as failover.cgi or
 * getinfo_FILE=1, to change what the device returns, then check files written under Out or in
 * Folder. NuProbe and FirmProbe subclass RecCtrlNU101v10x and RecCtrl to reach the fail-over state
 * and the firmware-file checks. FirmFile writes firmware files, each containing its own name, into
 * one shared temp folder.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using Lorvolin.Bus.AdminConsole.AcCommon;
using Lorvolin.Bus.AdminConsole.AcFileIO;
using Lorvolin.Bus.AdminConsole.AcRecCamCtrl;
using Lorvolin.Bus.AdminConsole.AcRecCtrl;
using Xunit;

namespace Lorvolin.Bus.AdminConsole.Tests
{
    public class RecorderTests
    {
        /// <summary>
        /// The success line a finished run prints, pairing the number with class 5000 and detail
        /// 5000; the firmup test looks for it in the output.
        /// </summary>
        const string Success = "result=327685000 (class 5000, detail 5000) success";

        [Fact]
        public void FailOverPrintsTheRecorderState()
        {
            using (StandIn s = new StandIn("rec-nx400"))
            {
                StandIn.Result r = s.Run("failover");
                Assert.True(0 == r.ExitCode, r.ToString());
                // Both the finished state and the fail-over value 1 that the default rec-nx400
                // folder reports must appear in the output.
                Assert.Contains("state=Finished", r.Output);
                Assert.Contains("failover=1", r.Output);
            }
        }

        [Fact]
        public void LogDownloadFetchesLogAndSetupFilesOfNx400OverFtp()
        {
            using (StandIn s = new StandIn("rec-nx400"))
            {
                StandIn.Result r = s.Run("logdownload", "--no-ping", "--https-port", "0");
                Assert.True(0 == r.ExitCode, r.ToString());
                // The output folder is named from the model, the address and the version, and
                // Settings reuses that base name; the extension of the saved settings file follows
                // the recorder's fail-over state.
                string dir = Path.Combine(s.Out, "WJ-NX400_127.0.0.1_v4.00");
                Assert.Contains("Login admin", File.ReadAllText(Path.Combine(dir, "Logs", "HttpLogs", "as_opelog.html")));
                string settings = Path.Combine(dir, "Settings", "WJ-NX400_127.0.0.1_v4.00");
                // With fail-over on, the device's setup file is saved as .bin and its group file
                // as .grp, each byte for byte.
                Assert.Equal(File.ReadAllBytes(Path.Combine(s.Folder, "nx400save.bin")), File.ReadAllBytes(settings + ".bin"));
                Assert.Equal(File.ReadAllBytes(Path.Combine(s.Folder, "recgroup.bin")), File.ReadAllBytes(settings + ".grp"));
                // The viewing data is saved as a text file that must contain this byte sequence in
                // hex.
                Assert.Contains("4E 58 34 30 30", File.ReadAllText(Path.Combine(dir, "Settings", "ViewingData", "WJ-NX400_127.0.0.1_v4.00.txt")));

                // Fail-over off: the settings are saved as .nsb.
                File.WriteAllText(Path.Combine(s.Folder, "cgi-bin", "failover.cgi"), "FAILOVER=0\n");
                // The same settings base path is reused; only the extension changes, to .nsb,
                // after failover.cgi answers FAILOVER=0.
                r = s.Run("logdownload", "--no-ping", "--no-log", "--https-port", "0");
                Assert.True(0 == r.ExitCode, r.ToString());
                Assert.Equal(File.ReadAllBytes(Path.Combine(s.Folder, "nx400save.bin")), File.ReadAllBytes(settings + ".nsb"));
            }
        }

        [Fact]
        public void UploadToNuEhlOverCgiIsWhatALaterLogDownloadReturns()
        {
            using (StandIn s = new StandIn("rec-nu101"))
            {
                // The upload file is written under Work, outside the device folder, so the only
                // way its text can reach nuehlsave.bin is through the upload.
                string file = Path.Combine(s.Work, "mine.bin");
                File.WriteAllText(file, "UPLOADED");
                StandIn.Result r = s.Run("upload", "--file", file, "--https-port", "0");
                Assert.True(0 == r.ExitCode, r.ToString());
                // cgi=True in the output shows the upload went over CGI, and the device's setup
                // file then holds exactly the uploaded text.
                Assert.Contains("cgi=True", r.Output);
                Assert.Equal("UPLOADED", File.ReadAllText(Path.Combine(s.Folder, "nuehlsave.bin")));

                r = s.Run("logdownload", "--no-ping", "--no-log", "--https-port", "0");
                Assert.True(0 == r.ExitCode, r.ToString());
                // The following logdownload must save the same text as the .bin settings file, so
                // the upload and the download agree on the device file.
                Assert.Equal("UPLOADED", File.ReadAllText(Path.Combine(s.Out, "WJ-NU101_127.0.0.1_v1.00", "Settings", "WJ-NU101_127.0.0.1_v1.00.bin")));
            }
        }

        [Fact]
        public void UploadToNx400SendsAGroupFileAsRecgroupWithoutReloadOverFtpAndCgi()
        {
            List<string> requests = new List<string>();
            // The List is filled under a lock from the device's log callback; it is read only
            // after the using block, when Dispose has stopped the device.
            using (StandIn s = new StandIn("rec-nx400", d => d.Log = line => { lock (requests) requests.Add(line); }))
            {
                // none.bin is never created, so the upload must fail with class 5006, detail 5001
                // before anything is sent.
                StandIn.Result r = s.Run("upload", "--file", Path.Combine(s.Work, "none.bin"));
                Assert.Equal(1, r.ExitCode);
                Assert.Contains("(class 5006, detail 5001) failure", r.Output);

                string group = Path.Combine(s.Work, "mine.grp"), setup = Path.Combine(s.Work, "mine.bin");
                File.WriteAllText(group, "GROUP");
                File.WriteAllText(setup, "SETUP");
                // Over FTP the file extension picks the device file: a .grp replaces recgroup.bin
                // and a .bin replaces nx400save.bin.
                Assert.Equal(0, s.Run("upload", "--file", group, "--https-port", "0").ExitCode);
                Assert.Equal("GROUP", File.ReadAllText(Path.Combine(s.Folder, "recgroup.bin")));
                Assert.Equal(0, s.Run("upload", "--file", setup, "--https-port", "0").ExitCode);
                Assert.Equal("SETUP", File.ReadAllText(Path.Combine(s.Folder, "nx400save.bin")));
                // Over CGI (cgiLogDownload): the form names the device file; only the setup file is reloaded.
                File.AppendAllText(Path.Combine(s.Folder, "cgi-bin", "getinfo_FILE=1"), "cgiLogDownload=1\n");
                Assert.Equal(0, s.Run("upload", "--file", group, "--https-port", "0").ExitCode);
                Assert.Equal("RECGROUP_BIN=recgroup.bin", File.ReadAllText(Path.Combine(s.Folder, "cgi-bin", "fileupload.cgi")).Trim());
                Assert.Equal(0, s.Run("upload", "--file", setup, "--https-port", "0").ExitCode);
            }
            // Only setup-related requests that were not answered 401 Unauthorized are kept, each
            // cut at " -> " to drop the status. Across the four uploads, the reload request
            // (setupload with REBOOT=1) appears only twice, matching the two setup-file uploads,
            // with the setup.cgi request between them and none for the group uploads.
            Assert.Equal(new[] { "HTTP GET /cgi-bin/setupload.cgi?UID=ab12cd&REBOOT=1", "HTTP GET /cgi-bin/setup.cgi?UID=ab12cd", "HTTP GET /cgi-bin/setupload.cgi?UID=ab12cd&REBOOT=1" },
                requests.Where(x => x.Contains("/cgi-bin/setup") && !x.EndsWith("401 Unauthorized")).Select(x => x.Substring(0, x.IndexOf(" -> "))));
        }

        [Fact]
        public void FirmUpSendsOsSystemAndExtendFilesToUpdateCgi()
        {
            using (StandIn s = new StandIn("rec-nx400"))
            {
                // A system, an OS and an extend image; each file's text is its own name, so the
                // device folder can show which file was sent.
                string[] files = { "NX400_V4.00.img", "NX400OS_V4.07.img", "NX400EXT_V4.00.img" };
                foreach (string f in files)
                {
                    File.WriteAllText(Path.Combine(s.Work, f), f);
                }
                // The OS file alone is an update of its own.
                StandIn.Result r = s.Run("firmup", "--os", Path.Combine(s.Work, files[1]));
                Assert.True(0 == r.ExitCode, r.ToString());
                Assert.Equal(files[1], File.ReadAllText(Path.Combine(s.Folder, files[1])));
                Assert.False(File.Exists(Path.Combine(s.Folder, files[0])));
                // Given together, all three files must reach the device with their contents
                // intact, and the run must report success.
                r = s.Run("firmup", "--file", Path.Combine(s.Work, files[0]), "--os", Path.Combine(s.Work, files[1]), "--extend", Path.Combine(s.Work, files[2]));
                Assert.True(0 == r.ExitCode, r.ToString());
                Assert.Contains(Success, r.Output);
                foreach (string f in files)
                {
                    Assert.Equal(f, File.ReadAllText(Path.Combine(s.Folder, f)));
                }
                // システムは /update.cgi へ、パスワードは更新ページの KEY (k3y42) との XOR
                Assert.Contains("PASS=1B44", File.ReadAllText(Path.Combine(s.Folder, "update.cgi")));
                // The extend image goes to cgi-bin/update.cgi, whose form marks it KIND=EXTEND.
                Assert.Contains("KIND=EXTEND", File.ReadAllText(Path.Combine(s.Folder, "cgi-bin", "update.cgi")));
                // An update page with LF line ends only gives the same KEY.
                string page = Path.Combine(s.Folder, "cgi-bin", "update.html");
                // The update page is rewritten with LF line ends only, and the old update.cgi is
                // deleted so the next check sees only what this run writes.
                File.WriteAllText(page, File.ReadAllText(page).Replace("\r\n", "\n"));
                File.Delete(Path.Combine(s.Folder, "update.cgi"));
                r = s.Run("firmup", "--file", Path.Combine(s.Work, files[0]));
                Assert.True(0 == r.ExitCode, r.ToString());
                Assert.Contains("PASS=1B44", File.ReadAllText(Path.Combine(s.Folder, "update.cgi")));
            }
        }

        /// <summary>Sets the process-wide fail-over state that the setup-file name follows.</summary>
        class NuProbe : RecCtrlNU101v10x
        {
            /// <summary>
            /// DeviceCtrlFailOverState is static, so the value set here stays for the whole
            /// process; this is safe only because the assembly attribute in StandIn.cs turns off
            /// parallel test runs.
            /// </summary>
            public static void SetFailOver(int state)
            {
                DeviceCtrlFailOverState = state;
            }
        }

        [Fact]
        public void SetupFileIsTextNsbWithoutFailOverBinOtherwiseAndMarksUx()
        {
            using (StandIn s = new StandIn("rec-nu101"))
            {
                // AppLog is shared process-wide and is created here only when no earlier test has
                // set it.
                SharedInstance.AppLog = SharedInstance.AppLog ?? new AppLogCtrl(Path.Combine(s.Work, "test.log"));
                // cgiLogDownload is set, and isUxFlg is reset on each pass to match the fail-over
                // state.
                DeviceCtrl.StGetInfo info = new DeviceCtrl.StGetInfo { name = "WJ-NU101", ver = "1.00", cgiLogDownload = true };
                string name = null;
                Directory.CreateDirectory(s.Out);
                // State 0 must produce a .nsb under the plain model name; state 1, with the UX
                // flag set, must produce a .bin whose name gains UX.
                foreach (int state in new[] { 0, 1 })
                {
                    NuProbe rec = new NuProbe();
                    NuProbe.SetFailOver(state);
                    info.isUxFlg = 1 == state;
                    // name and info are passed by ref and carried into the next pass; each call
                    // must return 327685000, the code in the Success line.
                    Assert.Equal(327685000, rec.DownloadProperty(IPAddress.Loopback, s.Device.HttpPort, s.Device.FtpPort, StandIn.User, StandIn.Password, s.Out, "WJ-NU101", ref name, ref info, false, 0));
                }
                Assert.True(File.Exists(Path.Combine(s.Out, "WJ-NU101_127.0.0.1_v1.00.nsb")));
                Assert.True(File.Exists(Path.Combine(s.Out, "WJ-NU101UX_127.0.0.1_v1.00.bin")));
                // The output folder was created empty, so exactly two files means each pass wrote
                // only its own settings file.
                Assert.Equal(2, Directory.GetFiles(s.Out).Length);
            }
        }

        /// <summary>Opens the firmware-file checks of the recorder controller.</summary>
        class FirmProbe : RecCtrl
        {
            /// <summary>
            /// Calls the check with the fixed arguments 4 and 10; among the inline cases only the
            /// OS file passes, and a system file named with a dash instead of _V fails as well.
            /// </summary>
            public bool Check(VersionUpKinds kind, string file) => IsSupportVersionUp(kind, 4, 10, file);
            /// <summary>
            /// Expected to accept a system and an extend file only when both carry the same
            /// version, here 4.12, and to reject 4.10 paired with 4.12.
            /// </summary>
            public bool Together(string system, string extend) => IsSupportVersionUp(VersionUpKinds.VerUpExtend, system, extend);
        }

        [Theory]
        [InlineData(VersionUpKinds.VerUpOS, "OS_V4.00.img", true)]
        [InlineData(VersionUpKinds.VerUpSystem, "SYS_V4.09.img", false)]
        [InlineData(VersionUpKinds.VerUpSystem, "SYS-4.12.img", false)]
        [InlineData(VersionUpKinds.VerUpExtend, "EXT_V4.12.img", false)]
        public void FirmwareFileMatchesTheRecorderVersion(VersionUpKinds kind, string name, bool supported)
        {
            Assert.Equal(supported, new FirmProbe().Check(kind, FirmFile(name)));
        }

        [Fact]
        public void SystemAndExtendGoTogetherOnlyAtOneVersion()
        {
            FirmProbe rec = new FirmProbe();
            Assert.True(rec.Together(FirmFile("SYS_V4.12.img"), FirmFile("EXT_V4.12.img")));
            Assert.False(rec.Together(FirmFile("SYS_V4.10.img"), FirmFile("EXT_V4.12.img")));
        }

        static string FirmFile(string name)
        {
            // All calls share one folder under the temp path that is never removed; writing a file
            // again overwrites it.
            string file = Path.Combine(Path.GetTempPath(), "ac-rec-fw", name);
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllText(file, name);
            return file;
        }
    }
}
