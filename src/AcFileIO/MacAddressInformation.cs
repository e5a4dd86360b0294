namespace Lorvolin.Bus.AdminConsole.AcFileIO
{
    /// <summary>
    /// スイッチのMACアドレステーブルの1行
    /// </summary>
    public class MacAddressInformation
    {
        /// <summary>MACアドレス(機器の表記のまま)</summary>
        public string MacAddress { get; set; }
        /// <summary>ポート番号</summary>
        public int PortNo { get; set; }
    }
}
