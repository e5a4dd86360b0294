/*
 * Runs settings commands against the "set-sw355" device folder, and once against "logs-s8544", and
 * checks SetdataConversion and DevSettingData directly. Run builds a fresh StandIn with MergeForms
 * on and a log queue, seeds Out with a .dat backup, appends --no-ping, requires exit code 0, and
 * passes the result, the StandIn and the joined log to a check. Sends and EndsOnAFailedGetInfo are
 * shared checks: one for a value reaching the device with a given HTTP method, one for a 500
 * getinfo answer ending the run. Other tests rewrite answer files in Folder before a run to choose
 * the path taken.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using Lorvolin.Bus.AdminConsole.AcRecCamCtrl;
using Lorvolin.Bus.AdminConsole.AcSettingCtrl;
using Xunit;

namespace Lorvolin.Bus.AdminConsole.Tests
{
    /// <summary>Settings jobs against a SW355 stand-in that keeps its settings (CAMTITLE, BRIGHTNESS) like a camera.</summary>
    public class SettingsTests
    {
        /// <summary>Runs one command (no ping) against a fresh stand-in; check gets the run, the stand-in and its request log.</summary>
        private static void Run(string command, System.Action<StandIn.Result, StandIn, string> check, params string[] options)
        {
            // MergeForms and Log are set before the device starts, so the sent settings and every
            // request are recorded from the first request on.
            ConcurrentQueue<string> log = new ConcurrentQueue<string>();
            using (StandIn s = new StandIn("set-sw355", d => { d.MergeForms = true; d.Log = log.Enqueue; }))
            {
                Directory.CreateDirectory(s.Out);
                // The backup file is named from model, address and version; sdbackup later copies
                // this file to SD/SETTINGS/sw355.dat.
                File.WriteAllText(Path.Combine(s.Out, "WV-SW355_127.0.0.1_v2.10.dat"), "backup");
                StandIn.Result r = s.Run(command, new List<string>(options) { "--no-ping" }.ToArray());
                Assert.True(0 == r.ExitCode, r.ToString());
                // The log lines are joined with newlines so that Assert.Contains(string, string)
                // can search the whole request log as a substring.
                check(r, s, string.Join("\n", log));
            }
        }

        /// <summary>A CGI-send job: --set BRIGHTNESS=9 reaches the stand-in's settings with the job's HTTP method.</summary>
        private static void Sends(string command, string method)
        {
            Run(command, (r, s, log) =>
            {
                // With MergeForms set in Run, the value sent must end up in the device's setdata
                // file, quoted like the other entries.
                Assert.Contains("BRIGHTNESS,\"9\"", File.ReadAllText(Path.Combine(s.Folder, "cgi-bin", "setdata")));
                Assert.Contains("HTTP " + method + " /cgi-bin/setdata -> 200 OK", log);
            }, "--set", "BRIGHTNESS=9");
        }

        [Fact]
        public void CgiSendSetsBothSettingsAndReadsThemBack()
        {
            Run("cgisend", (r, s, log) =>
            {
                string setdata = File.ReadAllText(Path.Combine(s.Folder, "cgi-bin", "setdata"));
                // Both values must be stored in setdata in send order, quoted, with CRLF line
                // ends, and Setdata.txt must be an exact copy. No "diff=" may appear, because the
                // values read back match those sent.
                Assert.Equal("CAMTITLE,\"Front door\"\r\nBRIGHTNESS,\"7\"\r\n", setdata);
                Assert.Equal(setdata, File.ReadAllText(Path.Combine(s.Out, "Setdata.txt")));
                Assert.DoesNotContain("diff=", r.Output);
            }, "--set", "CAMTITLE=Front door", "--set", "BRIGHTNESS=7");
        }

        /// <summary>A CGI-send job whose get_info is answered 500: the run ends there as a failure that keeps that status.</summary>
        private static void EndsOnAFailedGetInfo(string command)
        {
            using (StandIn s = new StandIn("set-sw355"))
            {
                // The answer file named getinfo_FILE=1 holds a raw HTTP response, so getinfo gets
                // status 500. The run must stop with class 5005 and a detail equal to that status.
                File.WriteAllText(Path.Combine(s.Folder, "cgi-bin", "getinfo_FILE=1"), "HTTP/1.1 500 Internal Server Error\r\n\r\nbusy");
                StandIn.Result r = s.Run(command, "--no-ping", "--set", "BRIGHTNESS=9");
                Assert.Equal(1, r.ExitCode);
                Assert.Contains("result=" + DeviceCtrl.MakeDllRetCode(5005, 500) + " ", r.Output);
            }
        }

        [Fact]
        public void SheetSendSendsItsSettings()
        {
            Sends("sheetsend", "PUT");
            EndsOnAFailedGetInfo("sheetsend");
        }

        [Fact]
        public void InitSettingsSendsItsSettings() => Sends("initsettings", "POST");

        [Fact]
        public void AdjustSendSendsItsSettings()
        {
            Sends("adjustsend", "PUT");
            EndsOnAFailedGetInfo("adjustsend");
        }

        [Fact]
        public void Ieee8021xSendsItsSettings() => Sends("ieee8021x", "PUT");

        [Fact]
        public void AdjustBackupSavesWhatTheCameraAnswered()
        {
            // The backup must equal the camera's setdata byte for byte.
            Run("adjustbackup", (r, s, log) => Assert.Equal(File.ReadAllBytes(Path.Combine(s.Folder, "cgi-bin", "setdata")), File.ReadAllBytes(Path.Combine(s.Out, "Setdata.txt"))));
            EndsOnAFailedGetInfo("adjustbackup");
        }

        [Fact]
        public void CgiListSavesTheResponses()
        {
            string list = Path.GetTempFileName();
            // A blank line sits between the two requests and the run must still exit 0; the
            // response file starts with the first request and holds both answers, setdata and the
            // getinfo serial.
            File.WriteAllText(list, "/cgi-bin/setdata\n\n/cgi-bin/getinfo?FILE=1\n");
            Run("cgilist", (r, s, log) =>
            {
                string response = File.ReadAllText(Path.Combine(s.Out, "WV-SW355_127.0.0.1_v2.10", "Response.txt"));
                Assert.StartsWith("/cgi-bin/setdata", response);
                Assert.Contains("CAMTITLE,\"SW355\"\r\nBRIGHTNESS,\"5\"", response);
                Assert.Contains("serial=XS0000355", response);
                File.Delete(list);
            }, "--file", list);
        }

        [Fact]
        public void UploadOfSavedSettingsSwitchesTheFtpServerOnForTheFileAndOffAgain()
        {
            // The camera's FTP server is off (FTPSERVER=0, FTPS "0" in its settings): its settings are saved, then loaded back.
            List<string> steps = new List<string>();
            // Records each FTP STOR line and, after every accepted set_server POST, the current
            // content of the device's set_server file, so the switch states and the upload appear
            // in the order they happened.
            using (StandIn s = new StandIn("set-sw355", d => d.Log = line =>
            {
                lock (steps)
                {
                    if (line.StartsWith("FTP STOR"))
                        steps.Add(line);
                    else if (line.StartsWith("HTTP POST /cgi-bin/set_server -> 200"))
                        steps.Add(File.ReadAllText(Path.Combine(d.Folder, "cgi-bin", "set_server")));
                }
            }))
            {
                // The camera reports its FTP server off both through getdata_req=FTPSERVER and
                // through FTPS "0" in setdata.
                File.WriteAllText(Path.Combine(s.Folder, "cgi-bin", "getdata_req=FTPSERVER"), "FTPSERVER=0\n");
                File.AppendAllText(Path.Combine(s.Folder, "cgi-bin", "setdata"), "FTPS,\"0\"\r\n");
                // This save run writes the .pcs settings file that the upload below sends back.
                StandIn.Result save = s.Run("logdownload", "--no-log", "--no-snapshot");
                Assert.True(0 == save.ExitCode, save.ToString());
                // Steps logged during the save run are cleared so only those of the upload are
                // compared.
                lock (steps) steps.Clear();
                StandIn.Result r = s.Run("upload", "--file", Path.Combine(s.Out, "WV-SW355_127.0.0.1_v2.10", "Settings", "WV-SW355_127.0.0.1_v2.10.pcs"));
                Assert.True(0 == r.ExitCode, r.ToString());
                // The server must be switched on, then the settings stored as iprosetup.dat, then
                // the server switched off again.
                Assert.Equal(new[] { "ftpserver=1", "FTP STOR iprosetup.dat", "ftpserver=0" }, steps);
            }
        }

        [Fact]
        public void UploadTakesDatFilesOnlyOnS2CamerasAndSendsNothingForAMissingOrForeignFile()
        {
            ConcurrentQueue<string> log = new ConcurrentQueue<string>();
            // A unique .dat in the temp folder, outside either Work folder, so both StandIns below
            // can use it; it is deleted at the end.
            string dat = Path.Combine(Path.GetTempPath(), "ac-" + System.Guid.NewGuid().ToString("N") + ".dat");
            File.WriteAllText(dat, "SETUPDATA");
            using (StandIn s = new StandIn("set-sw355", d => d.Log = log.Enqueue))
            {
                // none.pcs is never created, so the upload fails with a model mismatch at the
                // matching-init-file step.
                StandIn.Result r = s.Run("upload", "--no-ping", "--file", Path.Combine(s.Work, "none.pcs"));
                Assert.Equal(1, r.ExitCode);
                Assert.Contains("result=" + DeviceCtrl.MakeDllRetCode(ERRCODE_UPLOADPROPERTY.CODE_MODELNO_MISMATCH, ERRCODE_UPLOADPROPERTY.STEP_MATCHINGINITFILE) + " ", r.Output);
                // SW355 is not an S2 model: a .dat is not its settings file.
                r = s.Run("upload", "--no-ping", "--file", dat);
                Assert.Equal(1, r.ExitCode);
                Assert.Contains("result=" + DeviceCtrl.MakeDllRetCode(ERRCODE_UPLOADPROPERTY.CODE_NG_SYSTEM, ERRCODE_UPLOADPROPERTY.STEP_MATCHINGINITFILE) + " ", r.Output);
                // Every logged request was a getinfo call, so neither failed upload sent anything
                // else to the device.
                Assert.All(log, line => Assert.StartsWith("HTTP GET /cgi-bin/getinfo?FILE=1 ", line));
            }
            using (StandIn s = new StandIn("logs-s8544"))
            {
                // An S2 camera takes it through data_upload (answered 500 here, so no reboot wait follows).
                File.WriteAllText(Path.Combine(s.Folder, "cgi-bin", "data_upload.response"), "HTTP/1.1 500 Internal Server Error\r\n\r\nbusy");
                StandIn.Result r = s.Run("upload", "--no-ping", "--file", dat);
                Assert.Equal(1, r.ExitCode);
                Assert.Contains("result=" + DeviceCtrl.MakeDllRetCode(5005, 500) + " ", r.Output);
                // The file is still stored in the device folder under its own name before the 500
                // answer ends the run.
                Assert.Equal("SETUPDATA", File.ReadAllText(Path.Combine(s.Folder, Path.GetFileName(dat))));
            }
            File.Delete(dat);
        }

        [Fact]
        public void SdBackupCopiesTheSettingsAndAsksTheCamera()
        {
            Run("sdbackup", (r, s, log) =>
            {
                Assert.Equal("backup", File.ReadAllText(Path.Combine(s.Out, "SD", "SETTINGS", "sw355.dat")));
                // The run must also ask the camera to back up its settings through the sdcard CGI.
                Assert.Contains("GET /cgi-bin/sdcard?cmd=bkup_settings -> 200 OK", log);
            });
        }

        [Fact]
        public void EasyIpSetsTheCameraTitle()
        {
            Run("easyip", (r, s, log) =>
            {
                // CameraTitle set to Gate is sent as cam_title on set_basic, and the run must
                // report success.
                Assert.Contains("GET /cgi-bin/set_basic?cam_title=Gate -> 200 OK", log);
                Assert.Contains("state=Finished result=327685000", r.Output);
            }, "--set", "CameraTitle=Gate");
        }

        [Fact]
        public void DiffCheckReportsChangedAndMissingSettings()
        {
            // The camera holds BRIGHTNESS 3 and has no WDR, while the table expects 7 and 1;
            // CAMTITLE matches, so only BRIGHTNESS and WDR are listed, in table order.
            DevSettingData camera = new DevSettingData { Setdata = "CAMTITLE,\"Gate\"\r\nBRIGHTNESS,\"3\"\r\n" };
            new SetdataConversion(new Dictionary<string, string> { { "CAMTITLE", "Gate" }, { "BRIGHTNESS", "7" }, { "WDR", "1" } }).SetdataDiffCheck(ref camera);
            Assert.Equal(new[] { "BRIGHTNESS", "WDR" }, camera.DiffErrorDeviceProperty);
        }

        [Fact]
        public void CgiListIsMadeFromTheSendTableOnlyWhenEmpty()
        {
            DevSettingData camera = new DevSettingData();
            // A fresh DevSettingData with an empty send table returns 6.
            Assert.Equal(6, camera.CGISendListChange());
            camera.CgiSendTable.Add(new CGIText("/cgi-bin/setdata", "CAMTITLE=Gate"));
            camera.CgiSendTable.Add(new CGIText("/cgi-bin/get_camdetail", null));
            // With entries, the call returns 0 and builds CGIList as path, "?" and parameters, or
            // the path alone when the parameters are null; each delay is 0.
            Assert.Equal(0, camera.CGISendListChange());
            Assert.Equal(new[] { "/cgi-bin/setdata?CAMTITLE=Gate", "/cgi-bin/get_camdetail" }, camera.CGIList);
            Assert.Equal(new[] { 0, 0 }, camera.CGIListDelayTime);
            camera.CgiSendTable.Clear();
            // After the table is cleared the call returns 0 and keeps the two entries built
            // before.
            Assert.Equal(0, camera.CGISendListChange());
            Assert.Equal(2, camera.CGIList.Count);
        }
    }
}
