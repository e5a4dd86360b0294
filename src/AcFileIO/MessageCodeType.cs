namespace Lorvolin.Bus.AdminConsole.AcFileIO
{
    /// <summary>
    /// 機器探索応答のオペレーションコード (DetectedDeviceInfoCamera.OperationCode)
    /// </summary>
    public enum MessageCodeType
    {
        /// <summary>ハブ(スイッチ)の探索応答</summary>
        ResDiscoveryHub = 2,
    }
}
