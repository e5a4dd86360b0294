// Stand-in for the HTTP side of a networked camera / recorder and for the extension-key licence
// server; it is NOT the device. Plain HTTP only, one request per connection (Connection: close).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;

namespace Lorvolin.Bus.AdminConsole.Stubs
{
    public partial class DeviceStandIn
    {
        const string Realm = "DeviceStandIn";

        /// <summary>
        /// GET/HEAD: the first existing file of MapTarget is returned, 404 otherwise.
        /// POST/PUT: the body is stored in the first MapTarget file (the one a later GET of the same
        /// path and query returns). A multipart/form-data body is stored part by part instead: each file
        /// part under its (safe) file name in the folder root, the other fields as "name=value" lines in
        /// that first MapTarget file. The answer is 200 with the first existing "&lt;mapped&gt;.response"
        /// file (a canned device answer) or "OK".
        /// KeyServer mode: every request gets 403 and a refusal body, without authentication.
        /// </summary>
        void HandleHttp(TcpClient client)
        {
            NetworkStream ns = client.GetStream();
            ns.ReadTimeout = 30000;
            string[] request = (ReadLine(ns) ?? "").Split(' ');
            if (request.Length < 2)
            {
                return;
            }
            string method = request[0].ToUpperInvariant();
            string target = request[1];
            if (!target.StartsWith("/"))
            {
                target = new Uri(target).PathAndQuery;
            }
            Dictionary<string, string> headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            for (string line = ReadLine(ns); !string.IsNullOrEmpty(line); line = ReadLine(ns))
            {
                int p = line.IndexOf(':');
                if (p > 0) headers[line.Substring(0, p).Trim()] = line.Substring(p + 1).Trim();
            }
            string Header(string name) => headers.TryGetValue(name, out string v) ? v : null;

            bool authorized = !KeyServer && Authorized(method, Header("Authorization"));
            bool expect = "100-continue".Equals(Header("Expect"), StringComparison.OrdinalIgnoreCase);
            if (authorized && expect)
            {
                Write(ns, Latin1.GetBytes("HTTP/1.1 100 Continue\r\n\r\n"));
            }
            byte[] body = (authorized || !expect) ? ReadBody(ns, Header("Content-Length"), Header("Transfer-Encoding")) : new byte[0];
            string status = "200 OK", challenge = "", type = "text/html";
            byte[] data;
            long length = -1;
            if (KeyServer)
            {
                status = "403 Forbidden";
                data = Latin1.GetBytes("<HTML><BODY>\r\nrefused: this licence-server stand-in issues no key\r\n</BODY></HTML>\r\n");
            }
            else if (!authorized)
            {
                status = "401 Unauthorized";
                challenge = (Auth == "basic" ? "" : "WWW-Authenticate: Digest realm=\"" + Realm + "\", qop=\"auth\", algorithm=MD5, nonce=\"" + Guid.NewGuid().ToString("N") + "\"\r\n")
                    + (Auth == "digest" ? "" : "WWW-Authenticate: Basic realm=\"" + Realm + "\"\r\n");
                data = Latin1.GetBytes("<HTML><BODY>401 Unauthorized</BODY></HTML>\r\n");
            }
            else if (method == "GET" || method == "HEAD")
            {
                string file = Array.Find(Array.ConvertAll(MapTarget(target), Linked), File.Exists);
                status = file == null ? "404 Not Found" : status;
                data = file == null ? Latin1.GetBytes("<HTML><BODY>404 Not Found</BODY></HTML>\r\n") : File.ReadAllBytes(file);
                type = file == null ? type : ContentType(file);
                if (method == "HEAD")
                {
                    length = data.Length;
                    data = new byte[0];
                }
            }
            else if (method == "POST" || method == "PUT")
            {
                string[] files = MapTarget(target);
                Store(files[0], Header("Content-Type"), body);
                // A form body on a path without query picks its answer as a query would ("adam.cgi_methodName=getCameraId.response").
                bool form = target.IndexOf('?') < 0 && (Header("Content-Type") ?? "").StartsWith("application/x-www-form-urlencoded", StringComparison.OrdinalIgnoreCase);
                string canned = Array.Find(Array.ConvertAll(form ? MapTarget(target + "?" + Latin1.GetString(body)) : files, f => f + ".response"), File.Exists);
                type = "text/plain";
                data = canned != null ? File.ReadAllBytes(canned) : Latin1.GetBytes("OK\r\n");
            }
            else
            {
                // Methods other than GET, HEAD, POST and PUT get 405 with an empty body and no
                // Allow header, where an HTTP/1.1 server answering 405 lists the methods it allows
                // in Allow.
                status = "405 Method Not Allowed";
                data = new byte[0];
            }
            // A device file or answer starting with a status line ("HTTP/1.1 409 Conflict", blank line, body) answers with that status.
            string reply = status == "200 OK" ? Latin1.GetString(data) : "";
            if (reply.StartsWith("HTTP/1.1 ") && reply.IndexOf("\r\n\r\n") > 0)
            {
                status = reply.Substring(9, reply.IndexOf("\r\n") - 9);
                data = Latin1.GetBytes(reply.Substring(reply.IndexOf("\r\n\r\n") + 4));
            }
            // Noted before answering, so the log keeps the order the client sees.
            Note("HTTP " + method + " " + target + " -> " + status);
            Write(ns, Latin1.GetBytes("HTTP/1.1 " + status + "\r\n" + challenge + "Content-Type: " + type + "\r\nContent-Length: "
                + (length < 0 ? data.Length : length) + "\r\nConnection: close\r\n\r\n"));
            Write(ns, data);
            // Graceful close: let the client read the answer even if it is still sending a body.
            client.Client.Shutdown(SocketShutdown.Send);
            ns.ReadTimeout = 2000;
            while (ns.Read(new byte[4096], 0, 4096) > 0)
            {
            }
        }

