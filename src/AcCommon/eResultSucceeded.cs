namespace Lorvolin.Bus.AdminConsole.AcCommon
{
    /// <summary>
    /// 要求の成立有無(CGI 送信の中止要求フラグ)
    /// </summary>
    public enum eResultSucceeded
    {
        /// <summary>不成立</summary>
        ERR_NONE_SUCCEEDED = 0,
        /// <summary>成立</summary>
        ERR_SUCCEEDED = 1,
    }
}
