/*
 * Static helpers that turn camera response text into values. They format addresses and sizes as
 * hex, pull the value that follows a key within a slice of text, split a comma list from a "key="
 * line, and read the value out of a script assignment line.
 */
using System;
using System.Collections;

namespace Lorvolin.Bus.AdminConsole.AcDocument
{
    /// <summary>
    /// カメラ応答の文字列解析の共通処理
    /// </summary>
    public static class SaCamStdafx2
    {
        /// <summary>
        /// アドレスを4桁の16進文字列にする (例 0x2058 → "2058")
        /// </summary>
        public static string __hex_box(short value)
        {
            // X4 on a negative short prints its two's-complement bits, so -1 gives "FFFF".
            return value.ToString("X4");
        }

        /// <summary>
        /// サイズを2桁の16進文字列にする (例 17 → "11")
        /// </summary>
        public static string __hex_box(sbyte value)
        {
            // Likewise an sbyte of -1 gives "FF"; sizes above 127 cannot be passed in.
            return value.ToString("X2");
        }

        /// <summary>
        /// ss の [start, end) の範囲で key を探し、その直後から行末までを前後の空白を除いて返す
        /// (例 "Content-length: 120\r\n" と "Content-length:" → "120")
        /// </summary>
        /// <returns>key が範囲内に無ければ null</returns>
        public static string get_Item_ss2(string ss, string key, int start, int end)
        {
            // Clamping end keeps IndexOf in range when the limit runs past the text; an empty or
            // inverted range returns null before any search.
            end = Math.Min(end, ss.Length);
            if (start < 0 || start >= end)
            {
                return null;
            }
            int pos = ss.IndexOf(key, start, end - start, StringComparison.Ordinal);
            if (0 > pos)
            {
                return null;
            }
            pos += key.Length;
            // Only the text up to the first CR or LF after the key is taken; with no line break
            // inside the range, the value runs to end.
            int lineEnd = ss.IndexOfAny(new char[] { '\r', '\n' }, pos, end - pos);
            if (0 > lineEnd)
            {
                lineEnd = end;
            }
            return ss.Substring(pos, lineEnd - pos).Trim();
        }

        /// <summary>
        /// "key=a,b,c" の行の値をカンマで分けて返す (空の要素も残す)
        /// </summary>
        /// <returns>key の行が無ければ null</returns>
        public static ArrayList get_ItemList(string ss, string key)
        {
            if (string.IsNullOrEmpty(ss))
            {
                return null;
            }
            // Splitting on LF and trimming CR handles both LF and CRLF text, and the first
            // matching line wins.
            foreach (string line in ss.Split('\n'))
            {
                string text = line.TrimEnd('\r');
                if (text.StartsWith(key + "=", StringComparison.Ordinal))
                {
                    // Split keeps empty entries, so "key=a,,b" gives three items with an empty
                    // middle one, and "key=" gives one empty item.
                    return new ArrayList(text.Substring(key.Length + 1).Split(','));
                }
            }
            return null;
        }

        /// <summary>
        /// HTMLのスクリプト行 "var name = value;" から value を取り出す (引用符は除く)
        /// </summary>
        /// <returns>name が無ければ空文字</returns>
        public static string ParseHTMLByValue(string line, string name)
        {
            // The first occurrence of name anywhere in the line is used, even when it is part of a
            // longer word.
            int pos = line.IndexOf(name, StringComparison.Ordinal);
            if (0 > pos)
            {
                return string.Empty;
            }
            // Example: for "var name = 'x';" and "name", this leaves "'x';", the cut at ';' leaves
            // "'x'", and the final trims give x.
            string value = line.Substring(pos + name.Length).TrimStart(' ', '\t', '=');
            int endPos = value.IndexOf(';');
            if (0 <= endPos)
            {
                value = value.Substring(0, endPos);
            }
            return value.Trim().Trim('"', '\'');
        }
    }
}