        bool Authorized(string method, string authorization)
        {
            try
            {
                if (authorization == null)
                {
                    return false;
                }
                if (authorization.StartsWith("Basic ", StringComparison.OrdinalIgnoreCase))
                {
                    return Auth != "digest" && Encoding.UTF8.GetString(Convert.FromBase64String(authorization.Substring(6).Trim())) == UserName + ":" + Password;
                }
                if (Auth == "basic" || !authorization.StartsWith("Digest ", StringComparison.OrdinalIgnoreCase))
                {
                    return false;
                }
                Dictionary<string, string> p = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                foreach (Match m in Regex.Matches(authorization.Substring(7), "(\\w+)\\s*=\\s*(?:\"([^\"]*)\"|([^\\s,]+))"))
                {
                    p[m.Groups[1].Value] = m.Groups[2].Success ? m.Groups[2].Value : m.Groups[3].Value;
                }
                string Get(string key) => p.TryGetValue(key, out string v) ? v : "";
                string ha1 = Md5(UserName + ":" + Realm + ":" + Password);
                string ha2 = Md5(method + ":" + Get("uri"));
                string expected = Get("qop") == ""
                    ? Md5(ha1 + ":" + Get("nonce") + ":" + ha2)
                    : Md5(string.Join(":", ha1, Get("nonce"), Get("nc"), Get("cnonce"), Get("qop"), ha2));
                return Get("username") == UserName && Get("realm") == Realm && expected == Get("response").ToLowerInvariant();
            }
            catch (FormatException)
            {
                return false;
            }
        }

        static string Md5(string text)
        {
            using (MD5 md5 = MD5.Create())
            {
                return BitConverter.ToString(md5.ComputeHash(Encoding.UTF8.GetBytes(text))).Replace("-", "").ToLowerInvariant();
            }
        }

