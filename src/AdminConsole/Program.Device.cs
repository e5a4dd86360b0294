using System;

namespace Lorvolin.Bus.AdminConsole
{
    public static partial class Program
    {
        private static bool JobGetInfo() { s_out.WriteLine("TODO"); return false; }
        private static bool JobReboot() { s_out.WriteLine("TODO"); return false; }
    }
}
