/*
 * A camera controller variant whose download, firmware-update and upload overrides never contact
 * the device and ignore every argument. Each returns a fixed failure code built by
 * DeviceCtrl.MakeDllRetCode: 5006 with 3015 for the downloads and the firmware update, and 5005
 * with 3015 for the uploads. Callers therefore receive an error for every transfer operation on
 * this controller.
 */
using Lorvolin.Bus.AdminConsole.AcRecCamCtrl;
using System.Net;

namespace Lorvolin.Bus.AdminConsole.AcCamCtrl
{
    public class CamCtrlOther : CamCtrl
    {
        public CamCtrlOther() : base()
        {
        }

        /// <summary>
        /// The address, paths and HTTPS flag are unused, so every call yields the same code.
        /// </summary>
        public override int DownloadSetupFile(IPAddress ipAddr, string strWinSavePath, string strWinSaveFileName, bool bHttps)
        {
            return DeviceCtrl.MakeDllRetCode(5006, 3015);       // ダウンロード処理でエラーが発生しました。
        }

        public override int DownloadSceneFile(IPAddress ipAddr, string strWinSavePath, string strWinSaveFileName, bool bHttps)
        {
            return DeviceCtrl.MakeDllRetCode(5006, 3015);       // ダウンロード処理でエラーが発生しました。
        }

        public override int DownloadLog(IPAddress iPAddr, int nHttpPortNo, int nFtpPortNo, int telnetPortNo, string strUserName, string strPassword, string strSaveRootPath, string modelName, ref DeviceCtrl.StGetInfo getInfo, bool bHttps)
        {
            return DeviceCtrl.MakeDllRetCode(5006, 3015);       // ダウンロード処理でエラーが発生しました。
        }

        /// <summary>
        /// The firmware update returns the same 5006 and 3015 pair as the downloads.
        /// </summary>
        public override int UpdateFirmware(IPAddress iPAddr, int nHttpPortNo, string strUserName, string strPassword, string strCurFirmVer, string strFirmDataFile, string strBinDataFile, string modelName, bool bHttps, bool bAuth)
        {
            return DeviceCtrl.MakeDllRetCode(5006, 3015);       // ダウンロード処理でエラーが発生しました。
        }

        /// <summary>
        /// Uploads share the 5005 and 3015 pair.
        /// </summary>
        public override int UploadPropertySceneFile(IPAddress ipAddr, int httpPortNo, string userName, string password, string uploadFileName, string modelName, bool bHttps)
        {
            return DeviceCtrl.MakeDllRetCode(5005, 3015);       // アップロード処理でエラーが発生しました。
        }

        /// <summary>
        /// This protected upload path returns the same code as the public upload above.
        /// </summary>
        protected override int UploadPropertyS2(IPAddress iPAddr, int nHttpPortNo, string strUserName, string strPassword, string strExtentionFile, string modelName, bool bHttps)
        {
            return DeviceCtrl.MakeDllRetCode(5005, 3015);       // アップロード処理でエラーが発生しました。
        }
    }
}
