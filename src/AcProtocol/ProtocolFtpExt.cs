/*
 * Talks FTP over one control TcpClient. Connect logs in with USER and PASS and switches to binary;
 * ChangeDirectory, DownloadFile, UploadFile and ListDirectory then go through Run, which refuses
 * when not connected and turns IO and socket exceptions into codes. Each transfer opens a new data
 * connection via PASV, sends the command, streams the data, then reads the closing reply. All
 * commands share m_Stream and m_Reader, so calls must not overlap on one instance. Done maps an
 * accepted reply to 5000/5000 and returns any other reply code as is.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;

namespace Lorvolin.Bus.AdminConsole.AcProtocol
{
    /// <summary>
    /// FTP 通信(パッシブモード、バイナリ転送)
    /// Success is 5000/5000. A failure is the FTP reply code (530, 550 ...) or a transport code of
    /// ProtocolCommon (2 no connection, 11 closed, 14 no answer within Timeout).
    /// </summary>
    public class ProtocolFtpExt : ProtocolCommon
    {
        /// <summary>
        /// In milliseconds; bounds connect waits and send and receive on both control and data
        /// connections.
        /// </summary>
        private const int Timeout = 60000;
        private TcpClient m_Client;
        /// <summary>
        /// Replies are read line by line here, while commands are written straight to m_Stream.
        /// </summary>
        private StreamReader m_Reader;
        private NetworkStream m_Stream;

        public ProtocolFtpExt()
        {
        }

        public ProtocolFtpExt(IPAddress iPAddr, int portNo, string userName, string password)
        {
            HostAddress = iPAddr.ToString();
            PortNo = portNo;
            UserName = userName;
            Password = password;
        }

        /// <summary>接続先(IPアドレス文字列)</summary>
        public string HostAddress { get; set; }
        public int PortNo { get; set; } = 21;
        public string UserName { get; set; }
        public string Password { get; set; }

        /// <summary>接続中か</summary>
        public bool IsConnected
        {
            // TcpClient.Connected reflects the last socket operation, so it can stay true after
            // the server drops the link until a read or write fails.
            get { return null != m_Client && m_Client.Connected; }
        }

        /// <summary>接続してログインし、バイナリ転送にする</summary>
        public int Connect()
        {
            // Any earlier session is closed first, so calling Connect again reconnects.
            Disconnect();
            try
            {
                m_Client = new TcpClient();
                // Waiting on ConnectAsync bounds the connect time; a refused connection surfaces
                // as an AggregateException caught below.
                if (!m_Client.ConnectAsync(HostAddress, PortNo).Wait(Timeout))
                {
                    LastOsError = "connect timeout";
                    Disconnect();
                    return oo2_Timeout;
                }
                m_Client.ReceiveTimeout = Timeout;
                m_Client.SendTimeout = Timeout;
                m_Stream = m_Client.GetStream();
                m_Reader = new StreamReader(m_Stream, Encoding.UTF8);
                string text;
                // The server greeting is read before USER is sent.
                int code = Reply(out text);
                // Each step runs only on the expected reply, so a failing code such as 530 after
                // PASS falls through to Done and is returned unchanged.
                if (220 == code)
                {
                    code = Command("USER " + UserName, out text);
                }
                if (331 == code)
                {
                    code = Command("PASS " + Password, out text);
                }
                if (230 == code)
                {
                    code = Command("TYPE I", out text);
                }
                return Done(code, 200);
            }
            catch (Exception ex) when (ex is AggregateException || ex is SocketException)
            {
                LastOsError = ex.GetBaseException().Message;
                Disconnect();
                // Every connect failure maps to 2.
                return oo2_Timeout;
            }
            catch (IOException ex)
            {
                return Failed(ex);
            }
        }

        /// <summary>QUIT して切断する</summary>
        public void Disconnect()
        {
            if (null == m_Client)
            {
                return;
            }
            // QUIT is best effort: an IOException from a dead link is ignored so the client still
            // gets closed.
            try
            {
                if (m_Client.Connected)
                {
                    string text;
                    Command("QUIT", out text);
                }
            }
            catch (IOException)
            {
            }
            // Clearing m_Client makes IsConnected false, which stops Run from sending more
            // commands.
            m_Client.Close();
            m_Client = null;
        }

        public int ChangeDirectory(string path)
        {
            // CWD succeeds only on 250.
            return Run(() => Done(Command("CWD " + path, out _), 250));
        }

        /// <summary>ファイルを取得してローカルに保存する</summary>
        public int DownloadFile(string remotePath, string localPath)
        {
            // The local file is created or overwritten only after RETR gets 125 or 150; any other
            // reply writes no file.
            return Run(() => Transfer("RETR " + remotePath, data =>
            {
                using (FileStream fs = File.Create(localPath))
                {
                    data.CopyTo(fs);
                }
            }));
        }

        /// <summary>ローカルファイルを送る</summary>
        public int UploadFile(string localPath, string remotePath)
        {
            // A missing local file throws FileNotFoundException, an IOException, which Run maps
            // through Failed to 11.
            return Run(() => Transfer("STOR " + remotePath, data =>
            {
                using (FileStream fs = File.OpenRead(localPath))
                {
                    fs.CopyTo(data);
                }
            }));
        }

        /// <summary>LIST の結果(UNIX 形式または DOS 形式)を返す</summary>
        public int ListDirectory(string path, ref List<FtpResultListDirectory> list)
        {
            // list is replaced even on failure, with whatever entries were parsed, possibly none.
            List<FtpResultListDirectory> result = new List<FtpResultListDirectory>();
            int ret = Run(() => Transfer("LIST " + path, data =>
            {
                StreamReader reader = new StreamReader(data, Encoding.UTF8);
                for (string line = reader.ReadLine(); null != line; line = reader.ReadLine())
                {
                    // UNIX form: type flag, then links, owner, group, size, month, day and time
                    // before the name, so a name with spaces stays whole; "drwxr-xr-x 2 root root
                    // 4096 Jan 1 12:00 log" gives folder "log".
                    Match unix = Regex.Match(line, @"^([dl-])\S*\s+\S+\s+\S+\s+\S+\s+\d+\s+\S+\s+\S+\s+\S+\s+(.+)$");
                    // DOS form: date, time, <DIR> or size, then the name, as in "01-02-24 10:00AM
                    // <DIR> logs".
                    Match dos = Regex.Match(line, @"^\S+\s+\S+\s+(<DIR>|\d+)\s+(.+)$", RegexOptions.IgnoreCase);
                    // The UNIX match wins when both match; a line matching neither, such as "total
                    // 8", is dropped.
                    string name = unix.Success ? unix.Groups[2].Value : dos.Success ? dos.Groups[2].Value : null;
                    // For a link "a -> b" only "a" is kept, and links are not flagged as folders.
                    if (unix.Success && "l" == unix.Groups[1].Value && 0 < name.IndexOf(" -> "))
                    {
                        name = name.Substring(0, name.IndexOf(" -> "));
                    }
                    if (null != name && "." != name && ".." != name)
                    {
                        // The DOS pattern ignores case, so "<dir>" is upper-cased before
                        // comparing.
                        result.Add(new FtpResultListDirectory(name, unix.Success ? "d" == unix.Groups[1].Value : "<DIR>" == dos.Groups[1].Value.ToUpperInvariant()));
                    }
                }
            }));
            list = result;
            return ret;
        }

        private int Run(Func<int> action)
        {
            if (!IsConnected)
            {
                LastOsError = "not connected";
                // No command is sent; 11 tells the caller there is no connection.
                return oo11_ConnectionClosed;
            }
            try
            {
                // Cleared before each operation so it describes only this call.
                LastOsError = null;
                return action();
            }
            catch (IOException ex)
            {
                return Failed(ex);
            }
            catch (SocketException ex)
            {
                LastOsError = ex.Message;
                // Socket errors map to 2.
                return oo2_Timeout;
            }
        }

        /// <summary>
        /// PASV でデータ接続を開き、コマンドを送ってデータを読み書きする
        /// </summary>
        private int Transfer(string command, Action<Stream> io)
        {
            string text;
            // A 227 reply carries "(h1,h2,h3,h4,p1,p2)" for the data port.
            int code = Command("PASV", out text);
            if (227 != code)
            {
                return Done(code, 227);
            }
            // Only the port fields are used: (192,168,0,10,195,80) gives 195 * 256 + 80 = 50000.
            Match m = Regex.Match(text, @"(\d+),(\d+),(\d+),(\d+),(\d+),(\d+)");
            using (TcpClient data = new TcpClient())
            {
                // The data connection goes to the control connection's host, as a NAT-safe client does.
                if (!data.ConnectAsync(HostAddress, int.Parse(m.Groups[5].Value) * 256 + int.Parse(m.Groups[6].Value)).Wait(Timeout))
                {
                    LastOsError = "data connect timeout";
                    // Returns before the command is sent, so the server has nothing to answer.
                    return oo2_Timeout;
                }
                data.ReceiveTimeout = Timeout;
                data.SendTimeout = Timeout;
                // The command is sent only once the data connection is open.
                code = Command(command, out text);
                // 125 or 150 mean the transfer starts; a reply such as 550 for a missing file is
                // returned as 550.
                if (125 != code && 150 != code)
                {
                    return Done(code, 150);
                }
                // Disposing the data stream closes the data connection, which ends the data for
                // STOR and lets the server send its final reply.
                using (NetworkStream ds = data.GetStream())
                {
                    io(ds);
                }
            }
            // The closing reply is accepted as 226 or 250.
            code = Reply(out text);
            return Done(code, 226, 250);
        }

        private int Command(string command, out string text)
        {
            // Commands go out as UTF-8 ending in CRLF.
            byte[] b = Encoding.UTF8.GetBytes(command + "\r\n");
            m_Stream.Write(b, 0, b.Length);
            return Reply(out text);
        }

        /// <summary>応答(複数行なら最終行まで)を読み、応答コードを返す</summary>
        private int Reply(out string text)
        {
            StringBuilder sb = new StringBuilder();
            string line = m_Reader.ReadLine();
            // End of stream, or a line too short for a code, counts as a closed connection, which
            // Failed maps to 11.
            if (null == line || 3 > line.Length)
            {
                throw new IOException("connection closed");
            }
            sb.AppendLine(line);
            // A hyphen after the code opens a multi-line reply that ends at a line starting with
            // the same code and a space, as in "220-Welcome" through "220 Ready".
            if (3 < line.Length && '-' == line[3])
            {
                string end = line.Substring(0, 3) + " ";
                do
                {
                    line = m_Reader.ReadLine();
                    if (null == line)
                    {
                        throw new IOException("connection closed");
                    }
                    sb.AppendLine(line);
                }
                while (!line.StartsWith(end));
            }
            text = sb.ToString();
            int code;
            // The code comes from the last line; a non-numeric one gives 0, which no caller passes
            // as accepted.
            return int.TryParse(line.Substring(0, 3), out code) ? code : 0;
        }

        private int Done(int code, params int[] okCodes)
        {
            // Done(226, 226, 250) returns 5000 << 16 | 5000; any unlisted code is returned
            // unchanged.
            if (0 <= Array.IndexOf(okCodes, code))
            {
                return SuccessCode;
            }
            LastOsError = "FTP reply " + code;
            return code;
        }

        private int Failed(IOException ex)
        {
            LastOsError = ex.Message;
            SocketException se = ex.InnerException as SocketException;
            // A timeout shows up as an IOException wrapping a SocketException with TimedOut and
            // gives 14; anything else gives 11.
            return null != se && SocketError.TimedOut == se.SocketErrorCode ? oo14_DataRecvTimeout : oo11_ConnectionClosed;
        }
    }
}
