/*
 * Loads an XML file and then answers lookups by XPath relative to the root element. It returns
 * element names, child element texts or a node's text through ref arguments. Each getter returns
 * false when no document is loaded or the path finds no node, and it leaves the ref argument
 * untouched in that case.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace Lorvolin.Bus.AdminConsole.AcFileIO
{
    /// <summary>
    /// 設定XMLの読み出し。パスはルート要素からの相対 ("LogDownload/MNO")
    /// </summary>
    public class XmlDoc
    {
        private XmlDocument m_xmlDocument;

        /// <summary>
        /// XMLファイルを読み込む
        /// </summary>
        /// <returns>読めたら true</returns>
        public bool Load(string filePath)
        {
            // Any exception, such as a missing file, denied access or malformed XML, is swallowed
            // and reported as false; a failed load keeps any document loaded before.
            try
            {
                XmlDocument doc = new XmlDocument();
                doc.Load(filePath);
                m_xmlDocument = doc;
                return true;
            }
            catch (System.Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// 指定ノードの子要素名の一覧
        /// </summary>
        /// <returns>ノードがあれば true</returns>
        public bool GetChildNodeNames(string path, ref string[] names)
        {
            XmlNode node = FindNode(path);
            if (null == node)
            {
                return false;
            }
            // Only element children count, so text, comments and processing instructions are
            // skipped; a node with no child elements gives an empty array.
            names = node.ChildNodes.OfType<XmlElement>().Select(e => e.Name).ToArray();
            return true;
        }

        /// <summary>
        /// 指定ノードの子要素のテキストの一覧
        /// </summary>
        /// <returns>ノードがあれば true</returns>
        public bool GetChildTexts(string path, ref List<string> texts)
        {
            XmlNode node = FindNode(path);
            if (null == node)
            {
                return false;
            }
            texts = node.ChildNodes.OfType<XmlElement>().Select(e => e.InnerText).ToList();
            return true;
        }

        /// <summary>
        /// 指定ノードのテキスト
        /// </summary>
        /// <returns>ノードがあれば true</returns>
        public bool GetText(string path, ref string text)
        {
            XmlNode node = FindNode(path);
            if (null == node)
            {
                return false;
            }
            // InnerText joins the text of all descendants, so a node with child elements returns
            // their text run together.
            text = node.InnerText;
            return true;
        }

        private XmlNode FindNode(string path)
        {
            // SelectSingleNode with the root as context returns the first match; a path starting
            // with '/' is absolute, and an invalid XPath throws.
            return (null == m_xmlDocument || null == m_xmlDocument.DocumentElement) ? null : m_xmlDocument.DocumentElement.SelectSingleNode(path);
        }
    }
}
