namespace Lorvolin.Bus.AdminConsole.AcCamCtrl
{
    /// <summary>
    /// SW175系カメラ共通クラス。ファーム更新待ち・設定書き戻しは CamCtrl をそのまま使う。
    /// </summary>
    public class CamCtrlSW175 : CamCtrl
    {
    }
}
