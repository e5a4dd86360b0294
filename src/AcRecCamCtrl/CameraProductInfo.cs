/*
 * Defines plain data holders for the camera admin console: each class is private fields behind
 * get/set properties and, in most cases, a constructor that empties the strings and creates child
 * objects and lists. Nesting ties them together. CadamAppListData holds CadamAppListDetailData
 * entries, each owning a CadamAppInfoDetailData, and RegistrationKeyData and EdgeContainerInfo
 * follow the same list-of-detail pattern. CameraProductInfo gathers CameraItem values, a raw log
 * list, CPU data and config tab data, while ReportContentList holds three RebootKind records and
 * four name-to-flag dictionaries. No class validates input or keeps a count field in step with its
 * list, so callers fill and read them directly.
 */
using System;
using System.Collections.Generic;

namespace Lorvolin.Bus.AdminConsole.AcRecCamCtrl
{
    /// <summary>
    /// 設定変更タブの情報格納クラス
    /// </summary>
    public class CameraConfigTabData
    {
        // 設定変更タブのConfigファイル描画状態を格納する変数
        private string configFileFlg;
        // 設定変更タブのカテゴリを格納するリスト
        private List<string> categoryList;
        // 設定変更タブのサブカテゴリを格納するリスト
        private List<string> subCategoryList;
        // 設定変更タブの主項目を格納するリスト
        private List<string> mainItem;
        // 設定変更タブのアイテム選択操作状態を格納する変数
        private string masterItemStates;
        // 設定変更タブのConfigAddedファイル描画状態を格納する変数
        private int configAddedFileFlg;

        /// <summary>
        /// 設定変更タブのConfigファイル描画状態を格納する変数にアクセスを行います
        /// </summary>
        public string ConfigFileFlg
        {
            // CameraConfigTabData declares no constructor, so this string and the three lists
            // start as null and ConfigAddedFileFlg starts as 0 until a caller assigns them. Assign
            // a list before adding to it.
            get { return configFileFlg; }
            set { configFileFlg = value; }
        }

        /// <summary>
        /// 設定変更タブのカテゴリを格納する変数にアクセスを行います
        /// </summary>
        public List<string> CategoryList
        {
            // The getter hands back the stored list object, so adding a category through
            // CategoryList changes this object. The setter swaps in another list, or null, without
            // copying it.
            get { return categoryList; }
            set { categoryList = value; }
        }

        /// <summary>
        /// 設定変更タブのサブカテゴリを格納する変数にアクセスを行います
        /// </summary>
        public List<string> SubCategoryList
        {
            // Same reference behaviour as CategoryList: callers share the list they read, and the
            // category and subcategory lists are not linked or kept the same length.
            get { return subCategoryList; }
            set { subCategoryList = value; }
        }

        /// <summary>
        /// 設定変更タブの主項目を格納する変数にアクセスを行います
        /// </summary>
        public List<string> MainItem
        {
            // MainItem is a third independent list with the same sharing rules. Nothing here ties
            // its entries to positions in CategoryList or SubCategoryList.
            get { return mainItem; }
            set { mainItem = value; }
        }

        /// <summary>
        /// 設定変更タブのアイテム選択操作状態を格納する変数にアクセスを行います
        /// </summary>
        public string MasterItemStates
        {
            // The selection state is kept as a single string. No format or set of allowed values
            // is enforced here, so any text a caller writes is stored.
            get { return masterItemStates; }
            set { masterItemStates = value; }
        }

        /// <summary>
        /// 設定変更タブのConfigAddedファイル描画状態を格納する変数にアクセスを行います
        /// </summary>
        public int ConfigAddedFileFlg
        {
            // An int, whereas ConfigFileFlg is a string, so the two draw-state values must be set
            // and compared with different types.
            get { return configAddedFileFlg; }
            set { configAddedFileFlg = value; }
        }
    }


    /// <summary>
    /// 多國語化情報取得クラス
    /// </summary>
    public class MultiLanguageInfo
    {
        // コナン標準使用
        private string defaultUse;
        // 日本語版
        private string japanese;
        // 英語版
        private string english;

        // コナン標準使用
        public string DefaultUse
        {
            // The three text variants are independent strings. Nothing in this class falls back
            // from one to another when a value is empty.
            get { return defaultUse; }
            set { defaultUse = value; }
        }
        // 日本語版
        public string Japanese
        {
            get { return japanese; }
            set { japanese = value; }
        }
        // 英語版
        public string English
        {
            get { return english; }
            set { english = value; }
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public MultiLanguageInfo()
        {
            // All three start as empty strings rather than null, so any of them can be read or
            // concatenated right after construction.
            defaultUse = "";
            japanese = "";
            english = "";
        }
    }

    /// <summary>
    /// アプリ情報詳細クラス
    /// </summary>
    public class CadamAppInfoDetailData
    {
        // アプリID
        private string installId;
        // アプリバージョン
        private string version;
        // ROMサイズ
        private string romSize;
        // RAMサイズ
        private string ramSize;
        // CPU使用率
        private string cpuRate;
        // AI機能仕様
        private string useAI;
        // 言語数
        private string langCount;
        // 評価版残り時間
        private string remainTrialTime;
        // SDKバージョン
        private string sdkVersion;
        // チャンネル
        private string channel;
        // 最大メモリーサイズ
        private string memoryLimit;
        // 最大CPU使用率
        private string cpuLimit;

