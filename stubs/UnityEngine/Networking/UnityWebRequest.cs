// Stand-in of Unity's UnityWebRequest: real HTTP through one shared HttpClient on a background task;
// coroutines poll the async operation's isDone each frame.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public abstract class UploadHandler : IDisposable
    {
        internal byte[] payload;
        public byte[] data => payload;
        public string contentType { get; set; }
        public void Dispose() { }
    }

    public sealed class UploadHandlerRaw : UploadHandler
    {
        public UploadHandlerRaw(byte[] data) { payload = data; }
    }

    public abstract class DownloadHandler : IDisposable
    {
        internal byte[] received;
        public byte[] data => received;
        public string text => received == null ? "" : Encoding.UTF8.GetString(received);
        public void Dispose() { }
    }

    public sealed class DownloadHandlerBuffer : DownloadHandler { }

    public class UnityWebRequestAsyncOperation
    {
        internal volatile bool done;
        public bool isDone => done;
        /// <summary>
        /// Progress here is only 0 until the response has been read and 1 after, unlike Unity,
        /// whose operation reports values in between while the transfer runs.
        /// </summary>
        public float progress => done ? 1f : 0f;
        public UnityWebRequest webRequest { get; internal set; }
    }

    public class UnityWebRequest : IDisposable
    {
        // No proxy: the stand-in servers are on the loopback interface.
        static readonly HttpClient client = new HttpClient(new SocketsHttpHandler { UseProxy = false, UseCookies = false })
        {
            Timeout = Timeout.InfiniteTimeSpan
        };

        readonly List<KeyValuePair<string, string>> headers = new List<KeyValuePair<string, string>>();
        UnityWebRequestAsyncOperation operation;

        public UnityWebRequest(string url, string method)
        {
            this.url = url;
            this.method = method;
        }

        public string url { get; set; }
        public string method { get; set; }
        public UploadHandler uploadHandler { get; set; }
        public DownloadHandler downloadHandler { get; set; }
        public long responseCode { get; private set; } = -1;
        public bool isNetworkError { get; private set; }
        public bool isHttpError { get; private set; }
        public string error { get; private set; }
        public bool isDone => operation != null && operation.isDone;

        public static UnityWebRequest Get(string uri) =>
            new UnityWebRequest(uri, "GET") { downloadHandler = new DownloadHandlerBuffer() };

        // As Unity: the string is sent URL-encoded as a form unless the script sets another upload handler.
        public static UnityWebRequest Post(string uri, string postData) => new UnityWebRequest(uri, "POST")
        {
            uploadHandler = new UploadHandlerRaw(Encoding.UTF8.GetBytes(Uri.EscapeDataString(postData ?? "")))
            { contentType = "application/x-www-form-urlencoded" },
            downloadHandler = new DownloadHandlerBuffer(),
        };

        // As Unity: the string is sent raw (UTF-8) unless the script sets another upload handler.
        public static UnityWebRequest Put(string uri, string bodyData) => new UnityWebRequest(uri, "PUT")
        {
            uploadHandler = new UploadHandlerRaw(Encoding.UTF8.GetBytes(bodyData ?? "")) { contentType = "application/octet-stream" },
            downloadHandler = new DownloadHandlerBuffer(),
        };

        /// <summary>
        /// Unlike Unity, which throws once the request has been sent, this stub accepts a header
        /// after SendWebRequest, and that header is never sent because the message was already
        /// built.
        /// </summary>
        public void SetRequestHeader(string name, string value)
        {
            headers.RemoveAll(h => string.Equals(h.Key, name, StringComparison.OrdinalIgnoreCase));
            headers.Add(new KeyValuePair<string, string>(name, value));
        }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            if (operation != null) throw new InvalidOperationException("UnityWebRequest has already been sent; its field cannot be modified");
            operation = new UnityWebRequestAsyncOperation { webRequest = this };
            // The message is built once, here, so setting url, method or uploadHandler after
            // sending still succeeds in this stub but changes nothing sent, whereas Unity throws
            // on such changes.
            var message = BuildMessage();
            Task.Run(() => Send(message));
            return operation;
        }

        HttpRequestMessage BuildMessage()
        {
            var message = new HttpRequestMessage(new HttpMethod(method), url);
            string contentType = null;
            foreach (var h in headers)
            {
                if (string.Equals(h.Key, "Content-Type", StringComparison.OrdinalIgnoreCase)) contentType = h.Value;
                else message.Headers.TryAddWithoutValidation(h.Key, h.Value);
            }
            if (uploadHandler != null)
            {
                var content = new ByteArrayContent(uploadHandler.payload ?? Array.Empty<byte>());
                contentType ??= uploadHandler.contentType;
                if (contentType != null) content.Headers.TryAddWithoutValidation("Content-Type", contentType);
                message.Content = content;
            }
            return message;
        }

        async Task Send(HttpRequestMessage message)
        {
            try
            {
                using (var response = await client.SendAsync(message).ConfigureAwait(false))
                {
                    byte[] body = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                    if (downloadHandler != null) downloadHandler.received = body;
                    responseCode = (long)response.StatusCode;
                    if (responseCode >= 400)
                    {
                        isHttpError = true;
                        error = "HTTP/1.1 " + responseCode + " " + response.ReasonPhrase;
                    }
                }
            }
            catch (Exception e)
            {
                responseCode = 0;
                isNetworkError = true;
                error = e is HttpRequestException && e.InnerException != null ? e.InnerException.Message : e.Message;
            }
            finally
            {
                message.Dispose();
                // The request runs on a thread-pool task, so done can turn true at any moment
                // rather than at a frame boundary as in Unity; it is written last, and as a
                // volatile write, so a poller that sees isDone true also sees responseCode, error
                // and the received body.
                operation.done = true;
            }
        }


        public void Dispose()
        {
            uploadHandler?.Dispose();
            downloadHandler?.Dispose();
        }
    }
}
