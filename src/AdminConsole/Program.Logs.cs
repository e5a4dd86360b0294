using System;

namespace Lorvolin.Bus.AdminConsole
{
    public static partial class Program
    {
        private static bool JobLogDownload() { s_out.WriteLine("TODO"); return false; }
        private static bool JobCamLog() { s_out.WriteLine("TODO"); return false; }
        private static bool JobLogAnalysis() { s_out.WriteLine("TODO"); return false; }
    }
}
