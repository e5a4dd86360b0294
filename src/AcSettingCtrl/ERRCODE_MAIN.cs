namespace Lorvolin.Bus.AdminConsole.AcSettingCtrl
{
    /// <summary>
    /// 処理結果コード(上位16ビット)と処理ステップ(下位16ビット)の共通値。MakeDllRetCode(コード, ステップ) で使う
    /// </summary>
    public static class ERRCODE_MAIN
    {
        /// <summary>成功 (クラス 5000)</summary>
        public const int CODE_SUCCESS = 5000;
        /// <summary>ステップなし (成功時の詳細 5000)</summary>
        public const int STEP_NON = 5000;
    }
}
