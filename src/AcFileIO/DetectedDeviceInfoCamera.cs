namespace Lorvolin.Bus.AdminConsole.AcFileIO
{
    /// <summary>
    /// 機器探索(BOOTP)で検出した機器の情報
    /// </summary>
    public class DetectedDeviceInfoCamera
    {
        /// <summary>
        /// 応答メッセージのオペレーションコード (MessageCodeType)
        /// </summary>
        public int OperationCode { get; set; }

        /// <summary>
        /// 検出した機器のMACアドレス
        /// </summary>
        public byte[] MacAddr { get; set; }
    }
}
