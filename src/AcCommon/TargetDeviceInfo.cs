using System;
using System.Net;

namespace Lorvolin.Bus.AdminConsole.AcCommon
{
    /// <summary>
    /// 処理対象デバイスの接続情報と処理状態。各スレッドが状態と結果を書き込み、コールバックで通知する。
    /// </summary>
    public class TargetDeviceInfo
    {
        /// <summary>IP アドレス</summary>
        public IPAddress IpAddress { get; set; }
        /// <summary>HTTP ポート番号</summary>
        public int HttpPort { get; set; } = 80;
        /// <summary>FTP ポート番号</summary>
        public int FtpPort { get; set; } = 21;
        /// <summary>Telnet ポート番号</summary>
        public int TelnetPort { get; set; } = 23;
        /// <summary>レコーダ HTTPS ポート番号</summary>
        public int RecHttpsPort { get; set; } = 443;
        /// <summary>認証ユーザ名</summary>
        public string UserName { get; set; } = string.Empty;
        /// <summary>認証パスワード</summary>
        public string Password { get; set; } = string.Empty;
        /// <summary>HTTPS 通信</summary>
        public bool Https { get; set; }

        /// <summary>進捗状態</summary>
        public SystemAdmin.eProgressDeviceStates DeviceState { get; set; }
        /// <summary>結果コード(クラス &lt;&lt; 16 | 詳細)</summary>
        public int Result { get; set; }
        /// <summary>段階 1 (機種情報) 実施</summary>
        public bool Result1 { get; set; }
        /// <summary>段階 2 実施</summary>
        public bool Result2 { get; set; }
        /// <summary>段階 3 実施</summary>
        public bool Result3 { get; set; }
        /// <summary>段階 4 実施</summary>
        public bool Result4 { get; set; }
        /// <summary>段階 5 実施</summary>
        public bool Result5 { get; set; }
        /// <summary>API の詳細エラーコード</summary>
        public int ResultExt { get; set; }
        /// <summary>PING 失敗</summary>
        public bool ExistPingErr { get; set; }

        /// <summary>デバイス種別(SystemAdmin.eSaDeviceKinds)</summary>
        public int DevType { get; set; } = (int)SystemAdmin.eSaDeviceKinds.NoDef;
        /// <summary>機種番号</summary>
        public int ModelNo { get; set; } = -1;
        /// <summary>機種名</summary>
        public string ModelName { get; set; } = string.Empty;
        /// <summary>代用名称</summary>
        public string AltName { get; set; }
        /// <summary>サフィックス</summary>
        public string Suffix { get; set; }
        /// <summary>機種名が不明(機種チェックを行わない)</summary>
        public bool UnKownFlg { get; set; }
        /// <summary>ファームウェアバージョン</summary>
        public string Version { get; set; }
        /// <summary>ファームウェア</summary>
        public string Firmware { get; set; }
        /// <summary>MAC アドレス</summary>
        public byte[] MacAddr { get; set; }
        /// <summary>シリアル番号</summary>
        public string SerialNo { get; set; }
        /// <summary>UX 機</summary>
        public bool IsUxFlg { get; set; }
        /// <summary>DB 登録カメラ</summary>
        public bool IsDbRegCamera { get; set; }
        /// <summary>設定保存・読込可能</summary>
        public bool IsSaveLoadFlag { get; set; }
        /// <summary>証明書有効期限</summary>
        public DateTime CertExpiratDate { get; set; }
        /// <summary>フェールオーバ状態</summary>
        public int FailOverState { get; set; } = -1;
        /// <summary>暗号化状態</summary>
        public int EncryptState { get; set; }
        /// <summary>MPR ID</summary>
        public string MprId { get; set; }
        /// <summary>拡張コンテナモード</summary>
        public string IotExtContainerMode { get; set; }
        /// <summary>拡張アプリ機能 ID</summary>
        public string KMS_FuncID { get; set; }
        /// <summary>画像キャプチャモード変更あり</summary>
        public bool ImageCaptureModeChanged { get; set; }

        /// <summary>ファーム更新の指定種別(0 は指定なし)</summary>
        public int FirmVerUpType { get; set; }
        /// <summary>ファーム更新対象(選択)</summary>
        public bool CheckBox { get; set; }
        /// <summary>ファーム更新実施</summary>
        public bool FirmUpdate { get; set; }
        /// <summary>更新ファームウェアファイル</summary>
        public string FirmwarePath1 { get; set; }
        /// <summary>更新ファームウェアファイル(2 番目)</summary>
        public string FirmwarePath2 { get; set; }
        /// <summary>ファーム更新後のバージョン</summary>
        public string AfterVersion { get; set; }

        /// <summary>ログ保存フォルダ</summary>
        public string DownloadLogPath { get; set; }
        /// <summary>稼働時間(ログ解析結果)</summary>
        public string ActiveTime { get; set; }
        /// <summary>時計修正あり(ログ解析結果)</summary>
        public bool IsClockRework { get; set; }
    }
}
