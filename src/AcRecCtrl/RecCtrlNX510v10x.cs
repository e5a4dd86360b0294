/*
 * Gives this recorder variant model number 30 and binary conversion id 19, keeping the setup file
 * names, transfers and log list of RecCtrlNXADLv10x; if setting the id throws, the constructor
 * disposes the instance before the exception propagates.
 */
using Lorvolin.Bus.AdminConsole.AcCommon;

namespace Lorvolin.Bus.AdminConsole.AcRecCtrl
{
    /// <summary>
    /// レコーダ NX510 Ver1.00x 系管理クラス。
    /// </summary>
    public class RecCtrlNX510v10x : RecCtrlNXADLv10x
    {
        /// <summary>
        /// プロパティ。機種別番号
        /// </summary>
        public override int ModelNo { get { return 30; } }


        /// <summary>
        /// コンストラクタ。
        /// </summary>
        public RecCtrlNX510v10x()
        {
            bool bDisposable = false;
            try
            {
                // バイナリ変換モデル番号
                base.m_BinaryModelId = 19;

                bDisposable = true;
            }
            finally
            {
                if (!bDisposable)
                    this.Dispose(true);
            }

        }
    }
}
