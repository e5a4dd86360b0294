using System.IO;
using System.Linq;
using Lorvolin.Bus.AdminConsole.AcCommon;
using Lorvolin.Bus.AdminConsole.AcFileIO;
using Lorvolin.Bus.AdminConsole.AcForms;
using Lorvolin.Bus.AdminConsole.AcRecCamCtrl;
using Xunit;

namespace Lorvolin.Bus.AdminConsole.Tests
{
    public class FirmwareTests
    {
        /// <summary>A firmware folder of tiny dummy files (the stand-in camera is SW355 2.10).</summary>
        private static string FirmwareFolder(string root, params string[] names)
        {
            // Files go into a fw subfolder of root; the caller owns root and deletes it.
            string dir = Path.Combine(root, "fw");
            Directory.CreateDirectory(dir);
            foreach (string name in names)
            {
                File.WriteAllText(Path.Combine(dir, name), name);
            }
            return dir;
        }

        /// <summary>
        /// Three SW355 files (one an intermediate marked _MID) and three SC385 files, shared by the
        /// firmselect and firmup tests.
        /// </summary>
        private static readonly string[] s_files = { "SW355_V2.20.bin", "SW355_V2.00.bin", "SW355_V2.15_MID.bin", "SC385_V2.05.bin", "SC385_V1.16.bin", "SC385_V1.12.bin" };

        [Fact]
        public void FirmSelectPicksIntermediateForIdentifiedCameraAndFailsWithoutMatch()
        {
            using (StandIn s = new StandIn("fw-sw355"))
            {
                string dir = FirmwareFolder(s.Work, s_files);
                StandIn.Result r = s.Run("firmselect", "--dir", dir);
                Assert.True(0 == r.ExitCode, r.ToString());
                Assert.Contains("modelNo=58 version=2.10", r.Output);
                // From 2.10, the intermediate 2.15 is chosen ahead of 2.20, with DoNotVersionUp as
                // its upload type, and 2.20 is listed as the other candidate.
                Assert.Contains("firmware=SW355_V2.15_MID.bin", r.Output);
                Assert.Contains("intermediate=True", r.Output);
                Assert.Contains("uploadType=DoNotVersionUp", r.Output);
                Assert.Contains("update=True", r.Output);
                Assert.Contains("other=SW355_V2.20.bin", r.Output);

                // A device already at the intermediate's version goes straight to the newest file.
                r = StandIn.RunStart("firmselect", "--dir", dir, "--model", "SW355", "--version", "2.15", "--appdata", Path.Combine(s.Work, "appdata"));
                Assert.Contains("firmware=SW355_V2.20.bin", r.Output);
                Assert.Contains("update=True", r.Output);

                // No SW175 file exists in the folder, so the job fails with 327945163 (5004 ×
                // 65536 + 3019) and prints no firmware line.
                r = StandIn.RunStart("firmselect", "--dir", dir, "--model", "SW175", "--version", "1.00", "--appdata", Path.Combine(s.Work, "appdata"));
                Assert.Equal(1, r.ExitCode);
                Assert.Contains("result=327945163", r.Output);
                Assert.DoesNotContain("firmware=", r.Output);
            }
        }

