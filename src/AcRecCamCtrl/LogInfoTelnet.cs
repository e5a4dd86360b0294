/*
 * Describes a Telnet log collection job. LogInfoTelnet passes the Telnet URI scheme and an output
 * file name to its DeviceLogInfo base, and keeps the character set, an output folder and an
 * ordered array of TelnetUnixCommandInformation items. Each item pairs a UNIX command with the
 * milliseconds to wait after running it and an optional check delegate that maps the command's
 * text output to an int. Consumers read the commands back through GetCommand and the folder and
 * charset through read-only properties. Nothing here sends commands or opens a connection.
 */
using Lorvolin.Bus.AdminConsole.AcProtocol;

namespace Lorvolin.Bus.AdminConsole.AcRecCamCtrl
{
    /// <summary>
    /// All state is fixed at construction. Command and ExecuteAfterWaitTime have only getters, and
    /// the check delegate is kept in a private field.
    /// </summary>
    internal class TelnetUnixCommandInformation
    {

        /// <summary>
        /// UNIXコマンド
        /// </summary>
        private string _unixCommand;


        /// <summary>
        /// UNIXコマンド実行後の待機時間(ミリ秒)
        /// </summary>
        private int _ExecuteAfterWaitTime;


        /// <summary>
        /// UNIXコマンドの実行結果のチェック処理へのデリゲート
        /// </summary>
        private DelegateCheckResult _checkResultFunc;
        /// <summary>
        /// チェック処理の結果クラスへのデリゲート
        /// </summary>
        /// <returns>runParam</returns>
        public delegate int DelegateCheckResult(string commandResult);

        /// <summary>
        /// GET UNIXコマンド
        /// </summary>
        public string Command
        {
            get { return _unixCommand; }
        }

        /// <summary>
        /// UNIXコマンド実行後の待機時間(ミリ秒)
        /// </summary>
        public int ExecuteAfterWaitTime
        {
            // Not validated, so 0 or negative wait values are stored exactly as given.
            get { return _ExecuteAfterWaitTime; }
        }


        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="uniCommand">UNIXコマンド</param>
        /// <param name="executeAfterWaitTime">UNIXコマンド実行後の待機時間(ミリ秒)</param>
        /// <param name="checkResult">UNIXコマンドの実行結果のチェック処理</param>
        public TelnetUnixCommandInformation(string uniCommand, int executeAfterWaitTime, DelegateCheckResult checkResult)
        {
            _unixCommand = uniCommand;
            _ExecuteAfterWaitTime = executeAfterWaitTime;
            _checkResultFunc = checkResult;
        }


        /// <summary>
        /// コンストラクタ
        /// 実行結果のチェック処理がない
        /// </summary>
        /// <param name="uniCommand">UNIXコマンド</param>
        /// <param name="executeAfterWaitTime">UNIXコマンド実行後の待機時間(ミリ秒)</param>
        public TelnetUnixCommandInformation(string uniCommand, int executeAfterWaitTime)
        {
            // Behaves like the three-argument constructor called with a null check callback.
            _unixCommand = uniCommand;
            _ExecuteAfterWaitTime = executeAfterWaitTime;
            _checkResultFunc = null;
        }

        /// <summary>
        /// Command is empty, the wait keeps its int default of 0, and no callback is set.
        /// </summary>
        public TelnetUnixCommandInformation()
        {
            _unixCommand = string.Empty;
            _checkResultFunc = null;
        }

    }

    /// <summary>
    /// Telnet機器ログ情報
    /// </summary>
    internal class LogInfoTelnet : DeviceLogInfo
    {
        #region 列挙体
        /// <summary>
        /// Telnetオプション
        /// </summary>
        public enum OptionTypes
        {
            CharacterCode,  // 文字コード
            TerminalType    // 端末種別
        }

        /// <summary>
        /// 端末種別
        /// </summary>
        public enum TerminalTypes
        {
            VT100       // VT100
        }
        #endregion 列挙体

        #region メンバー変数
        /// <summary>
        /// 文字コードの種別
        /// </summary>
        private Lorvolin.Bus.AdminConsole.AcProtocol.ProtocolTelnet.OptionCharset _characterType;

        /// <summary>
        /// Unixコマンド
        /// </summary>
        private TelnetUnixCommandInformation[] _unixCommandInformationArry;


        /// <summary>
        /// 出力フォルダー
        /// </summary>
        private string _saveFolderName;
        #endregion メンバー変数

        #region プロパティ
        /// <summary>
        /// 出力フォルダー（GET用）
        /// </summary>
        public string SaveFolderName
        {
            get { return _saveFolderName; }
        }

        /// <summary>
        /// 文字コードに対するアクセサ
        /// </summary>
        public Lorvolin.Bus.AdminConsole.AcProtocol.ProtocolTelnet.OptionCharset Charset
        {
            // Read-only after construction; each constructor fixes the charset from its ct
            // argument.
            get { return _characterType; }
        }
        #endregion プロパティ

        #region メソッド
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="ct">文字コードの種別</param>
        /// <param name="unixCommandInfos">Unixコマンド</param>
        /// <param name="fileName">出力ファイル名</param>
        /// <param name="folderName">出力フォルダ名</param>
        public LogInfoTelnet(ProtocolTelnet.OptionCharset ct, TelnetUnixCommandInformation[] unixCommandInfos, string folderName, string fileName)
        : base(DeviceCtrl.UriSchemes.Telnet, fileName)
        {
            // folderName comes before fileName in the parameter list. Both are strings, so passing
            // them in the other order compiles and silently swaps folder and file.
            _characterType = ct;
            _unixCommandInformationArry = unixCommandInfos;
            _saveFolderName = folderName;
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="ct">文字コードの種別</param>
        /// <param name="unixCommandInfos">Unixコマンド</param>
        /// <param name="fileName">出力ファイル名</param>
        public LogInfoTelnet(ProtocolTelnet.OptionCharset ct, TelnetUnixCommandInformation[] unixCommandInfos, string fileName)
            : base(DeviceCtrl.UriSchemes.Telnet, fileName)
        {
            _characterType = ct;
            _unixCommandInformationArry = unixCommandInfos;
            // Without a folder argument, SaveFolderName reads as an empty string.
            _saveFolderName = string.Empty;
        }

        /// <summary>
        /// Forwards string.Empty to the base as the file name instead of a caller-supplied one.
        /// </summary>
        public LogInfoTelnet(ProtocolTelnet.OptionCharset ct, TelnetUnixCommandInformation[] unixCommandInfos)
            : base(DeviceCtrl.UriSchemes.Telnet, string.Empty)
        {
            _characterType = ct;
            _unixCommandInformationArry = unixCommandInfos;
        }



        /// <summary>
        /// コマンドの取得
        /// </summary>
        /// <returns></returns>
        public TelnetUnixCommandInformation[] GetCommand()
        {
            // Returns the array held since construction, not a copy, so any change a caller makes
            // to its elements is seen by every later caller.
            return _unixCommandInformationArry;
        }
        #endregion メソッド
    }
}
