using System;

namespace Lorvolin.Bus.AdminConsole
{
    public static partial class Program
    {
        private static bool JobCert() { s_out.WriteLine("TODO"); return false; }
        private static bool JobAdminSetup() { s_out.WriteLine("TODO"); return false; }
        private static bool JobAdminReset() { s_out.WriteLine("TODO"); return false; }
        private static bool JobAudio() { s_out.WriteLine("TODO"); return false; }
        private static bool JobLpr() { s_out.WriteLine("TODO"); return false; }
    }
}
