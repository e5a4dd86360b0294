/*
 * Result classes for the upper 16 bits of switch operation codes. Members after EcDeviceExec count
 * up from 8001, so EcSwitchWrite is 8002 and ClassTelnetPortClose is 8009.
 */
namespace Lorvolin.Bus.AdminConsole.AcFileIO
{
    /// <summary>
    /// MNOスイッチ操作の戻り値クラス(上位16ビット)。EcNone は正常終了(5000)
    /// </summary>
    public enum ErrorClass
    {
        EcNone = 5000,
        EcDeviceExec = 8001,
        EcSwitchWrite,
        EcRebootCheck,
        ClassFileWrite,
        ClassFileDownload,
        ClassFileDEL,
        ClassFolderCreation,
        ClassFtpPortClose,
        ClassTelnetPortClose,
    }
}
