/*
 * Supplies the numbers that make up a result code: a class from eErrClasses or the DA_ class
 * constants, and a detail from eErrDetail, the DA_ detail constants or a class-specific detail
 * enum. All values fit in 16 bits, which matches the shift of 16 and the 0xFFFF mask in
 * ConstNumber. SharedInstance.DefaultDllRetCode packs DA_UNKNOWN into both halves in this way.
 */
namespace Lorvolin.Bus.AdminConsole.AcCommon
{
    /// <summary>
    /// レコーダ制御の結果クラスと詳細(DeviceCtrl.MakeDllRetCode の引数)
    /// </summary>
    public static class RetValErr
    {
        /// <summary>成功(クラス・詳細)</summary>
        public const int DA_SUCCESS = 5000;
        /// <summary>内部エラー(詳細)</summary>
        public const int DA_INTER = 5002;
        /// <summary>HTTP 応答異常(クラス)</summary>
        public const int DA_HTTP_STATE = 5005;
        /// <summary>CGI 通信エラー(クラス)</summary>
        public const int DA_CGI_NET = 5007;
        /// <summary>予期しないエラー(詳細)</summary>
        public const int DA_UNKNOWN = 5099;

        /// <summary>
        /// 結果クラス
        /// </summary>
        public enum eErrClasses
        {
            /// <summary>
            /// Success equals DA_SUCCESS and eErrDetail.Success, so 5000 means success whether it
            /// is read as a class or as a detail; the named classes from 5101 run without gaps up
            /// to 5117.
            /// </summary>
            Success = 5000,
            /// <summary>ファーム更新ファイル</summary>
            FWUpFile = 5101,
            /// <summary>バイナリ変換ライブラリ</summary>
            ALGLib = 5102,
            /// <summary>NX400 ファーム更新の事前チェック</summary>
            NX400ex = 5103,
            /// <summary>NX400 ファーム情報取得</summary>
            NX400_FWUP_INFO = 5104,
            /// <summary>NX400 ファーム送信</summary>
            NX400_FWUP_SEND = 5105,
            /// <summary>NX400 ファーム更新結果</summary>
            NX400_FWUP_RESULT = 5106,
            /// <summary>NX400 設定読込</summary>
            NX400_LOAD = 5107,
            /// <summary>NX400 設定再読込</summary>
            NX400_RELOAD = 5108,
            /// <summary>NX400 操作ログ取得</summary>
            NX400_LOG = 5109,
            /// <summary>カメラのシステムログ取得</summary>
            E_RECCTRL_GET_SYSTEMLOG = 5110,
            /// <summary>レコーダ CGI ログ取得(cv.cgi / filesdl.cgi)</summary>
            ERROR_CAMCONTROL_CGILOG = 5111,
            /// <summary>顔アラームログ取得</summary>
            ERROR_DET_CGI_FACEALARMLOG_DL = 5112,
            /// <summary>エクスポートログ取得</summary>
            ERROR_CAMCONTROL_ASEXPORTLOG_DOWNLOAD = 5113,
            /// <summary>統計情報取得</summary>
            ERROR_CAMCONTROL_STATISTICS_DOWNLOAD = 5114,
            /// <summary>as_getinfo 取得</summary>
            ERROR_CAMCONTROL_ASGETINFO_DOWNLOAD = 5115,
            /// <summary>録画時間取得</summary>
            ERROR_CAMCONTROL_RECORDEDTIME_DOWNLOAD = 5116,
            /// <summary>バージョン情報取得</summary>
            ERROR_CAMCONTROL_VERSIONHTML_DOWNLOAD = 5117,
        }

        /// <summary>
        /// 共通の詳細
        /// </summary>
        public enum eErrDetail
        {
            /// <summary>
            /// These repeat DA_SUCCESS and DA_UNKNOWN as enum members.
            /// </summary>
            Success = 5000,
            Unknown = 5099,
        }

        /// <summary>
        /// バイナリ変換の詳細
        /// </summary>
        public enum eErrDetailALGLib
        {
            /// <summary>
            /// Class-specific details restart at 1, so a detail number has meaning only together
            /// with the class reported beside it; 1 here and 1 in eErrDetailFWup are different
            /// results.
            /// </summary>
            FailedBinaryConvert = 1,
        }

        /// <summary>
        /// ファーム更新の詳細
        /// </summary>
        public enum eErrDetailFWup
        {
            NotExistsCookieFW = 1,
            ResponseStringEmpty = 2,
            MismatchResponseFW = 3,
            UnknownErrorFwup = 4,
        }

        /// <summary>
        /// NX400 ファーム更新事前チェックの詳細
        /// </summary>
        public enum eErrDetailNX400ex
        {
            /// <summary>
            /// The values 1 to 7 are consecutive, and as in the other class-specific detail enums,
            /// none is 0.
            /// </summary>
            UnsupportedCoexistence = 1,
            NotExistsFileOS = 2,
            UpdaterVerNotMatch = 3,
            NotExistsFileSystem = 4,
            SystemVerNotMatch = 5,
            NotExistsFileExtend = 6,
            UnsupportedVersionUp = 7,
        }

        /// <summary>
        /// NX400 設定再読込の詳細
        /// </summary>
        public enum eErrDetailNX400reload
        {
            /// <summary>
            /// UnknownReason is this enum's own catch-all and is separate from eErrDetail.Unknown
            /// (5099).
            /// </summary>
            LoginedAnotherUser = 1,
            NoPermission = 2,
            UnknownReason = 3,
        }
    }
}
