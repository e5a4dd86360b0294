namespace Lorvolin.Bus.AdminConsole.AcForms
{
    /// <summary>
    /// 送信画面の共通定義 (DeviceCtrl.ExecuteCgiSend.cs が using static で取り込む)
    /// </summary>
    public static class Transmission
    {
    }
}
