namespace Lorvolin.Bus.AdminConsole.AcRecCtrl
{
    /// <summary>
    /// レコーダ NX200 Ver1.00x 系管理クラス。設定ファイルは nx200set.bin(現在)/ nx200save.bin(書き込み)
    /// </summary>
    public class RecCtrlNX200v10x : RecCtrlNX200
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public RecCtrlNX200v10x()
        {
            m_CurSetupFileName = "nx200set.bin";
            m_NewSetupFileName = "nx200save.bin";
        }
    }
}