        // アプリID
        public string InstallId
        {
            // Every size, rate, count and limit in this class is held as text exactly as given.
            // Nothing here parses or range-checks them, so numeric comparisons need the caller to
            // convert first.
            get { return installId; }
            set { installId = value; }
        }
        // アプリバージョン
        public string Version
        {
            get { return version; }
            set { version = value; }
        }
        // ROMサイズ
        public string RomSize
        {
            get { return romSize; }
            set { romSize = value; }
        }
        // RAMサイズ
        public string RamSize
        {
            get { return ramSize; }
            set { ramSize = value; }
        }
        // CPU使用率
        public string CpuRate
        {
            get { return cpuRate; }
            set { cpuRate = value; }
        }
        // AI機能仕様
        public string UseAI
        {
            get { return useAI; }
            set { useAI = value; }
        }
        // 言語数
        public string LangCount
        {
            // LangCount is text too. A value such as "3" is not turned into a number or checked
            // against any list of languages.
            get { return langCount; }
            set { langCount = value; }
        }
        // 評価版残り時間
        public string RemainTrialTime
        {
            get { return remainTrialTime; }
            set { remainTrialTime = value; }
        }
        // SDKバージョン
        public string SdkVersion
        {
            get { return sdkVersion; }
            set { sdkVersion = value; }
        }
        // チャンネル
        public string Channel
        {
            // Channel is stored as text with no mapping to other fields. MemoryLimit and CpuLimit
            // below are not compared with RamSize or CpuRate here.
            get { return channel; }
            set { channel = value; }
        }
        // 最大メモリーサイズ
        public string MemoryLimit
        {
            get { return memoryLimit; }
            set { memoryLimit = value; }
        }
        // 最大CPU使用率
        public string CpuLimit
        {
            get { return cpuLimit; }
            set { cpuLimit = value; }
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public CadamAppInfoDetailData()
        {
            installId = String.Empty;
            version = String.Empty;
            romSize = String.Empty;
            ramSize = String.Empty;
            cpuRate = String.Empty;
            langCount = String.Empty;
            remainTrialTime = String.Empty;
            sdkVersion = String.Empty;
            channel = String.Empty;
            memoryLimit = String.Empty;
            cpuLimit = String.Empty;
        }
    }

    /// <summary>
    /// アプリリスト詳細クラス
    /// </summary>
    public class CadamAppListDetailData
    {
        // アプリ種別
        private string appType;
        // アプリ機能
        private string funcId;
        // アプリ情報 CadamAppInfoDetairDataクラス
        private CadamAppInfoDetailData appInfo;

        // アプリ種別
        public string AppType
        {
            // AppType and FuncId are free strings. No set of allowed values is checked, and
            // neither is compared with the fields of AppInfo.
            get { return appType; }
            set { appType = value; }
        }
        // アプリ機能
        public string FuncId
        {
            get { return funcId; }
            set { funcId = value; }
        }
        // アプリ情報
        public CadamAppInfoDetailData AppInfo
        {
            // Returns the CadamAppInfoDetailData instance this entry owns, so edits made through
            // AppInfo change this entry in place. The setter accepts null.
            get { return appInfo; }
            set { appInfo = value; }
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public CadamAppListDetailData()
        {
            // AppInfo is created at construction, so a new entry can be filled through AppInfo
            // right away without first assigning a detail object.
            appType = String.Empty;
            funcId = String.Empty;
            appInfo = new CadamAppInfoDetailData();
        }
    }

    /// <summary>
    /// アプリリスト情報格納クラス
    /// </summary>
    public class CadamAppListData
    {
        // アプリ数格納変数
        private string appCount;
        // 設置可能アプリ数格納変数
        private string maxAppCount;
        // アプリリストに保存する値格納変数
        private List<CadamAppListDetailData> appList;

        // アプリ数
        public string AppCount
        {
            // AppCount is text set separately from AppList, and nothing keeps it equal to
            // AppList.Count. For example, after three entries are added, AppCount still reads
            // empty until a caller sets it.
            get { return appCount; }
            set { appCount = value; }
        }
        // 設置可能アプリ数
        public string MaxAppCount
        {
            // MaxAppCount is also text. It is not compared with AppCount or with the list length,
            // so a list longer than the stated maximum is stored as is.
            get { return maxAppCount; }
            set { maxAppCount = value; }
        }
        // アプリリストリストに保存する値格納変数にアクセスを行います
        public List<CadamAppListDetailData> AppList
        {
            // The getter returns the live list, so entries added through AppList stay in this
            // object. The setter replaces the list without copying.
            get { return appList; }
            set { appList = value; }
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public CadamAppListData()
        {
            appCount = String.Empty;
            maxAppCount = String.Empty;
            // Starts with an empty list, so looping over AppList on a new object runs zero times
            // rather than failing on null.
            appList = new List<CadamAppListDetailData>();
        }
    }

    /// <summary>
    /// 登録キー情報詳細クラス
    /// </summary>
    public class RegistrationKeyListDataInfo
    {
        // 登録キー
        private string key;
        // ライセンス有効期限
        private string remainTime;
        // 評価期間
        private string remainTrialTime;

