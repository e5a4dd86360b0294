/*
 * Version categories reported by the two-step firmware check. After DEVICE_VERSION_NONE at 0 the
 * members count up, so DEVICE_VERSION_V_1_X is 1 and DEVICE_VERSION_SIGNED_KO is 8.
 */
namespace Lorvolin.Bus.AdminConsole.AcFileIO
{
    /// <summary>
    /// ファーム更新時の機器バージョン種別 (DeviceCtrl.FirmUploadTwoStepModelContentCheck の判定結果)
    /// </summary>
    public enum FileSelect
    {
        DEVICE_VERSION_INVALID = -1,
        DEVICE_VERSION_NONE = 0,
        DEVICE_VERSION_V_1_X,
        DEVICE_VERSION_V_2_X,
        DEVICE_VERSION_V_3_5_MINUS,
        DEVICE_VERSION_V_4_0_PLUS,
        DEVICE_VERSION_PLUS,
        DEVICE_VERSION_SIGNED_OK,
        DEVICE_VERSION_SIGNED_MID,
        DEVICE_VERSION_SIGNED_KO,
    }
}
