namespace Lorvolin.Bus.AdminConsole.AcRecCtrl
{
    /// <summary>
    /// レコーダ NX400 Ver2.00x 系管理クラス。設定ファイルは nx400set.bin(現在)/ nx400save.bin(書き込み)
    /// </summary>
    public class RecCtrlNX400v20x : RecCtrlNX400
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public RecCtrlNX400v20x()
        {
            m_CurSetupFileName = "nx400set.bin";
            m_NewSetupFileName = "nx400save.bin";
        }
    }
}
