/*
 * Holds what each log source shares, its fetch scheme and save file name; LogInfoFtp and
 * LogInfoHttp pass a fixed scheme to this constructor.
 */
using Lorvolin.Bus.AdminConsole.AcRecCamCtrl;

namespace Lorvolin.Bus.AdminConsole.AcProtocol
{
    /// <summary>
    /// 機器ログ情報(取得方法ごとの派生クラスの基底)
    /// </summary>
    public class DeviceLogInfo
    {
        public DeviceLogInfo(DeviceCtrl.UriSchemes uriScheme, string saveFileName)
        {
            UriScheme = uriScheme;
            SaveFileName = saveFileName;
        }

        /// <summary>取得方法</summary>
        public DeviceCtrl.UriSchemes UriScheme { get; }
        /// <summary>保存ファイル名</summary>
        public string SaveFileName { get; }
    }
}
