using System.Net;

namespace Lorvolin.Bus.AdminConsole.AcProtocol
{
    /// <summary>
    /// HTTP応答
    /// </summary>
    public class WebResult
    {
        /// <summary>結果コード(ProtocolHttp の戻り値と同じ形式)</summary>
        public int StatusCode { get; internal set; }
        /// <summary>応答本文(文字列)。失敗時は応答があればその本文。</summary>
        public string ResponseString { get; internal set; } = string.Empty;
        /// <summary>応答本文(バイト列)</summary>
        public byte[] ResponseByteArray { get; internal set; }
        /// <summary>応答ヘッダ(応答がなければ null)</summary>
        public WebHeaderCollection Headers { get; internal set; }
        /// <summary>応答の Content-Type</summary>
        public string ContentType { get; internal set; }
    }
}