        [Fact]
        public void FirmUpSendsAbsoluteMaximumToCameraAndWaitsForIt()
        {
            using (StandIn s = new StandIn("fw-sw355"))
            {
                string dir = FirmwareFolder(s.Work, s_files);
                // AllVersionAbsMaximums with --state-transition skips the intermediate and sends
                // the newest SW355 file.
                StandIn.Result r = s.Run("firmup", "--dir", dir, "--type", "AllVersionAbsMaximums", "--state-transition");
                Assert.True(0 == r.ExitCode, r.ToString());
                Assert.Contains("firmware=SW355_V2.20.bin", r.Output);
                // 327685000 is class 5000 with detail 5000, the same success code CreateInstance
                // returns.
                Assert.Contains("result=327685000", r.Output);
                // The uploaded file arrives with its content and setup_verup is written, while the
                // intermediate file never appears.
                Assert.Equal("SW355_V2.20.bin", File.ReadAllText(Path.Combine(s.Folder, "SW355_V2.20.bin")));
                Assert.True(File.Exists(Path.Combine(s.Folder, "cgi-bin", "setup_verup")));
                Assert.False(File.Exists(Path.Combine(s.Folder, "SW355_V2.15_MID.bin")));

                // A camera newer than every file: the rules say no update, so nothing is sent.
                File.WriteAllText(Path.Combine(s.Folder, "cgi-bin", "getinfo_FILE=1"), "name=WV-SW355\nver=3.00\nmac=00:00:5E:00:53:02\nserial=XA0000002\n");
                // The earlier upload is removed so that the empty .bin check below sees only what
                // this run sends.
                File.Delete(Path.Combine(s.Folder, "SW355_V2.20.bin"));
                r = s.Run("firmup", "--dir", dir);
                Assert.Equal(1, r.ExitCode);
                Assert.Contains("update=False", r.Output);
                Assert.Contains("result=327945163 ", r.Output);
                Assert.Empty(Directory.GetFiles(s.Folder, "*.bin"));
            }
        }

        [Fact]
        public void UploadTypeDemotionReworkIndiaCapAndBisesSlots()
        {
            // A fresh temp root per run keeps this test's fw and appdata folders separate, and the
            // finally block removes it.
            string root = Path.Combine(Path.GetTempPath(), "ac-fw-" + System.Guid.NewGuid().ToString("N"));
            try
            {
                // An extra SC385 Bises file is added for the --bises case.
                string dir = FirmwareFolder(root, s_files.Concat(new[] { "SC385_Bises_V1.20.bin" }).ToArray());
                string[] common = { "--dir", dir, "--appdata", Path.Combine(root, "appdata") };
                // Without a state transition the absolute maximum falls back to the intermediate rule.
                StandIn.Result r = StandIn.RunStart(new[] { "firmselect", "--model", "SW355", "--version", "2.10", "--type", "AllVersionAbsMaximums" }.Concat(common).ToArray());
                Assert.Contains("firmware=SW355_V2.15_MID.bin", r.Output);
                Assert.Contains("uploadType=DoNotVersionUp", r.Output);

                // ReworkIndiaFor1stNormal caps the choice at 1.12. From 1.00, the highest SC385
                // file not above that cap is V1.12, not 2.05 or 1.16.
                r = StandIn.RunStart(new[] { "firmselect", "--model", "SC385", "--version", "1.00", "--search", "ReworkIndiaFor1stNormal" }.Concat(common).ToArray());
                Assert.Contains("limit=1.12", r.Output);
                Assert.Contains("firmware=SC385_V1.12.bin", r.Output);
                Assert.Contains("afterVersion=1.12", r.Output);

                // --bises selects the Bises file over the plain SC385 files.
                r = StandIn.RunStart(new[] { "firmselect", "--model", "SC385", "--version", "1.00", "--bises" }.Concat(common).ToArray());
                Assert.Contains("firmware=SC385_Bises_V1.20.bin", r.Output);

                // The device is already newer than every file of its model: chosen, but not checked for update.
                r = StandIn.RunStart(new[] { "firmselect", "--model", "SC385", "--version", "3.00" }.Concat(common).ToArray());
                // Unlike firmup, firmselect still exits 0 when no update is due.
                Assert.Equal(0, r.ExitCode);
                Assert.Contains("update=False", r.Output);
            }
            finally
            {
                Directory.Delete(root, true);
            }
        }

