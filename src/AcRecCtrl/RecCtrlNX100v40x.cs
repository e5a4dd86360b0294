namespace Lorvolin.Bus.AdminConsole.AcRecCtrl
{
    /// <summary>
    /// レコーダ NX100 Ver4.00x 系管理クラス(NUEHL 系の基底)。
    /// 設定ファイルの名前は派生クラスが持ち、設定の取得・書き込み・再読込・ファーム更新は NX400 系と同じ。
    /// </summary>
    public class RecCtrlNX100v40x : RecCtrlNX400
    {
    }
}
