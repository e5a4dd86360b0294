using System;

namespace Lorvolin.Bus.AdminConsole
{
    public static partial class Program
    {
        private static bool JobExtInfo() { s_out.WriteLine("TODO"); return false; }
        private static bool JobExtKeyGet() { s_out.WriteLine("TODO"); return false; }
        private static bool JobExtKeyRegist() { s_out.WriteLine("TODO"); return false; }
        private static bool JobExtApp() { s_out.WriteLine("TODO"); return false; }
        private static bool JobIot() { s_out.WriteLine("TODO"); return false; }
        private static bool JobAiOnsite() { s_out.WriteLine("TODO"); return false; }
    }
}
