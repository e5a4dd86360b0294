/*
 * A static front over DeviceCtrl's result-code helpers for screen-side code, plus the NG_DEV_RES
 * class value. Both methods forward their arguments unchanged, so codes built or split here match
 * those of the device layer.
 */
using Lorvolin.Bus.AdminConsole.AcRecCamCtrl;

namespace Lorvolin.Bus.AdminConsole.AcSettingCtrl
{
    /// <summary>
    /// 画面側の結果コード操作。結果コードは 上位16ビットがクラス、下位16ビットが詳細
    /// </summary>
    public static class AppUICtrl
    {
        /// <summary>
        /// 画面側の結果クラス
        /// </summary>
        public enum eReturnAppUi
        {
            /// <summary>機器の応答が異常</summary>
            NG_DEV_RES = 7007,
        }

        /// <summary>
        /// クラスと詳細から結果コードを作る
        /// </summary>
        public static int MakeDllRetCode(int errClass, int detail)
        {
            return DeviceCtrl.MakeDllRetCode(errClass, detail);
        }

        /// <summary>
        /// 結果コードの詳細(下位16ビット)を取り出す
        /// </summary>
        public static int GetDllErrDetail(int retCode)
        {
            return DeviceCtrl.GetDllErrDetail(retCode);
        }
    }
}
