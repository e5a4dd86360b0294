/*
 * Wraps one IPv4 address of a network card, set once by the constructor;
 * Network.GetNetworkCardInfo fills an array of these.
 */
using System.Net;

namespace Lorvolin.Bus.AdminConsole.AcProtocol
{
    /// <summary>
    /// ネットワークカード情報
    /// </summary>
    public class NetworkInterfaceInfo
    {
        public NetworkInterfaceInfo(IPAddress iPv4Address)
        {
            IPv4Address = iPv4Address;
        }

        /// <summary>IPv4 アドレス</summary>
        public IPAddress IPv4Address { get; }
    }
}
