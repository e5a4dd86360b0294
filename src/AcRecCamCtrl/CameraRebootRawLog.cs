using System.Collections.Generic;

namespace Lorvolin.Bus.AdminConsole.AcRecCamCtrl
{
    /// <summary>
    /// 再起動要因解析用ローログ情報クラス
    /// </summary>
    public class CameraRebootRawLog
    {
        /// <summary>
        /// ログ情報を格納する領域です
        /// </summary>
        private string logData;

        /// <summary>
		/// ログファイル名を格納する領域です
		/// </summary>
		private string logFileName;

        /// <summary>
        /// ログ情報を格納する領域にアクセスします
        /// </summary>
        public string LogData
        {
            get { return logData; }
            set { logData = value; }
        }

        /// <summary>
        /// ログファイル名を格納する領域にアクセスします
        /// </summary>
        public string LogFileName
        {
            get { return logFileName; }
            set { logFileName = value; }
        }

 
		
        /// <summary>
        /// デフォルトコンストラクタ
        /// </summary>
        public CameraRebootRawLog()
        {
            // Both values start as empty strings, so an unfilled raw log reads as empty rather
            // than null.
            logData = "";
            logFileName = "";
        }

    }

    /// <summary>
	/// カメラデータ格納クラス。データに差分があった場合の目印となる値を保持する。
	/// </summary>
	public class CameraItem
	{
		/// <summary>
		/// カメラプロパティ項目格納変数です。
		/// </summary>
		private string item;

		/// <summary>
		/// カメラプロパティ項目格納変数です。
		/// </summary>
		public string Item
		{
			get{ return item; }
			set{ item = value; }
		}

          /// <summary>
        /// 差分フラグ格納変数です。(true:差分有、false:差分無)
        /// </summary>
        private bool isDiff;

        /// <summary>
        /// 差分フラグ格納変数にアクセスします
        /// </summary>
        public bool IsDiff
        {
            get { return isDiff; }
            set { isDiff = value; }
        }

		/// <summary>
        /// 内部データ格納変数です。
        /// </summary>
        private string insideData;

		/// <summary>
        /// 内部データ格納変数です。
        /// </summary>
        public string InsideData
        {
            get { return insideData; }
            set { insideData = value; }
        }
		
		/// <summary>
        /// コンストラクタ
        /// </summary>
        public CameraItem()
		{
			// IsDiff true marks that this item differs from the data it was compared with. A new
			// item starts with no difference and empty text.
			item = "";
			isDiff = false;
			insideData = "";
		}
	}
	
	/// <summary>
	/// カメラのCPU負荷情報の格納クラス
	/// </summary>
	public class CamCpuInfo
	{
		/// <summary>
		/// 総CPU使用率格納変数です。
		/// </summary>
		private string cpuLoadData;
		
		/// <summary>
		/// ログ取得時間格納変数です。
		/// </summary>
		private string logGetTime;
		
		/// <summary>
		/// CPUファイル名
		/// </summary>
		private string fileName;
		
		/// <summary>
		/// CPU負荷格納リスト
		/// </summary>
		private List<string> logInfo;
		
		/// <summary>
		/// 総CPU使用率に対するアクセスを行います。
		/// </summary>
		public string CpuLoadData
		{
			get{ return cpuLoadData; }
			set{ cpuLoadData = value; }
		}
		
		/// <summary>
		/// ログ取得時間格納変数にアクセスを行います。
		/// </summary>
		public string LogGetTime
		{
			get{ return logGetTime; }
			set{ logGetTime = value; }
		}

		/// <summary>
		/// CPUファイル名格納変数にアクセスを行います。
		/// </summary>
		public string FileName
		{
			get{ return fileName; }
			set{ fileName = value; }
		}
		
		/// <summary>
		/// CPU負荷情報に対するアクセスを行います。
		/// </summary>
		public List<string> LogInfo
		{
			get{ return logInfo; }
			set{ logInfo = value; }
		}
		
		/// <summary>
		/// コンストラクタ
		/// </summary>
		public CamCpuInfo()
		{
			cpuLoadData = "";
			logGetTime = "";
			fileName = "";
			// LogInfo starts as an empty list per instance, so entries can be added straight away.
			// CpuLoadData, LogGetTime and FileName are strings and start empty.
			logInfo = new List<string>();
		}
	}
	
	/// <summary>
	/// カメラVSC情報を格納クラス
	/// </summary>
	public class AvscFileInfo
	{
		/// <summary>
		/// 取得時間格納変数です。
		/// </summary>
		private string finalTime;
		
		/// <summary>
		/// CPU負荷異常の有無格納変数です。
		/// </summary>
		private bool isCpuOverload;
		
		/// <summary>
		/// 取得時間格納変数に対するアクセスを行います。
		/// </summary>
		public string FinalTime
		{
			get{ return finalTime; }
			set{ finalTime = value; }
		}
		
		/// <summary>
		/// CPU負荷異常の有無格納変数に対するアクセスを行います。
		/// </summary>
		public bool IsCpuOverload
		{
			get{ return isCpuOverload; }
			set{ isCpuOverload = value; }
		}
		
		/// <summary>
		/// コンストラクタ
		/// </summary>
		public AvscFileInfo()
		{
			// FinalTime is kept as text and starts empty. IsCpuOverload starts false, so no
			// overload is shown until it is set.
			finalTime = "";
			isCpuOverload = false;
		}
	}
}
