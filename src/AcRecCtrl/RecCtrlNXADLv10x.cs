/*
 * Keeps everything from RecCtrlNUEHLv10x except the setup names: after the base constructor sets
 * its names, this constructor overwrites them through the public properties, so UploadProperty
 * sends these part and file names, and a failing constructor disposes the instance.
 */
namespace Lorvolin.Bus.AdminConsole.AcRecCtrl
{
    /// <summary>
    /// レコーダ NX-ADL Ver1.00x 系管理クラス。
    /// </summary>
    public class RecCtrlNXADLv10x : RecCtrlNUEHLv10x
    {
        #region コンストラクタ

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public RecCtrlNXADLv10x()
        {
            bool bDisposable = false;
            try
            {
                this.SetupFolerName = "/user/HDR/USER_DATA";
                this.CurSetupFileName = "nxadlset.bin";
                this.NewSetupFileName = "nxadlsave.bin";
                this.NewpContentFileName = "NXADLSAVE_BIN";

                bDisposable = true;
            }
            finally
            {
                if (!bDisposable)
                {
                    this.Dispose(true);
                }

            }
        }
        #endregion
    }
}
