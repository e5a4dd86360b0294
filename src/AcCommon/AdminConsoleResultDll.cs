/*
 * Names the result codes of the log, setting and image download thread, most of them packed as
 * class << 16 | detail. For example, Success is 5000 × 65536 + 5000 = 327,685,000. The progress
 * codes share class 5000 with it and differ only in the lower half (7001 to 7006). Class-only
 * constants such as Cnl_Logn_Authenti_Error leave the lower half zero, so OR-ing a detail like
 * Error_DeviceAccess_401Unauthorized into it gives (7002 << 16) | 401. Error_Storage and
 * Error_DeviceAccess_Snapshot are unshifted class numbers. Storage_ModelNo_Error and
 * Cnl_Logn_Device_Detail_Unknown_error are both 3015 and belong to the lower half.
 */
namespace Lorvolin.Bus.AdminConsole.AcCommon
{
    /// <summary>
    /// ログ・設定・画像取得スレッド(ThreadLogDownloadSub)の結果コード。
    /// 結果コードはクラス &lt;&lt; 16 | 詳細。Error_Storage と Error_DeviceAccess_Snapshot はクラス、
    /// Error_DeviceAccess_401Unauthorized / 403Forbidden / Storage_ModelNo_Error /
    /// Cnl_Logn_Device_Detail_Unknown_error は詳細、Cnl_Logn_* と Dev_Typ_Model_No_Unknown_error は
    /// クラスを上位 16 ビットに置いた値、その他は結果コード全体。
    /// </summary>
    public static class AdminConsoleResultDll
    {
        /// <summary>
        /// 処理を続行してよい結果クラス(DeviceCtrl.IsSuccess と同じ 8 クラス)と証明書警告の詳細
        /// </summary>
        public enum Value
        {
            /// <summary>
            /// These members are unshifted numbers. Up to DeviceUnmatch they stand for the
            /// upper-16-bit class of a code; for example, 5000 equals Success &gt;&gt; 16. The two
            /// certificate warnings below are lower-half details. Each member therefore has to be
            /// compared with the matching half of a packed code, not with the whole value.
            /// </summary>
            Warning = 200,
            Cancel = 3000,
            Success = 5000,
            Device = 13000,
            DeviceNow = 18000,
            DeviceUse = 19000,
            DeviceSize = 25000,
            DeviceUnmatch = 28000,
            /// <summary>証明書チェーン警告(詳細)</summary>
            Warning_CertificateChain = 28057,
            /// <summary>証明書チェーン信頼性警告(詳細)</summary>
            Warning_CertificateChainTrust = 28058,
        }

        /// <summary>成功</summary>
        public const int Success = (5000 << 16) | 5000;

        /// <summary>進捗: PING 実行中</summary>
        public const int Ping_Process = (5000 << 16) | 7001;
        /// <summary>進捗: 機種情報取得中</summary>
        public const int Cnct_Process = (5000 << 16) | 7002;
        /// <summary>進捗: ログ取得中</summary>
        public const int Log_Process = (5000 << 16) | 7003;
        /// <summary>進捗: 設定取得中</summary>
        public const int Prop_Process = (5000 << 16) | 7004;
        /// <summary>進捗: 画像取得中</summary>
        public const int Pict_Process = (5000 << 16) | 7005;
        /// <summary>進捗: シーン(統計)取得中</summary>
        public const int Stat_Process = (5000 << 16) | 7006;

        /// <summary>ユーザによるキャンセル</summary>
        public const int Cnl_Exec___User___ = (7000 << 16) | 1;
        /// <summary>接続(PING)エラー</summary>
        public const int Cnct_Error = (7001 << 16) | 1;
        /// <summary>ログイン認証エラー(クラス部)</summary>
        public const int Cnl_Logn_Authenti_Error = 7002 << 16;
        /// <summary>ログインアクセス拒否(クラス部)</summary>
        public const int Cnl_Logn_AccessDeny_Error = 7003 << 16;
        /// <summary>HTTP 401(詳細)</summary>
        public const int Error_DeviceAccess_401Unauthorized = 401;
        /// <summary>HTTP 403(詳細)</summary>
        public const int Error_DeviceAccess_403Forbidden = 403;
        /// <summary>機種不明(クラス部)</summary>
        public const int Dev_Typ_Model_No_Unknown_error = 7004 << 16;
        /// <summary>機種不明(詳細)</summary>
        public const int Cnl_Logn_Device_Detail_Unknown_error = 3015;
        /// <summary>登録機種と接続機種の不一致</summary>
        public const int Dev_Typ_Model_No_Unmatch_Error = (7004 << 16) | 3016;
        /// <summary>ストレージエラー(クラス)</summary>
        public const int Error_Storage = 7005;
        /// <summary>ストレージ機種判定不可(詳細)</summary>
        public const int Storage_ModelNo_Error = 3015;
        /// <summary>ストレージ結果ファイル作成エラー</summary>
        public const int Error_Storage_CreateFile = (7005 << 16) | 5;
        /// <summary>未対応の機種(取得処理なし)</summary>
        public const int Error_Unimplement = (7006 << 16) | 3015;
        /// <summary>デバイス種別が取得対象外</summary>
        public const int Error_Resource_Device_ModelNo = (7006 << 16) | 1;
        /// <summary>機種がシーン取得対象外</summary>
        public const int Error_Resource_ModelNo = (7006 << 16) | 2;
        /// <summary>画像取得エラー(クラス)</summary>
        public const int Error_DeviceAccess_Snapshot = 7007;
        /// <summary>予期しないエラー</summary>
        public const int Error_Unknown = (7099 << 16) | 7099;
    }
}