        // 登録キー
        public string Key
        {
            get { return key; }
            set { key = value; }
        }
        // ライセンス有効期限
        public string RemainTime
        {
            // RemainTime and RemainTrialTime are free text. No unit, date format or numeric
            // conversion is applied here.
            get { return remainTime; }
            set { remainTime = value; }
        }
        // 評価期間
        public string RemainTrialTime
        {
            get { return remainTrialTime; }
            set { remainTrialTime = value; }
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public RegistrationKeyListDataInfo()
        {
            // All three values start as empty strings, so a new key record reads as blank rather
            // than null.
            key = String.Empty;
            remainTime = String.Empty;
            remainTrialTime = String.Empty;
        }
    }

    /// <summary>
    /// 登録キー詳細リストクラス
    /// </summary>
    public class RegistrationKeyListData
    {
        // 機能ID
        private string funcId;
        // 登録キー情報 RegistrationKeyListDataInfoクラス
        private RegistrationKeyListDataInfo regInfo;

        // 機能ID
        public string FuncId
        {
            get { return funcId; }
            set { funcId = value; }
        }
        // 登録キー情報
        public RegistrationKeyListDataInfo RegInfo
        {
            // Returns the owned RegistrationKeyListDataInfo, so changes made through RegInfo.Key
            // and its time fields land in this entry.
            get { return regInfo; }
            set { regInfo = value; }
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public RegistrationKeyListData()
        {
            funcId = String.Empty;
            // RegInfo is created with all three strings empty, so a new entry has a non-null
            // RegInfo until a caller replaces it.
            regInfo = new RegistrationKeyListDataInfo();
        }
    }

    /// <summary>
    /// 登録キー情報格納クラス
    /// </summary>
    public class RegistrationKeyData
    {
        // 登録キーリスト数格納変数
        private string regCount;
        // 登録キーリストに保存する値格納変数
        private List<RegistrationKeyListData> regList;

        // 登録キーリスト数
        public string RegCount
        {
            // RegCount is text and independent of RegList. Adding or removing entries does not
            // update it.
            get { return regCount; }
            set { regCount = value; }
        }
        // 登録キーリストに保存する値格納変数にアクセスを行います
        public List<RegistrationKeyListData> RegList
        {
            get { return regList; }
            set { regList = value; }
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public RegistrationKeyData()
        {
            regCount = String.Empty;
            // The list starts empty, and the getter shares it, so callers add
            // RegistrationKeyListData entries directly to this object's list.
            regList = new List<RegistrationKeyListData>();
        }
    }

    /// <summary>
    /// エッジコンテナ設定情報詳細クラス
    /// </summary>
    public class EdgeContainerDeviceListSettingInfo
    {
        // コンポーネントタイプ
        private string componentType;
        // プラットフォームURL
        private string platformURL;
        // 登録キー
        private string key;

        // コンポーネントタイプ
        public string ComponentType
        {
            get { return componentType; }
            set { componentType = value; }
        }
        // プラットフォームURL
        public string PlatformURL
        {
            // PlatformURL is stored exactly as given. Nothing here parses it as a URI or checks
            // its scheme.
            get { return platformURL; }
            set { platformURL = value; }
        }
        // 登録キー
        public string Key
        {
            get { return key; }
            set { key = value; }
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public EdgeContainerDeviceListSettingInfo()
        {
            // All three settings start empty. Key here is a separate field from
            // RegistrationKeyListDataInfo.Key, and neither updates the other.
            componentType = String.Empty;
            platformURL = String.Empty;
            key = String.Empty;
        }
    }

    /// <summary>
    /// エッジコンテナ情報詳細クラス
    /// </summary>
    public class EdgeContainerDeviceListInfo
    {
        // IPアドレス
        private string iPAddress;
        // 設定情報
        private EdgeContainerDeviceListSettingInfo settings;

        // IPアドレス
        public string IPAddress
        {
            // The address is a plain string. Nothing here parses it or checks its format, so an
            // IPv4 or IPv6 text value, or an empty one, is stored as given.
            get { return iPAddress; }
            set { iPAddress = value; }
        }
        // 設定情報
        public EdgeContainerDeviceListSettingInfo Settings
        {
            get { return settings; }
            set { settings = value; }
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public EdgeContainerDeviceListInfo()
        {
            iPAddress = String.Empty;
            // Settings is created at construction, so each new device entry can be filled through
            // Settings without assigning one first.
            settings = new EdgeContainerDeviceListSettingInfo();
        }
    }

    /// <summary>
    /// エッジコンテナ情報格納クラス
    /// </summary>
    public class EdgeContainerInfo
    {
        // 処理結果
        private string result;
        // エラーコード
        private string code;
        // エラー内容
        private string reason;
        // IoTコンポーネントのタイプ
        private string ioTComponentType;
        // フォーマットバージョン
        private string formatVersion;
        // 端末リスト
        private List<EdgeContainerDeviceListInfo> deviceList;

