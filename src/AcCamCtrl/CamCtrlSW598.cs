/*
 * Records the control's Version and the target camera's getInfo.ver in protected fields, then runs
 * the base CamCtrl upload, so overrides called during that upload can read both values. Also adds
 * a string overload of WriteAppLog that writes to the shared application log.
 */
using System.Net;
using Lorvolin.Bus.AdminConsole.AcCommon;
using Lorvolin.Bus.AdminConsole.AcRecCamCtrl;

namespace Lorvolin.Bus.AdminConsole.AcCamCtrl
{
    /// <summary>
    /// SW598系カメラ共通クラス。設定アップロード時のバージョンを機種別の付加情報設定へ渡す。
    /// </summary>
    public class CamCtrlSW598 : CamCtrl
    {
        /// <summary>制御クラスが対応する最新バージョン</summary>
        protected string m_strLatestVersion = string.Empty;
        /// <summary>アップロード先カメラのバージョン</summary>
        protected string m_strCameraVersion = string.Empty;

        /// <summary>
        /// アプリケーションログに文言を出力する。
        /// </summary>
        protected void WriteAppLog(string message)
        {
            SharedInstance.AppLog.WriteOld(message);
        }

        /// <summary>
        /// 設定ファイルをアップロードする(バージョンを記録してから CamCtrl の処理を行う)。
        /// </summary>
        public override int UploadProperty(IPAddress ipAddr, int httpPortNo, int ftpPortNo, string userName, string password,
                                           string uploadFileName, string modelName, ref DeviceCtrl.StGetInfo getInfo, bool bHttps)
        {
            // Both fields are overwritten on every call and keep their values after the upload
            // returns.
            m_strLatestVersion = Version;
            m_strCameraVersion = getInfo.ver;
            return base.UploadProperty(ipAddr, httpPortNo, ftpPortNo, userName, password, uploadFileName, modelName, ref getInfo, bHttps);
        }
    }
}
