using System;
using System.Security.Cryptography;
using System.Text;

namespace Lorvolin.Bus.AdminConsole.AcProtocol
{
    /// <summary>
    /// HTTP通信共通(接続先・認証・タイムアウト設定)
    /// </summary>
    public class StdProtocolCommon : ProtocolCommon
    {
        /// <summary>応答の受け取り方</summary>
        public enum ResponseTypes
        {
            /// <summary>ResponseString, decoded with the charset of the answer (UTF-8 when none).</summary>
            String = 0,
            /// <summary>ResponseByteArray, the raw body.</summary>
            ByteArray,
            /// <summary>ResponseByteArray for application/octet-stream, ResponseString otherwise.</summary>
            StreamOrString,
            /// <summary>ResponseString decoded as Shift_JIS.</summary>
            TypeShiftJis,
            /// <summary>ResponseByteArray, asked and unpacked as gzip.</summary>
            BinaryGzip,
        }

        /// <summary>HTTP通信の結果コード(クラス/詳細)</summary>
        public enum StatusCodeHttp
        {
            ProtocolHttpSuccessOKCode = 28000,
            ProtocolHttpCertificateCheckError = 28057,
            ProtocolHttpCertificateExpiredCode = 28058,
        }

        /// <summary>HTTP接続先(IPアドレス文字列)</summary>
        public string HostAddress { get; set; }
        /// <summary>HTTPS接続先。設定されていれば HTTPS で接続する。</summary>
        public string HostAddressHttps { get; set; }
        /// <summary>ポート番号(HTTPS 時は HTTPS のポート)</summary>
        public int PortNo { get; set; } = 80;
        public string UserName { get; set; }
        public string Password { get; set; }
        /// <summary>接続・送信タイムアウト(ミリ秒)</summary>
        public int TimeoutSend { get; set; } = 60000;
        /// <summary>受信タイムアウト(ミリ秒)</summary>
        public int TimeoutRecv { get; set; } = 60000;
        /// <summary>通信失敗(2/11/14)時のリトライ回数</summary>
        public int RetryCnt { get; set; }
        /// <summary>リトライ間隔(ミリ秒)</summary>
        public int RetryInterval { get; set; }

        /// <summary>
        /// 英数字の乱数文字列を作成する
        /// </summary>
        public static string CreateRandString(uint nLength)
        {
            const string chars = "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz";
            byte[] rnd = new byte[nLength];
            using (RandomNumberGenerator rng = RandomNumberGenerator.Create())
            {
                rng.GetBytes(rnd);
            }
            StringBuilder sb = new StringBuilder((int)nLength);
            foreach (byte b in rnd)
            {
                sb.Append(chars[b % chars.Length]);
            }
            return sb.ToString();
        }
    }
}