        // 処理結果
        public string Result
        {
            // Result, Code and Reason are independent strings. Nothing here requires Code or
            // Reason to be set alongside Result, or clears them when Result changes.
            get { return result; }
            set { result = value; }
        }
        // エラーコード
        public string Code
        {
            get { return code; }
            set { code = value; }
        }
        // エラー内容
        public string Reason
        {
            get { return reason; }
            set { reason = value; }
        }
        // IoTコンポーネントのタイプ
        public string IoTComponentType
        {
            // IoTComponentType here and ComponentType in each device's Settings are separate
            // values. Nothing keeps them equal.
            get { return ioTComponentType; }
            set { ioTComponentType = value; }
        }
        // フォーマットバージョン
        public string FormatVersion
        {
            get { return formatVersion; }
            set { formatVersion = value; }
        }
        // 端末リスト
        public List<EdgeContainerDeviceListInfo> DeviceList
        {
            // The getter returns the live list, so EdgeContainerDeviceListInfo entries added
            // through DeviceList stay in this object.
            get { return deviceList; }
            set { deviceList = value; }
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public EdgeContainerInfo()
        {
            result = String.Empty;
            code = String.Empty;
            reason = String.Empty;
            ioTComponentType = String.Empty;
            formatVersion = String.Empty;
            // DeviceList starts empty and all text fields start blank, so a new instance reads as
            // an empty result, not null.
            deviceList = new List<EdgeContainerDeviceListInfo>();
        }
    }

    /// <summary>
    /// カメラの管理コンソールで画面表示するための情報格納クラス
    /// </summary>
    public class CameraProductInfo
    {
        /// <summary>
        /// 背景色の格納変数です。
        /// </summary>
        private bool isItemSelect;

        /// <summary>
        /// 背景色の格納変数です。
        /// </summary>
        private bool isConfigTabItemSelect;

        /// <summary>
        /// 設定変更ファイルで追加されたアイテムのリストを格納するクラス
        /// </summary>
        private string configTabAddItemStates;

        /// <summary>
        /// カメラログから抜粋した生ろぐの領域です
        /// </summary>
        private List<CameraRebootRawLog> rawDataList;

        /// <summary>
        /// エラーの有無を保存する変数です。
        /// </summary>
        private string errorIdent;

        /// <summary>
        /// LinkUpの有無を保存する変数です。
        /// </summary>
        private string linkIdent;

        /// <summary>
        /// Warningの有無を保存する変数です。
        /// </summary>
        private string warningIdent;

        /// <summary>
        /// 警告内容を格納する変数です。
        /// </summary>
        private string warning;

        /// <summary>
        /// Bootイベントの発生状況を保存する変数です。
        /// </summary>
        private string boothistIdent;

        /// <summary>
        /// 対処フラグを保存する変数です。
        /// </summary>
        private string deal;

        /// <summary>
        /// マスタリストアイテムのカメラ名を格納する変数です。
        /// </summary>
        private CameraItem productName;

        /// <summary>
        /// HTTP通信を行うカメラの名前を格納する変数です。
        /// </summary>
        private string originalProductName;
        
        /// <summary>
        /// IPアドレスを格納する変数です。
        /// </summary>
        private string ipAddress;
        
        /// <summary>
        /// IPアドレスソート用の数値を格納する変数です。
        /// </summary>
        private string ipAddressSort;
        
        /// <summary>
        /// カメラバージョンを格納する変数です。
        /// </summary>
        private CameraItem camVersion;
        
        /// <summary>
        /// 前回カメラバージョンを格納する変数です。
        /// </summary>
        private string camVersionPrevious;
        
        /// <summary>
        /// 1stLoderバージョンを格納する変数です。
        /// </summary>
        private CameraItem camVersion1stLoder;

        /// <summary>
        /// U-Bootバージョンを格納する変数です。
        /// </summary>
        private CameraItem camVersionUboot;
        
        /// <summary>
        /// 前回1stLoaderバージョンを格納する変数です。
        /// </summary>
        private string camVersion1stLoderPrevious;

        /// <summary>
        /// 前回U-Bootバージョンを格納する変数です。
        /// </summary>
        private string camVersionUbootPrevious;
        
        /// <summary>
        /// SAFEバージョンを格納する変数です。
        /// </summary>
        private CameraItem camVersionSafe;
        
        /// <summary>
        /// 前回SAFEバージョンを格納する変数です。
        /// </summary>
        private string camVersionSafePrevious;
        
        /// <summary>
        /// シリアルナンバーを格納する変数です。
        /// </summary>
        private CameraItem serialNumber;

        /// <summary>
        /// 出荷日を格納する変数です。
        /// </summary>
        private CameraItem productDate;
        
        /// <summary>
        /// ブート回数を格納する変数です。
        /// </summary>
        private string bootCount;
        
        /// <summary>
        /// 電源ON積算時間を格納する変数です。
        /// </summary>
        private CameraItem camActiveTime;
        
        /// <summary>
        /// MACアドレスを格納する変数です。
        /// </summary>
        private string macAddress;

        /// <summary>
        /// 管理コンソールが付与するNo.を格納する変数です。
        /// マスターリストのみの状態では、マスターリストアイテム追加の順に番号が付けられる。
        /// ライブラリ画像を表示した場合は、以下のルールに従い、0,1,2,3,4,5,6,7...
        /// ・マスターリスト番号：0
        /// ・ライブラリ画像全般：1
        /// ・カメラから取得したライブラリ画像：2
        /// ・マスタリスト無しを除くその他カメラから取得したライブラリ画像：3
        /// ・その他画像全般：4
        /// ・Basler(サードベンダ性)：5
        /// ・ButterFlyVSC(サードベンダ製)：6
        /// Symfonyカメラ(サードベンダー製)：7
        /// </summary>
        private int withBootNum;

