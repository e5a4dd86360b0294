namespace Lorvolin.Bus.AdminConsole.AcDocument
{
    /// <summary>
    /// 結果の詳細原因。値はそのまま結果コード (上位16ビット クラス / 下位16ビット 詳細)。
    /// HttpNot200 は下位16ビットが0で、呼び出し側がHTTPステータスを OR する
    /// </summary>
    public enum DetailedCause
    {
        /// <summary>成功</summary>
        Success = (5000 << 16) | 5000,
        /// <summary>HTTP応答が200以外 (下位16ビットにステータス)</summary>
        HttpNot200 = 5001 << 16,
        /// <summary>引数不正</summary>
        BadParam = (5001 << 16) | 5101,
        /// <summary>getinfo が 404</summary>
        CamCgiGetinfo404 = (5001 << 16) | 404,
        /// <summary>getdata でHTTPSポートを取得できない</summary>
        CamCgiGetdataHttps = (5001 << 16) | 5102,
        /// <summary>認証エラー (再認証が必要)</summary>
        SaDevAuthenticationRetry = (5001 << 16) | 401,
        /// <summary>get_capability が200以外</summary>
        SaCamGetCapabilityRetry = (5001 << 16) | 5103,
    }
}
