namespace Lorvolin.Bus.AdminConsole.AcRecCamCtrl
{
    /// <summary>
    /// カメラ起動履歴の1行分と、その解析結果
    /// </summary>
    public class CameraBootHistory
    {
        /// <summary>起動日時(UTC, yyyy.MM.dd HH:mm:ss)</summary>
        public string UtcDate { get; set; }

        /// <summary>起動日時(表示用タイムゾーン)</summary>
        public string StartupDate { get; set; }

        /// <summary>元データ(日時を正規化した履歴行)</summary>
        public string OriginalData { get; set; }

        /// <summary>元データ(日時を表示用タイムゾーンに変換)</summary>
        public string OriginalDataUtc { get; set; }

        /// <summary>ファイル内の行番号(0始まり)</summary>
        public int BootIndex { get; set; }

        /// <summary>製品情報ファイルのパス</summary>
        public string FilePath { get; set; }

        /// <summary>製品情報</summary>
        public CameraProductInfo CamProductinfo { get; set; }

        /// <summary>エラーレベル</summary>
        public string ErrorLevel { get; set; }

        /// <summary>エラー種別</summary>
        public string ErrorKind { get; set; }

        /// <summary>備考</summary>
        public MultiLanguageInfo Remarks { get; set; }

        /// <summary>エラー詳細</summary>
        public MultiLanguageInfo ErrorDetail { get; set; }

        /// <summary>内部情報</summary>
        public MultiLanguageInfo InsideInfo { get; set; }

        /// <summary>再起動要因</summary>
        public RebootKind Factor { get; set; }

        /// <summary>再起動要因詳細</summary>
        public RebootKind FactorDetail { get; set; }

        /// <summary>起動要因</summary>
        public string BootFactor { get; set; }

        /// <summary>報告内容</summary>
        public ReportContentList ReportContent { get; set; }

        /// <summary>起動履歴ファイル名</summary>
        public string BootFileName { get; set; }

        /// <summary>再起動要因の判定元ファイル</summary>
        public RebootKind RebootFileName { get; set; }

        /// <summary>所見</summary>
        public RebootKind Opinion { get; set; }

        /// <summary>対処</summary>
        public RebootKind Coping { get; set; }

        /// <summary>マーク</summary>
        public string IsMark { get; set; }
    }
}
