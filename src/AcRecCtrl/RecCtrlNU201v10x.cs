/*
 * Defines one recorder model on top of RecCtrlNUEHLv10x, reporting model number 22 and setting
 * binary model id 11; if the constructor does not finish, it disposes the instance.
 */
namespace Lorvolin.Bus.AdminConsole.AcRecCtrl
{
    public class RecCtrlNU201v10x : RecCtrlNUEHLv10x
    {
        #region プロパティ (固定化)
        /// <summary>型番号</summary>
        public override int ModelNo { get { return 22; } }
        #endregion

        public RecCtrlNU201v10x()
        {
            bool isSuccess = false;
            try
            {
                m_BinaryModelId = 11;

                isSuccess = true;
            }
            finally
            {
                if (!isSuccess)
                {
                    Dispose(true);
                }
            }
        }
    }
}
