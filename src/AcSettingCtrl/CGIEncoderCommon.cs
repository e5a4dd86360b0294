namespace Lorvolin.Bus.AdminConsole.AcSettingCtrl
{
    /// <summary>
    /// エンコーダ共通設定CGIの定義 (CamCtrl.m_EncoderCommonCGIs の値の型)。
    /// 現在のコードは表を宣言するだけで要素を参照しない
    /// </summary>
    public class CGIEncoderCommon
    {
    }
}
