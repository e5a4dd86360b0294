namespace Lorvolin.Bus.AdminConsole.AcDocument.SettingSheet
{
    /// <summary>
    /// 設定シート
    /// </summary>
    public static class SettingSheet
    {
        /// <summary>
        /// 設定シートの種別。値は DevSettingData.ExecuteInfo にそのまま入る
        /// </summary>
        public enum LogType
        {
            /// <summary>基本設定シート (DevSettingData.eExecuteInfo.SettingSheet)</summary>
            Basic = 1,
        }
    }
}
