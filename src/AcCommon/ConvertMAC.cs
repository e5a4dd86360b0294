/*
 * Converts MAC addresses between text and six-byte arrays; parsing returns null for anything it
 * cannot read, and formatting turns a null array into an empty string.
 */
using System;
using System.Globalization;

namespace Lorvolin.Bus.AdminConsole.AcCommon
{
    /// <summary>
    /// MAC アドレスの形式変換
    /// </summary>
    public static class ConvertMAC
    {
        /// <summary>
        /// MAC アドレス文字列(区切り ':' '-' '.' 有無を問わない 16 進 12 桁)をバイト列にする。
        /// 解釈できない文字列は null。
        /// </summary>
        public static byte[] ToByteArry(string mac)
        {
            if (mac == null)
            {
                return null;
            }
            // Separators are removed wherever they occur, so a mixed form such as
            // "00-1A:2B3C.4D5E" becomes "001A2B3C4D5E" and passes the length check.
            string hex = mac.Replace(":", "").Replace("-", "").Replace(".", "").Trim();
            if (hex.Length != 12)
            {
                return null;
            }
            byte[] bytes = new byte[6];
            for (int i = 0; i < 6; i++)
            {
                // Any pair that is not hex returns null at once rather than a partly filled array.
                if (!byte.TryParse(hex.Substring(i * 2, 2), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out bytes[i]))
                {
                    return null;
                }
            }
            return bytes;
        }

        /// <summary>
        /// バイト列を区切り文字付きの MAC アドレス文字列(大文字 16 進)にする。null は空文字列。
        /// </summary>
        public static string ToString(byte[] mac, string separator = ":")
        {
            if (mac == null)
            {
                return string.Empty;
            }
            // BitConverter gives uppercase pairs joined by '-', which are then replaced by the
            // separator; an empty array gives an empty string.
            return BitConverter.ToString(mac).Replace("-", separator);
        }
    }
}
