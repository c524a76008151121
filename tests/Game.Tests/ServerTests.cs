/*
 * Runs the preloader, the leaderboard and the save sync against the local server that HTTP_PROXY
 * points the game at, then reads the server's stats.json back from disk. Tests seed files with
 * OnServer, Boot the game and SignIn as user 100. Replies come in real time, so results are
 * awaited with Until before the assertions. Scores and LevelXml build the payloads: a 50-entry
 * score array and a shipped level with its last threshold changed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using System.Xml.Linq;
using ICSharpCode.SharpZipLib.Zip;
using UnityEngine;
using Xunit;

// The game against the stand-in server (stubs/Server), reached through HTTP_PROXY as the program is.
public class ServerTests : World
{
	void SignIn()
	{
		// Signs in and loads both storages from their files, then fixes me to id 100, the key used
		// in stats.json.
		FB.Login("", null);
		AvatarsStorage.Instance.init();
		LeaderboardStorage.Instance.downloadScoresOnFiles();
		AvatarsStorage.Instance.me = new UserInformation { id = "100" };
	}

	int[] StoredOnServer(string id)
	{
		// Returns null while the file is absent, half-written or missing the id, so Until can poll
		// it without throwing.
		try
		{
			JsonNode all = JsonNode.Parse(File.ReadAllText(Path.Combine(Dir, "server", "stats.json")));
			return all[id] == null ? null : all[id].AsArray().Select(v => (int)v).ToArray();
		}
		catch (Exception) { return null; }
	}

	static string Scores(params (int index, int score)[] set)
	{
		// Fifty zeroed slots, one per level. For example, Scores((3, 321)) sets index 3, which is
		// level 4, and leaves the rest at 0.
		int[] s = new int[50];
		foreach (var p in set) s[p.index] = p.score;
		return "[" + string.Join(",", s) + "]";
	}

	static string LevelXml(int num, int topPoints)
	{
		XDocument x = XDocument.Load(Path.Combine(AppContext.BaseDirectory, "Resources", "LevelsXml", "Level_" + num + ".xml"));
		// Only the last Threshold element is changed.
		x.Descendants("Threshold").Last().SetAttributeValue("points", topPoints);
		return x.ToString();
	}

	[Fact]
	public void PreloaderPlaysTheLevelsOfTheDownloadedZipAndSkipsAnEntryOutsideTheUpdatesFolder()
	{
		string zip = Path.Combine(Dir, "levels.zip");
		using (var z = new ZipOutputStream(File.Create(zip)))
			foreach (string name in new[] { "../Level_5.xml", "Level_3.xml" })
			{
				z.PutNextEntry(new ZipEntry(name));
				// Both entries carry level 3's data with a threshold of 123456, and
				// "../Level_5.xml" points above the updates folder.
				z.Write(System.Text.Encoding.UTF8.GetBytes(LevelXml(3, 123456)));
			}
		Serve(zip);

		Boot();

		GlobalDataKeeper gdk = GlobalDataKeeper.runtime;
		Assert.Equal(7, PlayerPrefs.GetInt("levelsVersion", -1));
		// levels is 0-based: index 2 is level 3, taken from the zip, and index 3 stays the shipped
		// level.
		Assert.True(gdk.levels[2].staticInfo.isDownloaded);
		Assert.Contains(gdk.levels[2].staticInfo.stars, s => s.nedeedPoints == 123456);
		Assert.False(gdk.levels[3].staticInfo.isDownloaded);
		// The escaping entry is written neither one folder up nor inside the updates folder.
		Assert.False(File.Exists(Path.Combine(App, "Level_5.xml")));
		Assert.False(File.Exists(gdk.updatesDirectory + "Level_5.xml"));
	}

	[Fact]
	public void WithoutTheServerTheStartGoesOnWithTheShippedLevels()
	{
		Boot();

		Assert.Equal("game", Application.loadedLevelName);
		Assert.Equal(-1, PlayerPrefs.GetInt("levelsVersion", -1));
		Assert.Empty(Directory.GetFiles(GlobalDataKeeper.runtime.updatesDirectory));
		// With no download, the 50 shipped levels are used and the version stays unset.
		Assert.Equal(50, GlobalDataKeeper.runtime.levels.Count);
		Assert.Empty(Player.Errors);
	}

	[Fact]
	public void LeaderboardPutsMyScoresAndGetsFriendsScoresIntoTheStorageAndItsFile()
	{
		Serve();
		OnServer("stats.json", "{\"201\":" + Scores((3, 321)) + "}");
		Boot();
		SignIn();
		// Friends are set by hand: 201 has scores on the server and 202 has none.
		AvatarsStorage.Instance.friends = new List<UserInformation> { new UserInformation { id = "201" }, new UserInformation { id = "202" } };
		GlobalDataKeeper.runtime.levels[0].playerHighScore = 900;
		GlobalDataKeeper.runtime.levels[4].playerHighScore = 450;

		LeaderboardHandler.Instance.uploadMeScore();
		LeaderboardHandler.Instance.downloadFriendsScore();

		// Both directions are polled: the friends' scores in the storage and my scores on the
		// server.
		Until(() => LeaderboardStorage.Instance.getFirstUserOnLevel(3).Count > 0, "the friends' scores");
		Until(() => StoredOnServer("100") != null, "my scores on the server");
		var best = LeaderboardStorage.Instance.getFirstUserOnLevel(3).Single();
		Assert.Equal("201", best.Key.id);
		Assert.Equal(321, best.Value);
		// A fresh storage that reads only its file shows the score was saved to disk.
		var reread = new LeaderboardStorage();
		reread.downloadScoresOnFiles();
		Assert.Equal(321, reread.getFirstUserOnLevel(3).Single().Value);
		// Slots 0 and 4 hold the high scores set above, and the rest stay 0.
		Assert.Equal(new[] { 900, 0, 0, 0, 450 }, StoredOnServer("100")[0..5]);

		AvatarsStorage.Instance.friends.RemoveAt(0);                    // 201 is a friend no more; his stored score stays
		Assert.Empty(LeaderboardStorage.Instance.getFirstUserOnLevel(3));
	}

	[Fact]
	public void SaveControllerAdoptsRemoteScoresWhenTheServerIsAhead()
	{
		Serve();
		Boot();
		SignIn();
		GlobalDataKeeper gdk = GlobalDataKeeper.runtime;
		// The top points at index 12 earn three stars.
		int top = gdk.levels[12].staticInfo.stars.Max(s => s.nedeedPoints);
		OnServer("stats.json", "{\"100\":" + Scores((0, 50), (12, top)) + "}");

		saveController.Instance.handleDownloadMeCompleted();

		Until(() => gdk.levelToPlay.num != 1, "levelToPlay to move");
		// Index 12 is level 13. Winning it makes 14 the level to play, on island 3.
		Assert.Equal(14, gdk.levelToPlay.num);
		Assert.Equal(top, gdk.levels[12].playerHighScore);
		Assert.Equal(3, gdk.levels[12].gainedStars);
		Assert.Equal(50, gdk.levels[0].playerHighScore);
		Assert.Equal(3, PlayerPrefs.GetInt("curIsland"));
		Assert.Equal(14, PlayerPrefs.GetInt("levelToPlay"));

		saveController.Instance.turneOn();
		LeaderboardHandler.Instance.downloadFriendsScore();   // the gate opens: the scene reloads with the adopted scores
		gdk.levels[19].playerHighScore = 5000;
		saveController.Instance.turneOn();                    // a later sync finds the server behind: no reload, an upload
		LeaderboardHandler.Instance.downloadFriendsScore();
		// With 5000 at index 19 locally the server is now behind, so this pass uploads.
		saveController.Instance.handleDownloadMeCompleted();
		Until(() => StoredOnServer("100")?[19] == 5000, "the local scores on the server");
	}

	[Fact]
	public void SaveControllerKeepsLocalScoresWhenTheServerIsBehind()
	{
		Serve();
		Boot();
		SignIn();
		GlobalDataKeeper gdk = GlobalDataKeeper.runtime;
		gdk.levels[19].playerHighScore = 5000;
		// The server has 9000 at index 10 and 100 at index 19, while the local save has 5000 at
		// index 19.
		OnServer("stats.json", "{\"100\":" + Scores((10, 9000), (19, 100)) + "}");
		saveController.Instance.turneOn();
		LeaderboardHandler.Instance.downloadFriendsScore();   // no friends yet: the first arrival at the gate

		saveController.Instance.handleDownloadMeCompleted();

		// The second arrival opens the gate, which uploads the local scores.
		Until(() => StoredOnServer("100")?[19] == 5000, "the local scores on the server");
		// The server's 9000 at index 10 is overwritten by the local 0, and nothing is adopted
		// locally.
		Assert.Equal(0, StoredOnServer("100")[10]);
		Assert.Equal(0, gdk.levels[10].playerHighScore);
		Assert.Equal(1, gdk.levelToPlay.num);
	}
}
