/*
 * Lists class values for the upper 16 bits of a packed result code, so a code such as 5000 << 16 |
 * 5000 has class DLL_OK.
 */
namespace Lorvolin.Bus.AdminConsole.AcFileIO
{
    /// <summary>
    /// 戻り値上位16ビット(クラス)の値。*_OK は DeviceCtrl.IsSuccess が成功とみなすクラス
    /// </summary>
    public enum eDLLReturnCode
    {
        DLL_NM_ERR_OK = 200,
        DLL_CAC_ERR_OK = 3000,
        DLL_OK = 5000,
        /// <summary>共通エラー(詳細は下位16ビット)</summary>
        DLL_COMMON_ERR_ANY_ERR = 5001,
        DLL_CM_ERR_OK = 13000,
        DLL_LS_ERR_OK = 18000,
        DLL_NETLIB_OK = 19000,
        DLL_AMB_ERR_OK = 25000,
        DLL_CW_ERR_OK = 28000,
    }
}
