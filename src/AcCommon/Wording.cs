/*
 * Maps fixed word numbers to display strings through one static dictionary shared by every
 * instance. A lookup falls back to an empty string when the number is not registered. The entries
 * are added with Add, so a repeated number would throw when the type is first used.
 */
using System.Collections.Generic;

namespace Lorvolin.Bus.AdminConsole.AcCommon
{
    /// <summary>
    /// 文言テーブル。文言番号から表示文字列を返す。
    /// </summary>
    public class Wording
    {
        /// <summary>文言番号と文字列</summary>
        private static readonly Dictionary<int, string> s_words = new Dictionary<int, string>
        {
            { MsgLogFilter.Common.HttpsRequestOutSegAborted, "The request was aborted: The request was canceled." },
            { 13130062, "CA signed" },
            { 13130063, "Self-signed" },
            { 13130064, "None" },
            { 13600014, "Not installed" },
        };

        /// <summary>
        /// 文言を取得する。未登録の番号は空文字列。
        /// </summary>
        public string GetWord(int wordNo)
        {
            string word;
            // TryGetValue does a single lookup, so an unknown number never throws and yields an
            // empty string rather than null.
            return s_words.TryGetValue(wordNo, out word) ? word : string.Empty;
        }
    }
}
