namespace Lorvolin.Bus.AdminConsole.AcSettingCtrl
{
    /// <summary>
    /// 拡張アプリ(adam.cgi / cadam.cgi)操作の結果コード。上位16ビットがクラス(成功 28000 / 失敗 28001)、
    /// 下位16ビットが詳細
    /// </summary>
    public enum eDevCtrlResult
    {
        /// <summary>成功</summary>
        Success = (28000 << 16) | 28000,
        /// <summary>認証失敗 (登録キー一覧)</summary>
        ServDevAuthenticationFailed = (28001 << 16) | 28101,
        /// <summary>認証失敗 (カメラID)</summary>
        ServDevAuthenticationFailed2 = (28001 << 16) | 28102,
        /// <summary>認証失敗 (アプリ一覧・アプリ設定)</summary>
        ServDevAuthenticationFailed3 = (28001 << 16) | 28103,
        /// <summary>認証失敗 (カメラ情報)</summary>
        ServDevAuthenticationFailed4 = (28001 << 16) | 28104,
        /// <summary>認証失敗 (登録キー追加)</summary>
        ServDevAuthenticationFailed5 = (28001 << 16) | 28105,
        /// <summary>認証失敗 (登録キー削除)</summary>
        ServDevAuthenticationFailed6 = (28001 << 16) | 28106,
        /// <summary>サーバー内部エラー</summary>
        ServDevInternalServerError = (28001 << 16) | 28110,
        /// <summary>アプリ数が上限</summary>
        ServDevMaxSoftCountReached = (28001 << 16) | 28111,
        /// <summary>ライセンス登録済み</summary>
        ServDevLicenseAlreadyExist = (28001 << 16) | 28112,
        /// <summary>ライセンス非対応</summary>
        ServDevLicenseNotSupport = (28001 << 16) | 28113,
        /// <summary>登録キー不一致</summary>
        ServDevRegKeyUnmatch = (28001 << 16) | 28114,
        /// <summary>登録キー数が上限</summary>
        ServDevMaxRegKeyReached = (28001 << 16) | 28115,
        /// <summary>通信失敗 (メソッド)</summary>
        ServDevComFailedMethodType = (28001 << 16) | 28120,
        /// <summary>応答のパラメータ取得失敗</summary>
        ServDevGetParameter = (28001 << 16) | 28121,
        /// <summary>カメラ情報取得失敗</summary>
        ServDevGetCamInfoFailed = (28001 << 16) | 28122,
        /// <summary>アプリ一覧取得失敗</summary>
        ServDevGetAppliListFailed = (28001 << 16) | 28123,
        /// <summary>登録キー追加失敗</summary>
        ServDevAddRegKeyFailed = (28001 << 16) | 28124,
        /// <summary>登録キー削除失敗</summary>
        ServDevRemoveRegKeyFailed = (28001 << 16) | 28125,
        /// <summary>アプリ未起動</summary>
        ServDevApplicationNotStarted = (28001 << 16) | 28126,
        /// <summary>アプリ起動失敗</summary>
        ServDevStartApplicationFailed = (28001 << 16) | 28127,
        /// <summary>アプリのアンインストール失敗</summary>
        ServDevUninstallAppFailed = (28001 << 16) | 28128,
    }
}
