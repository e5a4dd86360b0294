/*
 * Reports model 253 and inherits the Model207 settings upload and download. Its firmware-end wait
 * sleeps 480 s and then runs the Model207 override, which sleeps another 1020 s before the base
 * check. Its reboot wait is a fixed 120 s sleep.
 */
using System.Runtime.InteropServices;
using System.Threading;

using Lorvolin.Bus.AdminConsole.AcRecCamCtrl;

namespace Lorvolin.Bus.AdminConsole.AcCamCtrl
{
    public class Model253CamController : Model207CamController
    {
        
        public override int ModelNo { get { return 253; } }
        
        protected override int WaitForEndofUpdateFirmware(
            System.Net.IPAddress iPAddress,
            int httpPortNo,
            string userName,
            string password,
            [MarshalAs(UnmanagedType.U1)] bool bHttps)
        {
            Thread.Sleep(480000);
            return base.WaitForEndofUpdateFirmware(iPAddress, httpPortNo, userName, password, bHttps);
        }

        protected override int WaitForReboot()
        {
            Thread.Sleep(120000);
            return DeviceCtrl.MakeDllRetCode(5000, 5000);
        }
    }
}
