namespace Lorvolin.Bus.AdminConsole.AcCommon
{
    /// <summary>
    /// システム管理の共通定義(デバイス種別、進捗状態、機種番号など)
    /// </summary>
    public static class SystemAdmin
    {
        /// <summary>デバイス種別 カメラ(DevType の値)</summary>
        public const int CONSTVAL_1 = 1;
        /// <summary>設定送信の実行種別 6 (CGIリスト送信)</summary>
        public const int CONSTVAL_6 = 6;
        /// <summary>機器エラーの結果クラス</summary>
        public const int CONSTVAL_5005 = 5005;

        /// <summary>
        /// デバイス種別。TargetDeviceInfo.DevType に int で格納する。
        /// 0 から 5 はコントロールクラス登録テーブル(6 種別)の添字になる。
        /// </summary>
        public enum eSaDeviceKinds
        {
            /// <summary>未定義</summary>
            NoDef = -1,
            /// <summary>レコーダ</summary>
            Recorder = 0,
            /// <summary>カメラ</summary>
            Camera = 1,
            /// <summary>デコーダ</summary>
            Decoder = 2,
            /// <summary>ストレージ(MNO 対応機器、Telnet でログを取得する)</summary>
            Storage = 3,
            /// <summary>MNO スイッチ</summary>
            MNOSwitch = 4,
            /// <summary>ハブ(探索応答)</summary>
            Hub = 5,
            /// <summary>Bloom</summary>
            Bloom = 6,
            /// <summary>X2Cube</summary>
            X2Cube = 7,
            /// <summary>その他(DeviceCtrl 基底クラス)</summary>
            eOther = 8,
            /// <summary>機種情報取得 getinfo?FILE=1</summary>
            Getinfo = 9,
            /// <summary>機種情報取得 getinfo.cgi</summary>
            GetInfoCgi = 10,
        }

        /// <summary>
        /// スレッド処理の進捗状態
        /// </summary>
        public enum eProgressDeviceStates
        {
            /// <summary>処理中</summary>
            Processing,
            /// <summary>結果ファイル作成中</summary>
            ProcessResultFile,
            /// <summary>処理終了(結果は Result に格納)</summary>
            Finished,
        }

        /// <summary>
        /// カメラの機種番号(機種タイプ)。名称との対応は DeviceInfoBasic の機種テーブル。
        /// </summary>
        public enum ModelCamera
        {
            /// <summary>機種不明</summary>
            Unknown = -1,
            /// <summary>WV-SC385 (SC384 と同じ機種タイプ)</summary>
            MODEL_CAMERA_WV_SC385 = 55,
            /// <summary>BB シリーズ SPW631</summary>
            BB_SPW631 = 62,
            /// <summary>Maxim 搭載機</summary>
            Maxim = 87,
            /// <summary>汎用カメラ(CamCtrlSetdataS2)</summary>
            MODEL_CAMERA_132 = 132,
            /// <summary>WV-X6533LN</summary>
            MODEL_CAMERA_WV_X6533LN = 267,
            /// <summary>GXE500</summary>
            GXE500 = 500,
        }

        /// <summary>
        /// レコーダの機種番号。メンバ名が機種名。
        /// </summary>
        public enum ModelRecorder
        {
            NX200 = 10,
            NX300 = 11,
            NX400 = 12,
            NU101 = 21,
            NU201 = 22,
            NU300 = 23,
            NU301 = 24,
            EU101 = 25,
            EU201 = 26,
            EU301 = 27,
            NX310 = 28,
            NX410 = 29,
            NX510 = 30,
            EX310 = 31,
            NX210 = 32,
        }

        /// <summary>
        /// MNO 対応機器の機種番号(AdminConsoleConfig.xml の LogDownload/MNO の機種名がメンバ名)。
        /// 0 から 31 は XML 機器情報配列の添字。
        /// </summary>
        public enum ModelMNO
        {
            /// <summary>該当なし</summary>
            NONE = -1,
            MnoMc1NewFw = 0,
            MnoMc2NewFw = 1,
        }

        /// <summary>
        /// 処理区分(成功とみなす結果クラス)
        /// </summary>
        public enum eProcessCategory
        {
            GetCameraInfo = 13000,
            GetCameraInfoAndLog = 18000,
            SetCameraSetting = 19000,
            UpdateFW = 25000,
            SetDecoderSetting = 28000,
        }

        /// <summary>
        /// カメラ解像度モード(LPR 結果ファイル)
        /// </summary>
        public enum eCameraResolutionKinds
        {
            FDH,
            _5M,
            _4K,
        }

        /// <summary>
        /// AI 対応種別(DeviceInfoBasic.IsModelUniphierS の結果)
        /// </summary>
        public enum eExistAI
        {
            /// <summary>対象外</summary>
            None = 0,
            /// <summary>シーン設定あり(種別 1)</summary>
            BBEN = 1,
            /// <summary>AI VMD 固定(種別 2)</summary>
            AIVMDFixed = 2,
        }

        /// <summary>
        /// ファームウェア種類
        /// </summary>
        public enum eFirewareKind
        {
            None,
        }

        /// <summary>
        /// ファーム更新種別
        /// </summary>
        public enum eFirmVerUpKinds
        {
            BUSES,
            BISES,
        }

        /// <summary>
        /// ストレージ接続エラー詳細
        /// </summary>
        public enum eSaStorageErr
        {
            /// <summary>ログイン失敗(機種情報取得結果の下位 16 ビット)</summary>
            Login = 1000,
        }
    }
}
