namespace Lorvolin.Bus.AdminConsole.AcForms
{
    /// <summary>
    /// レコーダ設定ファイル取得の定数
    /// </summary>
    public static class Define
    {
        /// <summary>正常終了 (5000 &lt;&lt; 16 | 5000)</summary>
        public const int RET_SUCCESS = 5000 << 16 | 5000;
        /// <summary>真</summary>
        public const bool COM_TRUE = true;
        /// <summary>設定ファイル名(フェールオーバ未稼働): 機種名_IPアドレス_vバージョン.nsb</summary>
        public const string DOWNLOAD_CONFIG_TXT = "{0:s}_{1:s}_v{2:s}.nsb";
        /// <summary>設定ファイル名(標準フォーマット): 機種名_IPアドレス_vバージョン.bin</summary>
        public const string DOWNLOAD_CONFIG_BIN = "{0:s}_{1:s}_v{2:s}.bin";
        /// <summary>録画グループファイル名: 機種名_IPアドレス_vバージョン.grp</summary>
        public const string DOWNLOAD_CONFIG_PROPERTY = "{0:s}_{1:s}_v{2:s}.grp";
        /// <summary>可読テキストの保存フォルダ名</summary>
        public const string VIEWING_FOLDER = "ViewingData";
    }
}
