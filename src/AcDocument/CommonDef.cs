namespace Lorvolin.Bus.AdminConsole.AcDocument
{
    /// <summary>
    /// 共通定義
    /// </summary>
    public static class CommonDef
    {
        /// <summary>
        /// 詳細原因(結果コード)にサブモジュール番号を結果クラスのオフセットとして加えた結果コードを返す。
        /// RecCamCtrlDevCtrl(0) では詳細原因の値そのもの。HttpNot200 など下位 16 ビットが 0 の原因には
        /// 呼び出し側が詳細(HTTP ステータスなど)を OR する。
        /// </summary>
        public static int SetResult(SubModuleId moduleId, DetailedCause cause)
        {
            return (int)cause + ((int)moduleId << 16);
        }
    }
}
