// Stand-in for UnityEngine.Networking (UnityWebRequest), written for this project: a real HTTP GET, pointed by the setting WEB_HOST at this machine.
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class DownloadHandler
    {
        public string text { get; internal set; }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
    }

    public class UnityWebRequest : IDisposable
    {
        /// <summary>
        /// Every request here gives up after 10 seconds with "Request timeout", whereas a
        /// UnityWebRequest's timeout defaults to 0, meaning it never times out.
        /// </summary>
        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };

        public string url { get; private set; }
        public long responseCode { get; private set; }
        public string error { get; private set; }
        public bool isNetworkError { get; private set; }
        public bool isHttpError { get; private set; }
        public bool isDone { get; private set; }
        public DownloadHandler downloadHandler { get; private set; } = new DownloadHandler();

        public static UnityWebRequest Get(string uri) { return new UnityWebRequest { url = uri }; }

        // The setting WEB_HOST (e.g. http://127.0.0.1:8090) takes the place of the scheme, host and port.
        static string Redirect(string url)
        {
            string host = Environment.GetEnvironmentVariable("WEB_HOST");
            if (string.IsNullOrEmpty(host)) return url;
            return host.TrimEnd('/') + new Uri(url).PathAndQuery;
        }

        // Runs the GET off the main thread; the result lands on the main thread at the start of a frame.
        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            var op = new UnityWebRequestAsyncOperation();
            if (!Phone.network)
            {
                Engine.Post(() => Finish(op, 0, null, null, "Cannot resolve destination host"));
                return op;
            }
            string target = Redirect(url);
            Task.Run(async () =>
            {
                try
                {
                    using (var response = await client.GetAsync(target))
                    {
                        string text = await response.Content.ReadAsStringAsync();
                        int code = (int)response.StatusCode;
                        string httpError = code >= 400 ? "HTTP/1.1 " + code + " " + response.ReasonPhrase : null;
                        Engine.Post(() => Finish(op, code, text, httpError, null));
                    }
                }
                catch (HttpRequestException e)
                {
                    string message = e.HttpRequestError == HttpRequestError.NameResolutionError
                        ? "Cannot resolve destination host" : "Cannot connect to destination host";
                    Engine.Post(() => Finish(op, 0, null, null, message));
                }
                catch (TaskCanceledException)
                {
                    Engine.Post(() => Finish(op, 0, null, null, "Request timeout"));
                }
                catch (Exception e)
                {
                    Engine.Post(() => Finish(op, 0, null, null, e.Message));
                }
            });
            return op;
        }

        void Finish(UnityWebRequestAsyncOperation op, int code, string text, string httpError, string networkError)
        {
            responseCode = code;
            downloadHandler.text = text;
            isNetworkError = networkError != null;
            isHttpError = httpError != null;
            error = networkError ?? httpError;
            isDone = true;
            op.SetDone();
        }

        /// <summary>
        /// Dispose does nothing in this stub, while Unity's releases the request's native resources
        /// and its handlers.
        /// </summary>
        public void Dispose() { }
    }
}
