using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using Lorvolin.Bus.AdminConsole.AcProtocol;
using Lorvolin.Bus.AdminConsole.AcRecCamCtrl;
using Lorvolin.Bus.AdminConsole.AcSettingCtrl;
using Lorvolin.Bus.AdminConsole.Stubs;
using Xunit;

namespace Lorvolin.Bus.AdminConsole.Tests
{
    /// <summary>
    /// Extension apps, unlock keys, IoT module and AI on-site data against an AI camera with two apps.
    /// </summary>
    public class ExtensionTests
    {
        private const string Camera = "ext-x1551l";

        [Fact]
        public void ExtInfoReadsTheAppsTheirConfigAndKeysAndArchivesTheConfig()
        {
            using (StandIn s = new StandIn(Camera))
            {
                StandIn.Result r = s.Run("extinfo", "--no-ping");
                Assert.True(0 == r.ExitCode, r.ToString());
                Assert.Contains("mprId=MPR0000000001", r.Output);
                Assert.Contains("app ch=1 funcId=161 kind=XAE200 installId=0001 version=1.00 trial=0 keyState=1 key=AAAA1111BBBB2222", r.Output);
                Assert.Contains("app ch=1 funcId=178 kind=XAE202 installId=0002 version=2.10 trial=720 keyState=1 key=CCCC3333DDDD4444", r.Output);
                Assert.Contains("config installId=0001 version=1.0 fps=15 area=all", r.Output);
                // The config of the XAE202 app is archived under appdata/userdata/camera/<serial>,
                // with the app kind in the file name.
                string archive = Path.Combine(s.Work, "appdata", "userdata", "camera", "XE0000001", "extinfo_XAE202.dat");
                Assert.Contains("\"sensitivity\"", File.ReadAllText(archive));
            }
        }

        [Fact]
        public void ExtKeyGetTriesBothServersAndEndsInTheRefusalWithNoKey()
        {
            ConcurrentQueue<string> requests = new ConcurrentQueue<string>();
            using (StandIn s = new StandIn(Camera))
            using (DeviceStandIn server = new DeviceStandIn(s.Work) { KeyServer = true, Log = requests.Enqueue })
            {
                server.Start();
                string url = "http://127.0.0.1:" + server.HttpPort;
                // Both --key-server URLs point at the same DeviceStandIn and differ only by path,
                // so its log shows the order in which the job tried them.
                StandIn.Result r = s.Run("extkeyget", "--no-ping", "--key-server", url + "/kms1", "--key-server", url + "/kms2", "--activation", "AK01:RID01");
                // When both servers answer 403, the job fails with class 28003 and detail 28007,
                // and no registered key state is printed.
                Assert.True(1 == r.ExitCode, r.ToString());
                Assert.Contains("result=1835232615 (class 28003, detail 28007) failure", r.Output);
                Assert.DoesNotContain("keyState=2", r.Output);
                // The exact sequence proves the second server is tried only after the first
                // refuses, and that nothing else is sent.
                Assert.Equal(new[] { "HTTP POST /kms1 -> 403 Forbidden", "HTTP POST /kms2 -> 403 Forbidden" }, requests.ToArray());
            }
        }

        [Fact]
        public void ExtKeyRegistRegistersTheKeyAndReadsTheListBack()
        {
            using (StandIn s = new StandIn(Camera))
            {
                StandIn.Result r = s.Run("extkeyregist", "--no-ping", "--key", "CCCC-3333-DDDD-4444");
                Assert.True(0 == r.ExitCode, r.ToString());
                // 13135278 is class 200 (200 × 65536 = 13107200) plus detail 28078, and the job
                // reports it as success.
                Assert.Contains("result=13135278 (class 200, detail 28078) success", r.Output);
                Assert.Contains("regCount=2", r.Output);
                // The key given as CCCC-3333-DDDD-4444 is listed without dashes under funcId 00B2.
                // 0xB2 is 178, the funcId extinfo shows for the XAE202 app.
                Assert.Contains("regKey funcId=00B2 key=CCCC3333DDDD4444", r.Output);
            }
        }

