using System;
using Lorvolin.Bus.AdminConsole.AcCommon;

namespace Lorvolin.Bus.AdminConsole
{
    public static partial class Program
    {
        private static bool JobFailOver() { s_out.WriteLine("TODO"); return false; }

        /// <summary>Recorder settings upload (called by JobUpload for a recorder; dev identified).</summary>
        private static bool UploadRecorder(TargetDeviceInfo dev, string file) { s_out.WriteLine("TODO"); return false; }

        /// <summary>Recorder firmware update (called by JobFirmUp for a recorder; dev identified).</summary>
        private static bool FirmUpRecorder(TargetDeviceInfo dev, string file) { s_out.WriteLine("TODO"); return false; }
    }
}
