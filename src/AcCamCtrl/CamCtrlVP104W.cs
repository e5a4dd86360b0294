namespace Lorvolin.Bus.AdminConsole.AcCamCtrl
{
    /// <summary>
    /// VP104W系カメラ共通クラス。ファーム更新待ち・設定書き戻しは CamCtrl をそのまま使う。
    /// </summary>
    public class CamCtrlVP104W : CamCtrl
    {
    }
}
