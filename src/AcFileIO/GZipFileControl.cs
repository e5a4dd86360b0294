/*
 * Opens a gzip file and exposes the decompressed data as a read stream. The caller reads from
 * Stream and must call Close, which disposes the GZipStream and with it the underlying file
 * stream.
 */
using System.IO;
using System.IO.Compression;

namespace Lorvolin.Bus.AdminConsole.AcFileIO
{
    /// <summary>
    /// gzip ファイルの展開読み出し
    /// </summary>
    public class GZipFileControl
    {
        private GZipStream m_gzipStream;

        /// <summary>
        /// gzip ファイルを開く
        /// </summary>
        public GZipFileControl(string filePath)
        {
            // File.OpenRead throws for a missing file, so construction fails instead of returning
            // an unusable object.
            m_gzipStream = new GZipStream(File.OpenRead(filePath), CompressionMode.Decompress);
        }

        /// <summary>
        /// 展開後のデータを読むストリーム
        /// </summary>
        public Stream Stream
        {
            get { return m_gzipStream; }
        }

        /// <summary>
        /// ファイルを閉じる
        /// </summary>
        public void Close()
        {
            m_gzipStream.Dispose();
        }
    }
}
