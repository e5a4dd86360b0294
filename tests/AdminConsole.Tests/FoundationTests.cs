/*
 * Covers console start-up: command-line handling and usage text, and the library init. Init loads
 * the shipped device XML into DeviceCtrl.m_xmlDeviceInformation and registers the controllers that
 * CreateInstance picks from. It also checks how result codes pack a class and a detail into one
 * int. The static lookups need init to have run, so a RunStart call comes first.
 */
using System;
using System.IO;
using System.Linq;
using Lorvolin.Bus.AdminConsole.AcCamCtrl;
using Lorvolin.Bus.AdminConsole.AcCommon;
using Lorvolin.Bus.AdminConsole.AcRecCamCtrl;
using Lorvolin.Bus.AdminConsole.AcRecCtrl;
using Xunit;

namespace Lorvolin.Bus.AdminConsole.Tests
{
    public class FoundationTests
    {
        [Fact]
        public void StartWithoutOrWithWrongCommandPrintsUsageAndFails()
        {
            // No arguments print usage, which includes the logdownload job, and exit 1. An unknown
            // job and a stray positional argument fail the same way.
            StandIn.Result none = StandIn.RunStart();
            Assert.Equal(1, none.ExitCode);
            Assert.Contains("usage:", none.Output);
            Assert.Contains("logdownload", none.Output);
            Assert.Equal(1, StandIn.RunStart("nosuchjob").ExitCode);
            Assert.Equal(1, StandIn.RunStart("getinfo", "ip").ExitCode);
        }

        [Fact]
        public void MistakesOnTheCommandLineEndInAnErrorLine()
        {
            string missing = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".txt");
            // Each case has one bad value: a duration text, a missing file, or an unknown port
            // type. --ip is appended so that the IP check is not the one that fails.
            foreach (string[] args in new[] { new[] { "mno", "--action", "aging", "--value", "5min" }, new[] { "cgilist", "--file", missing },
                                              new[] { "reboot", "--port-type", "xyz" } })
            {
                StandIn.Result r = StandIn.RunStart(args.Concat(new[] { "--ip", "127.0.0.1" }).ToArray());
                Assert.Equal(1, r.ExitCode);
                // The message opens the output, so nothing is printed before it.
                Assert.StartsWith("error: ", r.Output);
            }
        }

        [Fact]
        public void InitLoadsShippedConfigAndRegistersControllers()
        {
            // Any start runs the library init before the job; this one then fails for want of --ip.
            Assert.Equal(1, StandIn.RunStart("getinfo").ExitCode);

            // The MNO entry is looked up by storage kind and the MnoMc2NewFw enum value, then cast
            // to its MNO type to read its fields.
            XmlDeviceInfomationMNO mno = (XmlDeviceInfomationMNO)DeviceCtrl.m_xmlDeviceInformation[SystemAdmin.eSaDeviceKinds.Storage][(int)SystemAdmin.ModelMNO.MnoMc2NewFw];
            Assert.Equal("MnoMc2NewFw", mno.ModelName);
            Assert.Contains("MNO-MC2", mno.DistinctKeyword);
            Assert.Equal("MnoMc2NewFw_LogCommand.txt", mno.FileNameDownloadLogCommand);
            Assert.Equal(5000, mno.TimePingIntervalAfterReboot);
            Assert.Equal(10000, mno.TimeWaitAfterRebootPingOK);

            DeviceCtrl ctrl = null;
            // Model 58 maps to CamCtrlSW355 with 327685000. With a version, IsMatchOrLater picks
            // by version: NX400 at 4.05 gives RecCtrlNX400v40x, and model 55 at 1.85 gives
            // CamCtrlSC384v18.
            Assert.Equal(327685000, DeviceCtrl.CreateInstance(SystemAdmin.eSaDeviceKinds.Camera, 58, ref ctrl));
            Assert.IsType<CamCtrlSW355>(ctrl);
            Assert.Equal(327685000, DeviceCtrl.CreateInstance(SystemAdmin.eSaDeviceKinds.Recorder, (int)SystemAdmin.ModelRecorder.NX400, DeviceCtrl.FindVersion.IsMatchOrLater, "4.05", ref ctrl));
            Assert.IsType<RecCtrlNX400v40x>(ctrl);
            Assert.Equal(327685000, DeviceCtrl.CreateInstance(SystemAdmin.eSaDeviceKinds.Camera, 55, DeviceCtrl.FindVersion.IsMatchOrLater, "1.85", ref ctrl));
            Assert.IsType<CamCtrlSC384v18>(ctrl);
            // An unknown model gives class 5002 with detail 3015. A known model at 0.50 gives
            // class 5002 with detail 5006 (327811072 + 5006).
            Assert.Equal(327814087, DeviceCtrl.CreateInstance(SystemAdmin.eSaDeviceKinds.Camera, 9999, ref ctrl));
            Assert.Equal(327816078, DeviceCtrl.CreateInstance(SystemAdmin.eSaDeviceKinds.Camera, 55, DeviceCtrl.FindVersion.IsMatchOrLater, "0.50", ref ctrl));
        }

        [Fact]
        public void ResultCodesPackClassAndDetail()
        {
            // The class goes in the upper 16 bits and the detail in the lower: 5002 × 65536 + 3015
            // = 327814087.
            int code = DeviceCtrl.MakeDllRetCode(5002, 3015);
            Assert.Equal(327814087, code);
            Assert.Equal(5002, DeviceCtrl.GetDllErrClass(code));
            Assert.Equal(3015, DeviceCtrl.GetDllErrDetail(code));
            Assert.False(DeviceCtrl.IsSuccess(code));
            // Class 5000 with detail 5000 and class 28000 with detail 1 both count as success.
            Assert.True(DeviceCtrl.IsSuccess(DeviceCtrl.MakeDllRetCode(5000, 5000)));
            Assert.True(DeviceCtrl.IsSuccess(DeviceCtrl.MakeDllRetCode(28000, 1)));
            // -1 has every bit set, so its upper 16 bits read as class 65535.
            Assert.Equal(65535, DeviceCtrl.GetDllErrClass(-1));
        }
    }
}