        /// <summary>
        /// 比較用のタイムスタンプを格納する変数です。
        /// </summary>
        private string timeStamp;

        /// <summary>
        /// タブに表示する設定情報（マスターリストとCGI取得での情報を結合するための変数）
        /// </summary>
        private CameraConfigTabData camConfData;

        /// <summary>
        /// タブに表示するCPU負荷情報を格納するためのクラス
        /// </summary>
        private CamCpuInfo camCpu;

        /// <summary>
        /// VSCダイアログで表示するVSC情報
        /// </summary>
        private AvscFileInfo avscInfo;

        /// <summary>
        /// 背景色の格納変数にアクセスします
        /// </summary>
        public bool IsItemSelect
        {
            // A bool flag, false after construction. It is set independently of
            // IsConfigTabItemSelect; changing one does not touch the other.
            get { return isItemSelect; }
            set { isItemSelect = value; }
        }

        /// <summary>
        /// 背景色の格納変数にアクセスします
        /// </summary>
        public bool IsConfigTabItemSelect
        {
            get { return isConfigTabItemSelect; }
            set { isConfigTabItemSelect = value; }
        }

        /// <summary>
        /// 設定変更ファイルで追加されたアイテムのリストを格納するクラスにアクセスを行います。
        /// </summary>
        public string ConfigTabAddItemStates
        {
            // Held as a single string, not a list. No separator or structure is imposed here, so
            // callers must agree on the text they store.
            get { return configTabAddItemStates; }
            set { configTabAddItemStates = value; }
        }
        
        /// <summary>
        /// カメラログから抜粋した生ろぐの格納領域にアクセスします
        /// </summary>
        public List<CameraRebootRawLog> RawDataList
        {
            // Returns the live list of CameraRebootRawLog entries. Appending through RawDataList
            // changes this object, and the setter replaces the list without copying.
            get { return rawDataList; }
            set { rawDataList = value; }
        }

        /// <summary>
        /// エラーの有無を保存する変数にアクセスします。
        /// </summary>
        public string ErrorIdent
        {
            // ErrorIdent, LinkIdent, WarningIdent, BoothistIdent and Deal are strings that start
            // empty. They hold whatever callers store, with no fixed set of values enforced in
            // this class.
            get{ return errorIdent; }
            set{ errorIdent = value; }
        }

        /// <summary>
        /// LinkUpの有無を保存する変数にアクセスします。
        /// </summary>
        public string LinkIdent
        {
            get{ return linkIdent; }
            set{ linkIdent = value; }
        }

        /// <summary>
        /// Warningの有無を保存する変数です。
        /// </summary>
        public string WarningIdent
        {
            get{ return warningIdent; }
            set{ warningIdent = value; }
        }

        /// <summary>
        /// 警告内容をを保存する変数です。
        /// </summary>
        public string Warning
        {
            // The warning text is separate from WarningIdent. Setting one never updates the other,
            // so callers keep them consistent themselves.
            get{ return warning; }
            set{ warning = value; }
        }

        /// <summary>
        /// Bootイベントの発生状況を保存する変数にアクセスします。
        /// </summary>
        public string BoothistIdent
        {
            get{ return boothistIdent; }
            set{ boothistIdent = value; }
        }

        /// <summary>
        /// 対処フラグを保存する変数にアクセスします。
        /// </summary>
        public string Deal
        {
            get{ return deal; }
            set{ deal = value; }
        }

        /// <summary>
        /// マスタリストアイテムのカメラ名を格納する変数にアクセスします
        /// </summary>
        public CameraItem ProductName
        {
            // Returns the CameraItem itself, so setting ProductName.Item or ProductName.IsDiff
            // updates this object in place. The setter can swap in another instance or null.
            get{ return productName; }
            set{ productName = value; }
        }

        /// <summary>
        /// HTTP通信を行うカメラの名前を格納する変数にアクセスします
        /// </summary>
        public string OriginalProductName
        {
            // A plain string kept beside ProductName, so the name used for HTTP can differ from
            // the displayed CameraItem value. Neither updates the other.
            get{ return originalProductName; }
            set{ originalProductName = value; }
        }

        /// <summary>
        /// IPアドレスを格納する変数にアクセスします
        /// </summary>
        public string IpAddress
        {
            get{ return ipAddress; }
            set{ ipAddress = value; }
        }

        /// <summary>
        /// IPアドレスソート用の数値を格納する変数にアクセスを行います
        /// </summary>
        public string IpAddressSort
        {
            // Stored as a string, so sorting by this property compares text, not numbers. For
            // example, "10" orders before "9" under a string comparison unless the caller pads the
            // digits.
            get{ return ipAddressSort;  }
            set{ ipAddressSort = value; }
        }

        /// <summary>
        /// カメラバージョンを格納する変数を格納する変数にアクセスします
        /// </summary>
        public CameraItem CamVersion
        {
            // Current versions are CameraItem objects with an IsDiff flag, while the matching
            // Previous properties are plain strings, so only the current side can carry a
            // difference mark.
            get{ return camVersion; }
            set{ camVersion = value; }
        }

