/*
 * Recorder update kinds numbered from 0: OS, system and extension.
 */
namespace Lorvolin.Bus.AdminConsole.AcFileIO
{
    /// <summary>
    /// レコーダーのバージョンアップ種別
    /// </summary>
    public enum VersionUpKinds
    {
        VerUpOS,
        VerUpSystem,
        VerUpExtend,
    }
}
