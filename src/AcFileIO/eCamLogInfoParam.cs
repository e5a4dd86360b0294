/*
 * Gives each value in the camera log thread's parameter array its fixed index, starting at zero
 * with the target device.
 */
namespace Lorvolin.Bus.AdminConsole.AcFileIO
{
    /// <summary>
    /// カメラログ取得スレッド(ThreadCamLogAnalysisPlatSub)のパラメータ配列の並び
    /// </summary>
    public enum eCamLogInfoParam
    {
        COLI_TargetDeviceInfo = 0,
        COLI_DelegateCallbackChangedExecuteState,
        COLI_Pingflg,
        COLI_DownloadDirectory,
        COLI_CancellationTokenSource,
    }
}
