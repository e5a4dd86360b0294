using System;

namespace Lorvolin.Bus.AdminConsole
{
    public static partial class Program
    {
        private static bool JobFailOver() { s_out.WriteLine("TODO"); return false; }
    }
}
