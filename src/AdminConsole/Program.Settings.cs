using System;

namespace Lorvolin.Bus.AdminConsole
{
    public static partial class Program
    {
        private static bool JobCgiSend() { s_out.WriteLine("TODO"); return false; }
        private static bool JobSheetSend() { s_out.WriteLine("TODO"); return false; }
        private static bool JobInitSettings() { s_out.WriteLine("TODO"); return false; }
        private static bool JobAdjustSend() { s_out.WriteLine("TODO"); return false; }
        private static bool JobAdjustBackup() { s_out.WriteLine("TODO"); return false; }
        private static bool JobCgiList() { s_out.WriteLine("TODO"); return false; }
        private static bool JobIeee8021x() { s_out.WriteLine("TODO"); return false; }
        private static bool JobUpload() { s_out.WriteLine("TODO"); return false; }
        private static bool JobSdBackup() { s_out.WriteLine("TODO"); return false; }
        private static bool JobEasyIp() { s_out.WriteLine("TODO"); return false; }
    }
}
