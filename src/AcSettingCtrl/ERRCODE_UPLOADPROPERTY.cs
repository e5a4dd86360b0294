namespace Lorvolin.Bus.AdminConsole.AcSettingCtrl
{
    /// <summary>
    /// 設定ファイル送信(UploadProperty)のエラーコード(上位16ビット)とステップ(下位16ビット)
    /// </summary>
    public static class ERRCODE_UPLOADPROPERTY
    {
        /// <summary>初期設定ファイルが無い・解析できない</summary>
        public const int CODE_NODEVICE_ALL = 5011;
        /// <summary>初期設定ファイルの形式不一致</summary>
        public const int CODE_INITIALIZE_FORMAT_MISMATCH = 5012;
        /// <summary>機種番号不一致</summary>
        public const int CODE_MODELNO_MISMATCH = 5013;
        /// <summary>カメラのバージョンが低い</summary>
        public const int CODE_NG_CAM_VERLOW = 5014;
        /// <summary>システムエラー(例外)</summary>
        public const int CODE_NG_SYSTEM = 5015;
        /// <summary>ステップ: 初期設定ファイルの照合</summary>
        public const int STEP_MATCHINGINITFILE = 1;
        /// <summary>ステップ: 切断</summary>
        public const int STEP_DISCONNECT = 2;
    }
}
