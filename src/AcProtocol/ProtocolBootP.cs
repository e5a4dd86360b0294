namespace Lorvolin.Bus.AdminConsole.AcProtocol
{
    /// <summary>
    /// BOOTP による機器検出
    /// </summary>
    public class ProtocolBootP
    {
        /// <summary>検出した機器の通知先</summary>
        public delegate void DelegateCallbackRealtimeDetectDevice(AcCommon.SystemAdmin.eSaDeviceKinds deviceType, object detectedDevice);

        /// <summary>リアルタイム検出中か(この版には検出処理が無いので常に false)</summary>
        public static bool IsRealtimeDeviceDetecting { get; private set; }
    }
}
