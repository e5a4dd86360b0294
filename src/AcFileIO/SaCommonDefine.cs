namespace Lorvolin.Bus.AdminConsole.AcFileIO
{
    /// <summary>
    /// 共通定義
    /// </summary>
    public static class SaCommonDefine
    {
        /// <summary>
        /// バイセス(India BIS)対応ファームのファイル名に含まれる文字列
        /// </summary>
        public const string STR_BISES = "Bises";
    }
}