        /// <summary>
        /// 1stLoderバージョンを格納する変数にアクセスを行います
        /// </summary>
        public CameraItem CamVersion1stLoder
        {
            get{ return camVersion1stLoder; }
            set{ camVersion1stLoder = value; }
        }
        /// <summary>
        /// U-Bootバージョンを格納する変数にアクセスを行います
        /// </summary>
        public CameraItem CamVersionUboot
        {
            // U-Boot version as a CameraItem, shared by reference like CamVersion. Its Previous
            // partner is the plain string CamVersionUbootPrevious.
            get { return camVersionUboot; }
            set { camVersionUboot = value; }
        }

        /// <summary>
        /// 前回カメラバージョンを格納する変数にアクセスを行います
        /// </summary>
        public string CamVersionPrevious
        {
            // Starts empty. Nothing in this class copies CamVersion.Item into it, so callers must
            // store the earlier value themselves before overwriting the current one.
            get{ return camVersionPrevious; }
            set{ camVersionPrevious = value; }
        }

        /// <summary>
        /// 前回1stLoderバージョンを格納する変数にアクセスを行います
        /// </summary>
        public string CamVersion1stLoderPrevious
        {
            get{ return camVersion1stLoderPrevious; }
            set{ camVersion1stLoderPrevious = value; }
        }

        /// <summary>
        /// Holds the previous U-Boot version as a plain string paired with CamVersionUboot. It
        /// starts empty and carries no IsDiff flag.
        /// </summary>
        public string CamVersionUbootPrevious
        {
            get { return camVersionUbootPrevious; }
            set { camVersionUbootPrevious = value; }
        }
        /// <summary>
        /// SAFEバージョンを格納する変数にアクセスを行います
        /// </summary>
        public CameraItem CamVersionSafe
        {
            get{ return camVersionSafe; }
            set{ camVersionSafe = value; }
        }

        /// <summary>
        /// 前回SAFEバージョンを格納する変数にアクセスを行います
        /// </summary>
        public string CamVersionSafePrevious
        {
            // Previous SAFE version as text. As with the other Previous values, nothing here
            // compares it with CamVersionSafe.Item or sets CamVersionSafe.IsDiff.
            get{ return camVersionSafePrevious; }
            set{ camVersionSafePrevious = value; }
        }

        /// <summary>
        /// シリアルナンバーを格納する変数にアクセスを行います
        /// </summary>
        public CameraItem SerialNumber
        {
            // SerialNumber and ProductDate are CameraItem values, so each can carry its own IsDiff
            // mark alongside its text.
            get{ return serialNumber; }
            set{ serialNumber = value; }
        }

        /// <summary>
        /// 出荷日を格納する変数にアクセスを行います
        /// </summary>
        public CameraItem ProductDate
        {
            get{ return productDate; }
            set{ productDate = value; }
        }

        /// <summary>
        /// ブート回数を格納する変数にアクセスを行います
        /// </summary>
        public string BootCount
        {
            // Kept as a string rather than a CameraItem, so it has no IsDiff flag and is not
            // parsed as a number here.
            get{ return bootCount; }
            set{ bootCount = value; }
        }

        /// <summary>
        /// 電源ON積算時間を格納する変数にアクセスを行います
        /// </summary>
        public CameraItem CamActiveTime
        {
            // Accumulated power-on time as a CameraItem. Its Item text is stored as given with no
            // unit conversion.
            get{ return camActiveTime; }
            set{ camActiveTime = value; }
        }

        /// <summary>
        /// MACアドレスを格納する変数にアクセスを行います
        /// </summary>
        public string MacAddress
        {
            // MacAddress is a plain string, not a CameraItem, and is stored with no format check.
            get{ return macAddress; }
            set{ macAddress = value; }
        }

        /// <summary>
        /// 管理コンソールが付与するNo.を格納する変数にアクセスを行います。
        /// マスターリストのみの状態では、マスターリストアイテム追加の順に番号が付けられる。
        /// ライブラリ画像を表示した場合は、以下のルールに従い、0,1,2,3,4,5,6,7...
        /// ・マスターリスト番号：0
        /// ・ライブラリ画像全般：1
        /// ・カメラから取得したライブラリ画像：2
        /// ・マスタリスト無しを除くその他カメラから取得したライブラリ画像：3
        /// ・その他画像全般：4
        /// ・Basler(サードベンダ性)：5
        /// ・ButterFlyVSC(サードベンダ製)：6
        /// Symfonyカメラ(サードベンダー製)：7
        /// </summary>
        public int WithBootNum
        {
            // Starts at 0, the value the numbering rules above give a master list entry. The
            // setter accepts any int, including negatives, with no range check.
            get{ return withBootNum; }
            set{ withBootNum = value; }
        }

        /// <summary>
        /// 比較用のタイムスタンプを格納する変数にアクセスを行います
        /// </summary>
        public string TimeStamp
        {
            // Kept as text, so comparing two timestamps here is a string comparison unless callers
            // parse them first.
            get{ return timeStamp; }
            set{ timeStamp = value; }
        }

        /// <summary>
        /// タブに表示する設定情報（マスターリストとCGI取得での情報を結合するための変数）
        /// </summary>
        public CameraConfigTabData CamConfData
        {
            // Created by this class's constructor, but CameraConfigTabData sets nothing itself, so
            // the lists inside CamConfData are null until assigned.
            get{ return camConfData; }
            set{ camConfData = value; }
        }

