namespace Lorvolin.Bus.AdminConsole.AcCommon
{
    /// <summary>
    /// ログ・応答メッセージの文言番号
    /// </summary>
    public static class MsgLogFilter
    {
        /// <summary>
        /// 共通の文言番号
        /// </summary>
        public static class Common
        {
            /// <summary>HTTPS 要求が中断されたときの応答メッセージ</summary>
            public const int HttpsRequestOutSegAborted = 13100001;
        }
    }
}
