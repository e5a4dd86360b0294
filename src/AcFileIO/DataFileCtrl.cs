namespace Lorvolin.Bus.AdminConsole.AcFileIO
{
    /// <summary>
    /// 機器のデータファイル制御の基底 (DeviceCtrl.CreateDataFileControl の戻り値。対応機器なしは null)
    /// </summary>
    public class DataFileCtrl
    {
    }
}
