namespace Lorvolin.Bus.AdminConsole.AcCamCtrl
{
    /// <summary>
    /// SP306系カメラ共通クラス。設定アップロードの処理は CamCtrl をそのまま使い、機種別クラスが付加情報設定を追加する。
    /// </summary>
    public class CamCtrlSP306 : CamCtrl
    {
    }
}
