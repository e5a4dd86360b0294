/*
 * Reads .tgz log archives with its own tar reader. ReadTar walks the gzip stream from
 * GZipFileControl as 512-byte tar headers and data blocks and hands each entry to a visitor, which
 * stops the walk by returning true. DecompressTgz uses it to write folders and regular files under
 * the extract folder, and SearchFileInTgz to find the first entry named boothist and its
 * modification time. Both catch every exception, log it through SharedInstance.AppLog when that is
 * set, and return false. GetProductDate stands apart and reads a year and month from the start of
 * a serial number.
 */
using System;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using Lorvolin.Bus.AdminConsole.AcCommon;
using Lorvolin.Bus.AdminConsole.AcFileIO;

namespace Lorvolin.Bus.AdminConsole.AcForms
{
    /// <summary>
    /// 画面共通処理 (ログアーカイブ .tgz = gzip + tar の展開と検索、製品情報)
    /// </summary>
    public static class CommonControl
    {
        /// <summary>
        /// 起動履歴ファイル名
        /// </summary>
        private const string FILENAME_BOOT_HISTORY = "boothist";

        /// <summary>
        /// .tgz を GetExtractPath のフォルダに展開する (通常ファイルとフォルダのみ)
        /// </summary>
        /// <param name="tgzPath">.tgz ファイルのパス</param>
        /// <param name="isOwnFolder">true: アーカイブ名のフォルダに展開、false: アーカイブと同じフォルダに展開</param>
        /// <returns>展開できたら true</returns>
        public static bool DecompressTgz(string tgzPath, bool isOwnFolder)
        {
            try
            {
                // The trailing separator makes the prefix check below reject sibling folders, such
                // as C:\logs\ab when extracting to C:\logs\a.
                string extractPath = Path.GetFullPath(GetExtractPath(tgzPath, isOwnFolder)) + Path.DirectorySeparatorChar;
                ReadTar(tgzPath, (name, type, modified, data) =>
                {
                    // GetFullPath folds '..' segments, so an entry named ../x resolves outside
                    // extractPath and is skipped.
                    string target = Path.GetFullPath(Path.Combine(extractPath, name));
                    // 展開先の外を指すエントリは展開しない
                    if (!target.StartsWith(extractPath))
                    {
                        return false;
                    }
                    // Tar type '5' is a folder, '0' and NUL are regular files; links and any other
                    // types are passed over.
                    if ('5' == type)
                    {
                        Directory.CreateDirectory(target);
                    }
                    else if ('0' == type || '\0' == type)
                    {
                        Directory.CreateDirectory(Path.GetDirectoryName(target));
                        File.WriteAllBytes(target, data);
                    }
                    // Returning false keeps the walk going, so every entry is visited.
                    return false;
                });
                // True is returned even when some entries were skipped.
                return true;
            }
            catch (Exception ex)
            {
                WriteLog(ex);
                return false;
            }
        }

        /// <summary>
        /// DecompressTgz の展開先フォルダ
        /// </summary>
        /// <param name="tgzPath">.tgz ファイルのパス</param>
        /// <param name="isOwnFolder">true: アーカイブ名(拡張子なし)のフォルダ、false: アーカイブと同じフォルダ</param>
        public static string GetExtractPath(string tgzPath, bool isOwnFolder)
        {
            string folder = Path.GetDirectoryName(tgzPath);
            // C:\logs\a.tgz gives C:\logs\a with isOwnFolder true, or C:\logs with false.
            return isOwnFolder ? Path.Combine(folder, Path.GetFileNameWithoutExtension(tgzPath)) : folder;
        }

        /// <summary>
        /// .tgz 内の起動履歴ファイル(boothist)を探し、その更新日時(UTC)を返す
        /// </summary>
        /// <param name="tgzPath">.tgz ファイルのパス</param>
        /// <param name="lastWriteTime">見つかったときの更新日時(UTC)</param>
        /// <returns>見つかったら true</returns>
        public static bool SearchFileInTgz(string tgzPath, ref DateTime lastWriteTime)
        {
            DateTime found = DateTime.MinValue;
            bool isFound = false;
            try
            {
                ReadTar(tgzPath, (name, type, modified, data) =>
                {
                    // Only the last path part is compared, so boothist matches at any depth.
                    if (FILENAME_BOOT_HISTORY == Path.GetFileName(name))
                    {
                        found = modified;
                        isFound = true;
                    }
                    // Returns true once found, which stops ReadTar at the first match.
                    return isFound;
                });
            }
            catch (Exception ex)
            {
                WriteLog(ex);
                return false;
            }
            // lastWriteTime is left as the caller set it when nothing is found.
            if (isFound)
            {
                lastWriteTime = found;
            }
            return isFound;
        }

