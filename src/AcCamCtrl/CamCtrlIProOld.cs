/*
 * Camera-control variant that declines the property-file operations and lengthens the
 * reboot-related waits. Uploading a property file, uploading a language property file and
 * downloading a property file all return the undefined-extension-function error at once, without
 * any network access. The firmware-end wait sleeps seven minutes before running the inherited
 * wait. The reboot wait sleeps two minutes and then reports success without checking the camera.
 */
namespace Lorvolin.Bus.AdminConsole.AcCamCtrl
{
    using MySys = System;

    /// <summary>
    /// カメラ制御機能クラス。
    /// </summary>
    /// <remarks>
    /// カメラ制御IF機能群。
    /// </remarks>
    public class CamCtrlIproOld : CamCtrl
    {
        ///********************************************************************/
        /// <summary>
        /// 機能：コンストラクタ.
        /// </summary>
        /// <remarks>
        /// -
        /// </remarks>
        /// <returns>なし。</returns>
        ///********************************************************************/
        public CamCtrlIproOld()
        {
        }

        /// <summary>
        /// プロパティファイルをアップロードする。
        /// </summary>
        /// <param name="ipAddr">カメラのIPアドレス。</param>
        /// <param name="httpPortNo">カメラのhttpポート番号。</param>
        /// <param name="ftpPortNo">カメラのftpポート番号「未使用」。</param>
        /// <param name="userName">カメラの認証ユーザ名。</param>
        /// <param name="password">カメラの認証パスワード。</param>
        /// <param name="uploadFileName">アップロードするプロパティファイルのフルパス。</param>
        /// <param name="modelName">モデル名「未使用」。</param>
        /// <param name="getInfo">DLL-I/FのGetDevList()で取得した必要情報。</param>
        /// <param name="bHttps">HTTPS通信を利用するかどうか</param>
        /// <returns>0:成功、1以上:失敗。</returns>
        public override int UploadProperty(System.Net.IPAddress ipAddr, int httpPortNo, int ftpPortNo, string userName, string password, string uploadFileName, string modelName, ref AcRecCamCtrl.DeviceCtrl.StGetInfo getInfo, bool bHttps)
        {
            // Property upload is not supported here, so the undefined-extension-function code is
            // returned and all arguments are ignored.
            return AcRecCamCtrl.DeviceCtrl.MakeDllRetCode((int)ACAConstants.DLLRetCode.ErrExFunction,
                                                          (int)ACAConstants.SystemApplicationErrCode.ERR_EXTENSION_UNDEFFUNC);
        }

        /// <summary>
        /// プロパティファイルをアップロードする。
        /// </summary>
        /// <param name="ipAddr">カメラのIPアドレス。</param>
        /// <param name="httpPortNo">カメラのhttpポート番号。</param>
        /// <param name="ftpPortNo">カメラのftpポート番号「未使用」。</param>
        /// <param name="userName">カメラの認証ユーザ名。</param>
        /// <param name="password">カメラの認証パスワード。</param>
        /// <param name="uploadFileName">アップロードするプロパティファイルのフルパス。</param>
        /// <param name="modelName">モデル名「未使用」。</param>
        /// <param name="getInfo">DLL-I/FのGetDevList()で取得した必要情報。</param>
        /// <param name="bHttps">HTTPS通信を利用するかどうか</param>
        /// <returns>0:成功、1以上:失敗。</returns>
        public override int UploadPropertyLanguage(System.Net.IPAddress ipAddr, int httpPortNo, int ftpPortNo, string userName, string password, string uploadFileName, string modelName, ref AcRecCamCtrl.DeviceCtrl.StGetInfo getInfo, bool bHttps)
        {
            // The language property upload is declined in the same way, with the same error code,
            // ignoring every argument.
            return AcRecCamCtrl.DeviceCtrl.MakeDllRetCode((int)ACAConstants.DLLRetCode.ErrExFunction,
                                                          (int)ACAConstants.SystemApplicationErrCode.ERR_EXTENSION_UNDEFFUNC);
        }

        /// <summary>
        /// プロパティファイルを取得する。
        /// </summary>
        /// <param name="iPAddr">カメラのIPアドレス。</param>
        /// <param name="httpPortNo">カメラのhttpポート番号。</param>
        /// <param name="ftpPortNo">カメラのftpポート番号「未使用」。</param>
        /// <param name="userName">カメラの認証ユーザ名。</param>
        /// <param name="password">カメラの認証パスワード。</param>
        /// <param name="rootSavePath">カメラスナップショット画像保存先ディレクトリへのフルパス文字列。最後に\記号は付けない。</param>
        /// <param name="modelName">モデル名「未使用」。</param>
        /// <param name="fileName">プロパティファイル名へのフルパス文字列</param>
        /// <param name="getInfo">DLL-I/FのGetDevList()で取得した必要情報。</param>
        /// <returns>0:成功、1以上:エラー。</returns>
        public override int DownloadProperty(System.Net.IPAddress iPAddr, int httpPortNo, int ftpPortNo, string userName, string password, string rootSavePath, string modelName, ref string fileName, ref AcRecCamCtrl.DeviceCtrl.StGetInfo getInfo)
        {
            // Property download is not supported either; fileName and getInfo are left untouched.
            return AcRecCamCtrl.DeviceCtrl.MakeDllRetCode((int)ACAConstants.DLLRetCode.ErrExFunction,
                                                          (int)ACAConstants.SystemApplicationErrCode.ERR_EXTENSION_UNDEFFUNC);
        }

        /// <summary>
        /// ファームウェアの更新が完了した後の再起動する前の待ち。
        /// </summary>
        /// <param name="iPAddress">カメラのIPアドレス。</param>
        /// <param name="httpPortNo">カメラのHTTPポートNo。</param>
        /// <param name="userName">カメラ認証の管理者ユーザ名。</param>
        /// <param name="password">カメラ認証の管理者パスワード。</param>
        /// <param name="bHttps">HTTPS通信を利用するかどうか</param>
        /// <returns>カメラのWebIFが再度活性される時刻と転送終わりの時刻の差、単位:ms。</returns>
        protected override int WaitForEndofUpdateFirmware(System.Net.IPAddress iPAddress, int httpPortNo, string userName, string password, bool bHttps)
        {
            // The sleep is 7*60*1000 = 420,000 ms on the calling thread, before the inherited wait
            // starts.
            System.Threading.Thread.Sleep(7 * 60 * 1000);
            return base.WaitForEndofUpdateFirmware(iPAddress, httpPortNo, userName, password, bHttps);
        }

        //*************************************************************
        /// <summary>
        /// 機能：機種依存部分の固有待ち処理.
        /// </summary>
        /// <remarks>
        /// -
        /// </remarks>
        /// <returns>処理結果</returns>
        //*************************************************************
        protected override int WaitForReboot()
        {
            // The sleep is 2*60*1000 = 120,000 ms, and success is returned afterwards regardless
            // of the camera's state.
            System.Threading.Thread.Sleep(2 * 60 * 1000);
            return AcRecCamCtrl.DeviceCtrl.MakeDllRetCode((int)ACAConstants.DLLRetCode.Success, 5000);
        }
    }
}
