/*
 * Holds the per-device state a settings job reads and writes. This covers typed values keyed by
 * DeviceProperty, values per channel or file number keyed by DevicePropertyCh, and the send table,
 * follow-up table, CGI list and delays used for sending CGIs. Item reads and writes lock m_Items,
 * which also guards m_ChItems; the lists and tables are not locked. CGISendListChange builds
 * CGIList from CgiSendTable when the list is empty. GetSecurityDelUserList moves CgiSendTable_Next
 * into the send table for a second pass.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using Lorvolin.Bus.AdminConsole.AcRecCamCtrl;

namespace Lorvolin.Bus.AdminConsole.AcSettingCtrl
{
    /// <summary>
    /// 機器1台分の設定データ。ジョブが読み書きする項目 (DeviceProperty / チャンネル別の DevicePropertyCh) と、
    /// CGI送信に使う送信テーブル・CGIリスト・応答データを保持する
    /// </summary>
    public class DevSettingData
    {
        /// <summary>
        /// 設定項目。値の型は項目ごとに決まる (文字列・int・bool・ExtensionAppInfo[] など)
        /// </summary>
        public enum DeviceProperty
        {
            /// <summary>IPアドレス(文字列)</summary>
            IPAddress = 1,
            /// <summary>機種名(文字列)</summary>
            RecCamCtrl_ModelName,
            /// <summary>MACアドレス(文字列)</summary>
            MacAddr,
            /// <summary>カメラタイトル(文字列)</summary>
            CameraTitle,
            /// <summary>シリアル番号(文字列)</summary>
            SerialNO,
            /// <summary>ファームウェアバージョン(文字列)</summary>
            VUVer,
            /// <summary>HTTPS証明書 鍵長(文字列 "2048bit")</summary>
            HttpsCrtKeyStrc,
            /// <summary>HTTPS証明書 鍵生成日時</summary>
            HttpsCrtKeyTime,
            /// <summary>HTTPS証明書 コモンネーム</summary>
            HttpsDomain,
            /// <summary>HTTPS証明書 国</summary>
            HttpsCountry,
            /// <summary>HTTPS証明書 都道府県</summary>
            HttpsStateProv,
            /// <summary>HTTPS証明書 市区町村</summary>
            HttpsLocality,
            /// <summary>HTTPS証明書 組織名</summary>
            HttpsOrganization,
            /// <summary>HTTPS証明書 部門名</summary>
            HttpsOrganUnit,
            /// <summary>HTTPS証明書 認証状態(文言)</summary>
            HttpsValidation,
            /// <summary>機器にログインする管理者ID(文字列)。管理者初期設定の成功時に更新</summary>
            eProp_UserId,
            /// <summary>機器にログインする管理者パスワード(文字列)</summary>
            eProp_Password,
            /// <summary>設定反映結果(eState)</summary>
            ApplySettingResult,
            /// <summary>音声ファイル登録対応(bool)</summary>
            SUPPORT_UPLOAD_MSGAUDIO,
            /// <summary>音源の種類(文字列)</summary>
            MSGAUDIO_TYPE,
            /// <summary>音源ファイルの最大容量 byte(int)</summary>
            MSGAUDIO_BYTESIZE,
            /// <summary>音声ファイル番号の最大値(int)</summary>
            MAX_SIZE_AUDIO_FILE,
            /// <summary>登録できる音声ファイルの拡張子フィルタ(文字列 例 "wav")</summary>
            DIGOTAL_BROACAST_FILEFILTER,
            /// <summary>MPR ID(文字列)。拡張アプリ情報取得 (adam getCameraId) で更新</summary>
            MprId,
            /// <summary>IoT ID(文字列)。拡張モジュール側のカメラ識別ID</summary>
            IotId,
            /// <summary>IoTスロット総数(int)</summary>
            IotSlotTotal,
            /// <summary>IoTスロット使用数(int)</summary>
            IotSlotCurrent,
            /// <summary>IoTモジュールバージョン(文字列)</summary>
            IotVersion,
            /// <summary>エッジコンテナのカメラ識別ID応答(文字列)</summary>
            EXTENSION_CAMERA_LIST,
            /// <summary>エッジコンテナ ROM残容量(int)</summary>
            EXTENSION_CAMERA_ROMREMAINSIZE,
            /// <summary>エッジコンテナ RAM残容量(int)</summary>
            EXTENSION_CAMERA_RAMREMAINSIZE,
            /// <summary>エッジコンテナ バージョン(文字列)</summary>
            EXTENSION_CAMERA_VERSION,
            /// <summary>設定シート項目 時刻・タイムゾーン(int: 0以外で送信対象)</summary>
            setting_common_time_and_zone = 323,
            /// <summary>設定シート項目 ユーザー</summary>
            setting_common_user,
            /// <summary>設定シート項目 IPv4ネットワーク</summary>
            setting_network_ipv4,
            /// <summary>設定シート項目 ネットワーク共通</summary>
            setting_common_network,
            /// <summary>設定シート項目 カメラ画像</summary>
            setting_camera_view,
            /// <summary>設定シート項目 サブカメラ画像</summary>
            setting_sub_camera_view,
            /// <summary>設定シート項目 センサー入力</summary>
            setting_sensor_input,
            /// <summary>拡張アプリ情報(ExtensionAppInfo[])。+5 がエッジコンテナ側の拡張アプリ情報</summary>
            ExtensionAppInfo = 355,
            /// <summary>エッジコンテナ(拡張モジュール)の拡張アプリ情報(ExtensionAppInfo[])</summary>
            StationIotExtSetting = 360,
        }

        /// <summary>
        /// チャンネル別の設定項目 (2ch目以降。インデックス0が2ch目)
        /// </summary>
        public enum DevicePropertyCh
        {
            /// <summary>拡張アプリ情報(ExtensionAppInfo[])</summary>
            ExtensionInfo,
            /// <summary>音声ファイル名称(番号別)</summary>
            AudioFileName,
            /// <summary>音声ファイルコメント(番号別)</summary>
            AudioFileComment,
            /// <summary>音声ファイルのファイル名(番号別)</summary>
            AudioFileFileName,
        }

        /// <summary>
        /// 実行情報 (ExecuteInfo の値)。スレッドが直接入れる値はほかに 1 設定シート (SettingSheet.LogType.Basic)、
        /// 2 設定の初期化、4 調整値のバックアップ、6 CGIリスト (SystemAdmin.CONSTVAL_6)
        /// </summary>
        public enum eExecuteInfo
        {
            /// <summary>一括設定 (CgiCreate で送信テーブルを作成)</summary>
            Ready = 0,
            /// <summary>調整値の送信</summary>
            EXEC_CAMERA_ADJUSTMENT_SAVE = 3,
        }

        /// <summary>
        /// HTTPメソッド (HttpMethodsType の値)
        /// </summary>
        public enum HTTP_METHODS_OPTION
        {
            /// <summary>
            /// ExecCGIs compares these numbers with its int method type. Any value other than 0 or
            /// 2 is sent as POST there, and URIs without '?' are sent as GET regardless.
            /// </summary>
            GET = 0,
            POST = 1,
            PUT = 2,
        }

        /// <summary>
        /// 設定反映の実行状態
        /// </summary>
        public enum eState
        {
            Ok = 0,
            error,
        }

        /// <summary>
        /// ファームウェア転送モード
        /// </summary>
        public enum eFirmUploadType
        {
            /// <summary>ファームウェアバージョンアップしない</summary>
            DoNotVersionUp = 0,
            /// <summary>指定最大バージョンでアップデート(OSバージョンアップ有)</summary>
            UpdateVersionAbsMaxmumAndOSVersionsUp,
            /// <summary>指定最大バージョン(全バージョンで最大を転送、OSバージョンアップ有)</summary>
            AllVersionAbsMaximumsAndOsUp,
            /// <summary>最大バージョンのみ(対象カメラ全てに最大を転送)</summary>
            AllVersionAbsMaximums,
        }

        /// <summary>エッジコンテナ対応を示す設定データのキー</summary>
        private const string KEY_EXT_CONTAINER_SUPPORT = "EXT_CONTAINER_SUPPORT";
        /// <summary>Docker拡張対応を示す設定データのキー</summary>
        private const string KEY_EXT_DOCKER_SUPPORT = "EXT_DOCKER_SUPPORT";
        /// <summary>応答データの保存ファイル名</summary>
        private const string RESPONSE_FILE_NAME = "Response.txt";

        /// <summary>
        /// Values are stored as object, so each reader must know the item's type; FindExecuteItem,
        /// for example, converts with Convert.ToInt32. Missing keys read as null.
        /// </summary>
        private readonly Dictionary<DeviceProperty, object> m_Items = new Dictionary<DeviceProperty, object>();
        /// <summary>
        /// Keyed first by item, then by channel or file number. Each inner dictionary is created on
        /// the first write for its item, and the m_Items lock guards it too.
        /// </summary>
        private readonly Dictionary<DevicePropertyCh, Dictionary<int, object>> m_ChItems = new Dictionary<DevicePropertyCh, Dictionary<int, object>>();
        /// <summary>
        /// GetSecurityDelUserList replaces this list rather than clearing it. A reference taken
        /// earlier from CgiSendTable keeps the old entries.
        /// </summary>
        private List<CGIText> m_CgiSendTable = new List<CGIText>();
        /// <summary>
        /// Holds CGIs for the pass after administrator registration. GetSecurityDelUserList copies
        /// them out and then empties this list.
        /// </summary>
        private List<CGIText> m_CgiSendTableNext = new List<CGIText>();
        /// <summary>
        /// This class fills the list only when it is empty and never clears it, so a list that is
        /// already present takes priority over the send table.
        /// </summary>
        private List<string> m_CGIList = new List<string>();
        /// <summary>
        /// When built by CGISendListChange this list matches m_CGIList one-to-one. ExecCGIs treats
        /// missing entries as no wait.
        /// </summary>
        private List<int> m_CGIListDelayTime = new List<int>();
        private List<string> m_DiffErrorDeviceProperty = new List<string>();
        /// <summary>
        /// These hold raw values read from Setdata by the Update methods. Until those methods run
        /// they stay empty, so IsSupportEdgeContainerEqualsOn returns false.
        /// </summary>
        private string m_IsSupportEdgeContainer = string.Empty;
        private string m_IsSupportExtDocker = string.Empty;

        /// <summary>実行情報 (eExecuteInfo の値)</summary>
        public int ExecuteInfo { get; set; }

        /// <summary>CGI送信のHTTPメソッド (HTTP_METHODS_OPTION の値)</summary>
        public int HttpMethodsType { get; set; }

        /// <summary>送信後に読み戻した設定データ(getdata応答)の保存先ファイル</summary>
        public string SaveFilePath { get; set; }

        /// <summary>機器の設定データ (getdata応答の "KEY=VALUE" 行)。対応可否の判定に使う</summary>
        public string Setdata { get; set; }

        /// <summary>機器のチャンネル数</summary>
        public int ChannelNum { get; set; } = 1;

        /// <summary>機種番号</summary>
        public int ModelNo { get; set; } = -1;

        /// <summary>AI機種のキー登録後の待ち時間(秒)</summary>
        public int FirmVerUpWaitTimeInternal { get; set; }

        /// <summary>撮像モード変更あり</summary>
        public bool ImageCaptureModeChangeFlag { get; set; }

        /// <summary>管理者登録を伴う送信。CgiSendTable_Next が空になるまで完了を通知しない</summary>
        public bool AdminRegistFlag { get; set; }

        /// <summary>管理者初期設定で登録するユーザー名</summary>
        public string UserAuth_User { get; set; }

        /// <summary>管理者初期設定で登録するパスワード</summary>
        public string UserAuth_Password { get; set; }

        /// <summary>ユーザー認証の状態 (0:未対応 1:未登録 2:登録済)</summary>
        public int UserAuthState { get; set; }

        /// <summary>拡張モジュールの状態 (GetIotExtStatus の値)</summary>
        public int IotExtStatus { get; set; }

        /// <summary>CGIリスト送信の応答データ</summary>
        public string ResponseData { get; set; }

        /// <summary>応答データの保存フォルダ</summary>
        public string ResponseDataPath { get; set; }

        /// <summary>送信で失敗したCGIの送信テーブル内インデックス</summary>
        public List<int> CgiSendError { get; set; } = new List<int>();

        /// <summary>識別結果 (識別結果取得スレッドが解析した結果を追加する)</summary>
        public List<LprResultInfo> ListLprResultInfo { get; set; } = new List<LprResultInfo>();

        /// <summary>今回送信するCGI</summary>
        public List<CGIText> CgiSendTable
        {
            get { return m_CgiSendTable; }
        }

        /// <summary>管理者登録の後に送信するCGI</summary>
        public List<CGIText> CgiSendTable_Next
        {
            get { return m_CgiSendTableNext; }
        }

        /// <summary>CGIリスト ("/cgi-bin/xxx?a=b")</summary>
        public List<string> CGIList
        {
            get { return m_CGIList; }
        }

        /// <summary>CGIリストの各CGI送信前の待ち時間(ミリ秒)</summary>
        public List<int> CGIListDelayTime
        {
            get { return m_CGIListDelayTime; }
        }

        /// <summary>差分チェックで値が一致しなかった設定キー</summary>
        public List<string> DiffErrorDeviceProperty
        {
            get { return m_DiffErrorDeviceProperty; }
        }

        /// <summary>
        /// 設定項目の値を取得する。未設定なら null
        /// </summary>
        public void GetItemValue(DeviceProperty prop, ref object value)
        {
            // All four accessors share this one lock, so item and channel-item reads and writes
            // never interleave.
            lock (m_Items)
            {
                if (!m_Items.TryGetValue(prop, out value))
                {
                    value = null;
                }
            }
        }

        /// <summary>
        /// チャンネル別の設定項目の値を取得する。未設定なら null
        /// </summary>
        public void GetItemValue(DevicePropertyCh prop, ref object value, int ch)
        {
            lock (m_Items)
            {
                Dictionary<int, object> chItems;
                // Cleared first, so an unknown item yields null instead of the caller's earlier
                // value. A missing channel also ends as null through TryGetValue.
                value = null;
                if (m_ChItems.TryGetValue(prop, out chItems))
                {
                    chItems.TryGetValue(ch, out value);
                }
            }
        }

        /// <summary>
        /// 設定項目の値を設定する
        /// </summary>
        public void SetItemValue(DeviceProperty prop, object value)
        {
            lock (m_Items)
            {
                m_Items[prop] = value;
            }
        }

        /// <summary>
        /// チャンネル別の設定項目の値を設定する
        /// </summary>
        public void SetItemValue(DevicePropertyCh prop, object value, int ch)
        {
            lock (m_Items)
            {
                // The first write to an item creates its inner dictionary. Later writes overwrite
                // that channel's value.
                if (!m_ChItems.ContainsKey(prop))
                {
                    m_ChItems[prop] = new Dictionary<int, object>();
                }
                m_ChItems[prop][ch] = value;
            }
        }

        /// <summary>
        /// 実行対象の設定シート項目 (setting_* で値が0以外のもの) を探す
        /// </summary>
        /// <param name="item">見つかった項目の番号。無ければ -1</param>
        /// <returns>見つかったら true</returns>
        public bool FindExecuteItem(out int item)
        {
            item = -1;
            // Scans the seven setting-sheet items in enum order from 323 to 329. When several are
            // set, the lowest-numbered one is returned.
            for (DeviceProperty prop = DeviceProperty.setting_common_time_and_zone; prop <= DeviceProperty.setting_sensor_input; prop++)
            {
                object value = null;
                GetItemValue(prop, ref value);
                // Unset items are skipped. Convert.ToInt32 accepts int, bool or numeric strings
                // and throws for non-numeric text. Example: user 0 and network_ipv4 1 returns 325.
                if (null != value && 0 != Convert.ToInt32(value))
                {
                    item = (int)prop;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 管理者登録後に送信するCGI (ユーザー削除などセキュリティ設定) を送信テーブルへ取り出す
        /// </summary>
        public void GetSecurityDelUserList()
        {
            // The copy is taken before the clear below. Because a new list is assigned, any
            // entries still in CgiSendTable are dropped.
            m_CgiSendTable = new List<CGIText>(m_CgiSendTableNext);
            m_CgiSendTableNext.Clear();
        }

        /// <summary>
        /// CGIリストが無ければ送信テーブルから作成する ("CGI名?パラメータ"、待ち時間0)
        /// </summary>
        /// <returns>0:成功 6:送信するCGIが無い</returns>
        public int CGISendListChange()
        {
            // An existing CGI list is kept and reported as success, so a list the caller filled
            // directly is not rebuilt from the table.
            if (0 < m_CGIList.Count)
            {
                return 0;
            }
            if (0 == m_CgiSendTable.Count)
            {
                // 6 means both the CGI list and the send table are empty.
                return 6;
            }
            // Delays are reset only here, so they line up one-to-one with the rebuilt list. Each
            // entry is 0, which means no wait in ExecCGIs.
            m_CGIListDelayTime.Clear();
            foreach (CGIText cgi in m_CgiSendTable)
            {
                // Uses the same "name?param" form that ExecCGIs builds from a table; for example,
                // setdata with "A=1" becomes "/cgi-bin/setdata?A=1".
                m_CGIList.Add(string.IsNullOrEmpty(cgi.CGIParm) ? cgi.CGIName : cgi.CGIName + "?" + cgi.CGIParm);
                m_CGIListDelayTime.Add(0);
            }
            return 0;
        }

        /// <summary>
        /// CGIリストの応答データを ResponseDataPath\Response.txt に保存する
        /// </summary>
        public void ResponseDataSave()
        {
            // With no folder set, nothing is written and no error is raised.
            if (string.IsNullOrEmpty(ResponseDataPath))
            {
                return;
            }
            // CreateDirectory also makes parent folders and does nothing if they exist. The file
            // is overwritten on each call and written as UTF-8 with a byte order mark.
            Directory.CreateDirectory(ResponseDataPath);
            File.WriteAllText(Path.Combine(ResponseDataPath, RESPONSE_FILE_NAME), ResponseData ?? string.Empty, Encoding.UTF8);
        }

        /// <summary>
        /// 音声ファイル情報 (getdata の AUDIOFILE_NAMEn / COMMENTn / FILENAMEn) を番号別に格納する
        /// </summary>
        public void UpdateAudioFileInfo(string response, int fileNo)
        {
            // Each key ends in the file number, so fileNo 3 reads AUDIOFILE_NAME3. The pattern
            // needs '=' or ',' right after the key, so number 1 does not match AUDIOFILE_NAME10.
            // Missing keys are stored as empty strings.
            SetItemValue(DevicePropertyCh.AudioFileName, GetDataValue("AUDIOFILE_NAME" + fileNo, response), fileNo);
            SetItemValue(DevicePropertyCh.AudioFileComment, GetDataValue("AUDIOFILE_COMMENT" + fileNo, response), fileNo);
            SetItemValue(DevicePropertyCh.AudioFileFileName, GetDataValue("AUDIOFILE_FILENAME" + fileNo, response), fileNo);
        }

        /// <summary>
        /// 設定データからエッジコンテナ対応 (EXT_CONTAINER_SUPPORT) を読み直す
        /// </summary>
        /// <param name="getKeyword">キーワードで値を取り出す関数 (DeviceCtrl.GetKeywordString)</param>
        public void UpdateIsSupportEdgeContainer(Func<string, string, string> getKeyword)
        {
            // Setdata must already be loaded. The function receives the key and the whole setting
            // text, and its result is kept as returned.
            m_IsSupportEdgeContainer = getKeyword(KEY_EXT_CONTAINER_SUPPORT, Setdata);
        }

        /// <summary>
        /// 設定データからDocker拡張対応 (EXT_DOCKER_SUPPORT) を読み直す
        /// </summary>
        public void UpdateIsSupportExtDocker(Func<string, string, string> getKeyword)
        {
            m_IsSupportExtDocker = getKeyword(KEY_EXT_DOCKER_SUPPORT, Setdata);
        }

        /// <summary>
        /// エッジコンテナ対応が "on" か
        /// </summary>
        public bool IsSupportEdgeContainerEqualsOn()
        {
            // The match ignores case, so "ON" counts. Any other value, including empty or null,
            // gives false.
            return string.Equals(m_IsSupportEdgeContainer, "on", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// エッジコンテナの拡張モジュールのバージョン(IotVersion)と状態を更新する
        /// </summary>
        public void UpdateEdgeContainer(string extVersion, string extStatus)
        {
            // A null version is stored as an empty string, so IotVersion always holds a string
            // after this call.
            SetItemValue(DeviceProperty.IotVersion, extVersion ?? string.Empty);
            IotExtStatus = GetIotExtStatus(extStatus);
        }

        /// <summary>
        /// 拡張モジュールの状態 (getIoTComponentStatus の "status" の数値、取得失敗は "0") を値に変換する
        /// </summary>
        /// <returns>1:enable 0:disable -1:不明</returns>
        public int GetIotExtStatus(string extStatus)
        {
            int status;
            // Any integer is accepted, not only 1 or 0. Null or non-numeric text gives -1; for
            // example, "1" gives 1 and "enable" gives -1.
            return int.TryParse(extStatus, out status) ? status : -1;
        }

        /// <summary>
        /// KEY=VALUE (または設定データの KEY,"VALUE") 行から値を取り出す。値を囲む引用符は除く。無ければ空文字
        /// </summary>
        internal static string GetDataValue(string key, string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return string.Empty;
            }
            // Multiline match on a line that starts with the key, then optional whitespace, '=' or
            // ',', and an optional opening quote. It captures lazily up to an optional closing
            // quote, optional CR and the line end, so 'TITLE,"abc"' and 'TITLE=abc' both give abc.
            // The key is escaped, and only the first matching line counts.
            Match m = Regex.Match(text, "(?m)^" + Regex.Escape(key) + @"\s*[,=]""?(.*?)""?\r?$");
            // When nothing matches the result is an empty string, never null.
            return m.Success ? m.Groups[1].Value : string.Empty;
        }
    }
}
