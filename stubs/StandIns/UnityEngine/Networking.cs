// Stand-in for UnityEngine.Networking: real HTTP through HttpClient. UNITY_HOST_MAP maps named
// hosts to local base addresses, e.g. "gdpr.studio.example=http://127.0.0.1:5080", so no request
// leaves the machine.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;

namespace UnityEngine.Networking
{
    public class UnityWebRequest
    {
        public const string kHttpVerbGET = "GET";
        public const string kHttpVerbPOST = "POST";
        public const string kHttpVerbDELETE = "DELETE";

        /// <summary>Host name to base address, read from UNITY_HOST_MAP; a test may add its own.</summary>
        public static Dictionary<string, string> hostMap = (Environment.GetEnvironmentVariable("UNITY_HOST_MAP") ?? string.Empty)
            .Split(';', StringSplitOptions.RemoveEmptyEntries)
            .Select(pair => pair.Split('=', 2))
            .ToDictionary(pair => pair[0], pair => pair[1]);

        private static readonly HttpClient client = new HttpClient();

        private readonly string url;
        private readonly string method;
        private readonly Dictionary<string, string> headers = new Dictionary<string, string>();

        public UnityWebRequest(string url, string method)
        {
            this.url = url;
            this.method = method;
        }

        public DownloadHandler downloadHandler { get; set; }
        public UploadHandler uploadHandler { get; set; }
        public int timeout { get; set; }
        public long responseCode { get; private set; }
        public bool isNetworkError { get; private set; }
        public string error { get; private set; }

        public void SetRequestHeader(string name, string value)
        {
            headers[name] = value;
        }

        public AsyncOperation Send()
        {
            AsyncOperation operation = new AsyncOperation();
            Uri uri = new Uri(url);
            string mapped;
            if (hostMap.TryGetValue(uri.Host, out mapped))
            {
                uri = new Uri(mapped.TrimEnd('/') + uri.PathAndQuery);
            }

            HttpRequestMessage message = new HttpRequestMessage(new HttpMethod(method), uri);
            if (uploadHandler != null)
            {
                message.Content = new ByteArrayContent(uploadHandler.data);
            }
            foreach (KeyValuePair<string, string> header in headers)
            {
                if (header.Key == "Content-Type")
                {
                    if (message.Content != null)
                    {
                        message.Content.Headers.ContentType = MediaTypeHeaderValue.Parse(header.Value);
                    }
                }
                else
                {
                    message.Headers.TryAddWithoutValidation(header.Key, header.Value);
                }
            }

            CancellationTokenSource cancel = timeout > 0 ? new CancellationTokenSource(TimeSpan.FromSeconds(timeout)) : new CancellationTokenSource();
            client.SendAsync(message, cancel.Token).ContinueWith(sent =>
            {
                if (sent.IsCompletedSuccessfully)
                {
                    HttpResponseMessage response = sent.Result;
                    responseCode = (long)response.StatusCode;
                    if (downloadHandler != null)
                    {
                        downloadHandler.text = response.Content.ReadAsStringAsync().Result;
                    }
                    if (!response.IsSuccessStatusCode)
                    {
                        error = string.Format("HTTP/1.1 {0} {1}", responseCode, response.ReasonPhrase);
                    }
                }
                else
                {
                    isNetworkError = true;
                    error = sent.IsCanceled ? "Request timeout" : sent.Exception.GetBaseException().Message;
                }
                operation.isDone = true;
            });
            return operation;
        }
    }

    public class DownloadHandler
    {
        public string text { get; internal set; }
    }

    public sealed class DownloadHandlerBuffer : DownloadHandler
    {
    }

    public class UploadHandler
    {
        internal byte[] data;
    }

    public sealed class UploadHandlerRaw : UploadHandler
    {
        public UploadHandlerRaw(byte[] data)
        {
            this.data = data;
        }
    }
}
