/*
 * Appends timestamped, tab-separated lines to one log file, with the level name as the first
 * field. The three public writers only build the text, and all of them pass it to the private
 * WriteLine. WriteLine skips output when no path is set and serializes the appends.
 */
using System;
using System.IO;

namespace Lorvolin.Bus.AdminConsole.AcCommon
{
    /// <summary>
    /// アプリケーションログ。1 件を 1 行としてログファイルに追記する。
    /// ファイル名が未設定(null)の場合は出力しない。
    /// </summary>
    public class AppLogCtrl
    {
        /// <summary>
        /// ログレベル
        /// </summary>
        public enum LogLevel
        {
            ALL,
            Debug,
            Info,
            Event,
            MIDDLE,
            Level_2,
            Warning,
            Error,
        }

        /// <summary>出力先ファイル</summary>
        private readonly string m_filePath;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="filePath">ログファイルのパス(null で出力しない)</param>
        public AppLogCtrl(string filePath)
        {
            m_filePath = filePath;
        }

        /// <summary>
        /// 項目形式のログ出力(機種名、IP アドレス、処理名、メソッド名、種別、詳細 ...)
        /// </summary>
        public void Write(LogLevel level, params string[] items)
        {
            // Example: Write(LogLevel.Error, "A", "B") passes "Error\tA\tB" on to WriteLine; with
            // no items the text ends in a tab, because string.Join returns an empty string.
            WriteLine(level.ToString() + "\t" + string.Join("\t", items));
        }

        /// <summary>
        /// 旧形式のログ出力
        /// </summary>
        public void WriteOld(string message)
        {
            WriteLine(LogLevel.Info.ToString() + "\t" + message);
        }

        /// <summary>
        /// 旧形式のデバッグログ出力
        /// </summary>
        public void WriteOldDebug(string message)
        {
            WriteLine(LogLevel.Debug.ToString() + "\t" + message);
        }

        /// <summary>
        /// 日時を付けて 1 行追記する。複数スレッドから呼ばれるため排他する。
        /// </summary>
        private void WriteLine(string text)
        {
            // A null or empty path turns every writer into a no-op; the default AppLog in
            // SharedInstance is built with a null path, so it writes nothing.
            if (string.IsNullOrEmpty(m_filePath))
            {
                return;
            }
            lock (this)
            {
                // Each call opens, appends to and closes the file under the instance lock, so
                // lines from different threads follow one another whole; the time is local with
                // milliseconds, and exceptions from the write reach the caller.
                File.AppendAllText(m_filePath, DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss.fff") + "\t" + text + Environment.NewLine);
            }
        }
    }
}
