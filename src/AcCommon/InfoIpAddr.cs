namespace Lorvolin.Bus.AdminConsole.AcCommon
{
    /// <summary>
    /// レコーダの IP アドレス情報(RecorderStructure.RecorderInformation が保持する)。
    /// 参照されるメンバはない。
    /// </summary>
    public class InfoIpAddr
    {
    }
}
