namespace Lorvolin.Bus.AdminConsole.AcCommon
{
    /// <summary>
    /// ログ取得スレッドの結果コード。SAAIOKCodeSuccess と SAAIOKCodeHttpSuccess は結果クラス
    /// (上位 16 ビット)、その他は結果コード全体(クラス &lt;&lt; 16 | 詳細)。
    /// </summary>
    public enum eResultCode
    {
        /// <summary>HTTP 成功クラス</summary>
        SAAIOKCodeHttpSuccess = 200,
        /// <summary>成功クラス</summary>
        SAAIOKCodeSuccess = 5000,
        /// <summary>実行中</summary>
        SAAIOKCodeRun = (5000 << 16) | 1,
        /// <summary>機種情報取得中</summary>
        SAAIOKCodeGetInfo = (5000 << 16) | 2,
        /// <summary>ログダウンロード中</summary>
        SAAIOKCodeDownloadLog = (5000 << 16) | 3,
        /// <summary>ダウンロード完了</summary>
        SAAIOKCodeDownloadEnd = (5000 << 16) | 4,
        /// <summary>通信タイムアウト(ダウンロード結果の初期値)</summary>
        SAAIOKCodeCommnicationTimeout = (5000 << 16) | 5,
        /// <summary>存在確認(PING)エラー</summary>
        SAAINGCodeDeviceExistPingErr = (5001 << 16) | 1,
        /// <summary>キャンセル</summary>
        SAAINGCodeCanceled = (5003 << 16) | 1,
        /// <summary>機器エラー(詳細は呼び出し側が下位 16 ビットに設定)</summary>
        SAAINGCodeDeviceExistOutFormFormat = 5005 << 16,
        /// <summary>認証エラー</summary>
        SAAINGCodeDeviceCameraAuthError = (5005 << 16) | 401,
        /// <summary>アクセス権限なし</summary>
        SAAINGCodeDeviceCameraWeb403Error = (5005 << 16) | 403,
        /// <summary>機種情報エラー(非対応機種)</summary>
        SAAINGCodeDeviceModelInfoError = (5005 << 16) | 3015,
        /// <summary>機種不一致</summary>
        SAAINGCodeDeviceModelNoMissMatchError = (5005 << 16) | 3016,
        /// <summary>ログダウンロードエラー</summary>
        SAAINGCodeDeviceDownloadLogError = (5005 << 16) | 5002,
        /// <summary>内部処理エラー</summary>
        SAAINGCodeInLogicFalseHanding = (5099 << 16) | 1,
        /// <summary>初期設定不足</summary>
        SAAINGCodeInLogicInsufficientInitSettingsError = (5099 << 16) | 2,
        /// <summary>分岐外の内部処理エラー</summary>
        SAAINGCodeInLogicSwitchDefaultFalseHanding = (5099 << 16) | 3,
    }
}
