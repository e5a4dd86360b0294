namespace Lorvolin.Bus.AdminConsole.AcCommon.HTTPHist
{
    /// <summary>
    /// HTTP 送信履歴の定義
    /// </summary>
    public static class Defines
    {
        /// <summary>
        /// 送信対象のデバイス種別(値は SystemAdmin.eSaDeviceKinds と同じ番号)
        /// </summary>
        public enum DEVICE_TYPE
        {
            RECORDER = 0,
            CAMERA = 1,
            VIEWLOG = 2,
        }

        /// <summary>
        /// 設定送信の実行種別(DevSettingData.ExecuteInfo)
        /// </summary>
        public enum DEV_SETTING_SELECT
        {
            /// <summary>IEEE802.1X 設定送信</summary>
            IEEE802_EAP = 7,
        }
    }
}
