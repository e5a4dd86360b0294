namespace Lorvolin.Bus.AdminConsole.AcForms
{
    /// <summary>
    /// 結果コードのクラス・詳細
    /// </summary>
    public static class AcErrorCode
    {
        /// <summary>例外発生(クラス)</summary>
        public const int DLL_EXCEPTION = 5006;
        /// <summary>システム例外(詳細)</summary>
        public const int DLL_WINDOWS_EXCEPTION = 5002;
        /// <summary>認証エラー(詳細)</summary>
        public const int HTTPSTATUS_401 = 401;
        /// <summary>アクセス禁止(詳細)</summary>
        public const int HTTPSTATUS_403 = 403;
    }
}
