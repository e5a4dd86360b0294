// Stand-in for the FTP side of a networked camera / recorder / network switch; it is NOT the device.
// Passive mode only; the FTP root is the device folder.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace Lorvolin.Bus.AdminConsole.Stubs
{
    public partial class DeviceStandIn
    {
        /// <summary>
        /// USER, PASS, SYST, PWD, CWD, CDUP, TYPE, PASV, EPSV, LIST, NLST, RETR, STOR, SIZE, DELE, MKD, NOOP, QUIT.
        /// STOR writes the file into the folder, so a later RETR (or HTTP GET of the same path) returns it.
        /// </summary>
        void HandleFtp(TcpClient client)
        {
            NetworkStream ns = client.GetStream();
            string cwd = "/";
            string user = null;
            bool loggedIn = false;
            TcpListener pasv = null;
            void Reply(string text) => Write(ns, Encoding.UTF8.GetBytes(text + "\r\n"));
            Reply("220 DeviceStandIn FTP (a stand-in, not a device)");
            try
            {
                for (string line; (line = ReadLine(ns)) != null; )
                {
                    int sp = line.IndexOf(' ');
                    string cmd = (sp < 0 ? line : line.Substring(0, sp)).ToUpperInvariant();
                    string arg = sp < 0 ? "" : line.Substring(sp + 1).Trim();
                    Note("FTP " + (cmd == "PASS" ? "PASS ****" : line));
                    if (arg.StartsWith("-"))
                    {
                        arg = arg.IndexOf(' ') < 0 ? "" : arg.Substring(arg.IndexOf(' ') + 1).Trim(); // LIST -la [path]
                    }
                    string path = Linked(Resolve(cwd, arg));
                    if (!loggedIn && cmd != "USER" && cmd != "PASS" && cmd != "QUIT")
                    {
                        Reply("530 Not logged in");
                        continue;
                    }
                    switch (cmd)
                    {
                        case "USER":
                            user = arg;
                            Reply("331 Password required");
                            break;
                        case "PASS":
                            loggedIn = user == UserName && arg == Password;
                            Reply(loggedIn ? "230 Logged in" : "530 Login incorrect");
                            break;
                        case "SYST":
                            Reply("215 UNIX Type: L8");
                            break;
                        case "PWD":
                            Reply("257 \"" + cwd + "\"");
                            break;
                        case "CWD":
                        case "CDUP":
                            string dir = Virtual(cwd, cmd == "CDUP" ? ".." : arg);
                            if (Directory.Exists(Resolve("/", dir)))
                            {
                                cwd = dir;
                                Reply("250 OK");
                            }
                            else
                            {
                                Reply("550 No such directory");
                            }
                            break;
                        // TYPE, MODE, STRU and OPTS get 200 whatever their argument and change
                        // nothing, so every transfer sends the bytes on disk as they are, with no
                        // line-end conversion for TYPE A as a server keeping ASCII type would do.
                        case "TYPE":
                        case "MODE":
                        case "STRU":
                        case "OPTS":
                        case "NOOP":
                            Reply("200 OK");
                            break;
                        case "PASV":
                        case "EPSV":
                            pasv?.Stop();
                            // The data listener binds to loopback and the 227 reply always names
                            // 127,0,0,1, so only a client on the same machine can open the data
                            // connection, whereas a device on a network answers with an address
                            // the client can reach.
                            pasv = new TcpListener(IPAddress.Loopback, 0);
                            pasv.Start();
                            int port = ((IPEndPoint)pasv.LocalEndpoint).Port;
                            Reply(cmd == "EPSV" ? "229 Entering Extended Passive Mode (|||" + port + "|)"
                                : "227 Entering Passive Mode (127,0,0,1," + (port >> 8) + "," + (port & 255) + ")");
                            break;
                        case "LIST":
                        case "NLST":
                        case "RETR":
                        case "STOR":
                            if (pasv == null || (cmd == "RETR" && !File.Exists(path)))
                            {
                                Reply(pasv == null ? "425 Use PASV first" : "550 No such file");
                                break;
                            }
                            Reply("150 Opening data connection");
                            if (!pasv.Server.Poll(30000000, SelectMode.SelectRead))
                            {
                                Reply("425 No data connection");
                                break;
                            }
                            using (TcpClient data = pasv.AcceptTcpClient())
                            {
                                NetworkStream ds = data.GetStream();
                                if (cmd == "RETR")
                                {
                                    using (FileStream f = File.OpenRead(path)) f.CopyTo(ds);
                                }
                                else if (cmd == "STOR")
                                {
                                    Directory.CreateDirectory(Path.GetDirectoryName(path));
                                    using (FileStream f = File.Create(path)) ds.CopyTo(f);
                                }
                                else
                                {
                                    Write(ds, Encoding.UTF8.GetBytes(Listing(path, cmd == "NLST")));
                                }
                            }
                            pasv.Stop();
                            pasv = null;
                            Reply("226 Transfer complete");
                            break;
                        case "SIZE":
                            Reply(File.Exists(path) ? "213 " + new FileInfo(path).Length : "550 No such file");
                            break;
                        case "DELE":
                            bool exists = File.Exists(path);
                            if (exists) File.Delete(path);
                            Reply(exists ? "250 Deleted" : "550 No such file");
                            break;
                        case "MKD":
                            Directory.CreateDirectory(path);
                            Reply("257 \"" + Virtual(cwd, arg) + "\" created");
                            break;
                        case "QUIT":
                            Reply("221 Bye");
                            return;
                        default:
                            Reply("502 Not implemented");
                            break;
                    }
                }
            }
            finally
            {
                pasv?.Stop();
            }
        }

        /// <summary>Unix "ls -l" style lines (or bare names for NLST) of a directory or of one file.</summary>
        static string Listing(string path, bool namesOnly)
        {
            FileSystemInfo[] entries = Directory.Exists(path) ? new DirectoryInfo(path).GetFileSystemInfos()
                : File.Exists(path) ? new FileSystemInfo[] { new FileInfo(path) } : new FileSystemInfo[0];
            Array.Sort(entries, (a, b) => string.CompareOrdinal(a.Name, b.Name));
            StringBuilder text = new StringBuilder();
            foreach (FileSystemInfo e in entries)
            {
                // Link count, owner, group and permission bits are fixed text, not read from the
                // file system, so every file lists as -rw-r--r-- owner group and every folder as
                // drwxr-xr-x.
                text.Append(namesOnly ? e.Name : string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0} 1 owner group {1,12} {2:MMM dd HH:mm} {3}",
                    e is DirectoryInfo ? "drwxr-xr-x" : "-rw-r--r--", (e as FileInfo)?.Length ?? 0, e.LastWriteTime, e.Name)).Append("\r\n");
            }
            return text.ToString();
        }
    }
}
