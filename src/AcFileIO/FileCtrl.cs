/*
 * Writes bytes or UTF-8 text to a path, creating the folder first, and packs the outcome into a
 * code built by DeviceCtrl.MakeDllRetCode. The static helpers pass code checks on to DeviceCtrl
 * and delete a file only when it exists.
 */
using System.IO;
using System.Text;
using Lorvolin.Bus.AdminConsole.AcRecCamCtrl;

namespace Lorvolin.Bus.AdminConsole.AcFileIO
{
    /// <summary>
    /// ファイル保存・削除。戻り値はクラス上位16ビット、詳細下位16ビット(成功 5000/5000、失敗 5006/5002)
    /// </summary>
    public class FileCtrl
    {
        /// <summary>書き込み失敗</summary>
        private const int DETAIL_WRITE_ERROR = 5002;

        /// <summary>
        /// データをファイルに保存する。フォルダがなければ作り、同名ファイルは上書きする
        /// </summary>
        public int Save(byte[] data, string filePath)
        {
            try
            {
                string folder = Path.GetDirectoryName(filePath);
                // A bare file name has an empty folder part, so folder creation is skipped and the
                // path is resolved against the current directory.
                if (!string.IsNullOrEmpty(folder))
                {
                    Directory.CreateDirectory(folder);
                }
                File.WriteAllBytes(filePath, data);
                return DeviceCtrl.MakeDllRetCode(5000, 5000);
            }
            catch (System.Exception)
            {
                // Any exception, including one from a null path or null data, is returned as class
                // 5006 with detail 5002 instead of being thrown.
                return DeviceCtrl.MakeDllRetCode(5006, DETAIL_WRITE_ERROR);
            }
        }

        /// <summary>
        /// 文字列を UTF-8 でファイルに保存する
        /// </summary>
        public int Save(string text, string filePath)
        {
            // The text overload only encodes to UTF-8 bytes, with no byte order mark, and reuses
            // the byte overload for folder creation and the result code.
            return Save(Encoding.UTF8.GetBytes(text), filePath);
        }

        /// <summary>
        /// 戻り値が成功か
        /// </summary>
        public static bool IsSuccess(int nRetCode)
        {
            return DeviceCtrl.IsSuccess(nRetCode);
        }

        /// <summary>
        /// 戻り値の詳細(下位16ビット)
        /// </summary>
        public static int GetDllErrDetail(int nRetCode)
        {
            return DeviceCtrl.GetDllErrDetail(nRetCode);
        }

        /// <summary>
        /// ファイルがあれば削除する
        /// </summary>
        public static void RemoveFile(string filePath)
        {
            // Checking first skips missing files; File.Delete can still throw, for example when
            // the file is in use, and that exception reaches the caller.
            if (File.Exists(filePath))
            {
                File.Delete(filePath);
            }
        }
    }
}
