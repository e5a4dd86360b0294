namespace Lorvolin.Bus.AdminConsole.AcCamCtrl
{
    /// <summary>
    /// SC384系カメラ共通クラス。カメラ部設定(cam_evr)のアドレス・サイズ表を機種別クラスと共有する。
    /// </summary>
    public class CamCtrlSC384 : CamCtrlSetdata3
    {
        /// <summary>通常設定値のアドレス・サイズ表(64行: アドレス, サイズ, 予備)</summary>
        protected int[,] CAM_EVR_384_DAT;
        /// <summary>VMD設定値のアドレス・サイズ表(64行)</summary>
        protected int[,] CAM_VMD_384_DAT;
        /// <summary>プライバシーゾーン設定値のアドレス・サイズ表(10行)</summary>
        protected int[,] CAM_PRIVACY_384_DAT;
        /// <summary>プリセット設定値のアドレス・サイズ表(1行)</summary>
        protected int[,] CAM_PRISET_384_DAT;
        /// <summary>オートパン設定値のアドレス・サイズ表(1行)</summary>
        protected int[,] CAM_AUTOPAN_384_DAT;
    }
}
