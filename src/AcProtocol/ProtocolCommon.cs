namespace Lorvolin.Bus.AdminConsole.AcProtocol
{
    /// <summary>
    /// 通信プロトコル共通
    /// A success is packed as class &lt;&lt; 16 | detail (5000/5000; HTTP 28000/status). A failure is
    /// the bare detail with no class: the HTTP status, the FTP reply code, or one of the transport
    /// codes below, so callers can compare it directly or mask it with 0xFFFF.
    /// </summary>
    public class ProtocolCommon
    {
        /// <summary>接続タイムアウト(ミリ秒)</summary>
        public enum ConnectTimeOut
        {
            S15_0 = 15000,
        }

        /// <summary>No connection: refused, unreachable, or no answer within the send timeout.</summary>
        public const int oo2_Timeout = 2;
        /// <summary>The peer closed or reset the connection before the answer was complete.</summary>
        public const int oo11_ConnectionClosed = 11;
        /// <summary>The answer stopped arriving within the receive timeout.</summary>
        public const int oo14_DataRecvTimeout = 14;
        public const int oo401_Unauthorized = 401;
        public const int oo403_Forbidden = 403;
        public const int oo404_NotFound = 404;
        public const int oo503_ServiceUnavailable = 503;

        /// <summary>成功 (5000 &lt;&lt; 16 | 5000)</summary>
        protected const int SuccessCode = 5000 << 16 | 5000;

        /// <summary>Message of the last transport or protocol error, null after a clean exchange.</summary>
        public string LastOsError { get; protected set; }

        /// <summary>
        /// True when the class half is 5000 or the HTTP success class 28000.
        /// </summary>
        public bool IsSuccess(int nRetCode)
        {
            int nClass = (int)((uint)nRetCode >> 16);
            return 5000 == nClass || (int)StdProtocolCommon.StatusCodeHttp.ProtocolHttpSuccessOKCode == nClass;
        }
    }
}
