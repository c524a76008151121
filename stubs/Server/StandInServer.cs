// Stand-in for the game's remote services: the levels host, stats.example/stat.php and graph.facebook.com, answered as an HTTP proxy on 127.0.0.1.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading;
using System.Threading.Tasks;
using ICSharpCode.SharpZipLib.Zip;
using StbImageWriteSharp;

public sealed class StandInServer : IDisposable
{
    public int Port = 8089;          // 0: any free port (read Port after Start)
    public string Levels;            // folder of level XML files (or a ready .zip file)
    public int Version = 1;          // the levels version announced
    public string Data = "server-data";  // folder of stats.json and scores.json
    public string Friends;           // friends file, default <Data>/friends.json
    public string AppId = "YOUR_FACEBOOK_APP_ID";  // the application the graph scores belong to
    TcpListener listener;
    readonly object gate = new object();

    public static int Main(string[] args)
    {
        var s = new StandInServer();
        for (int i = 0; i + 1 < args.Length; i += 2)
            switch (args[i])
            {
                case "--port": s.Port = int.Parse(args[i + 1]); break;
                case "--levels": s.Levels = args[i + 1]; break;
                case "--version": s.Version = int.Parse(args[i + 1]); break;
                case "--data": s.Data = args[i + 1]; break;
                case "--friends": s.Friends = args[i + 1]; break;
                case "--app-id": s.AppId = args[i + 1]; break;
                default: Console.Error.WriteLine("unknown option " + args[i]); return 2;
            }
        s.Start();
        Console.WriteLine($"stand-in server on http://127.0.0.1:{s.Port} (levels {s.Levels}, version {s.Version}, data {Path.GetFullPath(s.Data)})");
        Thread.Sleep(Timeout.Infinite);
        return 0;
    }

    public StandInServer Start()
    {
        Levels ??= FindLevels();
        Friends ??= Path.Combine(Data, "friends.json");
        Directory.CreateDirectory(Data);
        listener = new TcpListener(IPAddress.Loopback, Port);
        listener.Start();
        Port = ((IPEndPoint)listener.LocalEndpoint).Port;
        Task.Run(async () =>
        {
            while (true)
            {
                TcpClient c;
                try { c = await listener.AcceptTcpClientAsync(); } catch { return; }
                _ = Task.Run(() => Serve(c));
            }
        });
        return this;
    }

    public void Dispose() => listener?.Stop();

