using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json.Nodes;
using System.Threading;
using System.Xml.Linq;
using ICSharpCode.SharpZipLib.Zip;
using UnityEngine;
using Xunit;

// The game against the stand-in server (stubs/Server), reached through HTTP_PROXY as the program is.
public class ServerTests : IDisposable
{
	readonly string proxy0 = Environment.GetEnvironmentVariable("HTTP_PROXY");
	readonly string data0 = Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH");
	readonly string dir = Path.Combine(Path.GetTempPath(), "server-tests-" + Guid.NewGuid().ToString("N"));
	StandInServer server;

	string App { get { return Path.Combine(dir, "app"); } }
	string ServerData { get { return Path.Combine(dir, "server"); } }

	public void Dispose()
	{
		if (server != null) server.Dispose();
		Environment.SetEnvironmentVariable("HTTP_PROXY", proxy0);
		Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", data0);
	}

	// A first launch on this machine: empty app data, the game's lazily made stores anew, the server at HTTP_PROXY.
	void Fresh(string levels = null, bool withServer = true)
	{
		Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", App);
		Environment.SetEnvironmentVariable("FB_USER_ID", "100");
		Player.Reset();
		foreach (Type t in new[] { typeof(LeaderboardStorage), typeof(AvatarsStorage), typeof(saveController) })
			t.GetField("_instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
		Directory.CreateDirectory(ServerData);
		server = new StandInServer { Port = 0, Levels = levels, Version = 7, Data = ServerData }.Start();
		Environment.SetEnvironmentVariable("HTTP_PROXY", "http://127.0.0.1:" + server.Port);
		if (!withServer) server.Dispose();
	}

	static void Until(Func<bool> done, string what)
	{
		DateTime end = DateTime.UtcNow.AddSeconds(30);
		while (!done())
		{
			Assert.True(DateTime.UtcNow < end, "timed out waiting for " + what);
			Player.Step();
			Thread.Sleep(5);
		}
	}

	// The program's start: the preloader checks for level updates, then the game goes on to its first scene.
	static void Boot()
	{
		Views.Register();
		Player.Load("preloader");
		Until(() => Application.loadedLevelName != "preloader", "the start to leave the preloader");
	}

	void SignIn()
	{
		FB.Login("", null);
		AvatarsStorage.Instance.init();
		LeaderboardStorage.Instance.downloadScoresOnFiles();
		AvatarsStorage.Instance.me = new UserInformation { id = "100" };
	}

	void StoreOnServer(string file, string json)
	{
		File.WriteAllText(Path.Combine(ServerData, file), json);
	}

	int[] StoredOnServer(string id)
	{
		try
		{
			JsonNode all = JsonNode.Parse(File.ReadAllText(Path.Combine(ServerData, "stats.json")));
			return all[id] == null ? null : all[id].AsArray().Select(v => (int)v).ToArray();
		}
		catch (Exception) { return null; }
	}

	static string Scores(params (int index, int score)[] set)
	{
		int[] s = new int[50];
		foreach (var p in set) s[p.index] = p.score;
		return "[" + string.Join(",", s) + "]";
	}

	static string LevelXml(int num, int topPoints)
	{
		XDocument x = XDocument.Load(Path.Combine(AppContext.BaseDirectory, "Resources", "LevelsXml", "Level_" + num + ".xml"));
		x.Descendants("Threshold").Last().SetAttributeValue("points", topPoints);
		return x.ToString();
	}

	[Fact]
	public void PreloaderDownloadsTheLevelsZipAndPlaysTheUpdatedLevel()
	{
		Player.Reset();
		string levels = Path.Combine(dir, "levels");
		Directory.CreateDirectory(levels);
		File.WriteAllText(Path.Combine(levels, "Level_3.xml"), LevelXml(3, 123456));
		Fresh(levels);

		Boot();

		GlobalDataKeeper gdk = GlobalDataKeeper.runtime;
		Assert.True(File.Exists(gdk.updatesDirectory + "Level_3.xml"));
		Assert.Equal(7, PlayerPrefs.GetInt("levelsVersion", -1));
		Assert.True(gdk.levels[2].staticInfo.isDownloaded);
		Assert.Contains(gdk.levels[2].staticInfo.stars, s => s.nedeedPoints == 123456);
		Assert.False(gdk.levels[3].staticInfo.isDownloaded);
	}

	[Fact]
	public void UpdateSkipsAZipEntryThatPointsOutsideTheUpdatesFolder()
	{
		Player.Reset();
		string zip = Path.Combine(dir, "levels.zip");
		Directory.CreateDirectory(dir);
		using (var z = new ZipOutputStream(File.Create(zip)))
			foreach (string name in new[] { "../Level_5.xml", "Level_4.xml" })
			{
				z.PutNextEntry(new ZipEntry(name));
				z.Write(System.Text.Encoding.UTF8.GetBytes(LevelXml(4, 4444)));
			}
		Fresh(zip);

		Boot();

		Assert.False(File.Exists(Path.Combine(App, "Level_5.xml")));
		Assert.False(File.Exists(GlobalDataKeeper.runtime.updatesDirectory + "Level_5.xml"));
		Assert.True(File.Exists(GlobalDataKeeper.runtime.updatesDirectory + "Level_4.xml"));
		Assert.Equal(7, PlayerPrefs.GetInt("levelsVersion", -1));
	}

	[Fact]
	public void WithoutTheServerTheStartGoesOnWithTheShippedLevels()
	{
		Player.Reset();
		Fresh(withServer: false);

		Boot();

		Assert.Equal("game", Application.loadedLevelName);
		Assert.Equal(-1, PlayerPrefs.GetInt("levelsVersion", -1));
		Assert.Empty(Directory.GetFiles(GlobalDataKeeper.runtime.updatesDirectory));
		Assert.Equal(50, GlobalDataKeeper.runtime.levels.Count);
	}

	[Fact]
	public void LeaderboardPutsMyScoresAndGetsFriendsScoresIntoTheStorageAndItsFile()
	{
		Player.Reset();
		Fresh();
		StoreOnServer("stats.json", "{\"201\":" + Scores((3, 321)) + "}");
		Boot();
		SignIn();
		AvatarsStorage.Instance.friends = new List<UserInformation> { new UserInformation { id = "201" }, new UserInformation { id = "202" } };
		GlobalDataKeeper.runtime.levels[0].playerHighScore = 900;
		GlobalDataKeeper.runtime.levels[4].playerHighScore = 450;

		LeaderboardHandler.Instance.uploadMeScore();
		LeaderboardHandler.Instance.downloadFriendsScore();

		Until(() => LeaderboardStorage.Instance.getFirstUserOnLevel(3).Count > 0, "the friends' scores");
		Until(() => StoredOnServer("100") != null, "my scores on the server");
		var best = LeaderboardStorage.Instance.getFirstUserOnLevel(3).Single();
		Assert.Equal("201", best.Key.id);
		Assert.Equal(321, best.Value);
		var reread = new LeaderboardStorage();
		reread.downloadScoresOnFiles();
		Assert.Equal(321, reread.getFirstUserOnLevel(3).Single().Value);
		Assert.Equal(new[] { 900, 0, 0, 0, 450 }, StoredOnServer("100")[0..5]);
	}

	[Fact]
	public void SaveControllerAdoptsRemoteScoresWhenTheServerIsAhead()
	{
		Player.Reset();
		Fresh();
		Boot();
		SignIn();
		GlobalDataKeeper gdk = GlobalDataKeeper.runtime;
		int top = gdk.levels[12].staticInfo.stars.Max(s => s.nedeedPoints);
		StoreOnServer("stats.json", "{\"100\":" + Scores((0, 50), (12, top)) + "}");

		saveController.Instance.handleDownloadMeCompleted();

		Until(() => gdk.levelToPlay.num != 1, "levelToPlay to move");
		Assert.Equal(14, gdk.levelToPlay.num);
		Assert.Equal(top, gdk.levels[12].playerHighScore);
		Assert.Equal(3, gdk.levels[12].gainedStars);
		Assert.Equal(50, gdk.levels[0].playerHighScore);
		Assert.Equal(3, PlayerPrefs.GetInt("curIsland"));
		Assert.Equal(14, PlayerPrefs.GetInt("levelToPlay"));
	}

	[Fact]
	public void SaveControllerKeepsLocalScoresWhenTheServerIsBehind()
	{
		Player.Reset();
		Fresh();
		Boot();
		SignIn();
		GlobalDataKeeper gdk = GlobalDataKeeper.runtime;
		gdk.levels[19].playerHighScore = 5000;
		StoreOnServer("stats.json", "{\"100\":" + Scores((10, 9000), (19, 100)) + "}");
		saveController.Instance.turneOn();
		LeaderboardHandler.Instance.downloadFriendsScore();   // no friends yet: the first arrival at the gate

		saveController.Instance.handleDownloadMeCompleted();

		// The second arrival opens the gate, which uploads the local scores.
		Until(() => StoredOnServer("100")?[19] == 5000, "the local scores on the server");
		Assert.Equal(0, StoredOnServer("100")[10]);
		Assert.Equal(0, gdk.levels[10].playerHighScore);
		Assert.Equal(1, gdk.levelToPlay.num);
	}

	[Fact]
	public void SignInFetchesPlayingFriendsWithScoresAndAvatarsFromTheGraph()
	{
		Player.Reset();
		Fresh();
		StoreOnServer("friends.json", "{\"100\":[{\"id\":\"201\",\"name\":\"Ann\",\"installed\":true},"
			+ "{\"id\":\"202\",\"name\":\"Bob\",\"installed\":true},{\"id\":\"203\",\"name\":\"Cy\"}]}");
		StoreOnServer("scores.json", "{\"201\":14,\"203\":9}");
		Boot();

		FacebookHandler.Instance.tryLogin();

		Until(() => StoredOnServer("100") != null, "the sign-in to finish with my scores uploaded");
		UserInformation ann = AvatarsStorage.Instance.friends.Single();
		Assert.Equal("Ann", ann.name);
		Assert.Equal(14, ann.currentLevel);
		Assert.Equal(62, ann.avatar.width);
		Assert.True(File.Exists(Path.Combine(App, "FacebookInfo", "friends", "201Avatar")));
		Assert.Equal("100", AvatarsStorage.Instance.me.id);
	}
}
