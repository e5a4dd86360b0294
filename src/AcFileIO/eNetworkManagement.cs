namespace Lorvolin.Bus.AdminConsole.AcFileIO
{
    /// <summary>
    /// カメラ一括設定の結果。RES_/ERR_/ERROR_ で始まる値は結果コード(クラス &lt;&lt; 16 | 詳細)、
    /// ERROR_ERR_NO_AUTH / ERROR_ERR_DEVICE_NOT_MACHED_ERR / RES_ERR_MODEL_BB_CAMERA は詳細(下位16ビット)
    /// </summary>
    public enum eNetworkManagement
    {
        /// <summary>設定送信成功</summary>
        RES_OK_CGI_SEND = 5000 << 16 | 5000,
        /// <summary>レコーダには送信しない(警告)</summary>
        RES_WRN_OSD_STAMP_INSET_PRE_STATION = 5000 << 16 | 5101,
        /// <summary>送信前の確認で中止</summary>
        RES_ERR_FTP_CHECK = 5001 << 16 | 5102,
        /// <summary>送信後の設定値に差分あり</summary>
        RES_ERR_SETDATA_DIFF = 5001 << 16 | 5103,
        /// <summary>機種番号が不正</summary>
        ERR_CGI_MODEL_NO = 5001 << 16 | 5104,
        /// <summary>処理を中止した</summary>
        ERROR_ERR_ABORT_THIS_THREAD = 5001 << 16 | 5105,
        /// <summary>例外発生</summary>
        ERROR_EXCPTION = 5001 << 16 | 5002,
        /// <summary>認証エラー(詳細)</summary>
        ERROR_ERR_NO_AUTH = 3026,
        /// <summary>接続先の機器が異なる(詳細)</summary>
        ERROR_ERR_DEVICE_NOT_MACHED_ERR = 5007,
        /// <summary>旧BBカメラは対象外(詳細)</summary>
        RES_ERR_MODEL_BB_CAMERA = 3015,
    }
}