        [Fact]
        public void ExtAppInstallOfAPackageTheCameraHoldsEndsInSamePackage()
        {
            using (StandIn s = new StandIn(Camera))
            {
                File.WriteAllText(Path.Combine(s.Folder, "cgi-bin", "adam_install.cgi.response"), "HTTP/1.1 409 Conflict\r\n\r\n{\"faultCode\":\"37\"}");
                string package = Path.Combine(s.Work, "appA_1.0.ext");
                File.WriteAllText(package, "PKG-A");
                StandIn.Result r = s.Run("extapp", "--no-ping", "--action", "install", "--file", package);
                Assert.True(1 == r.ExitCode, r.ToString());
                // The expected code is built with MakeDllRetCode from the install-stage class and
                // the same-package detail rather than written as a literal.
                int samePackage = DeviceCtrl.MakeDllRetCode((int)BusProtocolErro.InstallApplicationS2Erro, (int)BusProtocolErro.AddonSamePackage);
                Assert.Contains("result=" + samePackage + " ", r.Output);
                Assert.Equal("PKG-A", File.ReadAllText(Path.Combine(s.Folder, "appA_1.0.ext")));
            }
        }

        [Fact]
        public void IotUninstallStopsAndRemovesTheModuleThenRereadsTheEdgeContainer()
        {
            ConcurrentQueue<string> requests = new ConcurrentQueue<string>();
            using (StandIn s = new StandIn(Camera, d => d.Log = requests.Enqueue))
            {
                StandIn.Result r = s.Run("iot", "--no-ping", "--action", "uninstall", "--app", "195");
                Assert.True(0 == r.ExitCode, r.ToString());
                Assert.Contains("iotVersion=1.2.0 iotExtStatus=1", r.Output);
                Assert.Contains("app ch=1 funcId=195 kind= installId=0003 version=1.0 trial=0 keyState=1 key=EEEE5555FFFF6666", r.Output);
                List<string> log = new List<string>(requests);
                // stop must be found and must come before the uninstall request, so the module is
                // stopped before it is removed. The joined log is the failure message.
                int stop = log.IndexOf("HTTP GET /cgi-bin/cadam.cgi?methodName=stopIoTComponent -> 200 OK");
                Assert.True(0 <= stop && stop < log.IndexOf("HTTP GET /cgi-bin/cadam.cgi?methodName=uninstallIoTComponent&deleteData=on -> 200 OK"), string.Join("\n", log));
            }
        }

        [Fact]
        public void IotKeyEntrySendsTheKeyOfEachModuleThatTheCameraListsUnregistered()
        {
            using (StandIn s = new StandIn(Camera))
            {
                // 0xC3 (195) holds its key once registered, 0xC4 (196) stays without one.
                File.WriteAllText(Path.Combine(s.Folder, "cgi-bin", "cadam.cgi_methodName=getRegistrationKeyList"),
                    "{\"regCount\":\"2\",\"regList\":[{\"funcId\":\"00C3\",\"regInfo\":{\"key\":\"EEEE5555FFFF6666\"}},{\"funcId\":\"00C4\",\"regInfo\":{\"key\":\"\"}}]}");
                StandIn.Result r = s.Run("iot", "--no-ping", "--action", "key", "--app", "195", "--key", "EEEE5555FFFF6666", "--app", "196", "--key", "1234567812345678");
                // cadam.cgi shows an addRegistrationKey request that carries the key given for app
                // 196.
                Assert.Equal("methodName=addRegistrationKey&key=1234567812345678", File.ReadAllText(Path.Combine(s.Folder, "cgi-bin", "cadam.cgi")));
                // The camera does not list the second key afterwards, so the run fails.
                Assert.Contains("result=1837329833 ", r.Output);
            }
        }

