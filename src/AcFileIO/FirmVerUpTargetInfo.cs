namespace Lorvolin.Bus.AdminConsole.AcFileIO
{
    /// <summary>
    /// バージョンアップ対象ファームの候補1件
    /// </summary>
    public class FirmVerUpTargetInfo
    {
        /// <summary>ファイルが存在するか</summary>
        public bool IsExists { get; set; }

        /// <summary>OSバージョンアップか(false=APバージョンアップ)</summary>
        public bool IsOsVerUp { get; set; }

        /// <summary>ファームウエアのパス</summary>
        public string FirmwarePath { get; set; }

        /// <summary>適用できる最大バージョン</summary>
        public string MaxVersion { get; set; }

        /// <summary>適用できる最小バージョン</summary>
        public string MinVersion { get; set; }

        /// <summary>バージョンアップ見込み時間</summary>
        public int FirmVerUpTime { get; set; }
    }
}
