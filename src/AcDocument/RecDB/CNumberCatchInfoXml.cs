/*
 * Holds one flag saying whether recognition results use the newer multipart header format.
 * XmlSerializer needs the public parameterless constructor; the other constructor only sets the
 * flag.
 */
namespace Lorvolin.Bus.AdminConsole.AcDocument.RecDB
{
    /// <summary>
    /// 識別結果フォルダの info.xml (ナンバーキャッチ用)。XmlSerializer で書き出す
    /// </summary>
    public class CNumberCatchInfoXml
    {
        /// <summary>識別結果のマルチパートヘッダが新形式</summary>
        public bool IsNumberCatch_Fix_MultiPtHttpHead { get; set; }

        /// <summary>XmlSerializer 用</summary>
        public CNumberCatchInfoXml()
        {
        }

        /// <summary>
        /// ヘッダ形式を指定して作成する
        /// </summary>
        public CNumberCatchInfoXml(bool isNumberCatch_Fix_MultiPtHttpHead)
        {
            IsNumberCatch_Fix_MultiPtHttpHead = isNumberCatch_Fix_MultiPtHttpHead;
        }
    }
}
