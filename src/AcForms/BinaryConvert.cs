/*
 * Turns a binary file into a hex dump text. BinaryConvertText clears ResultMessage, runs WriteText
 * on a worker task and waits up to the timeout. WriteText reads the whole file, writes a header,
 * then one line per 16 bytes with offset, hex and printable characters, and saves it under the
 * source name with .txt in the output folder. A timeout or a worker failure is reported through
 * ResultMessage rather than thrown to the caller.
 */
using System;
using System.IO;
using System.Text;
using System.Threading.Tasks;

namespace Lorvolin.Bus.AdminConsole.AcForms
{
    /// <summary>
    /// レコーダの設定バイナリファイルを可読テキスト(16進ダンプ)に変換して閲覧用フォルダに保存する
    /// </summary>
    public class BinaryConvert
    {
        /// <summary>
        /// 変換する情報(機種別のデータ種別番号はこの値以外)
        /// </summary>
        public enum Information
        {
            /// <summary>全情報</summary>
            AllInfo = 0,
        }

        /// <summary>
        /// 変換のタイムアウト(秒)
        /// </summary>
        public enum TimeOutEnum
        {
            ONE_MINUTE = 60,
        }

        /// <summary>
        /// 最後の変換結果(成功なら空、失敗ならその理由)
        /// </summary>
        public string ResultMessage { get; private set; }

        /// <summary>
        /// バイナリデータを可読テキストに変換する。出力は 保存フォルダ\元ファイル名.txt
        /// </summary>
        /// <param name="srcFilePath">設定バイナリファイル</param>
        /// <param name="outputDir">保存フォルダ(無ければ作る)</param>
        /// <param name="dataType">データ種別(Information.AllInfo または機種別のデータ種別番号)</param>
        /// <param name="timeOut">タイムアウト(秒、0以下は無制限)</param>
        public void BinaryConvertText(string srcFilePath, string outputDir, int dataType, int timeOut)
        {
            ResultMessage = string.Empty;
            try
            {
                Task task = Task.Run(() => WriteText(srcFilePath, outputDir, dataType));
                // timeOut is in seconds; 0 or below passes -1, which waits without limit, and 60
                // waits 60000 ms.
                if (!task.Wait(0 < timeOut ? timeOut * 1000 : -1))
                {
                    ResultMessage = "Timeout: " + srcFilePath;
                }
            }
            catch (AggregateException ex)
            {
                // Task.Wait wraps the worker's exception in an AggregateException;
                // GetBaseException gives the innermost one, such as a FileNotFoundException from
                // ReadAllBytes.
                ResultMessage = ex.GetBaseException().Message;
            }
        }

        private static void WriteText(string srcFilePath, string outputDir, int dataType)
        {
            byte[] data = File.ReadAllBytes(srcFilePath);
            StringBuilder text = new StringBuilder();
            text.AppendFormat("File: {0}\r\nDataType: {1}\r\nSize: {2}\r\n", Path.GetFileName(srcFilePath), dataType, data.Length);
            for (int pos = 0; pos < data.Length; pos += 16)
            {
                // The last row may be short: a 20-byte file gives rows at offsets 0 and 16, the
                // second holding 4 bytes.
                int len = Math.Min(16, data.Length - pos);
                // Hex bytes are space-separated and padded to 48 characters (16 × 3) so the text
                // column lines up on a short last row.
                text.AppendFormat("{0:X8}  {1,-48} ", pos, BitConverter.ToString(data, pos, len).Replace('-', ' '));
                for (int i = pos; i < pos + len; i++)
                {
                    // Bytes 0x20 to 0x7E show as themselves, all others as a dot.
                    text.Append(0x20 <= data[i] && data[i] < 0x7F ? (char)data[i] : '.');
                }
                text.Append("\r\n");
            }
            Directory.CreateDirectory(outputDir);
            // The output name drops the source extension, so a.bin and a.dat in one folder both
            // write a.txt.
            File.WriteAllText(Path.Combine(outputDir, Path.GetFileNameWithoutExtension(srcFilePath) + ".txt"), text.ToString(), Encoding.UTF8);
        }
    }
}
