/*
 * Holds the per-device and shared state used to talk to networked recorders and cameras. Each
 * instance keeps one device's address, mask, MAC bytes, login, HTTP and FTP ports, model, version
 * and category. Static members hold settings that every instance sees, such as timeouts, the
 * parallel-run limit, progress callbacks and firmware-update flags. Several instance properties
 * read and write static fields, so a value set through one device object changes it for all of
 * them. The constructor fills per-device defaults, calls its three Create helpers, resets the
 * shared fail-over state and looks up the time-zone index again each time an object is created.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Net;
using System.Collections;
using System.Threading;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

using Lorvolin.Bus.AdminConsole.AcCommon;
using static Lorvolin.Bus.AdminConsole.AcCommon.SystemAdmin;
using Lorvolin.Bus.AdminConsole.AcProtocol;
using Lorvolin.Bus.AdminConsole.AcForms;


namespace Lorvolin.Bus.AdminConsole.AcRecCamCtrl
{
    /// <summary>
    /// デバイス制御クラス　ベースクラス
    /// </summary>
    public partial class DeviceCtrl
    {
        #region 定数定義
        /// <summary>
        /// EXTENDED UNIT機能(NDR-H830-Q)が特別にCAN版バージョンアップ可能なSysVer
        /// </summary>
        public static string ND300SystemVersionCanVersionUpExtendUnit = "2.04";

        /// <summary>
        /// EXTENDED UNIT強制失効機能(NDR-H840-Q)が特別にCAN版バージョンアップ可能なSysVer
        /// </summary>
        public static string HD300SystemVersionCanVersionUpExtendUnit = "1.01";

        /// <summary>
        /// Static, so one abort flag is shared by every DeviceCtrl and starts as false.
        /// </summary>
        public static bool m_IsHelloAbort = false;

        /// <summary>
        /// Get系CGIファイル名の後ろに付ける文字列
        /// </summary>
        public static string GETINFO_SUFFIX = "_ac.cgi";

        /// <summary>
        /// ユーザ名
        /// </summary>
        public static string ADMIN_USERNAME = "admin";

        /// <summary>
        /// パスワード
        /// </summary>
        public static string ADMIN_PASSWORD = "<ADMIN_PASSWORD>";

        /// <summary>
        /// INDIAビスモード延長機能ﾘﾜｰｸ：最大対象バージョン数
        /// </summary>
        public static double REWORK_INDIA_1ST_NORMAL_LIMIT_MAX_VERSION = 1.12;

        /// <summary>
        /// INDIAビスモード延長機能ﾘﾜｰｸ：最大対象バージョン数
        /// </summary>
        public static double REWORK_INDIA_2ND_NORMAL_LIMIT_MAX_VERSION = 1.16;

        /// <summary>
        /// 稼働モニタログファイル名
        /// </summary>
        public static string FILENAME_CPULOAD = "NPCPULOAD.LOG";

        /// <summary>
        /// 起動履歴ログファイル名
        /// </summary>
        public static string FILENAME_BOOTHIST = "NPHWBOOTHIST.LOG";

        /// <summary>
        /// IP設定ログファイル名
        /// </summary>
        public static string FILENAME_IPCONFIG = "NPHWIPCONFIG.LOG";

        /// <summary>
        /// AI-VMDのFuncID
        /// </summary>
        public static string AI_VMD_FuncID = "4f23e0bb-167e-4da5-9bf1-29ecfd8e87dc";

        /// <summary>
        /// 拡張ユニット(WJ-XAE200)
        /// </summary>
        public static string EXTKIND_XAE200 = "W200";
        /// <summary>
        /// 拡張ユニット(WJ-XAE207)
        /// </summary>
        public static string EXTKIND_XAE207 = "U00";
        /// <summary>
        /// 拡張ユニット(WJ-XAE202)
        /// </summary>
        public static string EXTKIND_XAE202 = "U10";

        /// <summary>
        /// MULTIPART/X-MIXED-REPLACEオーバーフロー対応
        /// </summary>
        public static string STR_FIX_MULTIPTHTTPHEAD = "0123456789abcdef";

        /// <summary>KmsAppInfoメジャーバージョン</summary>
        public static string STR_KmsAppInfoMajorVersion = "ctl.majorversion";
        /// <summary>KmsAppInfoマイナーバージョン</summary>
        public static string STR_KmsAppInfoMinorVersion = "ctl.minorversion";

        /// <summary>
        /// Exposes the static m_nFailOverState to derived classes. The constructor writes -1 into
        /// that same field, so creating any new instance resets the value that all the others see.
        /// </summary>
        protected static int DeviceCtrlFailOverState
        {
            get { return m_nFailOverState; }
            set { m_nFailOverState = value; }
        }
        
        #endregion
        // デバイス種別ごとのXMLデバイス情報
        public static Dictionary<eSaDeviceKinds, XmlDeviceInfomation[]> m_xmlDeviceInformation = null;
        /// <summary>
        /// リクエスト実行中に中断要求を受けた場合にTrue、空いた時にfalseになる　
        /// </summary>
        static public int m_RequestCancel = 0;
        /// <summary>
        /// リクエスト実行中に中断要求を受けた場合にTrue、空いた時にfalseになる　LOGDOWNLOAD_S_R用
        /// </summary>
        static public int m_LogDNRequestCancel = 0;
        /// <summary>
        /// Only the reference is readonly. The list starts with 1 and 9, and because the field is
        /// public any caller can still add or remove entries.
        /// </summary>
        static public readonly List<int> MultiTargetCh = new List<int> { 1, 9 };
        // モデル毎の対応機能定義
        private static Dictionary<int, Dictionary<string, Type>>[] m_SupportedCtrlClassTypes = null;
        // ファームフレンド定義
        private static Dictionary<eSaDeviceKinds, Dictionary<int, List<int>>> m_FriendFirmwareTypes = null;
        /// <summary>
        /// Plain static int shared across all instances, starting at 0.
        /// </summary>
        static public int m_RequestAsyncCnt = 0;   //リクエストを投げた回数をカウント
        /// <summary>
        /// These four callback fields are static but are set through instance properties, so
        /// assigning a callback on one object replaces it for every object.
        /// </summary>
        static private DelegateCallbackChangedExecuteState m_delegateCallbackChangedExecuteState = null;
        static private DelegateCallbackChangedExecuteState m_delegateCallbackChangedExecuteState2 = null;
        static private DelegateCallbackChangedExecuteState m_delegateCallbackChangedExecuteStateFirmUp = null;
        static private DelegateCallbackChangedExecuteResult m_delegateCallbackChangedResultCU980FirmUp = null;
        /// <summary>検索したファームを取得するクラスがセットされる引数A</summary>
        static private DelegateCallbackSearchedFirmResult m_delegateCallbackSearchedFirmResult = null;
        // MultiUploadLockのロック用オブジェクト
        static private object[] m_LockObject = new object[] { new object(), new object() };

        /// <summary>
        /// Static cancel flag, shared by all instances and false until set.
        /// </summary>
        static private bool m_bCancel = false;
        /// <summary>
        /// Instance flag that the constructor resets to false.
        /// </summary>
        public bool m_IsSaveLoadFlag;
        #region ログ情報保存
        /// <summary>
        /// The constructor fills this with three folder names in the order HttpLogs, FtpLogs,
        /// TelnetLogs.
        /// </summary>
        private string[] m_LogSaveRootFolderArry ;
        #endregion
        #region プロトコル
        /// <summary>
        /// A single static ProtocolBootP instance is shared by all device objects rather than one
        /// per device.
        /// </summary>
        static private ProtocolBootP s_protocolBootP = new ProtocolBootP();
        static private ProtocolBootP.DelegateCallbackRealtimeDetectDevice s_callbackRealtimeDetectDevice = null;
        #endregion
        #region カメラ種別(大分類)(FUNCTION_ID)
        private static byte[] FILETYPE_FACE_IVMD = { 0x01, 0x09, 0x00, 0x10, 0x00, 0x01 };
        private static byte[] FILETYPE_BEST_SHOT = new byte[] { 0x01, 0x09, 0x00, 0x10, 0x00, 0x02 };
        #endregion
        /// <summary>
        /// Unlike the other progress callbacks this one belongs to the instance, so each device
        /// object can report detection progress to a different receiver.
        /// </summary>
        private DelegateCallbackDetectDeviceProgress m_pCallbackDetectDeviceProgressFunc;

        /// <summary>
        /// Static, so the PingControl set through DevCtrl is shared by every instance.
        /// </summary>
        static private PingControl s_DevCtrl = null;
        protected Dictionary<int, String> m_CgiNameTable;   //CGIファイル名テーブル
        /// <summary>
        /// Null after construction. IPv4Addr and IPv6Addr report 0 while it is null and create an
        /// IPAddress of 0 on their first write.
        /// </summary>
        protected IPAddress m_IPAddress;
        protected IPAddress m_SubnetMask;                   //ｻﾌﾞﾈｯﾄﾏｽｸ
        /// <summary>
        /// MACアドレス
        /// </summary>
        protected byte[] m_MACAddress;
        /// <summary>
        /// The constructor sets this and the password to empty strings. The static ADMIN_USERNAME
        /// and ADMIN_PASSWORD values are not copied in here.
        /// </summary>
        protected String m_strAdminUserName;                //管理コンソールログインユーザー
        protected String m_strAdminPassword;                //管理コンソールログインパスワード
        /// <summary>
        /// The constructor sets this to 80.
        /// </summary>
        protected int m_nHttpPortNo;                        //HTTPポート
        /// <summary>
        /// The constructor sets this to 21.
        /// </summary>
        protected int m_nFtpPortNo;                         //FTPポート
        /// <summary>
        /// Only read through CertExpiratDate in this class. It stays DateTime.MinValue unless
        /// assigned.
        /// </summary>
        protected DateTime m_CertExpiratDate;
        // 通信ポートの状態
        protected bool[] m_OpenedPortStateArry;
        // 機種NO.
        protected int m_nModelNo;
        // 機種名
        protected string m_modelName;
        /// <summary>バージョン</summary>
        protected string m_version;

        /// <summary>
        /// デバイス特有の値を汎用的に扱うためのテーブル
        /// </summary>
        protected Dictionary<int, object> m_DeviceValTable;
        /// <summary>
        /// デバイスのカテゴリ
        /// </summary>
        protected int m_nCategory;

        private static bool _isUserInfo;
        private static int signedNoneFwMajorVer;
        private static int signedNoneFwMinorVer;
        private static int midFwMajorVer;
        private static int midFwMinorVer;
        private static int signedFwMajorVer;
        private static int signedFwMinorVer;

        /// <summary>
        /// デバイス種別ゲット
        /// </summary>
        /// <remarks>
        /// ハード依存している為Virtualにして継承先で実装してください。
        /// </remarks>
        /// <returns>デバイス種別</returns>
        public virtual eSaDeviceKinds DeviceType
        {
            // The base class always reports eOther. A derived class must override this to be
            // treated as a specific device kind.
            get { return eSaDeviceKinds.eOther; }
        }
        /// <summary>
        /// 機種NO.ゲット
        /// </summary>
        /// <returns>機種NO.</returns>
        public virtual int ModelNo
        {
            get
            {
                // The constructor does not set m_nModelNo, so this returns 0 until a value is
                // stored.
                return m_nModelNo;
            }
        }
        /// <summary>
        /// 機種名ゲット
        /// </summary>
        /// <returns>機種名</returns>
        public virtual string ModelName
        {
            get
            {
                // The constructor does not set this, so it returns null until assigned, unlike
                // Version, which starts as an empty string.
                return m_modelName;
            }
        }

        /// <summary>
        /// バージョンゲットセット
        /// </summary>
        /// <returns>バージョン</returns>
        public virtual string Version
        {
            get
            {
                return m_version;
            }
            set
            {
                m_version = value;
            }
        }


        /// <summary>
        /// 並列実行可能数
        /// </summary>
        protected static int m_ExecutiveParallelCount = 1;
        /// <summary>
        /// Shared limit on how many operations may run at once, from 1 to 16, starting at 1.
        /// </summary>
        public static int ExecutiveParallelCount
        {
            get
            {
                return m_ExecutiveParallelCount;
            }
            set
            {
                // Out-of-range values such as 0 or 17 throw, and both the count and the stored
                // lock object stay unchanged.
                if (1 <= value && value <= 16)
                {
                    m_ExecutiveParallelCount = value;
                    // The semaphore is created with no free slots and a maximum of value.
                    // Release(value) then opens all of them, so with value 4 up to four callers
                    // can hold it at once.
                    Semaphore semaphore = new Semaphore(0, value);
                    semaphore.Release(value);
                    // Each successful set puts a fresh semaphore at index 1. Any reference already
                    // read from m_LockObject[1] keeps pointing at the previous object and its
                    // counts.
                    m_LockObject[1] = semaphore;
                }
                else
                {
                    throw new ArgumentException("DeviceCtrl::ExecutiveParallelCount::set ERROR");
                }
            }
        }
        /// <summary>
        /// Per-instance flag, false until set, and separate from the static parallel-count
        /// semaphore.
        /// </summary>
        protected bool m_LockExecutiveParallel = false;

        static protected bool m_bOnDownUploadError = false;
        /// <summary>
        /// 一括アップロード時にエラーが発取されたかどうか
        /// </summary>
        public static bool IsExistDownUploadError
        {
            // Read-only from outside. Only DeviceCtrl or its derived classes can set the
            // underlying flag.
            get { return DeviceCtrl.m_bOnDownUploadError; }
        }

        /// <summary>
        /// Each static timeout below is 0 until its setter runs. Every setter replaces zero or
        /// negative input with its own default.
        /// </summary>
        static protected int m_TimeoutSendVersionUpFile;
        /// <summary>
        /// SendVersionUpFileのタイムアウト
        /// </summary>
        public static int TimeoutSendVersionUpFile
        {
            get
            {
                return DeviceCtrl.m_TimeoutSendVersionUpFile;
            }
            set
            {
                // For example, setting 0 or -5 stores 1200000, while 90000 is stored as given.
                DeviceCtrl.m_TimeoutSendVersionUpFile = 0 < value ? value : 1200000;
            }
        }
        static protected int m_TimeoutGetSetdata;
        /// <summary>
        /// get/setdataのタイムアウト
        /// </summary>
        public static int TimeoutGetSetdata
        {
            get
            {
                return DeviceCtrl.m_TimeoutGetSetdata;
            }
            set
            {
                // Non-positive input falls back to 30000.
                DeviceCtrl.m_TimeoutGetSetdata = 0 < value ? value : 30000;
            }
        }
        static protected int m_TimeoutSetup_verup;
        /// <summary>
        /// SendVersionUpFile ( setup_verup )のタイムアウト
        /// </summary>
        public static int TimeoutSetup_verup
        {
            get
            {
                return DeviceCtrl.m_TimeoutSetup_verup;
            }
            set
            {
                // Non-positive input falls back to 20000.
                DeviceCtrl.m_TimeoutSetup_verup = 0 < value ? value : 20000;
            }
        }
        static protected int m_HttpSendTimeout;
        /// <summary>
        /// Http通信のタイムアウト Send
        /// </summary>
        public static int HttpSendTimeout
        {
            get
            {
                return DeviceCtrl.m_HttpSendTimeout;
            }
            set
            {
                // Non-positive input falls back to 60000, the same default as the receive timeout.
                DeviceCtrl.m_HttpSendTimeout = 0 < value ? value : 60000;
            }
        }
        static protected int m_HttpRecvTimeout;
        /// <summary>
        /// Http通信のタイムアウト Recv
        /// </summary>
        public static int HttpRecvTimeout
        {
            get
            {
                return DeviceCtrl.m_HttpRecvTimeout;
            }
            set
            {
                // Non-positive input falls back to 60000.
                DeviceCtrl.m_HttpRecvTimeout = 0 < value ? value : 60000;
            }
        }

        static protected int m_TimeoutDLSDCardSetting;
        /// <summary>
        /// DL-SDカード設定のタイムアウト
        /// </summary>
        public static int TimeoutDLSDCardSetting
        {
            get
            {
                return DeviceCtrl.m_TimeoutDLSDCardSetting;
            }
            set
            {
                // Non-positive input falls back to 15000.
                DeviceCtrl.m_TimeoutDLSDCardSetting = 0 < value ? value : 15000;
            }
        }

        /// <summary>
        /// リクエスト実行中の変化状態をコンシューマに通知(正常)
        /// </summary>
        public DelegateCallbackChangedExecuteState CallbackChangedExecuteState
        {
            // Instance property over a static field, so every DeviceCtrl returns the same
            // delegate.
            get
            {
                return DeviceCtrl.m_delegateCallbackChangedExecuteState;
            }
            set
            {
                DeviceCtrl.m_delegateCallbackChangedExecuteState = value;
            }
        }

        /// <summary>
        /// リクエスト実行中の変化状態をコンシューマに通知(ユーザＩＦ更新系)
        /// </summary>
        public DelegateCallbackChangedExecuteState CallbackChangedExecuteState2
        {
            // Shared in the same way: the delegate set here is seen by every instance.
            get
            {
                return DeviceCtrl.m_delegateCallbackChangedExecuteState2;
            }
            set
            {
                DeviceCtrl.m_delegateCallbackChangedExecuteState2 = value;
            }
        }

        /// <summary>
        /// リクエスト実行中の変化状態をコンシューマに通知(FirmUp正常)
        /// </summary>
        public DelegateCallbackChangedExecuteState CallbackChangedExecuteStateFirmUp
        {
            // Shared across all instances like the other execute-state callbacks.
            get
            {
                return DeviceCtrl.m_delegateCallbackChangedExecuteStateFirmUp;
            }
            set
            {
                DeviceCtrl.m_delegateCallbackChangedExecuteStateFirmUp = value;
            }
        }

        /// <summary>
        /// CU980のファーム更新を通知
        /// </summary>
        public DelegateCallbackChangedExecuteResult CallbackChangedResultCU980FirmUp
        {
            // Also backed by a static field, so one handler serves every instance.
            get
            {
                return DeviceCtrl.m_delegateCallbackChangedResultCU980FirmUp;
            }
            set
            {
                DeviceCtrl.m_delegateCallbackChangedResultCU980FirmUp = value;
            }
        }

        #region カメラ関連プロパティ
        /// <summary>
        /// IPアドレス
        /// </summary>
        public System.Net.IPAddress IPAddr
        {
            // Returns and stores the same IPAddress object. Later writes through IPv4Addr or
            // IPv6Addr therefore also show up in any reference obtained here.
            get { return this.m_IPAddress; }
            set { this.m_IPAddress = value; }
        }
        /// <summary>
        /// IPv4アドレス
        /// </summary>
        public int IPv4Addr
        {
            get
            {
                if (null == this.m_IPAddress)
                {
                    return 0;
                }
                return (int)this.m_IPAddress.Address;
            }
            set
            {
                if (null == this.m_IPAddress)
                {
                    // Creates a zero address first so the next assignment has an object to write
                    // into.
                    this.m_IPAddress = new IPAddress(0);
                }
                // Writes into the existing object in place rather than replacing it, so anyone
                // holding the IPAddress from IPAddr sees the new value too.
                this.m_IPAddress.Address = value;
            }
        }
        /// <summary>
        /// Reads and writes the same IPAddress.Address value as IPv4Addr, but without narrowing to
        /// int.
        /// </summary>
        public long IPv6Addr
        {
            get
            {
                if (null == this.m_IPAddress)
                {
                    return 0;
                }
                return this.m_IPAddress.Address;
            }
            set
            {
                if (null == this.m_IPAddress)
                {
                    this.m_IPAddress = new IPAddress(0);
                }
                this.m_IPAddress.Address = value;
            }
        }

        /// <summary>
        /// MACアドレス
        /// </summary>
        public byte[] MACAddress
        {
            // Stores and returns the array reference itself, so changing its bytes after
            // assignment changes this device's MAC value.
            get { return this.m_MACAddress; }
            set { this.m_MACAddress = value; }
        }

        /// <summary>
        /// サブネットマスク
        /// </summary>
        public System.Net.IPAddress SubnetMask
        {
            get { return this.m_SubnetMask; }
            set { this.m_SubnetMask = value; }
        }
        public int IPv4SubnetMask
        {
            get
            {
                if (null == this.m_SubnetMask)
                {
                    return 0;
                }
                return (int)this.m_SubnetMask.Address;
            }
            set
            {
                if (null == this.m_SubnetMask)
                {
                    this.m_SubnetMask = new IPAddress(0);
                }
                // As with IPv4Addr, the setter updates the existing mask object in place.
                this.m_SubnetMask.Address = value;
            }
        }
        /// <summary>
        /// 管理コンソールユーザー
        /// </summary>
        public String AdminUserName
        {
            get { return this.m_strAdminUserName; }
            set { this.m_strAdminUserName = value; }
        }
        /// <summary>
        /// 管理コンソールパスワード
        /// </summary>
        public String AdminPassword
        {
            get { return this.m_strAdminPassword; }
            set { this.m_strAdminPassword = value; }
        }
        /// <summary>
        /// HTTPポート
        /// </summary>
        public int HttpPortNo
        {
            get { return this.m_nHttpPortNo; }
            set { this.m_nHttpPortNo = value; }
        }
        /// <summary>
        /// FTPポート
        /// </summary>
        public int FtpPortNo
        {
            get { return this.m_nFtpPortNo; }
            set { this.m_nFtpPortNo = value; }
        }

        /// <summary>
        /// 機種カテゴリ
        /// </summary>
        public int CategoryNo
        {
            get { return this.m_nCategory; }
            set { this.m_nCategory = value; }
        }

        /// <summary>
        /// リアルタイムにデバイスの応答を探索中
        /// </summary>
        static public bool IsRealtimeDeviceDetecting
        {
            // Reads a static member of the ProtocolBootP class, not the state of the
            // s_protocolBootP instance.
            get { return ProtocolBootP.IsRealtimeDeviceDetecting; }
        }

        /// <summary>
        /// INITIALバージョンUP
        /// </summary>
        static protected bool m_InitialVersionUP = false;
        /// <summary>
        /// Static, so the flag is shared by all instances and starts as false.
        /// </summary>
        static public bool InitialVersionUP
        {
            get { return m_InitialVersionUP; }
            set { m_InitialVersionUP = value; }
        }

        /// <summary>
        /// PING後VersionUpCheckボックスの状態の保持
        /// </summary>
        static protected bool m_ChkBoxPing = false;
        static public bool ChkBoxPing
        {
            get { return m_ChkBoxPing; }
            set { m_ChkBoxPing = value; }
        }

        /// <summary>
        /// カメラのVersionUpCheckボックスの状態の保持
        /// </summary>
        static protected bool[] m_ChkBoxUpCam;
        /// <summary>
        /// Null until a caller assigns an array. The getter hands back that same array, not a copy.
        /// </summary>
        static public bool[] UploadCam
        {
            get { return m_ChkBoxUpCam; }
            set { m_ChkBoxUpCam = value; }
        }


        /// <summary>
        /// デバイス探索中の状態をコンシューマに通知する
        /// </summary>
        public DelegateCallbackDetectDeviceProgress CallbackDetectDeviceProgressFunc
        {
            get { return m_pCallbackDetectDeviceProgressFunc; }
            set { m_pCallbackDetectDeviceProgressFunc = value; }
        }
        #region 機種共通処理
        /// <summary>
        /// Camera取得
        /// </summary>
        static public PingControl DevCtrl
        {
            get { return s_DevCtrl; }
            set { s_DevCtrl = value; }
        }

        /// <summary>
        /// CGIログDL機能が使用出来るか?
        /// </summary>
        static bool m_bCGI_LogDownload = false;
        /// <summary>
        /// Static switch, false until set.
        /// </summary>
        static public bool CGI_LogDownload
        {
            get { return m_bCGI_LogDownload; }
            set { m_bCGI_LogDownload = value; }
        }
        /// <summary>
        /// LPR結果CGIの周期時間
        /// </summary>
        static protected int m_LprResultCgiCycTime;
        /// <summary>
        /// Static value with no range check in the setter.
        /// </summary>
        static public int LprResultCgiCycTime
        {
            set { m_LprResultCgiCycTime = value; }
            get { return m_LprResultCgiCycTime; }
        }

        static protected int m_LprResultNum;
        /// <summary>
        /// Static count, 0 until set, and the setter accepts any value.
        /// </summary>
        static public int LprResultNum
        {
            set { m_LprResultNum = value; }
            get { return m_LprResultNum; }
        }

        /// <summary>
        /// コンピュータのタイムゾーン(大阪)を取得
        /// </summary>
        static int timeZone = 0;
        /// <summary>
        /// Replaced with a fresh system list each time an instance is constructed. TimeZone is an
        /// index into this list.
        /// </summary>
        static ReadOnlyCollection<TimeZoneInfo> timeZoneList;
        /// <summary>
        /// Matched as a substring of each time-zone Id, not as an exact Id.
        /// </summary>
        static string timeZoneTokyoID = "Tokyo";
        static int productWithBootNum = 0;

        /// <summary>
        /// タイムゾーンを設定
        /// </summary>
        static public int TimeZone
        {
            // Holds a position in timeZoneList, not an hour offset. The next constructed instance
            // may overwrite a value set here.
            get { return timeZone; }
            set { timeZone = value; }
        }
        #endregion
        /// <summary>
        /// 証明書の期限切れの日時を取得
        /// </summary>
        public DateTime CertExpiratDate
        {
            // Read-only; this class declares no setter.
            get { return m_CertExpiratDate; }
        }
        /// <summary>
        /// 取得した画像をJPEG(320)またはJPEG(640固定)で保存するかどうか
        /// </summary>  I235のアプリ側で呼ばれる
        static protected bool m_JPEGDownload640Fixed = false;
        /// <summary>
        /// Static, so the choice applies to every instance and starts as false.
        /// </summary>
        static public bool JPEGDownload640Fixed
        {
            get { return m_JPEGDownload640Fixed; }
            set { m_JPEGDownload640Fixed = value; }
        }
        #endregion

        #region プロパティ
        #region CGI BIN定数
        public static string KEY_INDIA_BIS_MODE
        {
            get { return ("INDIA_BIS_MODE"); }
        }

        public static string KEY_ROM_MAP
        {
            get { return ("ROM_MAP"); }
        }

        /// <summary>
        /// CGI Bin文字列
        /// </summary>
        public static string CGI_BIN
        {
            get { return ("/cgi-bin/"); }
        }
        public static string CGI_BIN_GETDATA_REQ
        {
            // Built on each read by joining CGI_BIN and the query prefix, which gives
            // "/cgi-bin/getdata?req=".
            get { return (CGI_BIN + "getdata?req="); }
        }
        public static string STRING_COMMA
        {
            get { return (","); }
        }
        /// <summary>HTTPSポート設定パラメータ名</summary>
        public static string KEY_HTTPS_PORT
        {
            get { return "HTTPS_PORT"; }
        }
#endregion CGI BIN定数
        /// <summary>
        /// FTP通信ポートを開く必要があるか
        /// </summary>
        virtual protected bool NeedOpenFtpPort
        {
            // The base class reports false. Derived classes override this when their device needs
            // an FTP port.
            get { return false; }
        }
        /// <summary>Httpプロトコル</summary>
        protected ProtocolHttp HttpCtrl
        {
            // Another name for the HttpProtocol field, so reading or writing either one touches
            // the same object.
            get
            {
                return HttpProtocol;
            }
            set
            {
                HttpProtocol = value;
            }
        }

        /// <summary>
        /// 装着可能なCAMの最大バージョンリストを返す
        /// </summary>
        protected static ArrayList m_CamTypeMaxVersion;

        /// <summary>
        /// 装着可能なRECの最大バージョンリストを返す
        /// </summary>
        static protected ArrayList m_RecTypeMaxVersion;

        /// <summary>
        /// 装着可能なDECの最大バージョンリストを返す
        /// </summary>
        static protected ArrayList m_DecTypeMaxVersion;

        /// <summary>
        /// カメラ初期化用データ
        /// </summary>
        static protected List<FirmVerUpInfo> m_CameraFirmListForMultiUplaod;

        /// <summary>
        /// 接続/切断キューの結果
        /// </summary>
        static protected int m_Result;

        #endregion
        #region プロパティ
        /// <summary>
        /// 暗号化許可状態
        /// </summary>
        protected int EncryptState
        {
            // Wraps m_nEncryptState, which each constructor resets to 0.
            get { return m_nEncryptState; }
            set { m_nEncryptState = value; }
        }
        #endregion

        /// <summary>Httpプロトコル</summary>
        protected ProtocolHttp HttpProtocol;

        /// <summary>
        /// Static and 0 until assigned.
        /// </summary>
        protected static int RequestCountMax;
        //オブジェクトID
        protected static string MPR_ID_SERIALNUMBER;
        protected static string AK_NO_SERIALNUMBER;
        //サーバ証明書
        /// <summary>リザルトコード</summary>
        protected static string RESULT_CODE;
        /// <summary>証明書の共通鍵パス</summary>
        protected static string REG_KEY;
        /// <summary>デバイスログ情報</summary>
        protected List<DeviceLogInfo> m_LogInfoList;

        protected int m_nEncryptState = 0;
        /// <summary>
        /// -1 is the start value, and the constructor writes -1 again for every new instance.
        /// </summary>
        protected static int m_nFailOverState = -1;


        #region コンストラクタ
        /// <summary>
        /// デフォルトコンストラクタ
        /// </summary>
        public DeviceCtrl()
        {
            // Each new object starts with save/load off and an empty per-device value table.
            m_IsSaveLoadFlag = false;
            m_DeviceValTable = new Dictionary<int, object>();
            // Three port flags, all false after construction.
            m_OpenedPortStateArry = new bool[3];
            m_LogSaveRootFolderArry = new string[] { "HttpLogs", "FtpLogs", "TelnetLogs" };
            m_IPAddress = null;
            m_nHttpPortNo = 80;
            m_nFtpPortNo = 21;
            m_strAdminUserName = string.Empty;
            m_strAdminPassword = string.Empty;
            m_version = string.Empty;
            m_nCategory = 0; // 機種カテゴリを初期化
            // These table builders run inside the base constructor, so they finish before any
            // derived constructor body starts.
            CreateCgiNameTable();   //CGIファイル名の定義テーブル作製
            CreateCgiParameterNameTable(); //パラメータ群に対するSmartPssアダプタのパラメータ定義テーブル作製
            CreateLogInformation(); //ログ情報テーブル作成
            // Resets the shared static fail-over state, which clears the value for every other
            // instance too.
            m_nFailOverState = -1;
            m_nEncryptState = 0;

            //標準時間帯の一覧を取得
            timeZoneList = TimeZoneInfo.GetSystemTimeZones();

            // An empty list skips the search and leaves timeZone at its previous value.
            if (0 < timeZoneList.Count)
            {
                for (int i = 0; i < timeZoneList.Count; ++i)
                {// 2012/02/14 変更 タイムゾーンは大阪で固定
                    // The first Id that contains timeZoneTokyoID wins. If none does, timeZone
                    // keeps what it held before, which is 0 for the first instance.
                    if (timeZoneList[i].Id.Contains(timeZoneTokyoID) == true)// 2012/02/14 変更 タイムゾーンは大阪で固定
                    {
                        timeZone = i;
                        // Stops at the first match so that a later Id also containing the text
                        // cannot replace it.
                        break;
                    }
                }
            }
        }
        #endregion
    }
}
