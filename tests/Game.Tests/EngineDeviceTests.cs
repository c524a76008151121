// Engine part 2 (camera, physics, web requests, textures) as the game's scripts use it.
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;
using Xunit;

public class EngineDeviceTests
{
    [Fact]
    public void RoundingTextureCutsASquareFromADecodedPngAndClearsItsCorners()
    {
        Player.Reset();
        var source = new Texture2D(20, 16);
        for (int y = 0; y < 16; y++)
            for (int x = 0; x < 20; x++)
                source.SetPixel(x, y, new Color(x * 12 / 255f, y * 15 / 255f, 1f, 1f));
        var avatar = new Texture2D(64, 64);
        Assert.True(avatar.LoadImage(source.EncodeToPNG()));

        Texture2D round = CutterAvatars.roundingTexture(avatar);

        Assert.Equal(14, round.width);
        Assert.Equal(14, round.height);
        foreach (var corner in new[] { (0, 0), (0, 13), (13, 0), (13, 13) })
            Assert.Equal(0f, round.GetPixels(corner.Item1, corner.Item2, 1, 1)[0].a);
        Color middle = round.GetPixels(7, 7, 1, 1)[0];
        Assert.Equal(1f, middle.a);
        Assert.Equal((7 + 3) * 12, (int)Math.Round(middle.r * 255));   // the square starts at x 3, y 1
        Assert.Equal((7 + 1) * 15, (int)Math.Round(middle.g * 255));
    }

    // A one-request HTTP proxy on 127.0.0.1: returns the request it saw.
    static Task<string> ProxyOnce(TcpListener listener, string answer)
    {
        return Task.Run(() =>
        {
            using (var client = listener.AcceptTcpClient())
            {
                var stream = client.GetStream();
                var buf = new byte[65536];
                int n = 0, headEnd;
                string head;
                while ((headEnd = (head = Encoding.ASCII.GetString(buf, 0, n)).IndexOf("\r\n\r\n")) < 0)
                    n += stream.Read(buf, n, buf.Length - n);
                int length = 0;
                foreach (var line in head.Substring(0, headEnd).Split("\r\n"))
                    if (line.StartsWith("Content-Length:", StringComparison.OrdinalIgnoreCase)) length = int.Parse(line.Substring(15).Trim());
                while (n < headEnd + 4 + length) n += stream.Read(buf, n, buf.Length - n);
                var body = Encoding.UTF8.GetBytes(answer);
                var reply = Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Type: application/json\r\nContent-Length: " + body.Length + "\r\nConnection: close\r\n\r\n");
                stream.Write(reply, 0, reply.Length);
                stream.Write(body, 0, body.Length);
                return Encoding.UTF8.GetString(buf, 0, n);
            }
        });
    }

    static void PostScores(int proxyPort, out string answer, out bool failed)
    {
        string got = null;
        bool err = false;
        string saved = Environment.GetEnvironmentVariable("HTTP_PROXY");
        Environment.SetEnvironmentVariable("HTTP_PROXY", "http://127.0.0.1:" + proxyPort);
        try
        {
            JSONControll.creatJsonController().POST("{\"type\":\"get\",\"values\":[\"7\"]}", s => got = s, () => err = true);
            for (int i = 0; i < 100 && got == null && !err; i++) Player.Wait(0.1f);
        }
        finally { Environment.SetEnvironmentVariable("HTTP_PROXY", saved); }
        answer = got;
        failed = err;
    }

    [Fact]
    public void JsonPostHandsTheAnswerToTheSuccessCallback()
    {
        Player.Reset();
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        try
        {
            var seen = ProxyOnce(listener, "[{\"id\":\"7\",\"data\":[3]}]");
            PostScores(((IPEndPoint)listener.LocalEndpoint).Port, out string answer, out bool failed);

            Assert.False(failed);
            Assert.Equal("[{\"id\":\"7\",\"data\":[3]}]", answer);
            string request = seen.Result;
            Assert.StartsWith("POST http://stats.example/stat.php", request);
            Assert.Contains("Content-Type: application/json", request);
            Assert.EndsWith("{\"type\":\"get\",\"values\":[\"7\"]}", request);
        }
        finally { listener.Stop(); }
    }

    [Fact]
    public void JsonPostCallsTheErrorCallbackWhenNothingListens()
    {
        Player.Reset();
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();

        PostScores(port, out string answer, out bool failed);

        Assert.True(failed);
        Assert.Null(answer);
    }
}
