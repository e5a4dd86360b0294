using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Lorvolin.Bus.AdminConsole.AcCamCtrl;
using Lorvolin.Bus.AdminConsole.AcCommon;
using Lorvolin.Bus.AdminConsole.AcSettingCtrl;
using Xunit;

namespace Lorvolin.Bus.AdminConsole.Tests
{
    public class AdminTests
    {
        /// <summary>
        /// Name of the certificate request file that the csr run is expected to write into s.Out.
        /// </summary>
        private const string Pem = "00-00-5E-00-53-11.pem";

        [Fact]
        public void CertCreatesCsrReadsInfoInstallsAndRefusesMissingFile()
        {
            using (StandIn s = new StandIn("adm-camera"))
            {
                // The value holds a space, and the stored body checked below expects it
                // form-encoded as "cam+1", after the fields the command sends first.
                StandIn.Result csr = s.Run("cert", "--action", "csr", "--set", "CommonName=cam 1");
                // Passing the result as the message puts the run's details into the text of a
                // failed assertion.
                Assert.True(0 == csr.ExitCode, csr.ToString());
                Assert.Contains("BEGIN CERTIFICATE REQUEST", File.ReadAllText(Path.Combine(s.Out, Pem)));
                Assert.Equal("Language=1&Randomnum=5f3a9c01\r\n&CommonName=cam+1", File.ReadAllText(Path.Combine(s.Folder, "cgi-bin", "https_creat_signed")));

                StandIn.Result info = s.Run("cert", "--action", "info");
                Assert.Contains("HttpsCrtKeyStrc=2048bit", info.Output);
                Assert.Contains("HttpsDomain=cam1.example", info.Output);
                Assert.Contains("HttpsValidation=CA signed", info.Output);

                string signed = Path.Combine(s.Work, "signed.crt");
                File.WriteAllText(signed, "SIGNED-CERT");
                Assert.Equal(0, s.Run("cert", "--action", "install", "--file", signed).ExitCode);
                // The upload is found by its content among the cgi-bin files whose names start
                // with the shown prefix, so the rest of the stored name does not matter.
                Assert.Contains(Directory.GetFiles(Path.Combine(s.Folder, "cgi-bin"), "https_install_signed_fileName=*"), f => "SIGNED-CERT" == File.ReadAllText(f));
                // These three actions are checked only for exit code 0.
                foreach (string action in new[] { "key", "delete", "download" })
                {
                    Assert.Equal(0, s.Run("cert", "--action", action).ExitCode);
                }

                // A certificate file that does not exist must give exit code 1 and report
                // done=False.
                StandIn.Result missing = s.Run("cert", "--action", "install", "--file", Path.Combine(s.Work, "none.crt"));
                Assert.Equal(1, missing.ExitCode);
                Assert.Contains("done=False", missing.Output);
            }
        }

        [Fact]
        public void AdminSetupRegistersTheNewAdministratorOnCameraAndRecorder()
        {
            using (StandIn cam = new StandIn("adm-camera"))
            using (StandIn rec = new StandIn("adm-recorder"))
            {
                // The '&' in the password checks the encoding: the camera stores it under
                // user/password and the recorder under ID/Pass, as %26 in both.
                StandIn.Result c = cam.Run("adminsetup", "--no-ping", "--new-user", "boss", "--new-password", "s&cret");
                Assert.True(0 == c.ExitCode, c.ToString());
                Assert.Contains("kind=Camera userauthstate=2 user=boss", c.Output);
                Assert.Equal("user=boss&password=s%26cret", File.ReadAllText(Path.Combine(cam.Folder, "cgi-bin", "reg_admin")));

                StandIn.Result r = rec.Run("adminsetup", "--no-ping", "--new-user", "boss", "--new-password", "s&cret");
                Assert.True(0 == r.ExitCode, r.ToString());
                Assert.Contains("kind=Recorder userauthstate=2", r.Output);
                Assert.Equal("ID=boss&Pass=s%26cret", File.ReadAllText(Path.Combine(rec.Folder, "cgi-bin", "reg_admin")));
            }
        }

