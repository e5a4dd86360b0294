namespace Lorvolin.Bus.AdminConsole.AcFileIO
{
    /// <summary>
    /// data_download で取得するデータ種別 (DownloadFile_S2 の nType: 0 設定, 1 ログ, 2 シーン)
    /// </summary>
    public enum DownloadType
    {
        SETUPDATA = 0,
        SYSTEMLOG = 1,
        SCENEFILE = 2,
    }
}
