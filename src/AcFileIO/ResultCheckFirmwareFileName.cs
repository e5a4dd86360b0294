namespace Lorvolin.Bus.AdminConsole.AcFileIO
{
    /// <summary>
    /// ファームウエアファイル名の解析結果 (VersionUpFile.CheckValidFormatVersionUpFile)
    /// </summary>
    public class ResultCheckFirmwareFileName
    {
        /// <summary>ファーム名(ファイル名のバージョンより前の部分)。空は解析失敗</summary>
        public string FirmwareName { get; set; } = string.Empty;

        /// <summary>バージョン ("1.12" の形)。空は解析失敗</summary>
        public string Version { get; set; } = string.Empty;

        /// <summary>中間ファーム(_MID 付き)か</summary>
        public bool IsIntermediate { get; set; }
    }
}