        [Theory]
        [InlineData("127.0.0.1", "result=13107200 ")]
        [InlineData("127.0.0.3", "result=1837329834 ")]
        public void IotSettingSendsTheStationHelpersEntryOfTheCameraThenStartsIt(string address, string result)
        {
            ConcurrentQueue<string> requests = new ConcurrentQueue<string>();
            using (StandIn s = new StandIn(Camera, d => d.Log = requests.Enqueue))
            {
                string stations = Path.Combine(s.Work, "stations.txt");
                // Each line is address, platform type, URL and key; the first line's address is
                // never the camera's.
                File.WriteAllLines(stations, new[] { "127.0.0.2,aws,https://iot.example/b,KEYB", address + ",azure,https://hub.example/a,KEYA" });
                StandIn.Result r = s.Run("iot", "--no-ping", "--action", "setting", "--file", stations);
                Assert.Contains(result, r.Output);
                // sent is true only in the case where the camera's own address is in the file.
                bool sent = "127.0.0.1" == address;
                List<string> log = new List<string>(requests);
                int set = log.IndexOf("HTTP GET /cgi-bin/cadam.cgi?methodName=setConfigIoTComponent&componentType=azure&platformURL=https://hub.example/a&key=KEYA -> 200 OK");
                // When sent, setConfig must come before startIoTComponent. Otherwise no setConfig
                // is logged, set is -1, and both sides are false.
                Assert.Equal(sent, 0 <= set && set < log.IndexOf("HTTP GET /cgi-bin/cadam.cgi?methodName=startIoTComponent -> 200 OK"));
                // No setConfig request may carry any other key, and in the failing case none may
                // be sent at all.
                Assert.DoesNotContain(log, l => l.Contains("setConfigIoTComponent") && !(sent && l.Contains("&key=KEYA ")));
            }
        }

        [Fact]
        public void AiOnsiteSendPostsTheLearningFileToTheApp()
        {
            using (StandIn s = new StandIn(Camera))
            {
                string file = Path.Combine(s.Work, "learn1.dat");
                File.WriteAllText(file, "learn-data");
                StandIn.Result r = s.Run("aionsite", "--no-ping", "--action", "send", "--app", "0001", "--file", file);
                Assert.True(0 == r.ExitCode, r.ToString());
                Assert.Contains("result=success", r.Output);
                Assert.Equal("learn-data", File.ReadAllText(Path.Combine(s.Folder, "learn1.dat")));
                Assert.Contains("installId=0001", File.ReadAllText(Path.Combine(s.Folder, "cgi-bin", "adam.cgi")));
            }
        }

        [Fact]
        public void RegistrationKeyListIsGroupedByFuncIdInOrder()
        {
            // The list has three keyed entries, a carriage return inside the 00B2 object, and a
            // 00C3 entry with no regInfo.
            string list = "{\"regCount\":\"3\",\"regList\":[{\"funcId\":\"00A1\",\"regInfo\":{\"key\":\"K1\",\"remainTime\":\"0\"}},"
                + "{\"funcId\":\"00B2\",\"regInfo\":{\"key\":\"K2\"\r,\"remainTime\":\"0\"}},{\"funcId\":\"00A1\",\"regInfo\":{\"key\":\"K3\",\"remainTime\":\"9\"}},"
                + "{\"funcId\":\"00C3\"}]}";
            Dictionary<string, List<string>> keys = DeviceCtrl.AnalyzeRegKeyList(list);
            // Keys come out in first-seen order. 00A1 collects K1 and K3 even though 00B2 sits
            // between them, and 00C3 without regInfo gets no entry. A null list gives an empty
            // dictionary.
            Assert.Equal(new[] { "00A1", "00B2" }, keys.Keys);
            Assert.Equal(new[] { "K1", "K3" }, keys["00A1"]);
            Assert.Equal(new[] { "K2" }, keys["00B2"]);
            Assert.Empty(DeviceCtrl.AnalyzeRegKeyList(null));
        }
    }
}
