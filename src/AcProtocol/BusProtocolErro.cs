namespace Lorvolin.Bus.AdminConsole.AcProtocol
{
    /// <summary>
    /// 拡張アプリ操作の結果コード(クラス/詳細)
    /// </summary>
    public enum BusProtocolErro
    {
        /// <summary>成功(クラス・詳細とも)</summary>
        Success = 5000,
        /// <summary>クラス: 拡張アプリのインストール/更新失敗</summary>
        InstallApplicationS2Erro = 28100,
        /// <summary>クラス: 設定ファイルのダウンロード失敗</summary>
        SetupFileDownloadError = 28101,
        /// <summary>詳細: 同じパッケージがインストール済み</summary>
        AddonSamePackage = 28110,
        /// <summary>詳細: カメラが CGI に対応していない</summary>
        NotSupportCameraCgi = 28111,
        /// <summary>詳細: その他の例外</summary>
        OtherExceptionError = 28112,
    }
}