        /// <summary>
        /// タブに表示するCPU負荷情報を格納するためのクラスにアクセスを行います
        /// </summary>
        public CamCpuInfo CamCpu
        {
            // CamCpu starts with empty strings and an empty LogInfo list, so its fields can be
            // read on a new object without null checks.
            get{ return camCpu; }
            set{ camCpu = value; }
        }

        /// <summary>
        /// VSCダイアログで表示するVSC情報にアクセスを行います
        /// </summary>
        public AvscFileInfo AvscInfo
        {
            get{ return avscInfo; }
            set{ avscInfo = value; }
        }
		
		/// <summary>
        /// コンストラクタ
        /// </summary>
        public CameraProductInfo()
        {
			// Every string starts empty, and every CameraItem, the raw log list, CamConfData and
			// CamCpu are new instances, so two CameraProductInfo objects share none of that nested
			// state after construction.
			isItemSelect = false;
			isConfigTabItemSelect = false;
			configTabAddItemStates = String.Empty;
            // 生ログ格納リストをクリアする
            rawDataList = new List<CameraRebootRawLog>();
			errorIdent = String.Empty;
			linkIdent = String.Empty;
			warningIdent = String.Empty;
			warning = String.Empty;
			boothistIdent = String.Empty;
			deal = String.Empty;
			// Each CameraItem starts with Item and InsideData empty and IsDiff false.
			productName = new CameraItem();
			originalProductName = String.Empty;
            ipAddress = String.Empty;
            ipAddressSort = String.Empty;
			camVersion = new CameraItem();
            camVersion1stLoder = new CameraItem(); 
            camVersionUboot = new CameraItem();
			camVersionSafe = new CameraItem();
			camVersionPrevious = String.Empty;
			camVersion1stLoderPrevious = String.Empty;
            camVersionUbootPrevious = String.Empty;
			camVersionSafePrevious = String.Empty;
			serialNumber = new CameraItem();
			productDate = new CameraItem();
			bootCount = String.Empty;
			camActiveTime = new CameraItem();
            macAddress = String.Empty;
			// WithBootNum is the only int field here, and it starts at 0.
			withBootNum = 0;
			timeStamp = String.Empty;
			camConfData = new CameraConfigTabData();
			camCpu = new CamCpuInfo();
        }
		
    }


    /// <summary>
    /// 再起動要因種別格納クラス
    /// </summary>
    public class RebootKind
    {
        /// <summary>
        /// 親から再起動されたか
        /// </summary>
        private String main;

        /// <summary>
        /// 自分自身で再起動されたか
        /// </summary>
        private String self;

        /// <summary>
        /// ログファイルを取得したか
        /// </summary>
        private String cgi;

        /// <summary>
		/// 親から再起動されたかアクセサ
		/// </summary>
        /// <value>親から再起動されたか</value>
        public String Main
        {
            // Main, Self and Cgi are strings, not bools. The class starts them empty and stores
            // whatever marker callers write.
            get { return main; }
            set { main = value; }
        }

        /// <summary>
		/// 自分自身で再起動されたかアクセサ
		/// </summary>
        /// <value>自分自身で再起動されたか</value>
        public String Self
        {
            get { return self; }
            set { self = value; }
        }

        /// <summary>
		/// ログファイルを取得したかアクセサ
		/// </summary>
        /// <value>ログファイルを取得したか</value>
        public String Cgi
        {
            get { return cgi; }
            set { cgi = value; }
        }

		/// <summary>
		/// デフォルトコンストラクタ
		/// </summary>
        public RebootKind()
        {
            // Empty strings rather than null let callers compare these values without a null check
            // on a fresh record.
            main = "";
            self = "";
            cgi = "";
        }
    }
    
    /// <summary>
    /// レポート内容格納クラス
    /// </summary>
    public class ReportContentList
    {
        /// <summary>
        /// 古いシステムオフ時間(参照未)
        /// </summary>
        private string oldSystemOffTime;

        /// <summary>
        /// 古いシステムオフ時間UTC
        /// </summary>
        private string oldSystemOffTimeUTC;

		/// <summary>
        /// 古いログ情報のログ
        /// </summary>
        private string oldSystemOffLogInfo;
		
		/// <summary>
        /// 古いログ情報のログUTC
        /// </summary>
        private string oldSystemOffLogInfoUTC;

        /// <summary>
        /// 古いシステムオフファイル名(参照未)
        /// </summary>
        private string oldSystemOffFileName;

		/// <summary>
        /// 再起動要因の情報① RebootKindクラス
        /// </summary>
        private RebootKind keyword1;
		
		/// <summary>
        /// 再起動要因の情報② RebootKindクラス
        /// </summary>
        private RebootKind keyword2;
		
		/// <summary>
        /// 再起動要因の情報③ RebootKindクラス
        /// </summary>
        private RebootKind keyword3;

		/// <summary>
        /// ログファイル名リスト（未使用）
        /// </summary>
        private Dictionary<string, bool> logList;

		/// <summary>
        /// ログファイル名リストUTC（未使用）
        /// </summary>
        private Dictionary<string, bool> logListUTC;

		/// <summary>
        /// ログファイル名(CGI)リスト（未使用）
        /// </summary>
        private Dictionary<string, bool> logListCGI;

