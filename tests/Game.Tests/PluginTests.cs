using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using com.daltarix.madagascar.charboost;
using com.daltarix.madagascar.flurry;
using OnePF;
using UnityEngine;
using Xunit;

// The SDK stand-ins (stubs/Plugins) as the game's own classes use them.
public class PluginTests : IDisposable
{
	static readonly string[] Vars = { "HTTP_PROXY", "PERSISTENT_DATA_PATH", "FB_USER_ID" };
	readonly string[] saved = Vars.Select(Environment.GetEnvironmentVariable).ToArray();
	readonly string dir = Path.Combine(Path.GetTempPath(), "plugin-tests-" + Guid.NewGuid().ToString("N"));
	readonly TextWriter err0 = Console.Error;
	Graph graph;

	public void Dispose()
	{
		if (graph != null) graph.Dispose();
		for (int i = 0; i < Vars.Length; i++) Environment.SetEnvironmentVariable(Vars[i], saved[i]);
		OpenIAB.paidForTests = false;
		Console.SetError(err0);
	}

	// The graph host and stat.php behind HTTP_PROXY. A plain socket: HttpListener bound to 127.0.0.1
	// refuses requests whose Host is another name, as proxied requests are.
	sealed class Graph : IDisposable
	{
		readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
		readonly byte[] png = new Texture2D(8, 8).EncodeToPNG();
		public readonly ConcurrentQueue<string> Asked = new ConcurrentQueue<string>();
		public bool FailPictures;

		public Graph()
		{
			listener.Start();
			Environment.SetEnvironmentVariable("HTTP_PROXY", "http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port);
			Task.Run(async () =>
			{
				while (true)
				{
					TcpClient c;
					try { c = await listener.AcceptTcpClientAsync(); } catch { return; }
					_ = Task.Run(() => Serve(c));
				}
			});
		}

		public void Dispose() { listener.Stop(); }

		void Serve(TcpClient c)
		{
			using (c)
			using (var s = c.GetStream())
			{
				var r = new StreamReader(s, Encoding.ASCII);
				var url = new Uri(r.ReadLine().Split(' ')[1]);
				int length = 0;
				for (string h; !string.IsNullOrEmpty(h = r.ReadLine());)
					if (h.StartsWith("Content-Length:", StringComparison.OrdinalIgnoreCase)) length = int.Parse(h.Substring(15).Trim());
				r.Read(new char[length], 0, length);
				Asked.Enqueue(url.Host + url.PathAndQuery);
				int status = 200;
				byte[] body;
				if (url.AbsolutePath.EndsWith("/picture") && !FailPictures) body = png;
				else if (url.AbsolutePath == "/me/friends")
					body = Encoding.UTF8.GetBytes("{\"data\":[{\"id\":\"201\",\"name\":\"Ann\",\"installed\":true,\"scores\":{\"data\":["
						+ "{\"score\":12,\"application\":{\"id\":\"YOUR_FACEBOOK_APP_ID\"}}]}},{\"id\":\"202\",\"name\":\"Bob\"}]}");
				else if (url.Host == "stats.example") body = Encoding.UTF8.GetBytes("[]");
				else { status = 404; body = new byte[0]; }
				var head = Encoding.ASCII.GetBytes("HTTP/1.1 " + status + " X\r\nContent-Length: " + body.Length + "\r\nConnection: close\r\n\r\n");
				s.Write(head, 0, head.Length);
				s.Write(body, 0, body.Length);
			}
		}
	}

