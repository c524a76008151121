// Stands in for the social network's mobile SDK (FB, FBResult, Facebook.HttpMethod, Facebook.MiniJSON):
// sign-in as the user named by the FB_USER_ID setting, remembered under persistentDataPath, and
// graph requests sent over HTTP to the graph host through HTTP_PROXY (the stand-in server, on 127.0.0.1 only).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using UnityEngine;

public delegate void FacebookDelegate(FBResult result);

public class FBResult
{
    public FBResult(string text, string error = null) { Text = text; Error = error; }
    public string Text { get; private set; }
    public string Error { get; private set; }
}

public static class FB
{
    public const string GraphHost = "http://graph.facebook.com";
    static string userId;

    public static bool IsLoggedIn { get { return !string.IsNullOrEmpty(userId); } }
    public static string UserId { get { return userId ?? ""; } }
    static string AccessToken { get { return IsLoggedIn ? "token-" + userId : ""; } }

    static string SessionFile { get { return Path.Combine(Application.persistentDataPath, "fb_session.txt"); } }

    static void Answer(FacebookDelegate callback, FBResult result)
    {
        if (callback != null) Player.Post(() => callback(result));
    }

    static string SessionText()
    {
        return JsonSerializer.Serialize(new Dictionary<string, object> {
            { "is_logged_in", IsLoggedIn }, { "user_id", UserId }, { "access_token", AccessToken } });
    }

    /// Restores a session remembered by an earlier Login, then calls back on the main loop.
    public static void Init(FacebookDelegate onInitComplete, Action<bool> onHideUnity = null)
    {
        userId = null;
        try { if (File.Exists(SessionFile)) userId = File.ReadAllText(SessionFile).Trim(); }
        catch (IOException e) { Debug.LogWarning("FB.Init: session not read: " + e.Message); }
        Debug.Log(IsLoggedIn ? "FB.Init: session restored for " + userId : "FB.Init: no session");
        Answer(onInitComplete, new FBResult(SessionText()));
    }

    /// Signs in as the user of the FB_USER_ID setting; without one the login is cancelled.
    public static void Login(string scope = "", FacebookDelegate callback = null)
    {
        // No sign-in dialog appears in this stub: the user comes from the FB_USER_ID environment
        // variable, where the real SDK asks the person to sign in.
        string id = Environment.GetEnvironmentVariable("FB_USER_ID");
        if (string.IsNullOrWhiteSpace(id))
        {
            Debug.Log("FB.Login: cancelled (no FB_USER_ID set)");
            Answer(callback, new FBResult(SessionText(), "login cancelled: FB_USER_ID is not set"));
            return;
        }
        userId = id.Trim();
        Directory.CreateDirectory(Path.GetDirectoryName(SessionFile));
        File.WriteAllText(SessionFile, userId);
        Debug.Log("FB.Login: signed in as " + userId + " (" + scope + ")");
        Answer(callback, new FBResult(SessionText()));
    }

    public static void Logout()
    {
        Debug.Log("FB.Logout: " + UserId);
        userId = null;
        if (File.Exists(SessionFile)) File.Delete(SessionFile);
    }

    /// Sends the request to the graph host (through HTTP_PROXY) and calls back on the main loop.
    public static void API(string query, Facebook.HttpMethod method, FacebookDelegate callback,
        Dictionary<string, string> formData = null)
    {
        var form = new Dictionary<string, string>();
        if (formData != null) foreach (var kv in formData) form[kv.Key] = kv.Value;
        if (IsLoggedIn && !form.ContainsKey("access_token")) form["access_token"] = AccessToken;
        string url = GraphHost + "/" + query.TrimStart('/');
        if (method != Facebook.HttpMethod.POST && form.Count > 0)
        {
            var q = new StringBuilder();
            foreach (var kv in form)
                q.Append(q.Length == 0 ? "" : "&").Append(Uri.EscapeDataString(kv.Key)).Append('=').Append(Uri.EscapeDataString(kv.Value ?? ""));
            url += (url.Contains("?") ? "&" : "?") + q;
        }
        string proxy = WWW.LocalProxy();
        if (proxy == "")
        {
            // With no local proxy the request is never sent, whereas the real SDK reaches the
            // graph host directly.
            Answer(callback, new FBResult(null, "no connection: HTTP_PROXY names no proxy on 127.0.0.1"));
            return;
        }
        var verb = new System.Net.Http.HttpMethod(method.ToString());
        Player.SdkRequest(true);
        Task.Run(async () =>
        {
            FBResult result;
            try
            {
                using (var handler = new HttpClientHandler { Proxy = new WebProxy(proxy), UseProxy = true })
                using (var client = new HttpClient(handler) { Timeout = TimeSpan.FromSeconds(30) })
                using (var request = new HttpRequestMessage(verb, url))
                {
                    if (method == Facebook.HttpMethod.POST) request.Content = new FormUrlEncodedContent(form);
                    using (var response = await client.SendAsync(request))
                    {
                        string body = await response.Content.ReadAsStringAsync();
                        result = response.IsSuccessStatusCode ? new FBResult(body)
                            : new FBResult(body, "HTTP " + (int)response.StatusCode + " " + response.ReasonPhrase);
                    }
                }
            }
            catch (Exception e) { result = new FBResult(null, e.Message); }
            Answer(callback, result);
            Player.SdkRequest(false);
        });
    }

    /// Posting to the wall: the stand-in writes the entry to the log.
    public static void Feed(string toId = "", string link = "", string linkName = "", string linkCaption = "",
        string linkDescription = "", string picture = "", FacebookDelegate callback = null)
    {
        if (!IsLoggedIn) { Answer(callback, new FBResult(null, "not logged in")); return; }
        Debug.Log("FB.Feed: " + JsonSerializer.Serialize(new Dictionary<string, string> {
            { "from", UserId }, { "to", toId }, { "link", link }, { "name", linkName }, { "caption", linkCaption },
            { "description", linkDescription }, { "picture", picture } }));
        // Nothing is posted and no share dialog opens, unlike the real SDK; the returned id joins
        // the user id and the current tick count.
        Answer(callback, new FBResult("{\"id\":\"" + UserId + "_" + DateTime.UtcNow.Ticks + "\"}"));
    }
}

namespace Facebook
{
    public enum HttpMethod { GET, POST }
}

namespace Facebook.MiniJSON
{
    /// JSON text to plain values: objects as Dictionary<string, object>, arrays as List<object>,
    /// numbers as long or double; null for text that is not JSON.
    public static class Json
    {
        public static object Deserialize(string json)
        {
            if (json == null) return null;
            try { using (var doc = JsonDocument.Parse(json)) return Convert(doc.RootElement); }
            catch (JsonException) { return null; }
        }

        static object Convert(JsonElement e)
        {
            switch (e.ValueKind)
            {
                case JsonValueKind.Object:
                    var d = new Dictionary<string, object>();
                    foreach (var p in e.EnumerateObject()) d[p.Name] = Convert(p.Value);
                    return d;
                case JsonValueKind.Array:
                    var l = new List<object>();
                    foreach (var i in e.EnumerateArray()) l.Add(Convert(i));
                    return l;
                case JsonValueKind.String: return e.GetString();
                case JsonValueKind.Number:
                    long n;
                    if (e.TryGetInt64(out n)) return n;
                    return e.GetDouble();
                case JsonValueKind.True: return true;
                case JsonValueKind.False: return false;
                default: return null;
            }
        }
    }
}
