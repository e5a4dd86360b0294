namespace Lorvolin.Bus.AdminConsole.AcFileIO
{
    /// <summary>
    /// ファームウエア種別 (0=AP ver up, 1=OS ver up)
    /// </summary>
    public enum eFirmwareType
    {
        ApFile = 0,
        OsFile = 1,
    }
}