        /// <summary>
        /// シリアル番号から出荷年月を得る。先頭4桁を YYMM とみなす ("2104A0123" → "2021/04")。
        /// 読めないときは空文字
        /// </summary>
        public static string GetProductDate(string serialNo)
        {
            // Group 2 accepts only months 01 to 12, so "2113A" fails and yields empty; a null
            // serial is read as empty.
            Match match = Regex.Match(serialNo ?? string.Empty, @"^(\d{2})(0[1-9]|1[0-2])");
            // The century is fixed as 20.
            return match.Success ? string.Format("20{0}/{1}", match.Groups[1].Value, match.Groups[2].Value) : string.Empty;
        }

        /// <summary>
        /// tar のエントリを順に渡す (名前, 種別, 更新日時UTC, データ)。visit が true を返すと終える
        /// </summary>
        private static void ReadTar(string tgzPath, Func<string, char, DateTime, byte[], bool> visit)
        {
            GZipFileControl gzipFile = new GZipFileControl(tgzPath);
            try
            {
                byte[] header = new byte[512];
                string longName = null;
                // The walk ends at end of stream or at a header whose first byte is zero, the zero
                // block that closes a tar archive.
                while (ReadFully(gzipFile.Stream, header) && 0 != header[0])
                {
                    // The size is the octal field at offset 124, 12 bytes long.
                    byte[] data = new byte[ParseOctal(header, 124, 12)];
                    ReadFully(gzipFile.Stream, data);
                    // Data is padded to a multiple of 512: 700 bytes leave 700 % 512 = 188, so 324
                    // padding bytes are skipped; an exact multiple skips (512 - 0) % 512 = 0.
                    ReadFully(gzipFile.Stream, new byte[(512 - data.Length % 512) % 512]);
                    char type = (char)header[156];
                    if ('L' == type)
                    {
                        // GNU の長いファイル名は次のエントリの名前
                        longName = GetString(data, 0, data.Length);
                        continue;
                    }
                    string name = longName ?? GetString(header, 0, 100);
                    // For ustar headers a non-empty 155-byte prefix at offset 345 goes before the
                    // 100-byte name; it is not used when a GNU long name was given.
                    if (null == longName && "ustar" == GetString(header, 257, 6) && 0 != header[345])
                    {
                        name = GetString(header, 345, 155) + "/" + name;
                    }
                    // The long name applies to one entry only.
                    longName = null;
                    // The time is octal seconds since the Unix epoch at offset 136, kept as UTC.
                    DateTime modified = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddSeconds(ParseOctal(header, 136, 12));
                    if (visit(name, type, modified, data))
                    {
                        return;
                    }
                }
            }
            finally
            {
                // The gzip stream is closed also when the visitor returns early or throws.
                gzipFile.Close();
            }
        }

        /// <summary>
        /// Stream.Read may return fewer bytes than asked, so it loops until the buffer is full;
        /// false means the stream ended first.
        /// </summary>
        private static bool ReadFully(Stream stream, byte[] buffer)
        {
            int offset = 0;
            while (offset < buffer.Length)
            {
                int read = stream.Read(buffer, offset, buffer.Length - offset);
                if (0 == read)
                {
                    return false;
                }
                offset += read;
            }
            return true;
        }

        private static long ParseOctal(byte[] buffer, int offset, int length)
        {
            string text = GetString(buffer, offset, length).Trim();
            // Fields are padded with NUL or spaces; an empty field counts as 0, and "0000644"
            // reads as 420.
            return (0 == text.Length) ? 0 : Convert.ToInt64(text, 8);
        }

        private static string GetString(byte[] buffer, int offset, int length)
        {
            // Text is cut at the first NUL, since tar fields are NUL-padded.
            return Encoding.UTF8.GetString(buffer, offset, length).Split('\0')[0];
        }

        private static void WriteLog(Exception ex)
        {
            // Logging is skipped while AppLog is null.
            if (null != SharedInstance.AppLog)
            {
                SharedInstance.AppLog.WriteOld(ex.ToString());
            }
        }
    }
}