		/// <summary>
        /// ログファイル名(CGI)リストUTC（未使用）
        /// </summary>
		private Dictionary<string, bool> logListUTCCGI;

        /// <summary>
		/// 古いシステムオフ時間(参照未)アクセサ
		/// </summary>
        /// <value>古いシステムオフ時間(参照未)</value>
        public string OldSystemOffTime
        {
            // The time, log and file name values are plain strings, with local and UTC versions
            // stored as separate fields. Setting one never updates its partner.
            get { return oldSystemOffTime; }
            set { oldSystemOffTime = value; }
        }

        /// <summary>
		/// 古いシステムオフ時間UTCアクセサ
		/// </summary>
        /// <value>古いシステムオフ時間UTC</value>
        public string OldSystemOffTimeUTC
        {
            get { return oldSystemOffTimeUTC; }
            set { oldSystemOffTimeUTC = value; }
        }

		/// <summary>
		/// 古いログ情報のログアクセサ
		/// </summary>
        /// <value>古いログ情報のログ</value>
        public string OldSystemOffLogInfo
        {
            get { return oldSystemOffLogInfo; }
            set { oldSystemOffLogInfo = value; }
        }
		
		/// <summary>
		/// 古いログ情報のログUTCアクセサ
		/// </summary>
        /// <value>古いログ情報のログUTC</value>
        public string OldSystemOffLogInfoUTC
        {
            get { return oldSystemOffLogInfoUTC; }
            set { oldSystemOffLogInfoUTC = value; }
        }

        /// <summary>
		/// 古いシステムオフファイル名(参照未)アクセサ
		/// </summary>
        /// <value>古いシステムオフファイル名(参照未)</value>
        public string OldSystemOffFileName
        {
            get { return oldSystemOffFileName; }
            set { oldSystemOffFileName = value; }
        }

        /// <summary>
		/// 再起動要因の情報①アクセサ
		/// </summary>
        /// <value>再起動要因の情報①</value>
        public RebootKind Keyword1
        {
            // Keyword1 to Keyword3 are three separate RebootKind records. The getter returns the
            // stored instance, so setting Keyword1.Main changes this report in place.
            get { return keyword1; }
            set { keyword1 = value; }
        }
		
        /// <summary>
		/// 再起動要因の情報②アクセサ
		/// </summary>
        /// <value>再起動要因の情報②</value>
        public RebootKind Keyword2
        {
            get { return keyword2; }
            set { keyword2 = value; }
        }
		
        /// <summary>
		/// 再起動要因の情報③アクセサ
		/// </summary>
        /// <value>再起動要因の情報③</value>
        public RebootKind Keyword3
        {
            get { return keyword3; }
            set { keyword3 = value; }
        }

        /// <summary>
		/// ログファイル名リスト（未使用）アクセサ
		/// </summary>
        /// <value>ログファイル名リスト</value>
        public Dictionary<string, bool> LogList
        {
            // Maps a name to a flag. Dictionary.Add throws on a key that is already present, while
            // assigning by index overwrites the existing flag.
            get { return logList; }
            set { logList = value; }
        }
        
		/// <summary>
        /// ログファイル名リストアクセサ
		/// </summary>
        /// <value>ログファイル名リスト</value>
        public Dictionary<string, bool> LogListUTC
        {
            get { return logListUTC; }
            set { logListUTC = value; }
        }
        
		/// <summary>
		/// ログファイル名(CGI)リストアクセサ
		/// </summary>
        /// <value>ログファイル名(CGI)リスト</value>
        public Dictionary<string, bool> LogListCGI
        {
            // The CGI dictionaries are separate from LogList and LogListUTC. The same name can
            // appear in several of them with different flags.
            get { return logListCGI; }
            set { logListCGI = value; }
        }

		/// <summary>
		/// ログファイル名(CGI)リストUTCアクセサ
		/// </summary>
        /// <value>ログファイル名(CGI)リストUTC</value>
        public Dictionary<string, bool> LogListUTCCGI
        {
            get { return logListUTCCGI; }
            set { logListUTCCGI = value; }
        }
        
		/// <summary>
		/// デフォルトコンストラクタ
		/// </summary>
        public ReportContentList()
        {
            // All five text fields start as empty strings rather than null.
            oldSystemOffTime = ""; 
            oldSystemOffTimeUTC = ""; 
            oldSystemOffLogInfo = ""; 
            oldSystemOffLogInfoUTC = ""; 
            oldSystemOffFileName = "";
			
			// After construction, each Keyword's Main, Self and Cgi read as empty strings, never
			// null.
			keyword1 = new RebootKind();
            keyword1 .Main= "";
            keyword1.Self = "";
            keyword1.Cgi = "";

			keyword2 = new RebootKind();
			keyword2.Main = "";
            keyword2.Self = "";
            keyword2.Cgi = "";

			keyword3 = new RebootKind();
			keyword3.Main = "";
            keyword3.Self = "";
            keyword3.Cgi = "";

            // All four dictionaries start empty and use the default string comparer, so keys are
            // case-sensitive and "a" and "A" are different entries.
            logList = new Dictionary<string, bool>();
            logListUTC = new Dictionary<string, bool>();
            logListCGI = new Dictionary<string, bool>();
            logListUTCCGI = new Dictionary<string, bool>();
        }

    }

}
