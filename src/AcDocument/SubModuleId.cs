namespace Lorvolin.Bus.AdminConsole.AcDocument
{
    /// <summary>
    /// 結果を返したモジュール (CommonDef.SetResult の第1引数)
    /// </summary>
    public enum SubModuleId
    {
        /// <summary>機器制御 (DeviceCtrl)</summary>
        RecCamCtrlDevCtrl = 0,
    }
}
