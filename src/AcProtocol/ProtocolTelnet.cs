/*
 * Connect retries Login, which opens a TCP session, answers login and password prompts, and keeps
 * the awaited prompt in m_Prompt. SendCommand later uses m_Prompt, so Connect must come first.
 * Each SendCommand writes through Send and collects text through Receive. Receive stops on a wait
 * string, on idle time or at a deadline. Every read passes through Negotiate, which strips Telnet
 * commands and answers option requests. m_IacState carries a command sequence cut across two reads
 * into the next read.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace Lorvolin.Bus.AdminConsole.AcProtocol
{
    /// <summary>
    /// Telnet 通信(ログインとコマンド送受信)
    /// Success is 5000/5000. A failure is 2 (no connection), 11 (connection closed), 14 (the awaited
    /// text did not come within the timeout) or 401 (the login prompt came back after the password).
    /// Option negotiation is refused except the server's ECHO and SUPPRESS-GO-AHEAD.
    /// </summary>
    public class ProtocolTelnet : ProtocolCommon, IDisposable
    {
        /// <summary>設定項目</summary>
        public enum OptionTelnet
        {
            /// <summary>コマンドと応答の文字コード</summary>
            UnixCharset,
        }

        /// <summary>文字コード</summary>
        public enum OptionCharset
        {
            /// <summary>1バイト文字(既定)</summary>
            ANSI = 0,
            UTF8,
        }

        /// <summary>
        /// WILL, WONT, DO and DONT are the consecutive values 251 to 254, which lets Negotiate test
        /// them as a range.
        /// </summary>
        private const byte IAC = 255, DONT = 254, DO = 253, WONT = 252, WILL = 251, SB = 250, SE = 240;
        /// <summary>
        /// Kept in lower case because they are compared against received text that has already been
        /// lowercased.
        /// </summary>
        private static readonly string[] s_LoginPrompts = { "login:", "username:", "user name:" };
        private const string PasswordPrompt = "password:";
        /// <summary>プロンプト不明時、応答が途切れてから受信を終えるまでの時間(ミリ秒)</summary>
        private const int IdleTime = 1000;

        private TcpClient m_Client;
        private NetworkStream m_Stream;
        private Encoding m_Encoding = Encoding.GetEncoding(28591);
        /// <summary>
        /// Kept as a field so that bytes of a character split between two reads are held and
        /// completed on the next read.
        /// </summary>
        private Decoder m_Decoder = Encoding.GetEncoding(28591).GetDecoder();
        /// <summary>
        /// Set by Login and read by SendCommand; null means the prompt is unknown.
        /// </summary>
        private string m_Prompt;
        /// <summary>
        /// 0 means plain data, 1 after IAC, 2 after an option verb, 3 inside a subnegotiation and 4
        /// after IAC inside one.
        /// </summary>
        private int m_IacState;
        private byte m_IacVerb;

        /// <summary>
        /// 接続してログインする
        /// </summary>
        /// <param name="timeout">接続とログインの待ち時間(ミリ秒)</param>
        /// <param name="prompt">ログイン後のプロンプト(null: 応答が途切れるまで待つ)</param>
        /// <param name="output">ログインまでの受信文字列</param>
        public int Connect(IPAddress iPAddr, int portNo, int timeout, string userName, string password, string prompt, ref string output)
        {
            // Retry count 0 means a single attempt.
            return Connect(iPAddr, portNo, timeout, userName, password, 0, 0, prompt, ref output);
        }

        /// <param name="retryCnt">接続できない時のリトライ回数</param>
        /// <param name="retryInterval">リトライ間隔(ミリ秒)</param>
        public int Connect(IPAddress iPAddr, int portNo, int timeout, string userName, string password, int retryCnt, int retryInterval, string prompt, ref string output)
        {
            int ret = oo2_Timeout;
            // Only the connection-failure code triggers another attempt; a 401 or 14 ends the loop
            // at once. With retryCnt 2, up to three attempts are made.
            for (int i = 0; i <= retryCnt && oo2_Timeout == ret; i++)
            {
                if (0 < i)
                {
                    Thread.Sleep(retryInterval);
                }
                ret = Login(iPAddr, portNo, timeout, userName, password, prompt, ref output);
            }
            return ret;
        }

        private int Login(IPAddress iPAddr, int portNo, int timeout, string userName, string password, string prompt, ref string output)
        {
            // Drops any earlier session and resets the negotiation state, so a sequence left half
            // read there cannot corrupt the new stream.
            Disconnect();
            m_Prompt = prompt;
            m_IacState = 0;
            try
            {
                m_Client = new TcpClient();
                // Wait returns false when the timeout passes first. Connection errors surface as
                // an AggregateException that wraps the SocketException.
                if (!m_Client.ConnectAsync(iPAddr, portNo).Wait(timeout))
                {
                    LastOsError = "connect timeout";
                    Disconnect();
                    return oo2_Timeout;
                }
                m_Stream = m_Client.GetStream();
            }
            catch (Exception ex) when (ex is AggregateException || ex is SocketException)
            {
                LastOsError = ex.GetBaseException().Message;
                Disconnect();
                return oo2_Timeout;
            }
            List<string> waits = new List<string>(s_LoginPrompts) { PasswordPrompt };
            if (null != prompt)
            {
                waits.Add(prompt);
            }
            string text;
            // With no prompt given, the idle flag lets Receive end once data stops arriving for
            // IdleTime.
            int ret = Receive(waits.ToArray(), timeout, null == prompt, out text);
            output = text;
            bool passwordSent = false;
            while (IsSuccess(ret) && null != text)
            {
                // Trimmed and lowercased so that endings such as "Login: " still match the
                // lowercase prompt list.
                string tail = text.TrimEnd().ToLowerInvariant();
                if (Array.Exists(s_LoginPrompts, p => tail.EndsWith(p)))
                {
                    // A login prompt after the password has been sent means the credentials were
                    // refused.
                    if (passwordSent)
                    {
                        LastOsError = "login incorrect";
                        return oo401_Unauthorized;
                    }
                    Write(userName + "\r\n");
                }
                else if (tail.EndsWith(PasswordPrompt) && !passwordSent)
                {
                    Write(password + "\r\n");
                    passwordSent = true;
                }
                else
                {
                    // Any other ending, such as the awaited prompt or an idle stop, ends the login
                    // with the current result.
                    break;
                }
                ret = Receive(waits.ToArray(), timeout, null == prompt, out text);
                // output gathers the text of every round, not just the last one.
                output += text;
            }
            return ret;
        }

        /// <summary>
        /// 文字コードを設定する
        /// </summary>
        public void SetOption(OptionTelnet option, OptionCharset charset)
        {
            m_Encoding = OptionCharset.UTF8 == charset ? Encoding.UTF8 : Encoding.GetEncoding(28591);
            // A new decoder is made so that bytes pending from the previous encoding are not
            // carried over.
            m_Decoder = m_Encoding.GetDecoder();
        }

        /// <summary>
        /// コマンド(改行は呼び出し元が付ける)を送り、待ち時間の間(ログイン時のプロンプトが来ればそこまで)応答を受け取る
        /// </summary>
        public int SendCommand(string command, int waitTime, ref string result)
        {
            int ret = Send(command);
            if (!IsSuccess(ret))
            {
                return ret;
            }
            // Without a known prompt the wait list is empty and idle is off. Reading then runs
            // until waitTime expires.
            ret = Receive(null == m_Prompt ? new string[0] : new[] { m_Prompt }, waitTime, false, out result);
            // Waiting out the time is the normal end here; a closed session ends the output.
            return oo14_DataRecvTimeout == ret || oo11_ConnectionClosed == ret ? SuccessCode : ret;
        }

        /// <summary>
        /// コマンドを送り、いずれかの待ち文字列を含む応答が来るまで待つ
        /// </summary>
        public int SendCommand(string command, int timeout, string[] waitTexts, ref string result)
        {
            int ret = Send(command);
            // Here a match anywhere in the received text, ignoring case, ends the wait. No match
            // returns the receive-timeout code.
            return IsSuccess(ret) ? Receive(waitTexts, timeout, false, out result, true) : ret;
        }

        public bool IsConnected()
        {
            return null != m_Client && m_Client.Connected;
        }

        public void Disconnect()
        {
            if (null != m_Client)
            {
                m_Client.Close();
                m_Client = null;
                m_Stream = null;
            }
        }

        public void Dispose()
        {
            Disconnect();
        }

        private int Send(string command)
        {
            // Connected reflects the socket state as of its last operation.
            if (!IsConnected())
            {
                LastOsError = "not connected";
                return oo11_ConnectionClosed;
            }
            try
            {
                Write(command);
                return SuccessCode;
            }
            catch (IOException ex)
            {
                LastOsError = ex.Message;
                return oo11_ConnectionClosed;
            }
        }

        private void Write(string text)
        {
            byte[] b = m_Encoding.GetBytes(text);
            m_Stream.Write(b, 0, b.Length);
        }

        /// <summary>
        /// 待ち文字列で終わる(contains: を含む)まで受信する。idle なら受信が途切れた時点で終える。
        /// </summary>
        private int Receive(string[] waits, int timeout, bool idle, out string text, bool contains = false)
        {
            StringBuilder sb = new StringBuilder();
            // A negative timeout is clamped to zero, so only text already matching can succeed
            // before the deadline check.
            DateTime end = DateTime.Now.AddMilliseconds(Math.Max(0, timeout));
            DateTime last = DateTime.Now;
            byte[] buf = new byte[4096];
            char[] chars = new char[4096];
            try
            {
                for (; ; )
                {
                    // Waits are checked before each read, so a match already present returns
                    // without reading more.
                    string now = sb.ToString();
                    string tail = now.TrimEnd().ToLowerInvariant();
                    foreach (string w in waits)
                    {
                        // Without contains, a wait must end the trimmed, lowercased text; null or
                        // empty waits are ignored.
                        if (!string.IsNullOrEmpty(w) && (contains ? now.IndexOf(w, StringComparison.OrdinalIgnoreCase) >= 0 : tail.EndsWith(w.ToLowerInvariant())))
                        {
                            text = now;
                            return SuccessCode;
                        }
                    }
                    // An idle stop needs at least some received text, so silence from the start
                    // runs to the deadline.
                    if (idle && 0 < sb.Length && DateTime.Now - last >= TimeSpan.FromMilliseconds(IdleTime))
                    {
                        text = now;
                        return SuccessCode;
                    }
                    if (DateTime.Now >= end)
                    {
                        text = now;
                        LastOsError = "receive timeout";
                        return oo14_DataRecvTimeout;
                    }
                    if (!m_Stream.DataAvailable)
                    {
                        // Poll waits up to 50 ms. Readable with nothing available means the peer
                        // has closed the connection.
                        if (m_Client.Client.Poll(50000, SelectMode.SelectRead) && 0 == m_Client.Available)
                        {
                            text = now;
                            LastOsError = "connection closed";
                            return oo11_ConnectionClosed;
                        }
                        // The Poll wait paces this loop while no data is pending.
                        continue;
                    }
                    int n = m_Stream.Read(buf, 0, buf.Length);
                    last = DateTime.Now;
                    // Negotiate compacts the buffer in place and returns only the data length.
                    int len = Negotiate(buf, n);
                    int nc = m_Decoder.GetChars(buf, 0, len, chars, 0);
                    sb.Append(chars, 0, nc);
                }
            }
            catch (Exception ex) when (ex is IOException || ex is ObjectDisposedException || ex is NullReferenceException)
            {
                text = sb.ToString();
                LastOsError = ex.Message;
                return oo11_ConnectionClosed;
            }
        }

        /// <summary>
        /// Telnet コマンドを取り除いて応答し、データ部分の長さを返す
        /// </summary>
        private int Negotiate(byte[] buf, int n)
        {
            int len = 0;
            // For example, bytes 'a', IAC, WILL, 1, 'b' leave "ab" in buf and send back IAC DO 1.
            for (int i = 0; i < n; i++)
            {
                byte b = buf[i];
                switch (m_IacState)
                {
                    case 0:
                        // len never passes i, so copying data forward inside the same buffer is
                        // safe.
                        if (IAC == b) m_IacState = 1; else buf[len++] = b;
                        break;
                    case 1:
                        // IAC IAC is an escaped data byte 255.
                        if (IAC == b) { buf[len++] = b; m_IacState = 0; }
                        else if (SB == b) m_IacState = 3;
                        else if (WILL <= b && DONT >= b) { m_IacVerb = b; m_IacState = 2; }
                        else m_IacState = 0;
                        break;
                    case 2:
                        // Every DO is refused with WONT. WILL is accepted only for option 1 or 3.
                        // WONT and DONT get no reply.
                        byte answer = DO == m_IacVerb ? WONT : WILL == m_IacVerb ? (1 == b || 3 == b ? DO : DONT) : (byte)0;
                        if (0 != answer) m_Stream.Write(new[] { IAC, answer, b }, 0, 3);
                        m_IacState = 0;
                        break;
                    case 3:
                        // Subnegotiation bytes are dropped until IAC SE.
                        if (IAC == b) m_IacState = 4;
                        break;
                    case 4:
                        m_IacState = SE == b ? 0 : 3;
                        break;
                }
            }
            return len;
        }
    }
}
