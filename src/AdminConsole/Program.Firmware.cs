using System;

namespace Lorvolin.Bus.AdminConsole
{
    public static partial class Program
    {
        private static bool JobFirmSelect() { s_out.WriteLine("TODO"); return false; }
        private static bool JobFirmUp() { s_out.WriteLine("TODO"); return false; }
    }
}
