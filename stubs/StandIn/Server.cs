// Stand-in for the download server and the attribute server, on 127.0.0.1 only:
//   serve <folder> [port] [delay-ms-per-4KiB]
//   .../cab_download6.pl?files=a.cab,b.cab  the file list (JSON: Files of FileName, FileSize,
//                                            SHA1Hash, DownloadLink) of the named files in <folder>
//   /files/<name>                            the file, with Range requests answered 206
//   .../get_attribute_value.pl  (POST name=<attribute>[&tid=...])  the value, encrypted with FTCrypt
// Point the program's settings (Bootstrapper.exe.config) at it, see README.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Web.Script.Serialization;

namespace StandIn
{
    /// <summary>
    /// Only the start of a Range header is used: "bytes=10000-20000" sends everything from byte
    /// 10000 to the end, not just up to 20000. A start of 0, a start past the end or a value that
    /// does not parse gets the whole file with 200. A server that follows the HTTP range rules
    /// would stop at the requested end and answer "bytes=0-" with 206.
    /// </summary>
    public class Server
    {
        // WizardFrame.epw, the program's password for the attribute values
        const string ProgramPassword = "<ENCRYPTION_PASSWORD>";

        static readonly Dictionary<string, string> attributes = new Dictionary<string, string>
        {
            { "CodemeterRuntimeUrl_DE", "https://runtime-download.example/de/" },
            { "CodemeterRuntimeUrl_ES", "https://runtime-download.example/es/" },
            { "CodemeterRuntimeUrl_FR", "https://runtime-download.example/fr/" },
            { "CodemeterRuntimeUrl_US", "https://runtime-download.example/en/" },
        };

        readonly HttpListener listener = new HttpListener();
        readonly string folder;
        readonly int delayMs;

        public string BaseUrl { get; private set; }

        public Server(string folder, int port, int delayMs)
        {
            this.folder = folder;
            this.delayMs = delayMs;
            BaseUrl = "http://127.0.0.1:" + port + "/";
            listener.Prefixes.Add(BaseUrl);
        }

        public static int Run(string[] args)
        {
            if (args.Length < 1)
            {
                Console.Error.WriteLine("usage: serve <folder> [port] [delay-ms-per-4KiB]");
                return 1;
            }
            var server = new Server(args[0], args.Length > 1 ? int.Parse(args[1]) : 8077, args.Length > 2 ? int.Parse(args[2]) : 0);
            server.Start();
            Console.WriteLine("serving " + Path.GetFullPath(args[0]) + " at " + server.BaseUrl);
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }

        public void Start()
        {
            listener.Start();
            new Thread(() =>
            {
                while (listener.IsListening)
                {
                    HttpListenerContext context;
                    try { context = listener.GetContext(); }
                    catch (Exception) { return; }
                    ThreadPool.QueueUserWorkItem(_ => Answer(context));
                }
            }) { IsBackground = true }.Start();
        }

        public void Stop()
        {
            listener.Close();
        }

        void Answer(HttpListenerContext context)
        {
            HttpListenerResponse response = context.Response;
            try
            {
                string path = context.Request.Url.AbsolutePath;
                if (path.EndsWith("cab_download6.pl"))
                    SendText(response, FileList(context.Request.QueryString["files"] ?? ""), "application/json");
                else if (path.EndsWith("get_attribute_value.pl"))
                    SendText(response, AttributeValue(new StreamReader(context.Request.InputStream).ReadToEnd()), "text/plain");
                else if (path.StartsWith("/files/"))
                    SendFile(context.Request, response, Path.Combine(folder, Path.GetFileName(Uri.UnescapeDataString(path.Substring(7)))));
                else
                    response.StatusCode = 404;
            }
            catch (Exception)
            {
                // the client went away (a paused download), or the answer failed before it began
                try { response.StatusCode = 500; } catch (InvalidOperationException) { }
            }
            finally
            {
                try { response.Close(); } catch (Exception) { }
            }
        }

        string FileList(string names)
        {
            var files = new List<object>();
            foreach (string name in names.Split(',').Select(n => n.Trim()).Where(n => n != ""))
            {
                string file = Path.Combine(folder, Path.GetFileName(name));
                if (!File.Exists(file))
                    continue;
                string hash;
                using (SHA1 sha = SHA1.Create())
                using (FileStream stream = File.OpenRead(file))
                    hash = BitConverter.ToString(sha.ComputeHash(stream)).Replace("-", "").ToLowerInvariant();
                files.Add(new { FileName = Path.GetFileName(file), FileSize = new FileInfo(file).Length, SHA1Hash = hash, DownloadLink = BaseUrl + "files/" + Uri.EscapeDataString(Path.GetFileName(file)) });
            }
            return new JavaScriptSerializer().Serialize(new { Files = files });
        }

        static string AttributeValue(string body)
        {
            string name = body.Split('&').Where(p => p.StartsWith("name=")).Select(p => Uri.UnescapeDataString(p.Substring(5))).FirstOrDefault();
            string value;
            return name != null && attributes.TryGetValue(name, out value) ? FTCrypt.Encryptor.EncryptText(value, ProgramPassword) : "";
        }

        static void SendText(HttpListenerResponse response, string text, string contentType)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(text);
            response.ContentType = contentType;
            response.ContentLength64 = bytes.Length;
            response.OutputStream.Write(bytes, 0, bytes.Length);
        }

        void SendFile(HttpListenerRequest request, HttpListenerResponse response, string file)
        {
            if (!File.Exists(file))
            {
                response.StatusCode = 404;
                return;
            }
            using (FileStream stream = File.OpenRead(file))
            {
                long from = 0;
                string range = request.Headers["Range"];
                if (range != null && range.StartsWith("bytes=") && long.TryParse(range.Substring(6).Split('-')[0], out from) && from > 0 && from < stream.Length)
                {
                    response.StatusCode = 206;
                    response.Headers["Content-Range"] = "bytes " + from + "-" + (stream.Length - 1) + "/" + stream.Length;
                }
                else
                    from = 0;
                stream.Position = from;
                response.ContentType = "application/octet-stream";
                response.ContentLength64 = stream.Length - from;
                byte[] buffer = new byte[4096];
                int count;
                while ((count = stream.Read(buffer, 0, buffer.Length)) > 0)
                {
                    response.OutputStream.Write(buffer, 0, count);
                    if (delayMs > 0)
                        Thread.Sleep(delayMs);
                }
            }
        }
    }
}
