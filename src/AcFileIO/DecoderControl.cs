/*
 * Reads a decoder's serial number by calling the device getinfo request over plain HTTP, passing
 * an empty string as the extra argument. The serial is copied only when the returned code counts
 * as success.
 */
using System.Net;
using Lorvolin.Bus.AdminConsole.AcRecCamCtrl;

namespace Lorvolin.Bus.AdminConsole.AcFileIO
{
    /// <summary>
    /// デコーダー制御
    /// </summary>
    public class DecoderControl
    {
        /// <summary>
        /// デコーダーのシリアル番号を getinfo から取得する (HTTP のみ)
        /// </summary>
        /// <returns>戻り値(エラーコード上位2バイト、エラーコード下位2バイト)</returns>
        public int GetSerialNo(IPAddress ipAddr, int httpPortNo, string userName, string password, ref string serialNo)
        {
            DeviceCtrl.StGetInfo info = new DeviceCtrl.StGetInfo();
            int ret = DeviceCtrl.GetInfo(ipAddr, httpPortNo, userName, password, string.Empty, ref info);
            if (DeviceCtrl.IsSuccess(ret))
            {
                serialNo = info.serialNo;
            }
            // On failure serialNo keeps its incoming value, and the raw code is returned for the
            // caller to inspect.
            return ret;
        }
    }
}
