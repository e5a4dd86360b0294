/*
 * Offers static IPv4 helpers: unpacking an address packed into an int, and listing the IPv4
 * addresses of network cards that are up and not loopback, each wrapped in a NetworkInterfaceInfo.
 */
using System.Collections.Generic;
using System.Net.NetworkInformation;
using System.Net.Sockets;

namespace Lorvolin.Bus.AdminConsole.AcProtocol
{
    /// <summary>
    /// ネットワーク関連の変換と情報取得
    /// </summary>
    public class Network
    {
        /// <summary>
        /// int に詰めた IPv4 アドレスをバイト列にする。第1オクテットが最下位バイト
        /// (ConvertIp.ToInt と同じ並び)。
        /// </summary>
        public static byte[] IntIPv4AddrToByteArry(int nIPv4Addr)
        {
            return new byte[] { (byte)nIPv4Addr, (byte)(nIPv4Addr >> 8), (byte)(nIPv4Addr >> 16), (byte)(nIPv4Addr >> 24) };
        }

        /// <summary>
        /// 動作中の(ループバック以外の)ネットワークカードの IPv4 アドレスを取得する。成功時 200。
        /// </summary>
        public static int GetNetworkCardInfo(ref NetworkInterfaceInfo[] netInfoArray)
        {
            List<NetworkInterfaceInfo> list = new List<NetworkInterfaceInfo>();
            try
            {
                foreach (NetworkInterface nic in NetworkInterface.GetAllNetworkInterfaces())
                {
                    if (OperationalStatus.Up != nic.OperationalStatus || NetworkInterfaceType.Loopback == nic.NetworkInterfaceType)
                    {
                        continue;
                    }
                    foreach (UnicastIPAddressInformation addr in nic.GetIPProperties().UnicastAddresses)
                    {
                        // IPv6 addresses are skipped.
                        if (AddressFamily.InterNetwork == addr.Address.AddressFamily)
                        {
                            list.Add(new NetworkInterfaceInfo(addr.Address));
                        }
                    }
                }
            }
            catch (NetworkInformationException)
            {
                // On NetworkInformationException the addresses gathered so far are still returned,
                // with code 2 instead of 200.
                netInfoArray = list.ToArray();
                return ProtocolCommon.oo2_Timeout;
            }
            netInfoArray = list.ToArray();
            return 200;
        }
    }
}
