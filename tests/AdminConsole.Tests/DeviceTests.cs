using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;

namespace Lorvolin.Bus.AdminConsole.Tests
{
    public class DeviceTests
    {
        /// <summary>A stand-in on the device folder that records "METHOD target -> status" of every HTTP request.</summary>
        private static StandIn Start(string device, List<string> requests, string auth = "both")
        {
            return new StandIn(device, d =>
            {
                d.Auth = auth;
                d.Log = line =>
                {
                    // Substring(5) drops the first five characters, the "HTTP " prefix the
                    // ExtensionTests logs show, which leaves lines like "GET /path -> 200 OK". The
                    // lock serializes adds because List<T> is not safe for concurrent writers.
                    lock (requests) requests.Add(line.Substring(5));
                };
            });
        }

        [Fact]
        public void GetInfoPrintsIdentityReadFromDevice()
        {
            // A digest-only device: the first answer is taken with digest, basic is never needed.
            using (StandIn s = Start("camera", new List<string>(), "digest"))
            {
                StandIn.Result r = s.Run("getinfo");
                // Passing r.ToString() as the message puts the whole run into the failure report
                // when the exit code is not 0.
                Assert.True(0 == r.ExitCode, r.ToString());
                foreach (string line in new[] { "name=WV-SW355", "modelno=58", "kind=Camera", "version=2.10", "mac=00:00:5E:00:53:01", "serial=XA0000001" })
                {
                    Assert.Contains(line, r.Output);
                }
            }
        }

        [Fact]
        public void RebootRunsTheModelControllerAndItsPortAndSerialActions()
        {
            List<string> requests = new List<string>();
            using (StandIn cam = new StandIn("camera"))
            {
                // No camera controller overrides Reboot: the DeviceCtrl default (5099/1) is the result, nothing is sent.
                StandIn.Result r = cam.Run("reboot");
                Assert.Equal(1, r.ExitCode);
                Assert.Contains("controller=CamCtrlSW355", r.Output);
                // The trailing space stops a longer number that starts with the same digits from
                // matching. 334168065 is class 5099 (5099 × 65536 = 334168064) plus detail 1, the
                // packing ResultCodesPackClassAndDetail checks.
                Assert.Contains("result=334168065 ", r.Output);

                r = cam.Run("reboot", "--action", "serial");
                Assert.True(0 == r.ExitCode, r.ToString());
                Assert.Contains("serial=XA0000001", r.Output);

                // A camera opens and closes its FTP port by switching its FTP server (set_server).
                r = cam.Run("reboot", "--action", "openport", "--port-type", "ftp");
                Assert.True(0 == r.ExitCode, r.ToString());
                Assert.Equal("ftpserver=1", File.ReadAllText(Path.Combine(cam.Folder, "cgi-bin", "set_server")));
                // closeport has no --port-type and still switches the FTP server, so FTP is the
                // port used when none is named; the recorder run below shows the same.
                r = cam.Run("reboot", "--action", "closeport");
                Assert.True(0 == r.ExitCode, r.ToString());
                Assert.Equal("ftpserver=0", File.ReadAllText(Path.Combine(cam.Folder, "cgi-bin", "set_server")));
            }
            using (StandIn rec = Start("device-recorder", requests))
            {
                StandIn.Result r = rec.Run("reboot", "--action", "openport");
                Assert.True(0 == r.ExitCode, r.ToString());
                Assert.Contains("controller=RecCtrlNX400v40x", r.Output);
                r = rec.Run("reboot", "--action", "closeport", "--port-type", "telnet");
                Assert.True(0 == r.ExitCode, r.ToString());
            }
            Assert.Contains("GET /cgi-bin/portctrl.cgi?PORT=FTP&MODE=ON -> 200 OK", requests);
            Assert.Contains("GET /cgi-bin/portctrl.cgi?PORT=TELNET&MODE=OFF -> 200 OK", requests);
        }

        [Fact]
        public void GetInfoSwitchesFromDigestToBasicOn401()
        {
            List<string> requests = new List<string>();
            using (StandIn s = Start("camera", requests, "basic"))
            {
                StandIn.Result r = s.Run("getinfo");
                Assert.True(0 == r.ExitCode, r.ToString());
                Assert.Contains("serial=XA0000001", r.Output);
            }
            // The digest request meets a basic-only challenge and ends in 401; the same CGI is then read with basic.
            Assert.Equal(new[] { "401 Unauthorized", "200 OK" }, requests.Select(x => x.Substring(x.IndexOf("-> ") + 3)));
            // Both requests use the same URL, so the switch to basic retries the same CGI rather
            // than moving on to a fallback query.
            Assert.True(requests.All(x => x.StartsWith("GET /cgi-bin/getinfo?FILE=1 ")));
        }

        [Fact]
        public void GetInfoFallsBackToModelQueryThenToGetinfoCgi()
        {
            // Only Get?Func=Model (old BB camera): after getinfo?FILE=1 answers 404, the model query is parsed.
            List<string> requests = new List<string>();
            using (StandIn s = Start("device-bb", requests))
            {
                StandIn.Result r = s.Run("getinfo");
                Assert.True(0 == r.ExitCode, r.ToString());
                Assert.Contains("name=WV-SPW631", r.Output);
                Assert.Contains("modelno=62", r.Output);
                Assert.Contains("version=1.20", r.Output);
            }
            // With the default "both" auth, 401 challenge answers appear in the log. They are
            // filtered out so that only the final status of each URL is compared.
            Assert.Equal(new[] { "GET /cgi-bin/getinfo?FILE=1 -> 404 Not Found", "GET /Get?Func=Model&Kind=1 -> 200 OK" }, requests.Where(x => !x.EndsWith("401 Unauthorized")));

            // Only getinfo.cgi (recorder): both of the above answer 404, then getinfo.cgi is read.
            requests.Clear();
            using (StandIn s = Start("device-recorder", requests))
            {
                StandIn.Result r = s.Run("getinfo");
                Assert.True(0 == r.ExitCode, r.ToString());
                foreach (string line in new[] { "name=WJ-NX400", "modelno=12", "kind=Recorder", "version=4.05", "serial=XB0000002" })
                {
                    Assert.Contains(line, r.Output);
                }
            }
            // Each fallback is tried only after the one before it answered 404, and in exactly
            // this order.
            Assert.Equal(new[] { "GET /cgi-bin/getinfo?FILE=1 -> 404 Not Found", "GET /Get?Func=Model&Kind=1 -> 404 Not Found", "GET /cgi-bin/getinfo.cgi -> 200 OK" },
                requests.Where(x => !x.EndsWith("401 Unauthorized")));
        }

        [Fact]
        public void GetInfoWithWrongPasswordEndsIn401Result()
        {
            using (StandIn s = new StandIn("camera"))
            {
                StandIn.Result r = s.Run("getinfo", "--password", "wrong");
                Assert.Equal(1, r.ExitCode);
                // 327745937 packs class 5001 and detail 401 (5001 × 65536 + 401). The
                // DoesNotContain check shows that no identity line is printed once the read fails.
                Assert.Contains("result=327745937 (class 5001, detail 401) failure", r.Output);
                Assert.DoesNotContain("name=", r.Output);
            }
        }
    }
}