        [Fact]
        public void VersionsCompareAsNumbersNotText()
        {
            string root = Path.Combine(Path.GetTempPath(), "ac-fw-" + System.Guid.NewGuid().ToString("N"));
            try
            {
                // SC385_V1.100.txt is not a .bin and SC385.bin carries no version, so neither
                // appears in the list.
                FirmUpFileManager manager = new FirmUpFileManager(FirmwareFolder(root, "SC385_V1.9.bin", "SC385_V1.12.bin", "SC385_V1.100.txt", "SC385.bin"), "1.00");
                // Minor parts are read as numbers: 1.9 becomes 1.09, so 1.12 sorts ahead of it in
                // the descending list.
                Assert.Equal(new[] { "SC385_V1.12.bin", "SC385_V1.9.bin" }, manager.FirmVerUpInfoList.Select(f => f.m_fileName));
                Assert.Equal(1.09, manager.FirmVerUpInfoList[1].m_dVersion);
                // With limit 1.10 the 1.12 file is over the limit, so 1.9 (1.09) is the highest
                // allowed.
                Assert.Equal("SC385_V1.9.bin", manager.GetMaxFirmVerUpInfoByLimitVersion("SC385", 1.10).m_fileName);
            }
            finally
            {
                Directory.Delete(root, true);
            }

            string version = string.Empty;
            // Each row is device version, file version and expected check state. 2.9 against 2.10
            // is an update because 10 > 9 as numbers, while 2.10 against 2.9 is not.
            foreach (string[] c in new[] { new[] { "2.9", "2.10", "True" }, new[] { "2.10", "2.9", "False" }, new[] { "1.40", "2.05", "True" },
                                           new[] { "3.00", "2.99", "False" }, new[] { "9.99", "", "True" } })
            {
                TargetDeviceInfo dev = new TargetDeviceInfo { Version = c[0] };
                DeviceCtrl.ControlFirmwareTargetCheckBox(new FirmVerUpInfo { m_Version = c[1] }, dev, false, ref version);
                Assert.True(bool.Parse(c[2]) == dev.CheckBox, string.Join(" vs ", c));
            }
            TargetDeviceInfo none = new TargetDeviceInfo { Version = "1.00", CheckBox = true };
            // A null file clears the check box and stores 327945163, the same result firmselect
            // prints when no file fits.
            DeviceCtrl.ControlFirmwareTargetCheckBox(null, none, false, ref version);
            Assert.False(none.CheckBox);
            Assert.Equal(327945163, none.Result);
        }

        [Fact]
        public void FriendFirmwareGroupsPerDeviceKind()
        {
            // The static checks below depend on the library init that this start performs.
            StandIn.RunStart("firmselect"); // library init (the job then fails for want of --model)
            Assert.True(DeviceCtrl.IsFriendFirmwareType(SystemAdmin.eSaDeviceKinds.Camera, 4, 7));
            // Camera models 4 and 7 are friends, 4 and 5 are not. The same pair is not friends for
            // a recorder, a model is not its own friend, and decoder 0 and 1 are not friends.
            Assert.False(DeviceCtrl.IsFriendFirmwareType(SystemAdmin.eSaDeviceKinds.Camera, 4, 5));
            Assert.False(DeviceCtrl.IsFriendFirmwareType(SystemAdmin.eSaDeviceKinds.Recorder, 4, 7));
            Assert.False(DeviceCtrl.IsFriendFirmwareType(SystemAdmin.eSaDeviceKinds.Camera, 58, 58));
            Assert.False(DeviceCtrl.IsFriendFirmwareType(SystemAdmin.eSaDeviceKinds.Decoder, 0, 1));

            int first = -1;
            // The ref overload sets first for a friend pair, here 10, and leaves the earlier value
            // for a pair that is not.
            Assert.True(DeviceCtrl.IsFriendFirmwareType(SystemAdmin.eSaDeviceKinds.Camera, 36, 11, ref first));
            Assert.Equal(10, first);
            Assert.False(DeviceCtrl.IsFriendFirmwareType(SystemAdmin.eSaDeviceKinds.Camera, 36, 21, ref first));
            Assert.Equal(10, first);
        }
    }
}
