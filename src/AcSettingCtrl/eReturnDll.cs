namespace Lorvolin.Bus.AdminConsole.AcSettingCtrl
{
    /// <summary>
    /// DLL戻り値の上位16ビット(クラス)。いずれも通信処理として完了したクラス
    /// </summary>
    public enum eReturnDll
    {
        /// <summary>成功</summary>
        Success = 200,
        /// <summary>転送失敗</summary>
        AccessFailure = 3000,
        /// <summary>サーバーから想定外レスポンス</summary>
        ContentsError = 5000,
        /// <summary>Connection refused(IPv4)</summary>
        Connection_Refused_Ipv4 = 13000,
        /// <summary>Destination Unreachable(IPv4)</summary>
        Destination_Unreachable_Ipv4 = 18000,
        /// <summary>Connection refused(IPv6)</summary>
        Connection_Refused_Ipv6 = 19000,
        /// <summary>Destination Unreachable(IPv6)</summary>
        Destination_Unreachable_Ipv6 = 25000,
        /// <summary>通信失敗(その他)</summary>
        Connect_Error = 28000,
    }
}
