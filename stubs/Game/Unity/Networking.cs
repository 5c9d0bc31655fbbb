// Stand-in for Unity's web requests (UnityEngine.Networking), done with HttpClient, and the game's SimpleJson, handed on to System.Text.Json.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class UploadHandler
    {
        public byte[] data { get; protected set; }
    }

    public class UploadHandlerRaw : UploadHandler
    {
        public UploadHandlerRaw(byte[] data)
        {
            this.data = data;
        }
    }

    public class DownloadHandler
    {
        public byte[] data { get; internal set; }
    }

    public class DownloadHandlerBuffer : DownloadHandler
    {
    }

    public class UnityWebRequest : IDisposable
    {
        private static readonly HttpClient s_client = new HttpClient();
        private readonly Dictionary<string, string> m_headers = new Dictionary<string, string>();

        /// <summary>
        /// Unity's enum also has DataProcessingError, which this stub lacks and never reports.
        /// </summary>
        public enum Result
        {
            InProgress,
            Success,
            ConnectionError,
            ProtocolError,
        }

        public UnityWebRequest(string url, string method)
        {
            this.url = url;
            this.method = method;
        }

        public string url { get; }

        public string method { get; }

        public UploadHandler uploadHandler { get; set; }

        public DownloadHandler downloadHandler { get; set; }

        public Result result { get; private set; }

        public static UnityWebRequest Get(string url)
        {
            return new UnityWebRequest(url, "GET") { downloadHandler = new DownloadHandlerBuffer() };
        }

        public void SetRequestHeader(string name, string value)
        {
            m_headers[name] = value;
        }

        // The operation's task does the request; a coroutine that yields it goes on when it is done.
        public AsyncOperation SendWebRequest()
        {
            return new AsyncOperation { m_task = Send() };
        }

        private async Task Send()
        {
            using (var message = new HttpRequestMessage(new HttpMethod(method), url))
            {
                if (uploadHandler != null)
                {
                    message.Content = new ByteArrayContent(uploadHandler.data);
                }
                foreach (KeyValuePair<string, string> header in m_headers)
                {
                    if (!message.Headers.TryAddWithoutValidation(header.Key, header.Value))
                    {
                        message.Content?.Headers.TryAddWithoutValidation(header.Key, header.Value);
                    }
                }
                try
                {
                    using (HttpResponseMessage response = await s_client.SendAsync(message).ConfigureAwait(false))
                    {
                        byte[] body = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                        if (downloadHandler != null)
                        {
                            downloadHandler.data = body;
                        }
                        result = response.IsSuccessStatusCode ? Result.Success : Result.ProtocolError;
                    }
                }
                catch (HttpRequestException)
                {
                    result = Result.ConnectionError;
                }
            }
        }

        /// <summary>
        /// Empty, since there is nothing to release: the HttpClient is shared by all requests.
        /// </summary>
        public void Dispose()
        {
        }
    }
}

namespace SimpleJson
{
    public static class SimpleJson
    {
        // As SimpleJson, characters past ASCII are written as they are, not escaped.
        private static readonly JsonSerializerOptions s_options = new JsonSerializerOptions { IncludeFields = true, Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

        public static string SerializeObject(object json)
        {
            return JsonSerializer.Serialize(json, s_options);
        }

        public static T DeserializeObject<T>(string json)
        {
            return JsonSerializer.Deserialize<T>(json, s_options);
        }
    }
}