	// A first start on this device: empty app data, the game's plain singletons anew, the graph host up.
	void Boot(bool graphUp = true)
	{
		Player.Reset();
		if (graph != null) graph.Dispose();
		Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", dir);
		Environment.SetEnvironmentVariable("FB_USER_ID", "100");
		foreach (Type t in new[] { typeof(LeaderboardStorage), typeof(AvatarsStorage), typeof(saveController) })
			t.GetField("_instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
		graph = new Graph();
		if (!graphUp) graph.Dispose();
		Views.Register();
		Player.Load("preloader");
		Until(() => Application.loadedLevelName == "game", "the first level");
		Player.Step();   // the level's objects start
	}

	static void Until(Func<bool> done, string what)
	{
		DateTime end = DateTime.UtcNow.AddSeconds(20);
		while (!done())
		{
			Assert.True(DateTime.UtcNow < end, "timed out waiting for " + what);
			Player.Step();
			Thread.Sleep(2);
		}
	}

	string Info(string file) { return Path.Combine(dir, "FacebookInfo", file); }

	[Fact]
	public void LoginFetchesMyAvatarAndFriendsGrantsTheBonusOnceAndLogoutClearsThem()
	{
		Player.Reset();
		Boot();
		int gems = GlobalDataKeeper.runtime.gems;
		AvatarsStorage store = AvatarsStorage.Instance;

		FacebookHandler.Instance.tryLogin();
		Until(() => store.me != null && store.friends.Count == 1, "my avatar and the friends");

		Assert.True(FB.IsLoggedIn);
		Assert.Equal("100", store.me.id);
		Assert.Equal("Ann", store.friends[0].name);
		Assert.Equal(12, store.friends[0].currentLevel);
		Assert.Contains("graph.facebook.com/100/picture?type=large", graph.Asked);
		Assert.Contains(graph.Asked, a => a.StartsWith("graph.facebook.com/me/friends?fields=installed") && a.Contains("access_token=token-100"));
		foreach (string f in new[] { "meInfo", "meAvatar", "friends/201Info", "friends/201Avatar" })
			Assert.True(File.Exists(Info(f)), f);
		Assert.Equal(gems + 40, GlobalDataKeeper.runtime.gems);
		Player.Wait(1);

		FacebookHandler.Instance.tryLogout();
		Assert.False(FB.IsLoggedIn);
		Assert.Null(store.me);
		Assert.Empty(store.friends);
		Assert.Empty(Directory.GetFiles(Info("friends")));
		FB.Init(null);
		Assert.False(FB.IsLoggedIn);

		FacebookHandler.Instance.tryLogin();
		Until(() => store.friends.Count == 1, "the friends again");
		Assert.Equal(gems + 40, GlobalDataKeeper.runtime.gems);
	}

	[Fact]
	public void ARememberedSessionIsRestoredAtStartAndLoadsTheCachedFriends()
	{
		Player.Reset();
		Boot();
		FacebookHandler.Instance.tryLogin();
		Until(() => AvatarsStorage.Instance.friends.Count == 1, "the friends");
		Player.Wait(1);

		// The next start, offline: FB.Init finds the session and the handler shows the cached friends.
		Boot(graphUp: false);
		Assert.True(FB.IsLoggedIn);
		Assert.Equal("100", FB.UserId);
		Assert.Equal("Ann", AvatarsStorage.Instance.friends.Single().name);
	}

	[Fact]
	public void AFailedAvatarDownloadAtLoginLogsOutAndShowsNoConnection()
	{
		Player.Reset();
		Boot();
		graph.FailPictures = true;
		var output = new StringWriter();
		Player.Out = output;

		FacebookHandler.Instance.tryLogin();
		Until(() => output.ToString().Contains("No connection"), "the dialog");

		Assert.False(FB.IsLoggedIn);
		Assert.Null(AvatarsStorage.Instance.me);
		Assert.True(Player.Execute("answer yes"));
	}

	[Fact]
	public void InterstitialShowsOnTheThirdPointAndANewOneIsAskedForAfter()
	{
		Player.Reset();
		var shown = new List<string>();
		Action<string> onShow = where => shown.Add(where);
		Chartboost.CBManager.didShowInterstitialEvent += onShow;
		try
		{
			CBHandler ads = CBHandler.Instance;
			ads.init();
			Player.Step();
			ads.tryShow();   // init arms the first show
			Assert.Single(shown);
			Assert.False(Chartboost.CBBinding.hasCachedInterstitial(null));

			ads.incPointsForShowing();
			ads.tryShow();
			Player.Step();
			Assert.False(Chartboost.CBBinding.hasCachedInterstitial(null));
			ads.incPointsForShowing();
			ads.tryShow();   // one point short: the shown ad is replaced
			Player.Step();
			Assert.True(Chartboost.CBBinding.hasCachedInterstitial(null));
			Assert.Single(shown);

			ads.incPointsForShowing();
			ads.tryShow();
			Assert.Equal(2, shown.Count);
		}
		finally { Chartboost.CBManager.didShowInterstitialEvent -= onShow; }
	}

	[Fact]
	public void BankPurchaseIsUnpaidHereAndOnlyATestPaidPurchaseCreditsGems()
	{
		Player.Reset();
		Boot();
		var failed = new List<string>();
		Action<string> onFail = e => failed.Add(e);
		OpenIABEventManager.purchaseFailedEvent += onFail;
		try
		{
			int gems = GlobalDataKeeper.runtime.gems, bananas = GlobalDataKeeper.runtime.bananas;
			WinVCBank.bankType = WinVCBank.BankType.gems;
			MenuController.runtime.OpenWindow(MenuController.Window.WinVCBank, true);
			Player.Step();
			WinVCBank.runtime.SendMessage("buyButton_1");
			Player.Wait(1);
			Assert.Single(failed);
			Assert.Equal(gems, GlobalDataKeeper.runtime.gems);
			Assert.Equal(bananas, GlobalDataKeeper.runtime.bananas);

			OpenIAB.paidForTests = true;
			WinVCBank.runtime.SendMessage("buyButton_1");
			Player.Wait(1);
			Assert.Equal(gems + 22, GlobalDataKeeper.runtime.gems);
			Assert.Equal(gems + 22, PlayerPrefs.GetInt("gems"));
		}
		finally { OpenIABEventManager.purchaseFailedEvent -= onFail; }
	}

	[Fact]
	public void PlayedLevelIsLoggedAsFinishLvlWithItsParameters()
	{
		Player.Reset();
		Boot();
		var log = new StringWriter();
		Console.SetError(log);

		FlurryHandler.Instance.EventPlayedLevel("win", 0);

		string line = log.ToString().Split('\n').Single(l => l.Contains("finish_lvl_"));
		Assert.Contains("event finish_lvl_" + GlobalDataKeeper.runtime.lastPlayedLevel.num + " {", line);
		foreach (string p in new[] { "Bubbles_Used", "Time_Spent", "Between_Lvl_Time", "Score", "Soft_Currency", "Hard_Currency", "Energy", "Attempts" })
			Assert.Contains(p + "=", line);
	}

	[Fact]
	public void FacebookDtoPrintsItsFieldsAsJson()
	{
		Player.Reset();
		var page = new FacebookFriendsResult { paging = new FacebookResultsPaging { next = "p2" } };
		page.data.Add(new FacebookFriend { name = "Ann", id = "201" });

		string text = page.ToString();

		Assert.Contains("\n", text);
		JsonElement json = JsonDocument.Parse(text).RootElement;
		Assert.Equal("p2", json.GetProperty("paging").GetProperty("next").GetString());
		Assert.Equal(JsonValueKind.Null, json.GetProperty("paging").GetProperty("previous").ValueKind);
		Assert.Equal("Ann", json.GetProperty("data")[0].GetProperty("name").GetString());
		Assert.Equal("201", json.GetProperty("data")[0].GetProperty("id").GetString());
	}
}
