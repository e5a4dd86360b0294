namespace Lorvolin.Bus.AdminConsole.AcSettingCtrl
{
    /// <summary>
    /// ナンバープレート識別結果1件 (Result.csv の1行)
    /// </summary>
    public class LprResultInfo
    {
        /// <summary>検出あり</summary>
        public bool Detected { get; set; }
        /// <summary>JPEG保存の有無</summary>
        public bool Jpeg { get; set; }
        /// <summary>JPEGの保存パス (結果フォルダからの相対)</summary>
        public string JpegSavePath { get; set; } = string.Empty;
        /// <summary>地名</summary>
        public string Pref { get; set; } = string.Empty;
        /// <summary>分類番号</summary>
        public string ThreeNumber { get; set; } = string.Empty;
        /// <summary>ひらがな</summary>
        public string TypeHiragana { get; set; } = string.Empty;
        /// <summary>一連番号</summary>
        public string FourNumber { get; set; } = string.Empty;
        /// <summary>プレートカウントID</summary>
        public string PlateCountID { get; set; } = string.Empty;
        /// <summary>プレート種別</summary>
        public string PlateType { get; set; } = string.Empty;
        /// <summary>識別時刻</summary>
        public string RecogTime { get; set; } = string.Empty;
        /// <summary>エリア番号 (1, 2, その他 0)</summary>
        public int Area { get; set; }
        /// <summary>エリア内判定 ("A" / "B")</summary>
        public string AreaIn { get; set; } = string.Empty;
        /// <summary>同じエリアの前回との時間差</summary>
        public string AreaTimeDiff { get; set; } = string.Empty;
        /// <summary>プレート幅</summary>
        public string Plate_Width { get; set; } = string.Empty;
        /// <summary>プレート左上座標</summary>
        public string Plate_Lpoint { get; set; } = string.Empty;
        /// <summary>プレート右下座標</summary>
        public string Plate_Rpoint { get; set; } = string.Empty;
        /// <summary>傾き</summary>
        public string Ppm { get; set; } = string.Empty;
        /// <summary>照度差</summary>
        public string BrightDiff { get; set; } = string.Empty;
        /// <summary>照度 下限</summary>
        public string Level_Lo { get; set; } = string.Empty;
        /// <summary>照度 上限</summary>
        public string Level_Hi { get; set; } = string.Empty;
        /// <summary>スコア</summary>
        public string Score { get; set; } = string.Empty;
        /// <summary>入出 (区分)</summary>
        public string InOut { get; set; } = string.Empty;
        /// <summary>カメラモード (SystemAdmin.eCameraResolutionKinds)</summary>
        public System.Enum CameraMode { get; set; }
        /// <summary>取得開始時刻</summary>
        public string StartTime { get; set; } = string.Empty;
        /// <summary>取得終了時刻</summary>
        public string EndTime { get; set; } = string.Empty;
        /// <summary>受信パケット欠損数</summary>
        public int MissingCount { get; set; }
    }
}