    static string FindLevels()
    {
        foreach (var start in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
            for (var d = new DirectoryInfo(start); d != null; d = d.Parent)
                if (Directory.Exists(Path.Combine(d.FullName, "Resources", "LevelsXml")))
                    return Path.Combine(d.FullName, "Resources", "LevelsXml");
        return "Resources/LevelsXml";
    }

    // One request per connection: read the head and body, answer, close.
    void Serve(TcpClient c)
    {
        using (c)
        using (var s = c.GetStream())
        {
            int status = 200; string type = "application/json"; byte[] body;
            try
            {
                var head = new List<byte>();
                while (head.Count < 4 || head[^1] != '\n' || head[^2] != '\r' || head[^3] != '\n')
                {
                    int b = s.ReadByte();
                    if (b < 0) return;
                    head.Add((byte)b);
                }
                var lines = Encoding.ASCII.GetString(head.ToArray()).Split("\r\n");
                var first = lines[0].Split(' ');
                var headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                foreach (var l in lines.Skip(1))
                    if (l.IndexOf(':') > 0) headers[l[..l.IndexOf(':')].Trim()] = l[(l.IndexOf(':') + 1)..].Trim();
                // Only a body announced by Content-Length is read; a chunked body, which HTTP/1.1
                // allows, is left unread here, and the request is handled as having no body.
                var content = new byte[headers.TryGetValue("Content-Length", out var n) ? int.Parse(n) : 0];
                for (int read = 0; read < content.Length;)
                {
                    int r = s.Read(content, read, content.Length - read);
                    if (r <= 0) break;
                    read += r;
                }
                var uri = first[1].StartsWith("http") ? new Uri(first[1])
                    : new Uri("http://" + (headers.TryGetValue("Host", out var h) ? h : "localhost") + first[1]);
                var text = Encoding.UTF8.GetString(content);
                var form = Query(uri.Query.TrimStart('?'));
                if (headers.TryGetValue("Content-Type", out var ct) && ct.Contains("form-urlencoded"))
                    foreach (var kv in Query(text)) form[kv.Key] = kv.Value;
                (status, type, body) = Answer(first[0], uri, text, form);
            }
            catch (Exception e)
            {
                (status, type, body) = (500, "text/plain", Encoding.UTF8.GetBytes(e.Message));
            }
            // Each status other than 200 goes out with the reason phrase Error instead of its
            // standard one (404 normally says Not Found); FB.API puts this phrase into its error
            // text.
            var w = Encoding.ASCII.GetBytes($"HTTP/1.1 {status} {(status == 200 ? "OK" : "Error")}\r\nContent-Type: {type}\r\nContent-Length: {body.Length}\r\nConnection: close\r\n\r\n");
            try { s.Write(w); s.Write(body); } catch (IOException) { }
        }
    }

    static Dictionary<string, string> Query(string q)
    {
        var d = new Dictionary<string, string>();
        foreach (var p in q.Split('&', StringSplitOptions.RemoveEmptyEntries))
        {
            var kv = p.Split('=', 2);
            d[Uri.UnescapeDataString(kv[0].Replace('+', ' '))] = kv.Length > 1 ? Uri.UnescapeDataString(kv[1].Replace('+', ' ')) : "";
        }
        return d;
    }

    static (int, string, byte[]) Json(JsonNode n) => (200, "application/json", Encoding.UTF8.GetBytes(n.ToJsonString()));
    static (int, string, byte[]) Fail(int status, string why) => (status, "text/plain", Encoding.UTF8.GetBytes(why));

    (int, string, byte[]) Answer(string method, Uri uri, string text, Dictionary<string, string> form)
    {
        var path = uri.AbsolutePath;
        // Only the graph service is chosen by host. The level and stat services are matched by the
        // end of the path, so they answer under any host name sent through the proxy.
        if (uri.Host == "graph.facebook.com") return Graph(method, path.Trim('/').Split('/'), form);
        if (path.EndsWith("/api/v1/levelsversion")) return Json(new JsonObject { ["version"] = Version });
        if (path.EndsWith("/v1/levels/levels.zip")) return (200, "application/zip", LevelsZip());
        if (path.EndsWith("/stat.php") && method == "POST") return Stat(JsonNode.Parse(text));
        return Fail(404, "no such service: " + uri);
    }

    byte[] LevelsZip()
    {
        if (File.Exists(Levels)) return File.ReadAllBytes(Levels);
        var m = new MemoryStream();
        using (var z = new ZipOutputStream(m))
            foreach (var f in Directory.GetFiles(Levels, "*.xml").OrderBy(f => f))
            {
                z.PutNextEntry(new ZipEntry(Path.GetFileName(f)) { DateTime = File.GetLastWriteTime(f) });
                z.Write(File.ReadAllBytes(f));
            }
        return m.ToArray();
    }

    // The files: stats.json {id: [50 scores]}, scores.json {id: score}, friends {user: [{id, name, installed}]}.
    JsonObject Load(string file) =>
        File.Exists(file) ? (JsonObject)JsonNode.Parse(File.ReadAllText(file)) : new JsonObject();

    void Store(string file, JsonObject o) => File.WriteAllText(file, o.ToJsonString(new JsonSerializerOptions { WriteIndented = true }));

    (int, string, byte[]) Stat(JsonNode q)
    {
        var file = Path.Combine(Data, "stats.json");
        lock (gate)
        {
            var all = Load(file);
            switch ((string)q["type"])
            {
                case "put":
                    var scores = new int[50];
                    var data = q["values"]["data"].AsArray();
                    for (int i = 0; i < Math.Min(50, data.Count); i++) scores[i] = (int)data[i];
                    all[(string)q["values"]["id"]] = new JsonArray(scores.Select(x => (JsonNode)x).ToArray());
                    Store(file, all);
                    return Json(new JsonObject { ["result"] = "ok" });
                case "get":
                    var answer = new JsonArray();
                    foreach (var id in q["values"].AsArray().Select(v => (string)v))
                        if (all[id] != null) answer.Add(new JsonObject { ["id"] = id, ["data"] = all[id].DeepClone() });
                    return Json(answer);
            }
        }
        return Fail(400, "unknown type");
    }

    (int, string, byte[]) Graph(string method, string[] parts, Dictionary<string, string> form)
    {
        lock (gate)
        {
            var friends = Load(Friends);
            // "me" is the user whose token is sent ("token-<id>" from the sign-in stand-in); without one there is no "me".
            var id = parts[0] != "me" ? parts[0] : form.TryGetValue("access_token", out var t) && t.StartsWith("token-") ? t.Substring(6) : null;
            if (id == null) return Fail(400, "an access token is required to ask about the current user");
            var what = parts.Length > 1 ? parts[1] : "";
            var file = Path.Combine(Data, "scores.json");
            var scores = Load(file);
            // The picture comes back as PNG bytes drawn from the id, whereas the Graph API by
            // default answers a picture request with a redirect to the stored photo.
            if (what == "picture") return (200, "image/png", Png.Avatar(id));
            if (what == "scores" && method == "POST")
            {
                scores[id] = int.Parse(form["score"]);
                Store(file, scores);
                return (200, "text/plain", Encoding.UTF8.GetBytes("true"));
            }
            var names = friends.SelectMany(kv => kv.Value.AsArray()).GroupBy(f => (string)f["id"]).ToDictionary(g => g.Key, g => g.First());
            JsonArray Scores(string who) => scores[who] == null ? null : new JsonArray(new JsonObject
            {
                ["user"] = new JsonObject { ["id"] = who, ["name"] = names.TryGetValue(who, out var f) ? f["name"]?.DeepClone() : who },
                ["score"] = scores[who].DeepClone(),
                ["application"] = new JsonObject { ["id"] = AppId }
            });
            if (what == "scores") return Json(new JsonObject { ["data"] = Scores(id) ?? new JsonArray() });
            if (what == "friends")
            {
                var fields = form.TryGetValue("fields", out var fs) ? fs.Split(',').Select(x => x.Trim()).ToList() : new List<string> { "name" };
                var list = new JsonArray();
                foreach (var f in friends[id]?.AsArray() ?? new JsonArray())
                {
                    var o = new JsonObject { ["id"] = f["id"].DeepClone() };
                    if (fields.Contains("name")) o["name"] = f["name"]?.DeepClone();
                    if (fields.Contains("installed") && f["installed"]?.GetValue<bool>() == true) o["installed"] = true;
                    if (fields.Contains("scores") && Scores((string)f["id"]) is JsonArray a) o["scores"] = new JsonObject { ["data"] = a };
                    list.Add(o);
                }
                return Json(new JsonObject { ["data"] = list });
            }
        }
        return Fail(404, "unknown graph path");
    }
}

// The avatar picture: 64x64, made from the id (a mirrored 8x8 pattern in a colour of its own), written by StbImageWriteSharp.
static class Png
{
    public static byte[] Avatar(string id)
    {
        uint h = 2166136261;
        foreach (char ch in id) h = (h ^ ch) * 16777619;
        byte r = (byte)(h >> 24 | 64), g = (byte)(h >> 16 | 64), b = (byte)(h >> 8 | 64);
        const int size = 64;
        var raw = new MemoryStream();
        for (int y = 0; y < size; y++)
            for (int x = 0; x < size; x++)
            {
                int cx = Math.Min(x / 8, 7 - x / 8), bit = (y / 8) * 4 + cx;
                bool on = ((h * 2654435761u + (uint)bit * 40503u) >> 16 & 1) == 1;
                raw.Write(on ? new[] { r, g, b } : new byte[] { 240, 240, 240 });
            }
        var png = new MemoryStream();
        new ImageWriter().WritePng(raw.ToArray(), size, size, ColorComponents.RedGreenBlue, png);
        return png.ToArray();
    }
}
