// Stands in for the engine's WWW: a real HTTP request (GET, or POST when data is given, with headers)
// through HttpClient. HTTP_PROXY (read when the request starts) points it at a proxy such as the stand-in server.
// Only this machine is reachable: the proxy is used when it is on 127.0.0.1 (or localhost); without one, a
// request to any other host fails at once with an error.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW
    {
        static readonly Dictionary<string, HttpClient> clients = new Dictionary<string, HttpClient>();
        volatile bool done;
        string err;
        byte[] data = new byte[0];

        public bool isDone => done;
        public string error => done ? err : null;
        public byte[] bytes => done ? data : new byte[0];
        public string text => Encoding.UTF8.GetString(bytes);

        public Texture2D texture
        {
            get
            {
                var t = new Texture2D(2, 2);
                t.LoadImage(bytes);
                return t;
            }
        }

        public WWW(string url) : this(url, null, null) { }

        public WWW(string url, byte[] postData, Hashtable headers)
        {
            HttpRequestMessage req;
            try
            {
                req = new HttpRequestMessage(postData != null ? HttpMethod.Post : HttpMethod.Get, url);
                if (postData != null) req.Content = new ByteArrayContent(postData);
                if (headers != null)
                    foreach (DictionaryEntry h in headers)
                    {
                        string k = h.Key.ToString(), v = h.Value == null ? "" : h.Value.ToString();
                        if (!req.Headers.TryAddWithoutValidation(k, v) && req.Content != null)
                        {
                            req.Content.Headers.Remove(k);
                            req.Content.Headers.TryAddWithoutValidation(k, v);
                        }
                    }
            }
            catch (Exception e)
            {
                err = e.Message; done = true;
                return;
            }
            string proxy = LocalProxy();
            if (proxy == "" && !(req.RequestUri.IsAbsoluteUri && req.RequestUri.IsLoopback))
            {
                err = "no connection: only 127.0.0.1 is reachable (HTTP_PROXY names no local proxy)"; done = true;
                return;
            }
            Task.Run(() => Send(req, proxy));
        }

        // HTTP_PROXY when it is on this machine, else "".
        internal static string LocalProxy()
        {
            string p = Environment.GetEnvironmentVariable("HTTP_PROXY") ?? Environment.GetEnvironmentVariable("http_proxy") ?? "";
            Uri u;
            return Uri.TryCreate(p, UriKind.Absolute, out u) && u.IsLoopback ? p : "";
        }

        async Task Send(HttpRequestMessage req, string proxy)
        {
            try
            {
                using (var resp = await Client(proxy).SendAsync(req))
                {
                    data = await resp.Content.ReadAsByteArrayAsync();
                    if (!resp.IsSuccessStatusCode) err = (int)resp.StatusCode + " " + resp.ReasonPhrase;
                }
            }
            catch (Exception e)
            {
                err = e.InnerException != null ? e.InnerException.Message : e.Message;
                if (string.IsNullOrEmpty(err)) err = "request failed";
            }
            done = true;
        }

        static HttpClient Client(string proxy)
        {
            lock (clients)
            {
                HttpClient c;
                if (!clients.TryGetValue(proxy, out c))
                {
                    var h = new HttpClientHandler();
                    h.UseProxy = proxy != "";
                    if (h.UseProxy) h.Proxy = new WebProxy(proxy) { BypassProxyOnLocal = false };
                    // A request that is still unanswered after 30 seconds ends with an error here,
                    // while Unity's WWW has no time limit of its own and keeps waiting.
                    c = new HttpClient(h) { Timeout = TimeSpan.FromSeconds(30) };
                    clients[proxy] = c;
                }
                return c;
            }
        }
    }
}
