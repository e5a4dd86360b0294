/*
 * Gives each test a device to run against and runs the program in-process. A StandIn copies a
 * device folder from the test output's devices directory into a new temp Work folder, starts a
 * DeviceStandIn on that copy with fixed credentials, and hands the program that device's address,
 * ports, credentials and folders before the caller's options. Program.Run writes to a
 * StringWriter, so a Result carries the exit code and the full output. Dispose stops the device
 * and deletes Work. The assembly attribute turns off parallel test runs, so tests that set
 * process-wide state never overlap.
 */
using System;
using System.IO;
using System.Linq;
using Lorvolin.Bus.AdminConsole.Stubs;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Lorvolin.Bus.AdminConsole.Tests
{
    /// <summary>
    /// A device stand-in on a copy of stubs/devices/&lt;name&gt;, and the program's start run against it.
    /// </summary>
    public sealed class StandIn : IDisposable
    {
        public const string User = "admin";
        public const string Password = "pw";

        public readonly DeviceStandIn Device;
        public readonly string Folder;
        public readonly string Work;

        public StandIn(string deviceName, Action<DeviceStandIn> configure = null)
        {
            // A new Guid per instance gives every StandIn its own Work, device and output folders.
            Work = Path.Combine(Path.GetTempPath(), "ac-test-" + Guid.NewGuid().ToString("N"));
            Folder = Path.Combine(Work, "device");
            CopyFolder(Path.Combine(Devices, deviceName), Folder);
            Device = new DeviceStandIn(Folder) { UserName = User, Password = Password };
            // configure runs before Start, so settings such as Log, MergeForms or HttpPort = -1
            // apply from the first request.
            configure?.Invoke(Device);
            Device.Start();
        }

        /// <summary>The device folders, copied beside the tests from stubs/devices.</summary>
        public static string Devices => Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "devices");

        /// <summary>Output folder of a run.</summary>
        public string Out => Path.Combine(Work, "out");

        /// <summary>
        /// Runs the program's start with the device options of this stand-in before <paramref name="options"/>.
        /// </summary>
        public Result Run(string command, params string[] options)
        {
            // The port values are read after Start, so they are the ports the device actually
            // uses.
            string[] device =
            {
                "--ip", "127.0.0.1", "--http-port", Device.HttpPort.ToString(), "--ftp-port", Device.FtpPort.ToString(),
                "--telnet-port", Device.TelnetPort.ToString(), "--user", User, "--password", Password,
                "--out", Out, "--appdata", Path.Combine(Work, "appdata"),
            };
            // The command comes first and the caller's options come last, after the device
            // options; tests that pass their own --http-port or --telnet-port rely on the later
            // value taking effect.
            return RunStart(new[] { command }.Concat(device).Concat(options).ToArray());
        }

        public static Result RunStart(params string[] args)
        {
            StringWriter output = new StringWriter();
            // The program runs in the test process, so the exit code is the value Program.Run
            // returns, not a process exit status.
            int code = Program.Run(args, output);
            return new Result(code, output.ToString());
        }

        public void Dispose()
        {
            Device.Stop();
            try
            {
                // An IOException during deletion is ignored, so cleanup cannot fail a test; the
                // folder may then remain.
                Directory.Delete(Work, true);
            }
            catch (IOException)
            {
            }
        }

        private static void CopyFolder(string from, string to)
        {
            Directory.CreateDirectory(to);
            foreach (string file in Directory.GetFiles(from, "*", SearchOption.AllDirectories))
            {
                // Cutting the source path plus one separator character gives the relative path, so
                // from must not end with a separator.
                string target = Path.Combine(to, file.Substring(from.Length + 1));
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                File.Copy(file, target);
            }
        }

        public sealed class Result
        {
            public readonly int ExitCode;
            public readonly string Output;

            public Result(int exitCode, string output)
            {
                ExitCode = exitCode;
                Output = output;
            }

            /// <summary>
            /// Used as the message of failing asserts, so a failure shows the exit code and the
            /// full output.
            /// </summary>
            public override string ToString() => "exit " + ExitCode + "\n" + Output;
        }
    }
}