        [Fact]
        public void AdminResetReadsTheRegistrationState()
        {
            using (StandIn cam = new StandIn("adm-camera"))
            {
                // After the run the reg_admin file must exist and be empty.
                StandIn.Result c = cam.Run("adminreset", "--no-ping");
                Assert.True(0 == c.ExitCode, c.ToString());
                Assert.Contains("userauthstate=1", c.Output);
                Assert.Equal(string.Empty, File.ReadAllText(Path.Combine(cam.Folder, "cgi-bin", "reg_admin")));
            }
        }

        [Fact]
        public void AudioRegistersAndDeletesWithReadBackAndStopsOnWrongPassword()
        {
            using (StandIn s = new StandIn("adm-camera"))
            {
                string wav = Path.Combine(s.Work, "door.wav");
                File.WriteAllText(wav, "RIFF");
                // Every audio run gets these same leading options, joined in front of its own
                // arguments with Concat.
                string[] limits = { "--no-ping", "--set", "MAX_SIZE_AUDIO_FILE=10", "--set", "DIGOTAL_BROACAST_FILEFILTER=wav" };
                StandIn.Result reg = s.Run("audio", limits.Concat(new[] { "--action", "register", "--no", "1", "--file", wav, "--name", "Door", "--comment", "Front door" }).ToArray());
                Assert.True(0 == reg.ExitCode, reg.ToString());
                Assert.Contains("AudioFileComment1=Front door", reg.Output);
                Assert.Contains("AudioFileFileName1=door.wav", reg.Output);
                Assert.Equal("RIFF", File.ReadAllText(Path.Combine(s.Folder, "door.wav")));
                Assert.Equal("name1=Door&comment1=Front%20door", File.ReadAllText(Path.Combine(s.Folder, "cgi-bin", "set_audiofile")));

                StandIn.Result del = s.Run("audio", limits.Concat(new[] { "--action", "delete", "--no", "2" }).ToArray());
                Assert.True(0 == del.ExitCode, del.ToString());
                // Carriage returns are removed so that the empty file name of slot 2 matches
                // whatever line ending the output uses.
                Assert.Contains("AudioFileFileName2=\n", del.Output.Replace("\r", ""));
                Assert.Equal("data=2", File.ReadAllText(Path.Combine(s.Folder, "cgi-bin", "del_audiofile")));

                // A wrong password must stop the run with exit code 1. The trailing space in the
                // expected text keeps the result number from matching a longer one.
                StandIn.Result wrong = s.Run("audio", limits.Concat(new[] { "--password", "wrong", "--action", "register", "--no", "1", "--file", wav }).ToArray());
                Assert.Equal(1, wrong.ExitCode);
                Assert.Contains("result=327750638 ", wrong.Output);
            }
        }

        [Fact]
        public void LprCollectsForBoundedTimeSavesAndReloadsTheResultFile()
        {
            using (StandIn s = new StandIn("adm-camera"))
            {
                // Collection is limited to two seconds. The run must report the plate, reload its
                // saved result with one entry, and leave info.xml and a 4-byte image under s.Out.
                StandIn.Result r = s.Run("lpr", "--seconds", "2");
                Assert.True(0 == r.ExitCode, r.ToString());
                Assert.Contains("plate=TOKYO    300 あ 1234 area=1 time=2024-01-01T10:00:00.00Z", r.Output);
                Assert.Contains("loaded=True count=1", r.Output);
                Assert.True(File.Exists(Path.Combine(s.Out, "info.xml")));
                Assert.Equal(4, new FileInfo(Path.Combine(s.Out, "JpegFiles", "20240101_10000000_Area1_1234.jpeg")).Length);
            }
        }

        [Fact]
        public void AdminAuthAnswerParserFindsTheResultName()
        {
            // A known result name is found inside surrounding HTML or before a trailing line end.
            // Unknown text and null both give -1.
            Assert.Equal(0, AuthAnswer.Of("<html>Complete</html>"));
            Assert.Equal(1, AuthAnswer.Of("invalidvalue"));
            Assert.Equal(3, AuthAnswer.Of("NotRegistered\r\n"));
            Assert.Equal(-1, AuthAnswer.Of("OK"));
            Assert.Equal(-1, AuthAnswer.Of(null));
        }

        /// <summary>
        /// The subclass gives the test a public way to call CamCtrl's AnalyzeUserAuth, which can be
        /// reached from a derived class.
        /// </summary>
        private sealed class AuthAnswer : CamCtrl
        {
            public static int Of(string response) => AnalyzeUserAuth(response);
        }
    }
}
