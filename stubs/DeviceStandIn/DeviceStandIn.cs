// Stand-in for a networked camera / recorder / network switch and for the extension-key licence
// server, for tests and manual runs. It is NOT the device: it only answers from a device folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace Lorvolin.Bus.AdminConsole.Stubs
{
    /// <summary>
    /// Device stand-in: HTTP (digest and basic auth), FTP and Telnet over one device folder, on 127.0.0.1.
    /// Set the options, call Start(), read the chosen ports, call Stop().
    /// Ports: 0 = pick a free port (the chosen one is in the property after Start), -1 = service off.
    /// No HTTPS: Mono 6.8 cannot make a self-signed certificate at run time (CertificateRequest throws).
    /// </summary>
    public partial class DeviceStandIn : IDisposable
    {
        /// <summary>Device folder the services answer from and store uploads into.</summary>
        public string Folder;
        public string UserName = "admin";
        public string Password = "password";
        public int HttpPort;
        public int FtpPort;
        public int TelnetPort;
        /// <summary>HTTP schemes offered and accepted: "both" (default), "digest" or "basic".</summary>
        public string Auth = "both";
        /// <summary>Licence-server mode: HTTP only, every request is refused (403); no key is ever issued.</summary>
        public bool KeyServer;
        /// <summary>Settings store: a form POST/PUT (application/x-www-form-urlencoded) sets its pairs as lines name,"value" of the stored file (a camera's setdata answer), keeping the other lines.</summary>
        public bool MergeForms;
        /// <summary>Receives one line per HTTP request, FTP command and Telnet line (null = silent).</summary>
        public Action<string> Log;

        static readonly Encoding Latin1 = Encoding.GetEncoding(28591);
        readonly List<TcpListener> m_listeners = new List<TcpListener>();
        readonly List<TcpClient> m_clients = new List<TcpClient>();

        public DeviceStandIn(string folder)
        {
            Folder = Path.GetFullPath(folder);
        }

        /// <summary>Starts the listeners; afterwards the port properties hold the chosen ports.</summary>
        public void Start()
        {
            HttpPort = Listen(HttpPort, HandleHttp);
            FtpPort = Listen(KeyServer ? -1 : FtpPort, HandleFtp);
            TelnetPort = Listen(KeyServer ? -1 : TelnetPort, HandleTelnet);
        }

        /// <summary>Stops the listeners and closes the open connections.</summary>
        public void Stop()
        {
            lock (m_listeners)
            {
                m_listeners.ForEach(l => l.Stop());
                m_listeners.Clear();
            }
            lock (m_clients)
            {
                m_clients.ForEach(c => c.Close());
                m_clients.Clear();
            }
        }

        public void Dispose()
        {
            Stop();
        }

        int Listen(int port, Action<TcpClient> handler)
        {
            if (port < 0)
            {
                return port;
            }
            TcpListener listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            lock (m_listeners) m_listeners.Add(listener);
            Background(() =>
            {
                for (;;)
                {
                    TcpClient client = listener.AcceptTcpClient();
                    lock (m_clients) m_clients.Add(client);
                    Background(() =>
                    {
                        try
                        {
                            handler(client);
                        }
                        finally
                        {
                            client.Close();
                            lock (m_clients) m_clients.Remove(client);
                        }
                    });
                }
            });
            return ((IPEndPoint)listener.LocalEndpoint).Port;
        }

        static void Background(Action action)
        {
            new Thread(() =>
            {
                try
                {
                    action();
                }
                catch (Exception)
                {
                    // A closed listener or a dropped connection ends the thread.
                }
            }) { IsBackground = true }.Start();
        }

        void Note(string line)
        {
            Log?.Invoke(line);
        }

        /// <summary>
        /// Maps a request path (and query) to files of the device folder, first match wins:
        /// "/cgi-bin/getinfo?FILE=1" -> "&lt;folder&gt;/cgi-bin/getinfo_FILE=1", then "&lt;folder&gt;/cgi-bin/getinfo".
        /// In each path segment and in the query every character other than A-Z a-z 0-9 . - _ = becomes '_'
        /// (no URL decoding), the query is cut to 200 characters; "." and ".." cannot leave the folder.
        /// </summary>
        internal string[] MapTarget(string target)
        {
            int q = target.IndexOf('?');
            string file = Resolve("/", q < 0 ? target : target.Substring(0, q));
            if (q < 0 || q == target.Length - 1)
            {
                return new[] { file };
            }
            string query = Safe(target.Substring(q + 1));
            return new[] { file + "_" + query.Substring(0, Math.Min(query.Length, 200)), file };
        }

        /// <summary>Local path of a path given relative to the virtual directory dir ("/" = the folder).</summary>
        string Resolve(string dir, string path)
        {
            return Path.Combine(Folder, Virtual(dir, path).TrimStart('/').Replace('/', Path.DirectorySeparatorChar));
        }

        /// <summary>The file that "&lt;file&gt;.link" names (a path in the folder), else file: e.g. a recorder's current setup file is the one last uploaded.</summary>
        string Linked(string file)
        {
            return File.Exists(file + ".link") ? Resolve("/", File.ReadAllText(file + ".link").Trim()) : file;
        }

        /// <summary>Normalised virtual path ("/a/b") of path taken relative to dir, with safe segment names; a drive ("C:", "C:\x") starts at the root (folder C_).</summary>
        static string Virtual(string dir, string path)
        {
            List<string> parts = new List<string>();
            foreach (string seg in ((path.StartsWith("/") || (path.Length > 1 && path[1] == ':') ? "" : dir + "/") + path).Replace('\\', '/').Split('/'))
            {
                if (seg == "..")
                {
                    if (parts.Count > 0) parts.RemoveAt(parts.Count - 1);
                }
                else if (seg.Length > 0 && seg != ".")
                {
                    parts.Add(Safe(seg));
                }
            }
            return "/" + string.Join("/", parts);
        }

        static string Safe(string s)
        {
            StringBuilder b = new StringBuilder(s);
            for (int i = 0; i < b.Length; i++)
            {
                char c = b[i];
                if (!((c >= 'a' && c <= 'z') || (c >= 'A' && c <= 'Z') || (c >= '0' && c <= '9') || c == '.' || c == '-' || c == '_' || c == '='))
                {
                    b[i] = '_';
                }
            }
            return b.ToString();
        }

        /// <summary>
        /// Runs until killed: DeviceStandIn [--dir D] [--http-port N] [--ftp-port N] [--telnet-port N]
        /// [--user U] [--password P] [--auth both|digest|basic] [--merge-forms] [--keyserver]. Ports default to 0 (free port).
        /// </summary>
        public static int Main(string[] args)
        {
            DeviceStandIn s = new DeviceStandIn(".") { Log = Console.WriteLine };
            for (int i = 0; i < args.Length; i++)
            {
                string v = i + 1 < args.Length ? args[i + 1] : null;
                switch (args[i])
                {
                    case "--keyserver": s.KeyServer = true; continue;
                    case "--merge-forms": s.MergeForms = true; continue;
                    case "--dir": s.Folder = Path.GetFullPath(v); break;
                    case "--http-port": s.HttpPort = int.Parse(v); break;
                    case "--ftp-port": s.FtpPort = int.Parse(v); break;
                    case "--telnet-port": s.TelnetPort = int.Parse(v); break;
                    case "--user": s.UserName = v; break;
                    case "--password": s.Password = v; break;
                    case "--auth": s.Auth = v; break;
                    default:
                        Console.Error.WriteLine("usage: DeviceStandIn [--dir D] [--http-port N] [--ftp-port N] [--telnet-port N] [--user U] [--password P] [--auth both|digest|basic] [--merge-forms] [--keyserver]");
                        return 2;
                }
                i++;
            }
            s.Start();
            Console.WriteLine("folder={0} http-port={1} ftp-port={2} telnet-port={3}{4}", s.Folder, s.HttpPort, s.FtpPort, s.TelnetPort, s.KeyServer ? " keyserver (always refuses)" : "");
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }
    }
}
