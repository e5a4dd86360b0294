/*
 * Sends one ICMP echo request with a one-second wait and turns the outcome into a result code,
 * leaving the reply status or exception message in LastOsError.
 */
using System;
using System.Net;
using System.Net.NetworkInformation;

namespace Lorvolin.Bus.AdminConsole.AcProtocol
{
    /// <summary>
    /// ICMP エコー(PING)
    /// </summary>
    public class ProtocolIcmp : ProtocolCommon
    {
        /// <summary>応答待ち時間(ミリ秒)</summary>
        private const int Timeout = 1000;

        /// <summary>
        /// PING を1回送る。応答があれば 5000/5000、無ければ 2。
        /// </summary>
        public int Ping(IPAddress iPAddr)
        {
            try
            {
                using (Ping ping = new Ping())
                {
                    PingReply reply = ping.Send(iPAddr, Timeout);
                    LastOsError = reply.Status.ToString();
                    // Any reply status other than Success, such as TimedOut, is reported with the
                    // same code as a failed send.
                    return IPStatus.Success == reply.Status ? SuccessCode : oo2_Timeout;
                }
            }
            catch (Exception ex) when (ex is PingException || ex is InvalidOperationException || ex is NotSupportedException)
            {
                LastOsError = ex.GetBaseException().Message;
                return oo2_Timeout;
            }
        }
    }
}
