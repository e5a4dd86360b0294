namespace Lorvolin.Bus.AdminConsole.AcSettingCtrl
{
    /// <summary>
    /// カメラ設定パラメータの種別 (機器コントロールプロパティ)。CamCtrl.m_UploadCgiParmNameTable のキーで、
    /// 値は機種クラスがCGIパラメータ名の表に登録する番号をそのまま使う
    /// </summary>
    public enum eCamParamKinds
    {
    }
}
