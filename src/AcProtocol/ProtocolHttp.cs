/*
 * Sends GET, POST and PUT requests to a device's CGI over HTTP or HTTPS using HttpWebRequest, and
 * folds each outcome into one integer code plus a WebResult. Every public call goes through Send,
 * which repeats SendOnce on transport failures. SendOnce builds the absolute URI, answers at most
 * one 401 challenge per try, reads the whole body and decodes it. The instance carries state from
 * one call to the next: UriText, ErrResponce, CertValidData, and the last Digest challenge with
 * its nonce count, which later Challenge or Digest requests reuse up front. BuildPostBody
 * assembles POST bodies in memory in one of three layouts, with field values optionally hashed or
 * encrypted.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Web;

namespace Lorvolin.Bus.AdminConsole.AcProtocol
{
    /// <summary>
    /// HTTP/HTTPS 通信(カメラ・レコーダーの CGI)
    /// A request answered 2xx returns 28000 &lt;&lt; 16 | status. Any other answer returns the bare
    /// HTTP status (401, 404 ...). Without an answer it returns 2 (no connection or no answer within
    /// TimeoutSend), 11 (connection closed) or 14 (body stopped within TimeoutRecv); HTTPS returns
    /// 28057 for a refused certificate and 28058 for an expired one. Transport failures are
    /// retried RetryCnt times, RetryInterval ms apart.
    /// HTTPS is used when the call asks for it or HostAddressHttps is set. The device's own
    /// (self-signed, other-name) certificate is accepted while it is in its validity period;
    /// its expiry is kept in CertValidData.
    /// </summary>
    public class ProtocolHttp : StdProtocolCommon
    {
        /// <summary>POST 項目の種別</summary>
        public enum ContentType
        {
            /// <summary>値の項目</summary>
            STRING = 0,
            /// <summary>ファイル(本文はファイルパスから、項目の値はファイル名)</summary>
            FILE,
        }

        /// <summary>POST 項目の値の暗号化</summary>
        public enum EncryptType
        {
            /// <summary>
            /// No encryption; the value is sent as given.
            /// </summary>
            NONE = 0,
            /// <summary>MD5 ハッシュ(16進小文字)</summary>
            CRYPT_ONEWAY_MD5,
            /// <summary>3DES(鍵はパスワードの MD5、ECB/PKCS7)の Base64</summary>
            CRYPT_TWOWAY_3DES,
        }

        /// <summary>POST の形式</summary>
        public enum PostType
        {
            /// <summary>multipart/form-data(ファイルは FILE 項目、無ければ "file" 項目)</summary>
            MULTIPART_FORMDATA = 0,
            /// <summary>application/x-www-form-urlencoded(FILE 項目の値はファイルの内容)</summary>
            AJAX,
            /// <summary>本文はファイルのみ(application/octet-stream)、項目はクエリに付ける</summary>
            SINGLE,
        }

        /// <summary>サーバ証明書の情報</summary>
        public class CertificateValidData
        {
            /// <summary>
            /// Built from the certificate's NotAfter while the server certificate is being
            /// validated.
            /// </summary>
            internal CertificateValidData(DateTime expiration)
            {
                ServerExpirationDate = expiration;
            }

            /// <summary>有効期限</summary>
            public DateTime ServerExpirationDate { get; }
        }

        /// <summary>
        /// Chooses how SendOnce sets the Authorization header. HttpGet, HttpPost, HttpPut and
        /// HttpPostFileDirect use Challenge, HttpPostOld uses ChallengeOnly when bAuth is false,
        /// and the Digest and Basic GET variants use the matching mode.
        /// </summary>
        private enum AuthModes
        {
            /// <summary>Answers a Digest (else Basic) challenge; repeats the last digest up front.</summary>
            Challenge,
            /// <summary>As Challenge, but nothing is sent up front.</summary>
            ChallengeOnly,
            /// <summary>Answers only a Digest challenge; repeats the last digest up front.</summary>
            Digest,
            /// <summary>Sends Basic up front.</summary>
            Basic,
        }

        /// <summary>
        /// Upper 16 bits of every success code. SendOnce ORs the HTTP status into the low half, so
        /// the plain status stays readable as code &amp; 0xFFFF.
        /// </summary>
        private const int ClassSuccess = (int)StatusCodeHttp.ProtocolHttpSuccessOKCode;

        /// <summary>最後の要求 URI</summary>
        public string UriText { get; private set; }
        /// <summary>最後の失敗応答の本文</summary>
        public string ErrResponce { get; private set; }
        /// <summary>最後の HTTPS 接続のサーバ証明書(HTTP では null)</summary>
        public CertificateValidData CertValidData { get; private set; }

        public ProtocolHttp()
        {
        }

        /// <param name="timeout">送信・受信タイムアウト(ミリ秒)</param>
        public ProtocolHttp(IPAddress iPAddr, int portNo = 80, string userName = null, string password = null, int timeout = 60000)
        {
            // Stored as text and placed directly into the URI whenever a relative path is
            // requested.
            HostAddress = iPAddr.ToString();
            PortNo = portNo;
            UserName = userName;
            Password = password;
            // One value drives both the wait for a response (TimeoutSend) and the body read/write
            // wait (TimeoutRecv). SendOnce sets only positive values, so zero or a negative value
            // leaves the HttpWebRequest defaults.
            TimeoutSend = timeout;
            TimeoutRecv = timeout;
        }

        #region GET
        public WebResult HttpGet(string uri, ResponseTypes responseType = ResponseTypes.String, bool bHttps = false)
        {
            return Send("GET", uri, bHttps, null, null, AuthModes.Challenge, responseType, RetryCnt);
        }

        public int HttpGet(string uri, out int httpStatus, out string response, bool bHttps = false)
        {
            // Returns the combined code; response gets the decoded body, which for a failed answer
            // is the error body.
            return Result(Send("GET", uri, bHttps, null, null, AuthModes.Challenge, ResponseTypes.String, RetryCnt), out httpStatus, out response);
        }

        /// <summary>ダイジェスト認証だけで GET する</summary>
        public int HttpGetDigest(string uri, out int httpStatus, out string response, bool bHttps)
        {
            // In Digest mode a Basic-only challenge gets no answer, so the 401 is returned as is.
            return Result(Send("GET", uri, bHttps, null, null, AuthModes.Digest, ResponseTypes.String, RetryCnt), out httpStatus, out response);
        }

        /// <summary>ベーシック認証で GET する</summary>
        public int HttpGetBasic(string uri, out int httpStatus, out string response, bool bHttps)
        {
            // Basic credentials go out with the first request and a 401 is never answered, so
            // wrong credentials come back as 401 directly.
            return Result(Send("GET", uri, bHttps, null, null, AuthModes.Basic, ResponseTypes.String, RetryCnt), out httpStatus, out response);
        }

        /// <param name="webResponse">応答メッセージ(応答が無ければ例外メッセージ)</param>
        public int HttpGetDigestOutSeg(string uri, out int httpStatus, out string response, bool bHttps, out string webResponse)
        {
            int ret = HttpGetDigest(uri, out httpStatus, out response, bHttps);
            // m_StatusText is null when no status line arrived, so the exception message in
            // LastOsError is returned instead. Both are reset at the start of each try, so the
            // text belongs to the last try.
            webResponse = m_StatusText ?? LastOsError;
            return ret;
        }

        public int HttpGetBasicOutSeg(string uri, out int httpStatus, out string response, bool bHttps, out string webResponse)
        {
            int ret = HttpGetBasic(uri, out httpStatus, out response, bHttps);
            webResponse = m_StatusText ?? LastOsError;
            return ret;
        }
        #endregion

        #region POST
        public int HttpPost(string uri, string contentType, string body, ref int httpStatus, ref string response, bool bHttps = false)
        {
            // A null body becomes an empty array, so an empty body with Content-Length 0 is still
            // written. An empty contentType falls back to application/x-www-form-urlencoded.
            return Result(Send("POST", uri, bHttps, contentType, Encoding.UTF8.GetBytes(body ?? string.Empty), AuthModes.Challenge, ResponseTypes.String, RetryCnt), out httpStatus, out response);
        }

        public int HttpPut(string uri, string contentType, string body, ref int httpStatus, ref string response, bool bHttps = false)
        {
            return Result(Send("PUT", uri, bHttps, contentType, Encoding.UTF8.GetBytes(body ?? string.Empty), AuthModes.Challenge, ResponseTypes.String, RetryCnt), out httpStatus, out response);
        }

        /// <summary>絶対 URI(https://...)へ POST する</summary>
        public int HttpsPost(string uri, string contentType, string body, ref int httpStatus, ref string response)
        {
            // true only selects https for a relative uri; for an absolute uri the scheme in the
            // string decides.
            return HttpPost(uri, contentType, body, ref httpStatus, ref response, true);
        }

        /// <summary>
        /// 項目とファイルを POST する(本文はメモリ上に組み立てる)
        /// </summary>
        /// <param name="bAuth">true: 前回のダイジェスト認証を最初の要求に付ける(事前認証)。false: 認証要求が来てから応える</param>
        /// <param name="nRetryCnt">通信失敗時のリトライ回数(負: RetryCnt)</param>
        public int HttpPostOld(string uri, ReadOnlyCollection<HttpContent> contents, string filePath, ref int httpStatus, ref string response,
            bool bAuth, PostType postType = PostType.MULTIPART_FORMDATA, int nRetryCnt = -1)
        {
            return Result(HttpPostOld(uri, contents, filePath, ResponseTypes.String, bAuth, postType, nRetryCnt), out httpStatus, out response);
        }

        public WebResult HttpPostOld(string uri, ReadOnlyCollection<HttpContent> contents, string filePath, ResponseTypes responseType,
            bool bAuth, PostType postType, int nRetryCnt = -1)
        {
            string contentType;
            // BuildPostBody may append the fields to uri as a query string (SINGLE), which is why
            // uri is passed by ref before sending.
            byte[] body = BuildPostBody(contents, filePath, postType, Encoding.UTF8, ref uri, out contentType);
            // bHttps is false here, but Send still switches to HTTPS when HostAddressHttps is set.
            // A negative nRetryCnt, such as the default -1, means RetryCnt; 0 means a single try.
            return Send("POST", uri, false, contentType, body, bAuth ? AuthModes.Challenge : AuthModes.ChallengeOnly, responseType,
                0 > nRetryCnt ? RetryCnt : nRetryCnt);
        }

        /// <summary>
        /// 項目とファイルを POST する
        /// </summary>
        /// <param name="encoding">項目の文字コード(null: UTF-8)</param>
        public int HttpPostFileDirect(string uri, ReadOnlyCollection<HttpContent> contents, string filePath, ref int httpStatus, ref string response,
            bool bHttps = false, PostType postType = PostType.MULTIPART_FORMDATA, Encoding encoding = null)
        {
            return Result(HttpPostFileDirect(uri, contents, filePath, ResponseTypes.String, bHttps, postType, encoding), out httpStatus, out response);
        }

        public WebResult HttpPostFileDirect(string uri, ReadOnlyCollection<HttpContent> contents, string filePath, ResponseTypes responseType,
            bool bHttps, PostType postType, Encoding encoding)
        {
            string contentType;
            // A null encoding means UTF-8 for field names, values and part headers. The file bytes
            // themselves are copied unchanged in the multipart and SINGLE layouts.
            byte[] body = BuildPostBody(contents, filePath, postType, encoding ?? Encoding.UTF8, ref uri, out contentType);
            return Send("POST", uri, bHttps, contentType, body, AuthModes.Challenge, responseType, RetryCnt);
        }
        #endregion

        #region 拡張アプリ(AIオンサイト・IoT)
        /// <summary>AIオンサイト学習ファイルを拡張アプリへ送る(sendFileToAdamApplication)</summary>
        public bool HttpPostAiOnsiteFile(string cgi, string installId, string fullPath, bool bHttps, string fileName, ref int httpStatus, ref string response)
        {
            // The FILE item's value becomes the part's filename attribute, while the bytes are
            // read from fullPath.
            ReadOnlyCollection<HttpContent> contents = new ReadOnlyCollection<HttpContent>(new[]
            {
                new HttpContent(ContentType.STRING, "methodName", "sendFileToAdamApplication"),
                new HttpContent(ContentType.STRING, "installId", installId),
                new HttpContent(ContentType.FILE, "file", fileName),
            });
            // IsSuccess judges the combined code, so a non-2xx answer returns false with
            // httpStatus holding the HTTP status.
            return IsSuccess(HttpPostFileDirect(cgi, contents, fullPath, ref httpStatus, ref response, bHttps));
        }

        /// <summary>AIオンサイトの取込/書出の開始・停止(methodName=startAiOnsiteImport 等)</summary>
        public bool HttpPostAiOnsiteFileStartOrStop(string cgi, string installId, bool bHttps, bool isImport, bool isStart, ref int httpStatus, ref string response)
        {
            // For example, isStart true and isImport false give "startAiOnsiteExport".
            string method = (isStart ? "start" : "stop") + "AiOnsite" + (isImport ? "Import" : "Export");
            // Only installId is URL-encoded; the method name is built from fixed words.
            return IsSuccess(HttpPost(cgi, "application/x-www-form-urlencoded", "methodName=" + method + "&installId=" + HttpUtility.UrlEncode(installId),
                ref httpStatus, ref response, bHttps));
        }

        /// <summary>AIオンサイトの状態を取得する(getAiOnsiteData)</summary>
        public bool HttpGetAiOnsiteData(string cgi, string installId, bool bHttps, ref int httpStatus, ref string response)
        {
            return IsSuccess(HttpGet(AdamUri(cgi, "getAiOnsiteData", installId), out httpStatus, out response, bHttps));
        }

        /// <summary>AIオンサイトのモデル一覧を取得する(getAiOnsiteListModelOrAll)</summary>
        public bool HttpGetAiOnsiteListModelOrAll(string cgi, string installId, bool bHttps, ref int httpStatus, ref string response)
        {
            return IsSuccess(HttpGet(AdamUri(cgi, "getAiOnsiteListModelOrAll", installId), out httpStatus, out response, bHttps));
        }

        /// <summary>AIオンサイトのファイルを取得する(getAiOnsiteFile)。内容は MemoryStream で返す。</summary>
        public bool GetAiOnsiteFiles(string fileId, string cgi, string installId, bool bHttps, ref int httpStatus, ref string response, ref Stream stream)
        {
            // fileId follows AdamUri's query after '&', so it is URL-encoded separately. ByteArray
            // keeps the body as raw bytes instead of decoding it.
            WebResult res = HttpGet(AdamUri(cgi, "getAiOnsiteFile", installId) + "&fileId=" + HttpUtility.UrlEncode(fileId), ResponseTypes.ByteArray, bHttps);
            // Fills httpStatus and response even on failure. On success response is null because
            // the body went to ResponseByteArray.
            Result(res, out httpStatus, out response);
            if (!IsSuccess(res.StatusCode))
            {
                return false;
            }
            // On failure stream is left unchanged.
            stream = new MemoryStream(res.ResponseByteArray);
            return true;
        }

        /// <summary>IoT 拡張モジュールをインストール/更新する(installIoTComponent / updateIoTComponent)</summary>
        public int HttpPostIotInstall(string cgi, string filePath, bool isUpdate, bool bHttps, out int httpStatus, out string response)
        {
            ReadOnlyCollection<HttpContent> contents = new ReadOnlyCollection<HttpContent>(new[]
            {
                new HttpContent(ContentType.STRING, "methodName", isUpdate ? "updateIoTComponent" : "installIoTComponent"),
                new HttpContent(ContentType.FILE, "file", Path.GetFileName(filePath)),
            });
            // Out parameters must be assigned before they can be passed by ref; HttpPostFileDirect
            // overwrites both with the real result.
            httpStatus = -1;
            response = null;
            return HttpPostFileDirect(cgi, contents, filePath, ref httpStatus, ref response, bHttps);
        }

        private static string AdamUri(string cgi, string method, string installId)
        {
            // For example, AdamUri("/cgi", "getAiOnsiteData", "a b") gives
            // "/cgi?methodName=getAiOnsiteData&installId=a+b", because UrlEncode turns a space
            // into '+'.
            return cgi + "?methodName=" + method + "&installId=" + HttpUtility.UrlEncode(installId);
        }
        #endregion

        #region 送受信
        /// <summary>応答行の説明(応答が無ければ null)</summary>
        private string m_StatusText;
        /// <summary>直前のダイジェスト認証要求(realm, nonce, qop, opaque)</summary>
        private Match m_DigestChallenge;
        /// <summary>
        /// Nonce count for m_DigestChallenge. Challenge resets it to 0 and DigestAuthorization
        /// pre-increments it, so the first answer sends nc=00000001 and each up-front reuse raises
        /// it.
        /// </summary>
        private int m_DigestCount;

        private int Result(WebResult res, out int httpStatus, out string response)
        {
            // httpStatus is the low 16 bits when IsSuccess accepts the code. Otherwise it is the
            // code itself, which for a non-2xx answer is already the HTTP status.
            httpStatus = IsSuccess(res.StatusCode) ? res.StatusCode & 0xFFFF : res.StatusCode;
            response = res.ResponseString;
            return res.StatusCode;
        }

        private WebResult Send(string method, string uri, bool bHttps, string contentType, byte[] body, AuthModes auth, ResponseTypes responseType, int retryCnt)
        {
            WebResult res;
            // Runs at most retryCnt + 1 tries; retryCnt 2 gives three. Only oo2_Timeout,
            // oo11_ConnectionClosed and oo14_DataRecvTimeout are retried; HTTP statuses,
            // certificate codes and successes return at once.
            for (int retry = 0; ; retry++)
            {
                // HTTPS is forced on every try while HostAddressHttps is set.
                res = SendOnce(method, uri, bHttps || null != HostAddressHttps, contentType, body, auth, responseType);
                int code = res.StatusCode;
                if (retry >= retryCnt || (oo2_Timeout != code && oo11_ConnectionClosed != code && oo14_DataRecvTimeout != code))
                {
                    return res;
                }
                // Blocks the calling thread for RetryInterval ms between tries.
                Thread.Sleep(RetryInterval);
            }
        }

        private WebResult SendOnce(string method, string uri, bool bHttps, string contentType, byte[] body, AuthModes auth, ResponseTypes responseType)
        {
            WebResult res = new WebResult();
            // Clears per-request state so a failed try does not report a previous message or error
            // body.
            m_StatusText = null;
            LastOsError = null;
            ErrResponce = null;
            if (!uri.StartsWith("http://", StringComparison.OrdinalIgnoreCase) && !uri.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
            {
                string host = bHttps ? HostAddressHttps ?? HostAddress : HostAddress ?? HostAddressHttps;
                uri = string.Format("{0}://{1}:{2}{3}{4}", bHttps ? "https" : "http", host, PortNo, uri.StartsWith("/") ? "" : "/", uri);
            }
            else
            {
                bHttps = uri.StartsWith("https://", StringComparison.OrdinalIgnoreCase);
            }
            UriText = uri;
            if (bHttps)
            {
                // Reset so TransportError only sees an expiry date recorded during this request.
                CertValidData = null;
            }
            // The Basic header is computed once and reused. Other modes start with no header and
            // may get a digest below.
            string authorization = AuthModes.Basic == auth ? BasicAuthorization() : null;
            // In practice at most two attempts: attempt 0, then attempt 1 after a 401 challenge
            // was answered. A 401 on attempt 1 is returned.
            for (int attempt = 0; ; attempt++)
            {
                HttpWebResponse response = null;
                try
                {
                    HttpWebRequest request = (HttpWebRequest)WebRequest.Create(uri);
                    // In Challenge and Digest modes the stored challenge is answered before the
                    // server asks, saving a round trip. If the server still replies 401, that
                    // challenge is answered on attempt 0 as usual.
                    if (0 == attempt && AuthModes.ChallengeOnly != auth && AuthModes.Basic != auth && null != m_DigestChallenge)
                    {
                        authorization = DigestAuthorization(method, request.RequestUri.PathAndQuery);
                    }
                    request.Method = method;
                    // No proxy, one connection per request, and no Expect: 100-continue wait
                    // before the body.
                    request.Proxy = null;
                    request.KeepAlive = false;
                    request.ServicePoint.Expect100Continue = false;
                    if (0 < TimeoutSend) request.Timeout = TimeoutSend;
                    if (0 < TimeoutRecv) request.ReadWriteTimeout = TimeoutRecv;
                    if (bHttps) request.ServerCertificateValidationCallback = ValidateServerCertificate;
                    // Only BinaryGzip lets the framework inflate a gzip body; other response types
                    // keep the body as sent.
                    if (ResponseTypes.BinaryGzip == responseType) request.AutomaticDecompression = DecompressionMethods.GZip;
                    if (null != authorization) request.Headers[HttpRequestHeader.Authorization] = authorization;
                    if (null != body)
                    {
                        request.ContentType = string.IsNullOrEmpty(contentType) ? "application/x-www-form-urlencoded" : contentType;
                        // The body is written in one piece with a known length, so it must be
                        // fully in memory.
                        request.ContentLength = body.Length;
                        using (Stream s = request.GetRequestStream())
                        {
                            s.Write(body, 0, body.Length);
                        }
                    }
                    try
                    {
                        // GetResponse throws WebException for non-2xx answers. A response carried
                        // by the exception is then handled like a normal one, while exceptions
                        // without a response fall through to the catch blocks below.
                        response = (HttpWebResponse)request.GetResponse();
                    }
                    catch (WebException ex) when (null != ex.Response)
                    {
                        response = (HttpWebResponse)ex.Response;
                        LastOsError = ex.Message;
                    }
                    int status = (int)response.StatusCode;
                    // A 401 is answered only on the first attempt, only when UserName is set, and
                    // never in Basic mode, which has already sent its header.
                    if (401 == status && 0 == attempt && AuthModes.Basic != auth && null != UserName)
                    {
                        authorization = Challenge(response.Headers.GetValues("WWW-Authenticate"), method, request.RequestUri.PathAndQuery, auth);
                        if (null != authorization)
                        {
                            // continue runs the finally block first, so the 401 response is closed
                            // before the new request.
                            continue;
                        }
                    }
                    // Taken before the body is read, so the status text survives even if reading
                    // the body fails.
                    m_StatusText = response.StatusDescription;
                    // The whole body is read into memory for both success and error answers; a
                    // failure here is caught below and reported as 14.
                    byte[] data = ReadBody(response);
                    res.Headers = response.Headers;
                    res.ContentType = response.ContentType;
                    if (200 > status || 300 <= status)
                    {
                        res.StatusCode = status;
                        // Error bodies are always decoded as text using the Content-Type charset,
                        // and are also kept in ErrResponce.
                        res.ResponseString = ErrResponce = Decode(data, res.ContentType, null);
                        return res;
                    }
                    // For example, a 204 answer gives ClassSuccess << 16 | 204.
                    res.StatusCode = ClassSuccess << 16 | status;
                    // StreamOrString returns raw bytes only for an application/octet-stream reply;
                    // anything else is decoded to text.
                    bool bytes = ResponseTypes.ByteArray == responseType || ResponseTypes.BinaryGzip == responseType
                        || (ResponseTypes.StreamOrString == responseType && null != res.ContentType && res.ContentType.StartsWith("application/octet-stream", StringComparison.OrdinalIgnoreCase));
                    if (bytes)
                    {
                        res.ResponseByteArray = data;
                        res.ResponseString = null;
                    }
                    else
                    {
                        // TypeShiftJis forces shift_jis whatever charset the server names.
                        res.ResponseString = Decode(data, res.ContentType, ResponseTypes.TypeShiftJis == responseType ? "shift_jis" : null);
                    }
                    return res;
                }
                catch (Exception ex) when (ex is WebException || ex is IOException)
                {
                    // Once the status line has arrived, a failure is in the body: 14.
                    LastOsError = ex.Message;
                    // An IOException raised before any response carries no WebExceptionStatus, so
                    // it goes through ConnectFailure and ends as oo2_Timeout.
                    res.StatusCode = null != response ? oo14_DataRecvTimeout : TransportError((ex as WebException)?.Status ?? WebExceptionStatus.ConnectFailure);
                    return res;
                }
                catch (Exception ex) when (ex is UriFormatException || ex is NotSupportedException || ex is InvalidOperationException)
                {
                    LastOsError = ex.Message;
                    // Errors in building the request or its URI are also reported as oo2_Timeout.
                    res.StatusCode = oo2_Timeout;
                    return res;
                }
                finally
                {
                    if (null != response)
                    {
                        // Releases the connection on every return, continue and exception.
                        response.Close();
                    }
                }
            }
        }

        private int TransportError(WebExceptionStatus status)
        {
            switch (status)
            {
                case WebExceptionStatus.TrustFailure:
                case WebExceptionStatus.SecureChannelFailure:
                    // A trust failure becomes the expired-certificate code only when
                    // ValidateServerCertificate ran in this request and the clock is past
                    // NotAfter. A certificate that is not yet valid, or none at all, gets the
                    // check-error code.
                    return (int)(null != CertValidData && DateTime.Now > CertValidData.ServerExpirationDate
                        ? StatusCodeHttp.ProtocolHttpCertificateExpiredCode : StatusCodeHttp.ProtocolHttpCertificateCheckError);
                case WebExceptionStatus.ConnectionClosed:
                case WebExceptionStatus.ReceiveFailure:
                case WebExceptionStatus.SendFailure:
                case WebExceptionStatus.KeepAliveFailure:
                case WebExceptionStatus.PipelineFailure:
                    // Failures of an open connection map to 11. Every other status, such as
                    // NameResolutionFailure, ConnectFailure or Timeout, maps to oo2_Timeout.
                    return oo11_ConnectionClosed;
                default:
                    return oo2_Timeout;
            }
        }

        private static byte[] ReadBody(HttpWebResponse response)
        {
            // Copies the full stream into memory; an empty body gives an empty array.
            using (Stream s = response.GetResponseStream())
            using (MemoryStream ms = new MemoryStream())
            {
                s.CopyTo(ms);
                return ms.ToArray();
            }
        }

        private static string Decode(byte[] data, string contentType, string forced)
        {
            Encoding enc = Encoding.UTF8;
            // Takes the charset parameter from Content-Type, with or without quotes: "text/plain;
            // charset=\"EUC-JP\"" yields EUC-JP.
            Match charset = Regex.Match(contentType ?? string.Empty, "charset=\"?([^;\"]+)", RegexOptions.IgnoreCase);
            try
            {
                if (null != forced || charset.Success)
                {
                    // forced takes precedence over the header. An unknown name throws
                    // ArgumentException, which is swallowed, so the UTF-8 default is kept.
                    enc = Encoding.GetEncoding(forced ?? charset.Groups[1].Value.Trim());
                }
            }
            catch (ArgumentException)
            {
            }
            return enc.GetString(data);
        }

        /// <summary>
        /// 機器の証明書は自己署名・別名でも受け入れ、有効期間外なら拒否する
        /// </summary>
        private bool ValidateServerCertificate(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors errors)
        {
            // Returning false makes the request fail with a trust failure.
            if (null == certificate)
            {
                return false;
            }
            X509Certificate2 cert = new X509Certificate2(certificate);
            // Stored before the date check, so an expired certificate still leaves its date for
            // TransportError.
            CertValidData = new CertificateValidData(cert.NotAfter);
            // The errors argument (such as a name mismatch or an untrusted root) is not consulted;
            // only the validity window decides.
            return DateTime.Now >= cert.NotBefore && DateTime.Now <= cert.NotAfter;
        }
        #endregion

        #region 認証
        /// <summary>
        /// Matches key=value pairs in a challenge, with the value either quoted (group 2) or bare
        /// up to a comma or space (group 3). For example, realm="cam", nonce="abc", qop="auth"
        /// gives three matches.
        /// </summary>
        private static readonly Regex s_AuthParam = new Regex("(\\w+)\\s*=\\s*(?:\"([^\"]*)\"|([^,\\s]*))");

        private string BasicAuthorization()
        {
            // Base64 of the UTF-8 "user:password"; a null Password concatenates as empty, giving
            // "user:".
            return "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(UserName + ":" + Password));
        }

        /// <summary>
        /// 401 の認証要求に応える。Digest を優先し、Challenge では Basic のみの要求にも応える。
        /// </summary>
        private string Challenge(string[] challenges, string method, string pathAndQuery, AuthModes auth)
        {
            if (null == challenges)
            {
                return null;
            }
            foreach (string c in challenges)
            {
                // All headers are searched for Digest first, so Digest wins even when Basic is
                // listed earlier.
                if (c.TrimStart().StartsWith("Digest", StringComparison.OrdinalIgnoreCase))
                {
                    // Substring(6) drops the word "Digest". The Match is stored and walked with
                    // NextMatch for every later request that reuses the challenge.
                    m_DigestChallenge = s_AuthParam.Match(c.TrimStart().Substring(6));
                    m_DigestCount = 0;
                    return DigestAuthorization(method, pathAndQuery);
                }
            }
            foreach (string c in challenges)
            {
                // In Digest mode a Basic challenge is skipped, leaving null, so SendOnce returns
                // the 401.
                if (AuthModes.Digest != auth && c.TrimStart().StartsWith("Basic", StringComparison.OrdinalIgnoreCase))
                {
                    return BasicAuthorization();
                }
            }
            // null tells SendOnce not to try again.
            return null;
        }

        /// <summary>
        /// RFC 2617 ダイジェスト認証(MD5、qop=auth)
        /// </summary>
        private string DigestAuthorization(string method, string pathAndQuery)
        {
            // A missing realm or nonce is hashed as an empty string; qop and opaque stay null so
            // their fields are left out.
            string realm = string.Empty, nonce = string.Empty, qop = null, opaque = null;
            for (Match m = m_DigestChallenge; m.Success; m = m.NextMatch())
            {
                string value = m.Groups[2].Success ? m.Groups[2].Value : m.Groups[3].Value;
                switch (m.Groups[1].Value.ToLowerInvariant())
                {
                    case "realm": realm = value; break;
                    case "nonce": nonce = value; break;
                    case "qop": qop = value; break;
                    case "opaque": opaque = value; break;
                }
            }
            // HA1 = MD5(user:realm:password) and HA2 = MD5(method:uri). Here uri is the path plus
            // query, the same value sent in the uri= field.
            string ha1 = Md5Hex(UserName + ":" + realm + ":" + Password);
            string ha2 = Md5Hex(method + ":" + pathAndQuery);
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("Digest username=\"{0}\", realm=\"{1}\", nonce=\"{2}\", uri=\"{3}\", algorithm=MD5", UserName, realm, nonce, pathAndQuery);
            // qop may list several options, such as "auth,auth-int"; splitting on comma and space
            // finds "auth" and selects the qop=auth form. Otherwise the response is
            // MD5(HA1:nonce:HA2), without nc or cnonce.
            if (null != qop && 0 <= Array.IndexOf(qop.Split(',', ' '), "auth"))
            {
                // Eight lowercase hex digits: the first answer after a challenge sends 00000001,
                // the tenth 0000000a.
                string nc = (++m_DigestCount).ToString("x8");
                string cnonce = CreateRandString(16);
                sb.AppendFormat(", qop=auth, nc={0}, cnonce=\"{1}\", response=\"{2}\"", nc, cnonce,
                    Md5Hex(ha1 + ":" + nonce + ":" + nc + ":" + cnonce + ":auth:" + ha2));
            }
            else
            {
                sb.AppendFormat(", response=\"{0}\"", Md5Hex(ha1 + ":" + nonce + ":" + ha2));
            }
            if (null != opaque)
            {
                // opaque is echoed back unchanged.
                sb.AppendFormat(", opaque=\"{0}\"", opaque);
            }
            return sb.ToString();
        }

        private static string Md5Hex(string text)
        {
            using (MD5 md5 = MD5.Create())
            {
                // BitConverter gives upper-case pairs such as "9E-10-..."; removing the dashes and
                // lowering the case yields 32 lowercase hex digits.
                return BitConverter.ToString(md5.ComputeHash(Encoding.UTF8.GetBytes(text))).Replace("-", "").ToLowerInvariant();
            }
        }
        #endregion

        #region POST 本文
        /// <summary>
        /// POST 本文を組み立てる
        /// </summary>
        private byte[] BuildPostBody(ReadOnlyCollection<HttpContent> contents, string filePath, PostType postType, Encoding encoding, ref string uri, out string contentType)
        {
            // The whole file is read into memory, and an empty or null path gives an empty array.
            // This runs before Send, so a missing file throws out of the POST call rather than
            // becoming a status code.
            byte[] file = string.IsNullOrEmpty(filePath) ? new byte[0] : File.ReadAllBytes(filePath);
            if (PostType.SINGLE == postType)
            {
                StringBuilder query = new StringBuilder();
                foreach (HttpContent c in contents)
                {
                    // The first separator is '?' unless uri already has one: "/up.cgi" with fields
                    // a and b gives "/up.cgi?a=1&b=2", and "/up.cgi?x=0" gives
                    // "/up.cgi?x=0&a=1&b=2". Keys are not encoded; values are, with the given
                    // encoding.
                    query.Append(0 == query.Length && 0 > uri.IndexOf('?') ? '?' : '&').Append(c.Key).Append('=').Append(HttpUtility.UrlEncode(FieldValue(c), encoding));
                }
                uri += query.ToString();
                contentType = "application/octet-stream";
                // The body is the raw file; a FILE item only adds its value, the file name, to the
                // query.
                return file;
            }
            if (PostType.AJAX == postType)
            {
                StringBuilder form = new StringBuilder();
                foreach (HttpContent c in contents)
                {
                    // File bytes are decoded to text with encoding and then URL-encoded, so they
                    // survive unchanged only if the file is text in that encoding.
                    string value = ContentType.FILE == c.ContentType ? encoding.GetString(file) : FieldValue(c);
                    form.Append(0 == form.Length ? "" : "&").Append(c.Key).Append('=').Append(HttpUtility.UrlEncode(value, encoding));
                }
                contentType = "application/x-www-form-urlencoded";
                return encoding.GetBytes(form.ToString());
            }
            // "----------" followed by 24 characters from CreateRandString; the data is not
            // checked for it.
            string boundary = "----------" + CreateRandString(24);
            bool fileSent = false;
            using (MemoryStream ms = new MemoryStream())
            {
                foreach (HttpContent c in contents)
                {
                    if (ContentType.FILE == c.ContentType)
                    {
                        // The part's name is the item's key and its filename is the item's value.
                        // The bytes are always the single file from filePath, so several FILE
                        // items repeat the same data.
                        WriteFilePart(ms, encoding, boundary, c.Key, c.Body, file);
                        fileSent = true;
                    }
                    else
                    {
                        WriteText(ms, encoding, string.Format("--{0}\r\nContent-Disposition: form-data; name=\"{1}\"\r\n\r\n{2}\r\n", boundary, c.Key, FieldValue(c)));
                    }
                }
                // With no FILE item, a given file is still sent under the field name "file", using
                // its own file name.
                if (!fileSent && !string.IsNullOrEmpty(filePath))
                {
                    WriteFilePart(ms, encoding, boundary, "file", Path.GetFileName(filePath), file);
                }
                // The closing delimiter carries "--" after the boundary.
                WriteText(ms, encoding, "--" + boundary + "--\r\n");
                contentType = "multipart/form-data; boundary=" + boundary;
                return ms.ToArray();
            }
        }

        private static void WriteFilePart(MemoryStream ms, Encoding encoding, string boundary, string key, string fileName, byte[] file)
        {
            // Part headers are encoded with encoding, and the part's Content-Type is always
            // application/octet-stream.
            WriteText(ms, encoding, string.Format("--{0}\r\nContent-Disposition: form-data; name=\"{1}\"; filename=\"{2}\"\r\nContent-Type: application/octet-stream\r\n\r\n", boundary, key, fileName));
            ms.Write(file, 0, file.Length);
            // A CRLF ends the part before the next delimiter.
            WriteText(ms, encoding, "\r\n");
        }

        private static void WriteText(MemoryStream ms, Encoding encoding, string text)
        {
            byte[] b = encoding.GetBytes(text);
            ms.Write(b, 0, b.Length);
        }

        private string FieldValue(HttpContent c)
        {
            switch (c.Encryption)
            {
                case EncryptType.CRYPT_ONEWAY_MD5:
                    // 32 lowercase hex digits of the UTF-8 value, as produced by Md5Hex.
                    return Md5Hex(c.Body);
                case EncryptType.CRYPT_TWOWAY_3DES:
                    using (MD5 md5 = MD5.Create())
                    using (TripleDES des = TripleDES.Create())
                    {
                        // The key is the 16-byte MD5 of the password, so TripleDES runs with two
                        // keys (K1, K2, K1). A null Password hashes the empty string.
                        des.Key = md5.ComputeHash(Encoding.UTF8.GetBytes(Password ?? string.Empty));
                        // ECB uses no IV. PKCS7 pads the UTF-8 value to 8-byte blocks: 5 bytes
                        // become one block and 8 bytes become two.
                        des.Mode = CipherMode.ECB;
                        des.Padding = PaddingMode.PKCS7;
                        byte[] plain = Encoding.UTF8.GetBytes(c.Body);
                        using (ICryptoTransform t = des.CreateEncryptor())
                        {
                            // Base64 of the cipher text; for example, 16 bytes give 24 characters.
                            return Convert.ToBase64String(t.TransformFinalBlock(plain, 0, plain.Length));
                        }
                    }
                default:
                    return c.Body;
            }
        }
        #endregion
    }
}
