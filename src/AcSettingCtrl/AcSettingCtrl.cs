/*
 * Sends a sequence of setting CGIs to one device over a supplied ProtocolHttp connection. It
 * concatenates each URI with its response text and reduces all failures to one result code. The
 * table overload turns CGIText entries into "name?param" strings and hands them to the list
 * overload. The list overload records failed indices in m_SendErrorCGI, and GetSendErrorCGI copies
 * that list for the most recent run only. Timeouts and HTTP error responses are recorded while
 * sending continues; any other failure stops the loop.
 */
using System.Collections.Generic;
using System.Text;
using System.Threading;
using Lorvolin.Bus.AdminConsole.AcProtocol;
using Lorvolin.Bus.AdminConsole.AcRecCamCtrl;

namespace Lorvolin.Bus.AdminConsole.AcSettingCtrl
{
    /// <summary>
    /// 設定CGIの一括送信。結果コードはクラス 25000(成功) / 25001(失敗) と詳細
    /// </summary>
    public class AcSettingCtrl
    {
        /// <summary>成功</summary>
        private const int CODE_OK = (25000 << 16) | 25000;
        /// <summary>失敗クラス</summary>
        private const int CLASS_NG = 25001;
        /// <summary>詳細: 通信できなかった</summary>
        private const int DETAIL_CONNECT = 25003;
        /// <summary>詳細: HTTPエラー応答があった (認証変更後の401など、送信は続ける)</summary>
        private const int DETAIL_HTTP_ERROR = 25004;
        /// <summary>詳細: 応答が無かった (設定反映の再起動中など、送信は続ける)</summary>
        private const int DETAIL_TIMEOUT = 25011;
        /// <summary>POSTのContent-Type</summary>
        private const string FORM_CONTENT_TYPE = "application/x-www-form-urlencoded";

        /// <summary>
        /// Holds indices into the list given to the last ExecCGIs call. It is cleared at the start
        /// of every run, so it does not accumulate across runs.
        /// </summary>
        private readonly List<int> m_SendErrorCGI = new List<int>();

        /// <summary>
        /// 送信テーブルのCGIを順に送信する。失敗したCGIのインデックスは GetSendErrorCGI で取れる
        /// </summary>
        /// <param name="httpMethodsType">HTTPメソッド (DevSettingData.HTTP_METHODS_OPTION)</param>
        /// <param name="http">送信に使う接続</param>
        /// <param name="cgiTable">送信するCGI</param>
        /// <param name="bHttps">HTTPSで送信する</param>
        /// <returns>結果コード</returns>
        public int ExecCGIs(int httpMethodsType, ProtocolHttp http, List<CGIText> cgiTable, bool bHttps)
        {
            List<string> uris = new List<string>();
            foreach (CGIText cgi in cgiTable)
            {
                // An entry with no parameter gets no '?', and the list overload then always sends
                // it as GET.
                uris.Add(string.IsNullOrEmpty(cgi.CGIParm) ? cgi.CGIName : cgi.CGIName + "?" + cgi.CGIParm);
            }
            string response = string.Empty;
            // No delays are passed, and the concatenated response is discarded. Only the result
            // code and the error indices are kept.
            return ExecCGIs(httpMethodsType, http, uris, null, ref response, bHttps);
        }

        /// <summary>
        /// CGIリストを順に送信し、応答を連結して返す
        /// </summary>
        /// <param name="httpMethodsType">HTTPメソッド (DevSettingData.HTTP_METHODS_OPTION)</param>
        /// <param name="http">送信に使う接続</param>
        /// <param name="cgiList">送信するCGI ("/cgi-bin/xxx?a=b")</param>
        /// <param name="delayTime">各CGIの送信前の待ち時間(ミリ秒)。足りない分は0</param>
        /// <param name="response">CGIごとの "CGI", "応答" を改行区切りで連結したもの</param>
        /// <param name="bHttps">HTTPSで送信する</param>
        /// <returns>結果コード。最初の重い失敗(接続不可)で止める</returns>
        public int ExecCGIs(int httpMethodsType, ProtocolHttp http, List<string> cgiList, List<int> delayTime, ref string response, bool bHttps)
        {
            // Each failure overwrites this value. After several timeouts or HTTP errors, the code
            // reflects the last one, not the first.
            int result = CODE_OK;
            StringBuilder responses = new StringBuilder();
            m_SendErrorCGI.Clear();
            for (int i = 0; i < cgiList.Count; i++)
            {
                // delayTime may be null or shorter than cgiList; missing or non-positive entries
                // mean no wait. Example: delays {500} with three CGIs waits 500 ms only before the
                // first.
                if (null != delayTime && i < delayTime.Count && 0 < delayTime[i])
                {
                    Thread.Sleep(delayTime[i]);
                }
                string uri = cgiList[i];
                int status = 0;
                string text = string.Empty;
                int ret;
                int pos = uri.IndexOf('?');
                // A URI without '?' is sent as GET whatever the method type, because there is no
                // body to split off.
                if ((int)DevSettingData.HTTP_METHODS_OPTION.GET == httpMethodsType || 0 > pos)
                {
                    ret = http.HttpGet(uri, out status, out text, bHttps);
                }
                else if ((int)DevSettingData.HTTP_METHODS_OPTION.PUT == httpMethodsType)
                {
                    // The part before the first '?' becomes the path and the rest becomes a form
                    // body. Example: "/cgi-bin/a?x=1" goes to "/cgi-bin/a" with body "x=1".
                    ret = http.HttpPut(uri.Substring(0, pos), FORM_CONTENT_TYPE, uri.Substring(pos + 1), ref status, ref text, bHttps);
                }
                else
                {
                    // Any method type other than GET or PUT, including unknown values, is sent as
                    // POST.
                    ret = http.HttpPost(uri.Substring(0, pos), FORM_CONTENT_TYPE, uri.Substring(pos + 1), ref status, ref text, bHttps);
                }
                // The URI and its text are appended even when the request failed, giving one pair
                // per attempted CGI.
                responses.AppendLine(uri);
                responses.AppendLine(text);
                if (http.IsSuccess(ret))
                {
                    continue;
                }
                m_SendErrorCGI.Add(i);
                // Timeouts are marked but the loop goes on to the next CGI.
                if (ProtocolCommon.oo2_Timeout == ret || ProtocolCommon.oo14_DataRecvTimeout == ret)
                {
                    result = DeviceCtrl.MakeDllRetCode(CLASS_NG, DETAIL_TIMEOUT);
                }
                else if (100 <= (ret & 0xFFFF))
                {
                    // A low word of 100 or more is treated as an HTTP status such as 401. This is
                    // also recorded without stopping; lower values fall through to the connection
                    // case.
                    result = DeviceCtrl.MakeDllRetCode(CLASS_NG, DETAIL_HTTP_ERROR);
                }
                else
                {
                    result = DeviceCtrl.MakeDllRetCode(CLASS_NG, DETAIL_CONNECT);
                    // Any other failure ends the run. Later CGIs are not sent and appear neither
                    // in the response nor in the error indices.
                    break;
                }
            }
            response = responses.ToString();
            return result;
        }

        /// <summary>
        /// 直前の ExecCGIs で失敗したCGIのインデックスを返す
        /// </summary>
        public void GetSendErrorCGI(ref List<int> errorList)
        {
            // A copy is handed out, so the caller's list does not change when the next run clears
            // the field.
            errorList = new List<int>(m_SendErrorCGI);
        }
    }
}
