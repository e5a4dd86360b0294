/*
 * Describes one item of a POST: its kind, field name, value text and encryption setting, all fixed
 * at construction. The value is turned into text with the invariant culture, so a double 1.5
 * becomes "1.5" on any locale, and a null body becomes an empty string.
 */
using System;
using System.Globalization;

namespace Lorvolin.Bus.AdminConsole.AcProtocol
{
    /// <summary>
    /// POST する項目(フォーム項目またはファイル)
    /// </summary>
    public class HttpContent
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="bContentType">STRING: 値の項目、FILE: ファイル(body はファイル名)</param>
        /// <param name="bKey">項目名</param>
        /// <param name="body">値(文字列化して送る)</param>
        /// <param name="bEncryption">値の暗号化</param>
        public HttpContent(ProtocolHttp.ContentType bContentType, string bKey, object body,
            ProtocolHttp.EncryptType bEncryption = ProtocolHttp.EncryptType.NONE)
        {
            ContentType = bContentType;
            Key = bKey;
            Body = Convert.ToString(body, CultureInfo.InvariantCulture);
            Encryption = bEncryption;
        }

        public ProtocolHttp.ContentType ContentType { get; }
        public string Key { get; }
        public string Body { get; }
        public ProtocolHttp.EncryptType Encryption { get; }
    }
}
