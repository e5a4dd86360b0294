using System.Collections.Generic;

namespace Lorvolin.Bus.AdminConsole.AcSettingCtrl
{
    /// <summary>
    /// 拡張アプリ1つ分の情報 (種別・機能ID・インストールID・解除キーとその登録状態)
    /// </summary>
    public class ExtensionAppInfo
    {
        /// <summary>
        /// 拡張アプリの設定 (getApplicationPreference の応答)
        /// </summary>
        public class AplConfig
        {
            /// <summary>応答の原文</summary>
            public string CgiString { get; set; } = string.Empty;
            /// <summary>メジャーバージョン</summary>
            public string MajorVersion { get; set; } = string.Empty;
            /// <summary>マイナーバージョン</summary>
            public string MinorVersion { get; set; } = string.Empty;
            /// <summary>設定名 → [型, 値]</summary>
            public Dictionary<string, List<string>> AplConfigDict { get; } = new Dictionary<string, List<string>>();
        }

        /// <summary>拡張アプリ種別 (例 "XAE202")</summary>
        public string ExtKind { get; set; } = string.Empty;
        /// <summary>機能ID (10進文字列)</summary>
        public string FuncId { get; set; } = string.Empty;
        /// <summary>インストールID (未インストールは空)</summary>
        public string InstallId { get; set; } = string.Empty;
        /// <summary>アプリのバージョン</summary>
        public string AplVersion { get; set; } = string.Empty;
        /// <summary>お試し残り時間</summary>
        public int RemainTraialTime { get; set; }
        /// <summary>設定のダウンロード対象</summary>
        public bool EnableDownload { get; set; }
        /// <summary>識別結果のマルチパートヘッダが新形式 (ナンバーキャッチ)</summary>
        public bool IsNumberCatch_Fix_MultiPtHttpHead { get; set; }
        /// <summary>アクティベーションキー番号</summary>
        public string AkNo { get; set; } = string.Empty;
        /// <summary>登録ID (暗号番号)</summary>
        public string CryptNo { get; set; } = string.Empty;
        /// <summary>解除キー</summary>
        public string RegistrationKey { get; set; } = string.Empty;
        /// <summary>解除キーの状態 (0:未登録 1:登録済 2:登録待ち)</summary>
        public int RegKeyState { get; set; }
        /// <summary>パートナー解除キー</summary>
        public string PartnerRegistrationKey { get; set; } = string.Empty;
        /// <summary>パートナー解除キーの状態</summary>
        public int PartnerRegKeyState { get; set; }
        /// <summary>アプリの設定</summary>
        public AplConfig AplConfigInfo { get; } = new AplConfig();
    }
}
