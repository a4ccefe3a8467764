// Stand-in for the studio's GDPR server, on loopback only. Answers {status, data} with status
// 1000 on success; prints each request and records the consents and data requests it is sent.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Threading;

namespace GDPRServer
{
    public class GdprServer
    {
        private const int Success = 1000;

        private readonly HttpListener listener = new HttpListener();
        private readonly string apiKey;

        public GdprServer(int port, string apiKey, bool compliant, string terms, string privacy)
        {
            this.apiKey = apiKey;
            Port = port;
            Compliant = compliant;
            Terms = terms;
            Privacy = privacy;
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
        }

        public int Port { get; private set; }
        public bool Compliant { get; set; }
        /// <summary>The status the compliancy check answers with; a test may set a failure.</summary>
        public int CompliancyStatus { get; set; } = Success;
        public string Terms { get; set; }
        public string Privacy { get; set; }

        /// <summary>What was recorded, a line each: "consent", "info" or "delete", then the request body.</summary>
        public List<string> Records { get; } = new List<string>();

        public static string Hash(string text)
        {
            return Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(text))).ToLowerInvariant();
        }

        public void Start()
        {
            listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        public void Stop()
        {
            listener.Close();
        }

        private void Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                try
                {
                    Answer(context);
                }
                catch (Exception e)
                {
                    Console.WriteLine("GDPR server: " + e.Message);
                }
            }
        }

        private void Answer(HttpListenerContext context)
        {
            HttpListenerRequest request = context.Request;
            string body = new StreamReader(request.InputStream).ReadToEnd();
            string path = request.Url.AbsolutePath.TrimEnd('/');
            Console.WriteLine("GDPR server: {0} {1} {2}", request.HttpMethod, path, body);

            if (request.QueryString["api_key"] != apiKey)
            {
                Reply(context, 401, new { status = 1401, data = new { } });
                return;
            }

            string method = request.HttpMethod;
            if (method == "GET" && path == "/v1")
            {
                Reply(context, 200, new { status = CompliancyStatus, data = new { gdpr_compliant = Compliant } });
            }
            else if (method == "GET" && (path == "/v1/privacy" || path == "/v1/terms"))
            {
                string content = path == "/v1/privacy" ? Privacy : Terms;
                string hash = Hash(content);
                bool modified = request.QueryString["version"] != hash;
                Reply(context, 200, new { status = Success, data = new { is_modified = modified, hash = hash, content = content } });
            }
            else if (method == "POST" && path == "/v1/consent")
            {
                Record(context, "consent", body, false);
            }
            else if (path == "/v1/info" && (method == "POST" || method == "DELETE"))
            {
                Record(context, method == "POST" ? "info" : "delete", body, true);
            }
            else
            {
                Reply(context, 404, new { status = 1404, data = new { } });
            }
        }

        private void Record(HttpListenerContext context, string kind, string body, bool needsEmail)
        {
            JsonElement request = JsonDocument.Parse(body).RootElement;
            JsonElement email;
            if (needsEmail && (!request.TryGetProperty("email", out email) || string.IsNullOrWhiteSpace(email.GetString())))
            {
                Reply(context, 400, new { status = 1400, data = new { } });
                return;
            }
            lock (Records)
            {
                Records.Add(kind + " " + body);
            }
            Console.WriteLine("GDPR server: recorded {0} {1}", kind, body);
            Reply(context, 200, new { status = Success, data = new { } });
        }

        private static void Reply(HttpListenerContext context, int code, object answer)
        {
            byte[] bytes = JsonSerializer.SerializeToUtf8Bytes(answer);
            context.Response.StatusCode = code;
            context.Response.ContentType = "application/json";
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }
    }

    public static class Program
    {
        /// <summary>Arguments: port, api key, compliant (true or false), terms file, privacy policy file.</summary>
        public static void Main(string[] args)
        {
            if (args.Length != 5)
            {
                Console.WriteLine("usage: GDPRServer PORT API_KEY COMPLIANT TERMS_FILE PRIVACY_FILE");
                Environment.Exit(2);
            }
            GdprServer server = new GdprServer(int.Parse(args[0]), args[1], bool.Parse(args[2]), File.ReadAllText(args[3]), File.ReadAllText(args[4]));
            server.Start();
            Console.WriteLine("GDPR server: listening on http://127.0.0.1:{0}/", args[0]);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
