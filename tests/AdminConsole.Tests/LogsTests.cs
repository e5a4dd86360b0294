using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Lorvolin.Bus.AdminConsole.AcRecCamCtrl;
using Xunit;

namespace Lorvolin.Bus.AdminConsole.Tests
{
    /// <summary>
    /// logdownload / camlog / loganalysis against a CamCtrlSetdata3 camera (SW355) and a CamCtrlModel361 camera (S8544),
    /// and the boot-history rules of the analysis.
    /// </summary>
    public class LogsTests
    {
        [Fact]
        public void LogDownloadOfSetdata3CameraWalksHttpAndFtpLogsAndSavesSettingsAndSnapshot()
        {
            using (StandIn s = new StandIn("logs-sw355"))
            {
                StandIn.Result r = s.Run("logdownload", "--no-ping");
                Assert.True(0 == r.ExitCode, r.ToString());
                // The device folder name joins the model name, address and version read from the
                // camera.
                string dir = Path.Combine(s.Out, "WV-SW355_127.0.0.1_v2.10");
                Assert.Contains("Power on", File.ReadAllText(Path.Combine(dir, "Logs", "HttpLogs", "setup_syslog_page1.html")));
                // FTP logs keep the drive layout, with one subfolder per drive.
                Assert.Equal("boot ok\n", File.ReadAllText(Path.Combine(dir, "Logs", "FtpLogs", "B_Drive", "syslog.txt")));
                Assert.Equal("SYSCFG=1\n", File.ReadAllText(Path.Combine(dir, "Logs", "FtpLogs", "C_Drive", "system.cfg")));
                Assert.True(File.Exists(Path.Combine(dir, "Settings", "WV-SW355_127.0.0.1_v2.10.pcs")), r.Output);
                Assert.True(File.Exists(Path.Combine(dir, "Settings", "SD", "SETTINGS", "sw355.dat")), r.Output);
                // The second byte of a JPEG start-of-image marker is 0xD8, so the snapshot is
                // saved as JPEG data.
                Assert.Equal(0xD8, File.ReadAllBytes(Path.Combine(dir, "WV-SW355_127.0.0.1.jpg"))[1]);
                // The printed path is relative to the output folder and uses forward slashes.
                Assert.Contains("file=WV-SW355_127.0.0.1_v2.10/Settings/WV-SW355_127.0.0.1_v2.10.pcs", r.Output);

                // SW355 has no scene file: a scene-only run ends in the code's device-model error (7006/1).
                Assert.Contains("result=459145217 ", s.Run("logdownload", "--no-ping", "--no-log", "--no-settings", "--no-snapshot", "--scene").Output);

                // A model name the code does not know: no controller for it, the log stage ends in Error_Unknown (7099/7099).
                File.WriteAllText(Path.Combine(s.Folder, "cgi-bin", "getinfo_FILE=1"), "name=WV-ZZ9999\nver=1.00\nmac=00:00:5E:00:53:12\nserial=X9\n");
                // The output folder is removed first so that the empty check proves the
                // unknown-model run writes nothing.
                Directory.Delete(s.Out, true);
                StandIn.Result unknown = s.Run("logdownload", "--no-ping");
                Assert.Equal(1, unknown.ExitCode);
                Assert.Contains("result=465247163 ", unknown.Output);
                Assert.Empty(Directory.GetFiles(s.Out, "*", SearchOption.AllDirectories));
            }
        }

        [Fact]
        public void LogDownloadOfModel361CollectsArchiveSettingsFourChannelsAndScene()
        {
            using (StandIn s = new StandIn("logs-s8544"))
            {
                StandIn.Result r = s.Run("logdownload", "--no-ping", "--scene");
                Assert.True(0 == r.ExitCode, r.ToString());
                string dir = Path.Combine(s.Out, "WV-S8544_127.0.0.1_v1.10");
                // The .tgz must equal the data_download systemlog answer byte for byte.
                Assert.Equal(File.ReadAllBytes(Path.Combine(s.Folder, "cgi-bin", "data_download_kind=systemlog")),
                             File.ReadAllBytes(Path.Combine(dir, "Logs", "WV-S8544_127.0.0.1_v1.10.tgz")));
                Assert.Equal("SETUPDATA S8544\n", File.ReadAllText(Path.Combine(dir, "Settings", "WV-S8544_127.0.0.1_v1.10.dat")));
                Assert.True(File.Exists(Path.Combine(dir, "Settings", "SD", "SETTINGS", "s8544.dat")), r.Output);
                // S8544 gives one snapshot per channel, four here, each named with _ChN.
                for (int ch = 1; ch <= 4; ch++)
                {
                    Assert.True(File.Exists(Path.Combine(dir, "WV-S8544_Ch" + ch + "_127.0.0.1.jpg")), r.Output);
                }
                // --scene adds the scene text file to the device folder.
                Assert.Equal("SCENE_NAME1=Indoor\n", File.ReadAllText(Path.Combine(dir, "s8544.txt")));
            }
        }

