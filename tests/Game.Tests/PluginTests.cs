/*
 * Checks the game's handlers for sign-in, ads, in-app purchase and analytics against the SDK
 * classes and the local graph server. Start can serve friends and scores, then boots to the first
 * level and steps once so its objects start. The tests then call the handlers directly and use
 * Until to poll for answers that arrive in real time. Static flags and event subscriptions are
 * undone in finally blocks, because they outlive the test.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using com.daltarix.madagascar.charboost;
using com.daltarix.madagascar.flurry;
using OnePF;
using UnityEngine;
using Xunit;

// The SDK stand-ins (stubs/Plugins) as the game's own classes use them.
public class PluginTests : World
{
	// The first level, started from the preloader; the graph host (stubs/Server) knows my friends when up.
	void Start(bool graphUp)
	{
		// Without graphUp no server runs, so every download fails.
		if (graphUp)
		{
			Serve();
			// The friends of user 300 come first: "me" is found by the access token only.
			OnServer("friends.json", "{\"300\":[],\"100\":[{\"id\":\"201\",\"name\":\"Ann\",\"installed\":true},{\"id\":\"202\",\"name\":\"Bob\"}]}");
			// Friend 201 is at level 12, and 202 has no installed flag.
			OnServer("scores.json", "{\"201\":12}");
		}
		Boot();
		Player.Step();   // the level's objects start
	}

	/// <summary>
	/// Cached sign-in data lives under FacebookInfo in the app folder, for example friends/201Info.
	/// </summary>
	string Info(string file) { return Path.Combine(App, "FacebookInfo", file); }

	[Fact]
	public void LoginFetchesMyAvatarAndFriendsAStartRestoresThemAndLogoutClearsThemTheBonusOnlyOnce()
	{
		Start(true);
		int gems = GlobalDataKeeper.runtime.gems;

		FacebookHandler.Instance.tryLogin();
		AvatarsStorage store = AvatarsStorage.Instance;
		// Only friend 201 is expected, so the friend without installed is left out.
		Until(() => store.me != null && store.friends.Count == 1, "my avatar and the friends");
		Assert.True(FB.IsLoggedIn);
		Assert.Equal("100", store.me.id);
		Assert.Equal("Ann", store.friends[0].name);
		Assert.Equal(12, store.friends[0].currentLevel);
		Until(() => store.friends[0].avatar != null, "Ann's avatar");
		Assert.Equal(62, store.friends[0].avatar.width);
		foreach (string f in new[] { "meInfo", "meAvatar", "friends/201Info", "friends/201Avatar" })
			Assert.True(File.Exists(Info(f)), f);
		// The sign-in bonus adds 40 gems.
		Assert.Equal(gems + 40, GlobalDataKeeper.runtime.gems);
		Player.Wait(1);

		// The next start, offline: FB.Init finds the session and the handler shows the cached friends.
		Server.Dispose();
		// Restart followed by Start(false) is a new start with the server down, so the session and
		// friends must come from the cached files.
		Restart();
		Start(false);
		store = AvatarsStorage.Instance;
		Assert.True(FB.IsLoggedIn);
		Assert.Equal("100", FB.UserId);
		Assert.Equal("Ann", store.friends.Single().name);

		// Logout clears the storage and the cached friend files, and a later FB.Init finds no
		// session.
		FacebookHandler.Instance.tryLogout();
		Assert.False(FB.IsLoggedIn);
		Assert.Null(store.me);
		Assert.Empty(store.friends);
		Assert.Empty(Directory.GetFiles(Info("friends")));
		FB.Init(null);
		Assert.False(FB.IsLoggedIn);

		Serve();
		FacebookHandler.Instance.tryLogin();
		Until(() => store.friends.Count == 1, "the friends again");
		// Signing in again brings the friends back, but there is no second 40-gem bonus.
		Assert.Equal(gems + 40, GlobalDataKeeper.runtime.gems);
	}

	[Fact]
	public void AFailedDownloadAtLoginLogsOutAndShowsNoConnection()
	{
		// With no server, the avatar download fails during login.
		Start(false);
		var output = new StringWriter();
		Player.Out = output;

		FacebookHandler.Instance.tryLogin();
		Until(() => output.ToString().Contains("No connection"), "the dialog");

		Assert.False(FB.IsLoggedIn);
		Assert.Null(AvatarsStorage.Instance.me);
		// The dialog is waiting for an answer, and answering it does not end the game.
		Assert.True(Player.Execute("answer yes"));
	}

	[Fact]
	public void InterstitialShowsOnTheThirdPointAndANewOneIsAskedForAfter()
	{
		var shown = new List<string>();
		Action<string> onShow = where => shown.Add(where);
		// The event is static, so the handler is removed in finally to stop later tests from
		// adding to this list.
		Chartboost.CBManager.didShowInterstitialEvent += onShow;
		try
		{
			CBHandler ads = CBHandler.Instance;
			ads.init();
			Player.Step();
			ads.tryShow();   // init arms the first show
			Assert.Single(shown);
			Assert.False(Chartboost.CBBinding.hasCachedInterstitial(null));

			// Trace: after init's show, points 1 and 2 only refill the cache, and point 3 shows
			// the second ad.
			ads.incPointsForShowing();
			ads.tryShow();
			Player.Step();
			Assert.False(Chartboost.CBBinding.hasCachedInterstitial(null));
			ads.incPointsForShowing();
			ads.tryShow();   // one point short: the shown ad is replaced
			Player.Step();
			Assert.True(Chartboost.CBBinding.hasCachedInterstitial(null));
			ads.tryShow();   // but not shown before the third point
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
		Start(false);
		int gems = GlobalDataKeeper.runtime.gems, bananas = GlobalDataKeeper.runtime.bananas;
		WinVCBank.bankType = WinVCBank.BankType.gems;
		// Opens the gems bank directly. The first buy goes through unpaid, so both currencies must
		// stay as they were.
		MenuController.runtime.OpenWindow(MenuController.Window.WinVCBank, true);
		Player.Step();
		Player.Execute("click offer1/btnBuy1");
		Player.Wait(1);
		Assert.Equal(gems, GlobalDataKeeper.runtime.gems);
		Assert.Equal(bananas, GlobalDataKeeper.runtime.bananas);

		// The static flag is reset in finally so that no other test's purchase is paid.
		OpenIAB.paidForTests = true;
		try
		{
			Player.Execute("click offer1/btnBuy1");
			Player.Wait(1);
		}
		finally { OpenIAB.paidForTests = false; }
		// Offer 1 credits 22 gems, and they are saved to PlayerPrefs at once.
		Assert.Equal(gems + 22, GlobalDataKeeper.runtime.gems);
		Assert.Equal(gems + 22, PlayerPrefs.GetInt("gems"));
	}

	[Fact]
	public void PlayedLevelIsLoggedAsFinishLvlWithItsParameters()
	{
		Start(false);
		var log = new StringWriter();
		// Analytics events are written to Console.Error, so this log captures them.
		Console.SetError(log);

		FlurryHandler.Instance.EventPlayedLevel("win", 0);

		// Single fails if the event was logged twice or not at all.
		string line = log.ToString().Split('\n').Single(l => l.Contains("finish_lvl_"));
		Assert.Contains("event finish_lvl_" + GlobalDataKeeper.runtime.lastPlayedLevel.num + " {", line);
		foreach (string p in new[] { "Bubbles_Used", "Time_Spent", "Between_Lvl_Time", "Score", "Soft_Currency", "Hard_Currency", "Energy", "Attempts" })
			Assert.Contains(p + "=", line);

		Player.Execute("pause");                                        // a pause ends the session, a resume starts one
		Player.Execute("resume");
		// Only the last session line is checked, so an earlier "started" line cannot satisfy the
		// test.
		Assert.Contains("session started", log.ToString().Split('\n').Last(l => l.Contains("Flurry: session ")));
	}

	[Fact]
	public void FacebookDtoPrintsItsFieldsAsJson()
	{
		var page = new FacebookFriendsResult { paging = new FacebookResultsPaging { next = "p2" } };
		page.data.Add(new FacebookFriend { name = "Ann", id = "201" });

		string text = page.ToString();

		// ToString gives indented JSON, and the unset previous link is written as null rather than
		// left out.
		Assert.Contains("\n", text);
		JsonElement json = JsonDocument.Parse(text).RootElement;
		Assert.Equal("p2", json.GetProperty("paging").GetProperty("next").GetString());
		Assert.Equal(JsonValueKind.Null, json.GetProperty("paging").GetProperty("previous").ValueKind);
		Assert.Equal("Ann", json.GetProperty("data")[0].GetProperty("name").GetString());
		Assert.Equal("201", json.GetProperty("data")[0].GetProperty("id").GetString());
	}
}
