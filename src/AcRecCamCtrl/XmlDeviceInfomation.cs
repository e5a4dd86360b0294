/*
 * Holds per-model settings for a device. The base class carries a device kind and a model number.
 * XmlDeviceInfomationMNO adds a model name, keywords used to tell models apart, three command file
 * names and two reboot timings in seconds. Every value is set only by a constructor and exposed
 * through get-only properties, so an instance does not change after it is built. Both derived
 * constructors run the base constructor implicitly.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Lorvolin.Bus.AdminConsole.AcCommon;

namespace Lorvolin.Bus.AdminConsole.AcRecCamCtrl
{
    /// <summary>
    /// XMLに登録されている製品の情報を保持するクラス
    /// </summary>
    public class XmlDeviceInfomation
    {
        /// <summary>
        /// 製品種別ペース
        /// </summary>
        private SystemAdmin.eSaDeviceKinds m_deviceType;

        /// <summary>
        /// 機種タイプ
        /// </summary>
        private int m_modelNo;

        /// <summary>
        /// 製品種別ペースのアクセサ
        /// </summary>
        public SystemAdmin.eSaDeviceKinds DeviceType
        {
            get { return m_deviceType; }
        }

        /// <summary>
        /// 機種タイプのアクセサ
        /// </summary>
        public int ModelNo
        {
            get { return m_modelNo; }
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public XmlDeviceInfomation()
        {
            // The cast gives an enum value of -1 whether or not the enum names one. These fields
            // are private with get-only properties, so derived classes cannot assign them and they
            // keep -1.
            m_deviceType = (SystemAdmin.eSaDeviceKinds)(-1);
            m_modelNo = -1;
        }
    }

    /// <summary>
    /// XMLに登録されている製品のMNO対応情報を保持するクラス
    /// </summary>
    public class XmlDeviceInfomationMNO : XmlDeviceInfomation
    {

        /// <summary>
        /// 機種型名
        /// </summary>
        private string m_modelName;

        /// <summary>
        /// 機種型名(MNO対応の主キーのみ)のアクセサ
        /// </summary>
        public string ModelName
        {
            get { return m_modelName; }
        }


        /// <summary>
        /// MNO対応 他のMP/UDPテーブルの機種を判別するためのキーワード
        /// </summary>
        private ReadOnlyCollection<string> m_distinctKeywors;

        /// <summary>
        /// MNO対応 他のMP/UDPテーブルの機種を判別するためのキーワードのアクセサ
        /// </summary>
        public ReadOnlyCollection<string> DistinctKeyword
        {
            // A read-only view over the caller's list. It blocks changes made through this
            // property but reflects later changes the caller makes to the original List.
            get { return m_distinctKeywors; }
        }


        /// <summary>
        /// ログファイル名（HTTP)
        /// </summary>
        private string m_FileNameDownloadLogCommand;

        /// <summary>
        /// ログファイル名（HTTP)のアクセサ
        /// </summary>
        public string FileNameDownloadLogCommand
        {
            // Command file names are stored as given; nothing here checks that the names exist or
            // are non-empty.
            get { return m_FileNameDownloadLogCommand; }
        }


        /// <summary>
        /// 再起動コマンド
        /// </summary>
        private string m_FileNameRebootCommand;

        /// <summary>
        /// 再起動コマンドのアクセサ
        /// </summary>
        public string FileNameRebootCommand
        {
            get { return m_FileNameRebootCommand; }
        }


        /// <summary>
        /// バージョン取得コマンド
        /// </summary>
        private string m_FileNameUploadPropertyCommand;

        /// <summary>
        /// バージョン取得コマンドのアクセサ
        /// </summary>
        public string FileNameUploadPropertyCommand
        {
            get { return m_FileNameUploadPropertyCommand; }
        }


        /// <summary>
        /// 動作確認時に取得した再起動時間(秒)
        /// </summary>
        private int m_TimePingIntervalAfterReboot;

        /// <summary>
        /// 動作確認時に取得した再起動時間(秒)
        /// </summary>
        public int TimePingIntervalAfterReboot
        {
            // Seconds, stored as given and not checked to be positive. The same holds for
            // TimeWaitAfterRebootPingOK.
            get { return m_TimePingIntervalAfterReboot; }
        }


        /// <summary>
        /// PING-OKが出てから動作を許可するまでの待機時間(秒)、ハードによって異なる
        /// </summary>
        private int m_TimeWaitAfterRebootPingOK;

        /// <summary>
        /// PING-OKが出てから動作を許可するまでの待機時間(秒)、ハードによって異なるのアクセサ
        /// </summary>
        public int TimeWaitAfterRebootPingOK
        {
            get { return m_TimeWaitAfterRebootPingOK; }
        }

        /// <summary>
        /// 標準コンストラクタ
        /// </summary>
        /// <param name="modelName">機種型名(MNO用)</param>
        /// <param name="keywords">他のMP/UDPテーブルの機種を判別するためのキーワード</param>
        /// <param name="fileNameLogCommand">ログ取得コマンド(HTTP)</param>
        /// <param name="fileNameRebootCommand">再起動コマンド</param>
        /// <param name="fileNameUploadPropertyCommand">バージョン取得コマンド</param>
        /// <param name="timePingIntervalAfterReboot">動作確認時に取得した再起動時間(秒)</param>
        /// <param name="timeWaitTimeAfterRebootPingOK">PING-OKが出てから動作を許可するまでの待機時間(秒)、ハードによって異なる</param>
        public XmlDeviceInfomationMNO(string modelName, List<string> keywords, string fileNameLogCommand, string fileNameRebootCommand, string fileNameUploadPropertyCommand, int timePingIntervalAfterReboot, int timeWaitTimeAfterRebootPingOK)
        {
            m_modelName = modelName;
            // Wraps keywords without copying it. A null list makes the ReadOnlyCollection
            // constructor throw ArgumentNullException.
            m_distinctKeywors = new ReadOnlyCollection<string>(keywords);
            m_FileNameDownloadLogCommand = fileNameLogCommand;
            m_FileNameRebootCommand = fileNameRebootCommand;
            m_FileNameUploadPropertyCommand = fileNameUploadPropertyCommand;
            m_TimePingIntervalAfterReboot = timePingIntervalAfterReboot;
            m_TimeWaitAfterRebootPingOK = timeWaitTimeAfterRebootPingOK;
        }

        /// <summary>
        /// CGIコンストラクタ
        /// </summary>
        /// <param name="modelName">機種型名(MNO用)</param>
        /// <param name="keywords">他のMP/UDPテーブルの機種を判別するためのキーワード</param>
        /// <param name="fileNameLogCommand">ログ取得コマンド(HTTP)</param>
        public XmlDeviceInfomationMNO(string modelName, List<string> keywords, string fileNameLogCommand)
        {
            // This constructor leaves the reboot and property command names null and both timings
            // at 0. Callers using it should read only ModelName, DistinctKeyword and
            // FileNameDownloadLogCommand.
            m_modelName = modelName;
            m_distinctKeywors = new ReadOnlyCollection<string>(keywords);
            m_FileNameDownloadLogCommand = fileNameLogCommand;
        }
    }
}