        [Fact]
        public void CamLogDownloadsTheLogArchiveAndNamesTheDeviceFolder()
        {
            using (StandIn s = new StandIn("logs-s8544"))
            {
                StandIn.Result r = s.Run("camlog", "--no-ping");
                Assert.True(0 == r.ExitCode, r.ToString());
                string dir = Path.Combine(s.Out, "WV-S8544_127.0.0.1_v1.10");
                // camlog prints the device folder it created.
                Assert.Contains("folder=" + dir, r.Output);
                Assert.True(File.Exists(Path.Combine(dir, "Logs", "WV-S8544_127.0.0.1_v1.10.tgz")), r.Output);
            }
        }

        [Fact]
        public void LogAnalysisCountsActiveDaysFromTheLastPastBootAndChecksClockRework()
        {
            using (StandIn s = new StandIn("logs-s8544"))
            {
                // boothist: last kept boot Sat Jun 15 12:30:00 2024 (an "unknown" line and a 2099 line after it are left out).
                DateTime lastBoot = new DateTime(2024, 6, 15, 12, 30, 0);
                // before and after bracket the run: truncated days plus one, computed on both
                // sides so that a day boundary crossed during the run still passes.
                int before = (int)(DateTime.UtcNow - lastBoot).TotalDays + 1;
                StandIn.Result r = s.Run("loganalysis", "--no-ping", "--clock-rework");
                int after = (int)(DateTime.UtcNow - lastBoot).TotalDays + 1;
                Assert.True(0 == r.ExitCode, r.ToString());
                Assert.True(r.Output.Contains("activetime=" + before + "\n") || r.Output.Contains("activetime=" + after + "\n"), r.Output);
                Assert.Contains("clockrework=True", r.Output);
                // The work folder (archive and both extractions) is deleted afterwards.
                Assert.Empty(Directory.GetFileSystemEntries(s.Out));
            }
            using (StandIn s = new StandIn("logs-sw355"))
            {
                // Only S2 cameras are analysed: others end in the code's "model not handled" result.
                StandIn.Result r = s.Run("loganalysis", "--no-ping");
                Assert.Equal(1, r.ExitCode);
                // 329780167 is class 5032 with detail 3015.
                Assert.Contains("result=329780167 ", r.Output);
            }
        }

        [Fact]
        public void BootHistoryParserReadsCounterAndKeepsDatedPastEntriesOnly()
        {
            new DeviceCtrl(); // fills the time-zone list CalcTime uses
            string file = Path.GetTempFileName();
            try
            {
                File.WriteAllText(file, "boot history\nboot counter: 5\nhist max    : 32 ;\n  1 Mon Jan  8 09:00:00 2024 power on\n"
                    + "  2 Sat Jun 15 12:30:00 2024 reboot\n  3 Sun Jun 16 08:00:00 2024 unknown\n  4 Thu Dec 31 00:00:00 2099 reboot\n");
                // The product TimeStamp is the reference for which boots count as past; the 2099
                // entry lies after it.
                CameraProductInfo product = new CameraProductInfo { TimeStamp = "2026.01.01 00:00:00" };
                // GetBootInfo is private static, so it is invoked through reflection with the file
                // path, product info and archive name.
                CameraBootInfo info = (CameraBootInfo)Private("GetBootInfo").Invoke(null, new object[] { file, product, "a.tgz" });
                Assert.Equal("5", info.BootCounter);
                Assert.Equal("32", info.BootHistoryLimit);
                // Of four history lines, only the two dated past boots are kept; the "unknown"
                // line and the one after the time stamp are dropped.
                Assert.Equal(2, info.BootHistory.Count);
                // Dates are returned as yyyy.MM.dd HH:mm:ss.
                Assert.Equal("2024.01.08 09:00:00", info.BootHistory[0].UtcDate);
                Assert.Equal("2024.06.15 12:30:00", info.BootHistory[1].UtcDate);
                // BootIndex is not the line's leading number: the second kept line, numbered 2 in
                // the file, gets 4.
                Assert.Equal(4, info.BootHistory[1].BootIndex);

                // A history with only header lines gives an empty list rather than null.
                File.WriteAllText(file, "boot history\nboot counter: 0\n");
                Assert.Empty(((CameraBootInfo)Private("GetBootInfo").Invoke(null, new object[] { file, product, "a.tgz" })).BootHistory);
            }
            finally
            {
                File.Delete(file);
            }
        }

        [Fact]
        public void ActiveTimeRoundsPartDaysUpAndFallsBackToTheHistoryFileTime()
        {
            List<CameraBootHistory> hist = new List<CameraBootHistory> { new CameraBootHistory { UtcDate = "2024.01.01 00:00:00" } };
            // Exactly two whole days from the boot to now give "2".
            Assert.Equal("2", ActiveDays("2024.01.03 00:00:00", hist, ""));
            // With no history, the history file time is the start: 15 hours to now round up to one
            // day.
            Assert.Equal("1", ActiveDays("2024.01.03 03:00:00", new List<CameraBootHistory>(), "2024.01.02 12:00:00"));
        }

        private static string ActiveDays(string now, List<CameraBootHistory> hist, string histTime)
        {
            // CalcCamActiveTime returns a CameraItem whose Item holds the day count as text.
            return ((CameraItem)Private("CalcCamActiveTime").Invoke(null, new object[] { now, hist, histTime })).Item;
        }

        private static MethodInfo Private(string name)
        {
            // GetMethod returns null when no such private static method exists, which makes Invoke
            // fail.
            return typeof(DeviceCtrl).GetMethod(name, BindingFlags.NonPublic | BindingFlags.Static);
        }
    }
}
