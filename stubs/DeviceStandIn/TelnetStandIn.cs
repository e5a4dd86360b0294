// Stand-in for the Telnet side of a network switch / storage device; it is NOT the device.
using System.IO;
using System.Net.Sockets;
using System.Text;

namespace Lorvolin.Bus.AdminConsole.Stubs
{
    public partial class DeviceStandIn
    {
        /// <summary>
        /// "login: " and "Password: " (three tries), then the text of &lt;folder&gt;/telnet/login.txt if present,
        /// then the prompt: "&gt;", after "en"/"enable" "#", after "con"/"configure" "(config)#"; "exit"/"end"
        /// go back one level (or close at "&gt;"), "quit"/"logout" close. Any other line is answered with
        /// &lt;folder&gt;/telnet/&lt;line, spaces as '_', other unsafe characters as '_'&gt;.txt (empty if none),
        /// then the prompt. An answer containing "stop press" is sent page by page: up to the end of each
        /// line holding the marker, the rest on the next line received (e.g. " "), the prompt after the last page.
        /// Input without a line end (a keystroke such as "c" or " ") counts as a line after 0.5 s of silence.
        /// </summary>
        void HandleTelnet(TcpClient client)
        {
            NetworkStream ns = client.GetStream();
            bool afterCr = false;
            string Line()
            {
                StringBuilder line = new StringBuilder();
                for (;;)
                {
                    if (line.Length > 0 && !client.Client.Poll(500000, SelectMode.SelectRead))
                    {
                        return line.ToString();
                    }
                    int c = ns.ReadByte();
                    if (c < 0)
                    {
                        return line.Length > 0 ? line.ToString() : null;
                    }
                    bool skip = afterCr && (c == '\n' || c == 0);
                    afterCr = c == '\r';
                    if (c == 255)
                    {
                        // IAC: skip the option negotiation (IAC cmd opt, IAC SB ... IAC SE).
                        int cmd = ns.ReadByte();
                        if (cmd == 250) while (ns.ReadByte() is int x && x >= 0 && x != 240) { }
                        else if (cmd >= 251 && cmd <= 254) ns.ReadByte();
                    }
                    else if (c == '\r' || c == '\n')
                    {
                        if (!skip) return line.ToString();
                    }
                    else if (!skip)
                    {
                        line.Append((char)c);
                    }
                }
            }
            void Send(string text) => Write(ns, Latin1.GetBytes(text));

            bool loggedIn = false;
            for (int i = 0; i < 3 && !loggedIn; i++)
            {
                Send("login: ");
                string user = Line();
                Send("Password: ");
                string password = Line();
                loggedIn = user != null && user.Trim() == UserName && password == Password;
                Send(loggedIn ? "\r\n" : "\r\nLogin incorrect\r\n");
            }
            if (!loggedIn)
            {
                return;
            }
            string dir = Path.Combine(Folder, "telnet");
            string banner = Path.Combine(dir, "login.txt");
            Send(File.Exists(banner) ? File.ReadAllText(banner, Latin1) : "");
            string[] prompts = { ">", "#", "(config)#" };
            int level = 0;
            string pending = "";
            Send(prompts[level]);
            for (string line; (line = Line()) != null; )
            {
                string command = line.Trim();
                Note("TELNET " + command);
                string answer = pending;
                if (pending.Length == 0)
                {
                    switch (command)
                    {
                        case "en": case "enable": level = 1; break;
                        case "con": case "conf": case "configure": case "configure terminal": level = 2; break;
                        case "end": level = level > 0 ? 1 : 0; break;
                        case "exit": if (level-- == 0) return; break;
                        case "quit": case "logout": return;
                        case "": break;
                        default:
                            string file = Path.Combine(dir, Safe(command.Replace(' ', '_')) + ".txt");
                            answer = File.Exists(file) ? File.ReadAllText(file, Latin1) : "";
                            break;
                    }
                }
                int marker = answer.IndexOf("stop press");
                int cut = marker < 0 ? answer.Length : answer.IndexOf('\n', marker) + 1;
                cut = cut <= 0 ? answer.Length : cut;
                pending = answer.Substring(cut);
                Send(answer.Substring(0, cut) + (pending.Length == 0 ? prompts[level] : ""));
            }
        }
    }
}
