/*
 * Pings one device's IP address through ProtocolIcmp and stores the returned code in that device's
 * Result; IsSuccess hands a code to DeviceCtrl.IsSuccess.
 */
using Lorvolin.Bus.AdminConsole.AcCommon;
using Lorvolin.Bus.AdminConsole.AcProtocol;
using Lorvolin.Bus.AdminConsole.AcRecCamCtrl;

namespace Lorvolin.Bus.AdminConsole.AcForms
{
    /// <summary>
    /// 機器の存在確認(PING)
    /// </summary>
    public class PingControl
    {
        /// <summary>
        /// PING を送り、結果コードを機器の Result に入れる(応答あり 5000/5000、無し 2)
        /// </summary>
        public void PingDevices(TargetDeviceInfo targetDevice)
        {
            targetDevice.Result = new ProtocolIcmp().Ping(targetDevice.IpAddress);
        }

        public static bool IsSuccess(int nResult)
        {
            return DeviceCtrl.IsSuccess(nResult);
        }
    }
}