        void Store(string file, string contentType, byte[] body)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            int b = contentType == null ? -1 : contentType.IndexOf("boundary=", StringComparison.OrdinalIgnoreCase);
            if (b < 0 || !contentType.StartsWith("multipart/", StringComparison.OrdinalIgnoreCase))
            {
                File.WriteAllBytes(file, MergeForms && (contentType ?? "").StartsWith("application/x-www-form-urlencoded", StringComparison.OrdinalIgnoreCase) ? Merged(file, body) : body);
                return;
            }
            string separator = "--" + contentType.Substring(b + 9).Split(';')[0].Trim(' ', '"');
            StringBuilder fields = new StringBuilder();
            foreach (string part in Latin1.GetString(body).Split(new[] { separator }, StringSplitOptions.None))
            {
                int end = part.IndexOf("\r\n\r\n");
                if (end < 0)
                {
                    continue;
                }
                string head = part.Substring(0, end);
                string data = part.Substring(end + 4);
                data = data.EndsWith("\r\n") ? data.Substring(0, data.Length - 2) : data;
                Match name = Regex.Match(head, "[; ]name=\"([^\"]*)\"");
                Match fileName = Regex.Match(head, "filename=\"([^\"]*)\"");
                if (fileName.Success && fileName.Groups[1].Value.Length > 0)
                {
                    File.WriteAllBytes(Resolve("/", Path.GetFileName(fileName.Groups[1].Value.Replace('\\', '/'))), Latin1.GetBytes(data));
                }
                else
                {
                    fields.Append(name.Groups[1].Value).Append('=').Append(data).Append("\r\n");
                }
            }
            File.WriteAllBytes(file, Latin1.GetBytes(fields.ToString()));
        }

        /// <summary>MergeForms: the file's lines with each form pair (URL-decoded) set as a line name,"value" (a camera's setdata answer), replacing the line of that name.</summary>
        static byte[] Merged(string file, byte[] body)
        {
            List<string> lines = File.Exists(file) ? new List<string>(File.ReadAllLines(file)) : new List<string>();
            foreach (string pair in Encoding.UTF8.GetString(body).Split('&'))
            {
                string[] nv = Uri.UnescapeDataString(pair.Replace('+', ' ')).Split(new[] { '=' }, 2);
                string line = nv[0] + ",\"" + (nv.Length > 1 ? nv[1] : "") + "\"";
                int i = lines.FindIndex(l => l.Split(',', '=')[0] == nv[0]);
                if (i < 0) lines.Add(line); else lines[i] = line;
            }
            return Encoding.UTF8.GetBytes(string.Join("\r\n", lines) + "\r\n");
        }

        static string ContentType(string file)
        {
            switch (Path.GetExtension(file).ToLowerInvariant())
            {
                case ".jpg": case ".jpeg": return "image/jpeg";
                case ".htm": case ".html": return "text/html";
                case ".xml": return "text/xml";
                case ".json": return "application/json";
                case ".txt": case "": return "text/plain";
                default: return "application/octet-stream";
            }
        }

        static byte[] ReadBody(Stream s, string contentLength, string transferEncoding)
        {
            MemoryStream body = new MemoryStream();
            if ("chunked".Equals(transferEncoding, StringComparison.OrdinalIgnoreCase))
            {
                for (int n; (n = Convert.ToInt32((ReadLine(s) ?? "0").Split(';')[0].Trim(), 16)) > 0; ReadLine(s))
                {
                    Copy(s, body, n);
                }
                while (!string.IsNullOrEmpty(ReadLine(s)))
                {
                }
            }
            else if (contentLength != null)
            {
                Copy(s, body, long.Parse(contentLength));
            }
            return body.ToArray();
        }

        static void Copy(Stream from, Stream to, long count)
        {
            byte[] buffer = new byte[65536];
            for (int n; count > 0 && (n = from.Read(buffer, 0, (int)Math.Min(buffer.Length, count))) > 0; count -= n)
            {
                to.Write(buffer, 0, n);
            }
        }

        /// <summary>Reads one CRLF (or LF) ended line as Latin-1; null at the end of the stream.</summary>
        static string ReadLine(Stream s)
        {
            StringBuilder line = new StringBuilder();
            for (int c; (c = s.ReadByte()) != '\n'; )
            {
                if (c < 0) return line.Length > 0 ? line.ToString() : null;
                if (c != '\r') line.Append((char)c);
            }
            return line.ToString();
        }

        static void Write(Stream s, byte[] data)
        {
            s.Write(data, 0, data.Length);
            s.Flush();
        }
    }
}
