namespace Lorvolin.Bus.AdminConsole.AcFileIO
{
    /// <summary>
    /// サーバの応答コード
    /// </summary>
    public enum ServerErrCode
    {
        /// <summary>FTP: ファイル・フォルダがない(ログ取得では読み飛ばす)</summary>
        FtpIgnore = 550,
    }
}
