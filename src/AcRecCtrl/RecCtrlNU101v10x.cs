/*
 * Gives one recorder model derived from RecCtrlNUEHLv10x its model number 21 and binary-conversion
 * id 10, inheriting all other behaviour.
 */
using Lorvolin.Bus.AdminConsole.AcCommon;
using Lorvolin.Bus.AdminConsole.AcRecCamCtrl;

namespace Lorvolin.Bus.AdminConsole.AcRecCtrl
{
    /// <summary>
    /// クラス　（継承ラインのクラス）
    /// </summary>
    public class RecCtrlNU101v10x : RecCtrlNUEHLv10x
	{
        /// <summary>
        /// プロパティ
        /// </summary>
        public override int ModelNo
        {
            get
            {
                return 21;
            }
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public RecCtrlNU101v10x()
        {
            bool bSuccess = false;
            try
            {
				// Runs after the base constructor; if it threw, the finally block would dispose
				// the base.
				m_BinaryModelId = 10;
				bSuccess = true;
			}
			finally
			{
				if (bSuccess == false)
					base.Dispose(true);
			}
		}
    }
}
