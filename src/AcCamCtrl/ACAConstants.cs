/*
 * Holds the numeric codes used by the camera control code: result classes, a detail code, an HTTP
 * detail code, a model number and an image-type value passed in place of a channel number. Several
 * class values, such as 5000, 5005 and 7010, are the same numbers CamCtrl passes as the first
 * argument of MakeDllRetCode.
 */
namespace Lorvolin.Bus.AdminConsole.AcCamCtrl
{
    /// <summary>
    /// GXE/旧iPRO系カメラ制御の定数
    /// </summary>
    public static class ACAConstants
    {
        /// <summary>戻り値の分類</summary>
        public enum DLLRetCode
        {
            /// <summary>
            /// 5000 is also the detail value CamCtrl pairs with class 5000 to report success.
            /// </summary>
            Success = 5000,
            /// <summary>拡張機能(未対応の処理)</summary>
            ErrExFunction = 5005,
            /// <summary>設定変更(ポート開放)の失敗</summary>
            SetDataError = 5010,
            /// <summary>設定ファイル送信の失敗</summary>
            ErrDataError = 7010,
            /// <summary>後始末(ポート閉鎖)の失敗</summary>
            ErrCriticalError = 5010,
        }

        /// <summary>システムアプリケーションの詳細コード</summary>
        public enum SystemApplicationErrCode
        {
            /// <summary>拡張機能が定義されていない(未対応)</summary>
            ERR_EXTENSION_UNDEFFUNC = 3015,
        }

        /// <summary>HTTP処理の詳細コード</summary>
        public enum HttpErrCode
        {
            Sucess = 5000,
        }

        /// <summary>機種番号</summary>
        public enum PrimaryModel
        {
            GXE100 = 100,
        }

        /// <summary>取得画像の種類(チャンネル番号の代わりに渡す)</summary>
        public enum CameraImageType
        {
            /// <summary>チャンネル指定なしの元画像</summary>
            Original = -1,
        }
    }
}
