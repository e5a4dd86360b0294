/*
 * Holds process-wide settings and shared objects as public static fields, plus one monitor-based
 * lock. The fields start with defaults, such as a logger with no file, which writes nothing, and
 * millisecond timeouts built from OneSecond, such as 15 * 1000 = 15000 for the Telnet connect
 * timeout. DefaultDllRetCode is (5099 << 16) | 5099 = 334173163, and both its upper and lower 16
 * bits read 5099.
 */
using System.Threading;

namespace Lorvolin.Bus.AdminConsole.AcCommon
{
    /// <summary>
    /// アプリケーション共通の設定とインスタンス。起動処理(Program)が値を設定する。
    /// </summary>
    public static class SharedInstance
    {
        /// <summary>1 秒(ミリ秒)</summary>
        public const int OneSecond = 1000;

        /// <summary>Telnet 接続リトライ回数の既定値</summary>
        public const int DefaultRetryCntTelnetConnect = 3;

        /// <summary>共有ロック用オブジェクト</summary>
        private static readonly object s_lock = new object();

        /// <summary>アプリケーションログ</summary>
        public static AppLogCtrl AppLog = new AppLogCtrl(null);

        /// <summary>文言テーブル</summary>
        public static Wording Wording = new Wording();

        /// <summary>データフォルダ(AdminConsoleConfig.xml とコマンドファイルの置き場所)</summary>
        public static string DataPath = string.Empty;

        /// <summary>アプリケーションデータフォルダ(ユーザデータの保存先)</summary>
        public static string AppDataPath = string.Empty;

        /// <summary>評価版フラグ("1" で評価版形式のログ)</summary>
        public static string EvaluationFlag = "0";

        /// <summary>デバッグログ出力有無</summary>
        public static bool EnableLog = false;

        /// <summary>Telnet ポート番号の既定値</summary>
        public static int DefaultPortNoTelnet = 23;

        /// <summary>Telnet 接続タイムアウト(ミリ秒)</summary>
        public static int DefaultTimeoutTelnetConnValues = 15 * OneSecond;

        /// <summary>Telnet 接続リトライ間隔(ミリ秒)</summary>
        public static int DefaultRetryIntervalTelnetConnect = 3 * OneSecond;

        /// <summary>HTTP GET リトライ回数</summary>
        public static int DefaultRetryCntHttpGet = 3;

        /// <summary>HTTP GET リトライ間隔(ミリ秒)</summary>
        public static int DefaultRetryIntervalHttpGet = OneSecond;

        /// <summary>MNO 機器の管理者ユーザ名</summary>
        public static string DefaultAdminUserNameMNO = "admin";

        /// <summary>MNO 機器の管理者パスワード</summary>
        public static string DefaultAdminPasswordMNO = "admin";

        /// <summary>最小ポーリング間隔(ミリ秒)</summary>
        public static int DefaultPollingInterval = 500;

        /// <summary>DLL 戻り値の初期値(未設定の異常)</summary>
        public static int DefaultDllRetCode = (5099 << 16) | 5099;

        /// <summary>
        /// 共有ロック。true で取得、false で解放する。
        /// </summary>
        public static void Lock(bool bLock)
        {
            // Calls must come in pairs on the same thread. Monitor is reentrant, so each
            // Lock(true) needs its own Lock(false), and Lock(false) from a thread that does not
            // hold the lock throws SynchronizationLockException.
            if (bLock)
            {
                Monitor.Enter(s_lock);
            }
            else
            {
                // Monitor.Exit lowers the owning thread's count and frees the lock only when that
                // count reaches zero.
                Monitor.Exit(s_lock);
            }
        }
    }
}
