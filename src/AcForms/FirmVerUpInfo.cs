using System;

namespace Lorvolin.Bus.AdminConsole.AcForms
{
    /// <summary>
    /// フォルダ内のファームウエアファイル1件の情報
    /// </summary>
    public class FirmVerUpInfo
    {
        /// <summary>フルパス</summary>
        public string m_fullPath = string.Empty;

        /// <summary>ファイル名</summary>
        public string m_fileName = string.Empty;

        /// <summary>ファーム名(ファイル名のバージョンより前の部分。同名は同じファームの別バージョン)</summary>
        public string m_FirewareName = string.Empty;

        /// <summary>バージョン文字列 ("1.12")</summary>
        public string m_Version = string.Empty;

        /// <summary>バージョン数値 (1.12、マイナーは2桁)</summary>
        public double m_dVersion;

        /// <summary>ファイル更新日時</summary>
        public DateTime m_update;

        /// <summary>フレンドファームのグループ先頭型式 (-1 はなし)</summary>
        public int m_friendNo = -1;
    }
}
