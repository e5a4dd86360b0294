namespace Lorvolin.Bus.AdminConsole.AcFileIO
{
    /// <summary>
    /// ファームウエアのバージョン情報 (適用範囲と転送時間係数)
    /// </summary>
    public class FwVersionData
    {
        /// <summary>ファームウエア種別</summary>
        public eFirmwareType FirmwareType { get; set; }

        /// <summary>適用できる最大バージョン</summary>
        public string Max { get; set; }

        /// <summary>適用できる最小バージョン</summary>
        public string Min { get; set; }

        /// <summary>表示時間に掛ける更新時間係数</summary>
        public double TimeFactor { get; set; }
    }
}
