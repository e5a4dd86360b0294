namespace Lorvolin.Bus.AdminConsole.AcSettingCtrl
{
    /// <summary>
    /// XMLのメッセージ定義を扱うクラス (DeviceCtrl.ExtensionApps.cs の別名 MsgObj の参照先)
    /// </summary>
    public static class XmlMsgManager
    {
    }
}
