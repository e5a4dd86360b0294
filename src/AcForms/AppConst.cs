namespace Lorvolin.Bus.AdminConsole.AcForms
{
    /// <summary>
    /// 画面共通の定数。結果・進捗コードは 上位16ビット クラス / 下位16ビット 詳細。
    /// 進捗コードはクラス 200 (成功扱い)、拡張モジュール(IoT)設定のエラーはクラス 28035
    /// </summary>
    public static class AppConst
    {
        /// <summary>結果コードから詳細(HTTPステータス)を取り出すマスク</summary>
        public const int FILTER_VALUE = 0xFFFF;
        /// <summary>Web応答待ち時間(ミリ秒)</summary>
        public const int TM_WEBRESPONCE = 60000;
        /// <summary>正常終了 (IoT設定ジョブは開始時にこの値を Result に入れて起動する)</summary>
        public const int RESULT_NORMAL_END = 200 << 16;
        /// <summary>キャンセルされた</summary>
        public const int RESULT_ERROR_CANCELED = (18001 << 16) | 5060;
        /// <summary>対象外の機種</summary>
        public const int RESULT_ERROR_NOT_EXIST_MODEL = (28035 << 16) | 3015;
        /// <summary>MPRIDが一致しない</summary>
        public const int RESULT_ERROR_MPRID_MMISMATCH = (28035 << 16) | 28010;
        /// <summary>拡張モジュール設定 認証エラー</summary>
        public const int RESULT_ERROR_IOT_SETTING_MODE_NG_UNAUTHORIZED = (28035 << 16) | 401;
        /// <summary>拡張モジュール設定 機器側エラー</summary>
        public const int RESULT_ERROR_IOT_SETTING_MODE_NG_STONEOS_ERR = (28035 << 16) | 28070;
        /// <summary>想定外の例外</summary>
        public const int RESULT_ERROR_UNKOWN_LAN_PORT = (28035 << 16) | 5002;
        /// <summary>進捗: ping 実行中</summary>
        public const int PROGRESS_PING_TRY = (200 << 16) | 28027;
        /// <summary>進捗: 機器情報取得中</summary>
        public const int PROGRESS_GETINFO_TRY = (200 << 16) | 28028;
        /// <summary>進捗: 拡張モジュールのインストール中</summary>
        public const int PROGRESS_EXTMODULE_INSTALL_TRY = (200 << 16) | 28043;
        /// <summary>進捗: 拡張モジュールのアンインストール中</summary>
        public const int PROGRESS_EXTMODULE_UNINSTALL_TRY = (200 << 16) | 28044;
    }
}
