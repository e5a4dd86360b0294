/*
 * Runs the "mno" and "logdownload" commands of the program against the "mno-mc1" device folder
 * served by a StandIn. The first test reads a MAC table that spans two pages and sets the aging
 * time, checking the Telnet line the device logged. It then points --telnet-port at a port where
 * nothing listens and expects exit code 1 with a device-exec error code. The second test has the
 * device answer no HTTP, so logdownload takes the Telnet storage path and writes
 * CommandResults.txt; with Telnet closed as well it expects a storage error. ClosedPort supplies
 * the unused port numbers.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using Lorvolin.Bus.AdminConsole.AcCommon;
using Lorvolin.Bus.AdminConsole.AcFileIO;
using Lorvolin.Bus.AdminConsole.AcRecCamCtrl;
using Lorvolin.Bus.AdminConsole.AcRecCamCtrl.MNOSwitch;
using Xunit;

namespace Lorvolin.Bus.AdminConsole.Tests
{
    public class MnoTests
    {
        [Fact]
        public void MnoReadsPagedMacTableSetsAgingAndFailsOnClosedTelnetPort()
        {
            ConcurrentQueue<string> lines = new ConcurrentQueue<string>();
            // The StandIn constructor calls configure before Device.Start, so every device log
            // line, Telnet commands included, reaches this queue from the first request on.
            using (StandIn s = new StandIn("mno-mc1", d => d.Log = lines.Enqueue))
            {
                StandIn.Result mac = s.Run("mno", "--action", "mac");
                Assert.True(0 == mac.ExitCode, mac.ToString());
                // Carriage returns are stripped so each check matches whether the output ends
                // lines with CRLF or LF; each MAC is expected exactly in the notation shown, and
                // the trailing newline stops a longer port number such as 10 from matching port=1.
                Assert.Contains("mac=00:80:45:12:34:56 port=1\n", mac.Output.Replace("\r", ""));
                Assert.Contains("mac=00-80-45-12-34-57 port=2\n", mac.Output.Replace("\r", ""));
                // second page, fetched with a space after "stop press"
                Assert.Contains("mac=0080.4512.3458 port=24\n", mac.Output.Replace("\r", ""));

                StandIn.Result aging = s.Run("mno", "--action", "aging", "--value", "300");
                Assert.True(0 == aging.ExitCode, aging.ToString());
                Assert.Contains("TELNET mac-address-table aging-time 300", lines);

                // This --telnet-port comes after the one Run adds for the device, and the run must
                // still fail, so the later option has to take effect.
                StandIn.Result closed = s.Run("mno", "--action", "mac", "--telnet-port", ClosedPort());
                Assert.Equal(1, closed.ExitCode);
                // The trailing space pins the whole number, so a longer code that starts with the
                // same digits does not match.
                Assert.Contains("result=" + DeviceCtrl.MakeDllRetCode((int)ErrorClass.EcDeviceExec, DeviceCtrl.DllDriverRetUnexpectedError) + " ", closed.Output);
            }
        }

        [Fact]
        public void LogDownloadOfMnoStorageReplaysCommandFileOverTelnet()
        {
            // No HTTP answers: getinfo fails to connect, so the run takes the storage (Telnet) branch.
            using (StandIn s = new StandIn("mno-mc1", d => d.HttpPort = -1))
            {
                // One closed port serves as the HTTP port for both runs, so getinfo fails to
                // connect each time.
                string http = ClosedPort();
                StandIn.Result run = s.Run("logdownload", "--http-port", http, "--no-ping");
                Assert.True(0 == run.ExitCode, run.ToString());
                string results = File.ReadAllText(Path.Combine(s.Out, "MnoMc1NewFw_127.0.0.1", "CommandResults.txt"));
                Assert.Contains("Firmware Version 2.10", results);
                Assert.Contains("Port 24 link up", results);

                // The same run with Telnet also closed must fail with Error_Storage and detail 2,
                // which shows the storage path was taken and then failed on connecting.
                StandIn.Result closed = s.Run("logdownload", "--http-port", http, "--telnet-port", ClosedPort(), "--no-ping");
                Assert.Equal(1, closed.ExitCode);
                Assert.Contains("result=" + DeviceCtrl.MakeDllRetCode(AdminConsoleResultDll.Error_Storage, 2) + " ", closed.Output);
            }
        }

        /// <summary>A local port where nothing listens.</summary>
        private static string ClosedPort()
        {
            // Binding to port 0 lets the system pick a free port; it is read from LocalEndpoint
            // before Stop so the number stays known once nothing listens on it.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port.ToString();
        }
    }
}
