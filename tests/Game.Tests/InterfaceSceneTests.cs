// The "interface" scene (map, level select, shop and their windows) and the game's boost wheel, run
// from the start as the program joins them: preloader -> interface, then clicks as a user types them.
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Drives the interface scene and the in-game boost wheel end to end through Player's typed
/// commands, then checks object names, sprites, labels and saved prefs. Each test calls StartWon
/// first, which points the data path at a fresh temp folder, wipes process-wide state with
/// NewProcess, seeds PlayerPrefs and boots the preloader; clicks may be typed only after that. The
/// fields hold what Dispose must restore, because environment variables, Console.Error and the
/// static singletons outlive one test. Count reads back the shared output writer, so ad and dialog
/// lines can be checked after the clicks.
/// </summary>
public class InterfaceSceneTests : IDisposable
{
    StringWriter output = new StringWriter();       // the player's lines and the log (ads, dialogs)
    /// <summary>
    /// Holds the error writer in place before the test, because StartWon redirects Console.Error
    /// into output and Dispose puts this one back.
    /// </summary>
    TextWriter error = Console.Error;
    /// <summary>
    /// Captured when xUnit builds the instance for the test, so Dispose can put back whatever the
    /// runner had, including null.
    /// </summary>
    string proxy = Environment.GetEnvironmentVariable("HTTP_PROXY"), user = Environment.GetEnvironmentVariable("FB_USER_ID");
    /// <summary>
    /// The proxy that StartWon installs. The sign-in test replaces it with the local server's port
    /// before calling StartWon, and app keeps the data folder of the latest start.
    /// </summary>
    string proxyTo = "http://127.0.0.1:9", app;
    /// <summary>
    /// Only the sign-in test sets this, which is why Dispose uses a null-conditional call.
    /// </summary>
    StandInServer server;

    public void Dispose()
    {
        server?.Dispose();
        Console.SetError(error);
        Environment.SetEnvironmentVariable("HTTP_PROXY", proxy);
        Environment.SetEnvironmentVariable("FB_USER_ID", user);
    }

    // A fresh world whose saves say levels 1..level-1 are won with three stars (as WinWin saves them),
    // started from the preloader; the level service is unreachable, so the game keeps its own levels.
    void StartWon(int level, params (string key, int value)[] prefs)
    {
        // Each call gets its own folder, so saves from an earlier test, or from an earlier call in
        // the same test, are never seen.
        Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", app = Path.Combine(Path.GetTempPath(), "views2-" + Guid.NewGuid().ToString("N")));
        Environment.SetEnvironmentVariable("HTTP_PROXY", proxyTo);
        NewProcess();
        GlobalDataKeeper.fromLevel = GlobalDataKeeper.fromRestart = GlobalDataKeeper.newLevelOpened = false;   // a new process
        // The player's lines and the error output share one writer, so Count sees ad and dialog
        // messages in the order they were written.
        Player.Out = output;
        Console.SetError(output);
        Views.Register();
        // For level 6 the loop runs i = 0..4, giving Level_0 to Level_4 three stars and 5000
        // points each; the map then shows 5 × 3 = 15 stars on island 1.
        for (int i = 0; i < level - 1; i++)
        {
            PlayerPrefs.SetInt("Level_" + i + "_stars", 3);
            PlayerPrefs.SetInt("Level_" + i + "_playerHighscore", 5000);
        }
        // levelToPlay is the level itself and lastPlayedLevel is the one before it. For example,
        // StartWon(9) leaves lastPlayedLevel at 8, which the rate-it test relies on.
        PlayerPrefs.SetInt("levelToPlay", level);
        PlayerPrefs.SetInt("lastPlayedLevel", level - 1);
        PlayerPrefs.SetInt("firstGemsBonus", 0);                 // the first start's 20 gems were given
        // Extra prefs are written last, so they override anything set above, such as curIsland or
        // firstGemsBonus.
        foreach (var p in prefs) PlayerPrefs.SetInt(p.key, p.value);
        Player.Load("preloader");
        // Three seconds of play must be enough for the preloader to hand over; the assertion fails
        // the test at once if the scene did not change.
        Player.Wait(3);
        Assert.Equal("interface", Application.loadedLevelName);
    }

    static void NewProcess()                            // no objects, the game's lazily made stores gone
    {
        Player.Reset();
        // Each of the three types must declare a non-public static _instance field; otherwise
        // GetField returns null and the SetValue call throws.
        foreach (var t in new[] { typeof(LeaderboardStorage), typeof(AvatarsStorage), typeof(saveController) })
            t.GetField("_instance", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, null);
    }

    /// <summary>
    /// Commands run in the order given, and a "wait n" entry advances the game clock between clicks
    /// so windows have time to open.
    /// </summary>
    static void Type(params string[] lines) { foreach (var l in lines) Player.Execute(l); }
    /// <summary>
    /// If Find returns null, SpriteOf and TextOf throw instead of failing an assertion.
    /// </summary>
    static GameObject Obj(string name) => GameObject.Find(name);
    static string SpriteOf(string name) => Obj(name).GetComponent<UISprite>().spriteName;
    static string TextOf(string name) => Obj(name).GetComponent<UILabel>().text;
    static GlobalDataKeeper Data => GlobalDataKeeper.runtime;
    static void Until(Func<bool> done)                  // graph answers come in real time, not frames
    {
        // Polls every tenth of a game second for at most ten real seconds. It never fails by
        // itself, so the assertion after it is what reports a timeout.
        for (var end = DateTime.UtcNow.AddSeconds(10); !done() && DateTime.UtcNow < end; ) Player.Wait(0.1f);
    }
    /// <summary>
    /// Counts whole lines, so a message logged twice on one line counts only once.
    /// </summary>
    int Count(string what) => output.ToString().Split('\n').Count(l => l.Contains(what));

    [Fact]
    public void MapMovesTheLemurHeadToTheNewIslandAndZoomsIntoItsLevels()
    {
        // curIsland starts at 1 while five levels are already won, so the map has to move the head
        // forward by itself.
        StartWon(6, ("curIsland", 1));

        Assert.Equal("15\\15", TextOf("btnIsland_01/stars/lbl_starsCount"));
        Assert.Equal("current", SpriteOf("btnIsland_02"));             // the head went on to island 2
        Assert.Equal(2, PlayerPrefs.GetInt("curIsland", 1));
        Assert.Equal("lvl_locked", SpriteOf("btnIsland_03"));
        Assert.Equal("5", TextOf("lbl_energy"));
        Assert.Equal(Data.bananas.ToString(), TextOf("lbl_bananas"));

        Type("click btnIsland_02", "wait 2");
        Assert.NotNull(WinLevelSelect.runtime);
        Assert.Equal("stars0", SpriteOf("btnLvl_06/star"));
        Assert.False(Obj("btnLvl_07").GetComponent<BaseButton>().enabled);   // not reached yet

        // each level opens the shop; every third opening shows the ad's interstitial
        int shown = Count("interstitial shown");
        // The shop opens three times from the same starting count. Exactly one more interstitial
        // line shows the ad comes on every third opening, not on each.
        for (int i = 0; i < 3; i++)
        {
            Type("click btnLvl_06", "wait 0.1");
            Assert.NotNull(WinShop.runtime);
            Assert.Equal(6, Data.selectedLevel.num);
            Type("click btnClose_shop", "wait 0.1");
            Assert.Null(WinShop.runtime);
        }
        Assert.Equal(shown + 1, Count("interstitial shown"));

        Type("click btnZoom_out", "wait 1");
        Assert.Null(WinLevelSelect.runtime);
        // Closing the level select must leave the map window on top of the menu controller's
        // window stack.
        Assert.Same(global::WinMap.runtime.transform, MenuController.runtime.openedWindows.Peek());
    }

    [Fact]
    public void ShopSellsBoostsGivesThemBackAndPlaySpendsEnergy()
    {
        StartWon(12, ("curIsland", 3), ("RateItShower", 0), ("bananas", 5000), ("gems", 5000));
        Type("click btnIsland_03", "wait 2", "click btnLvl_11", "wait 0.5");

        // The boost's currency comes from the level data, so money reads whichever counter the
        // price is taken from.
        var boost = Data.selectedLevel.staticInfo.boosts.First(b => b.type == BoostInfo.Type.B_DOUBLE_SCORE);
        bool bananas = boost.currency == BoostInfo.CurrencyType.Bananas;
        Func<int> money = () => bananas ? Data.bananas : Data.gems;
        Assert.Equal(boost.price.ToString(), TextOf("boost_2/price"));      // double score
        Assert.Equal(bananas ? "banan" : "pearl", SpriteOf("boost_2/currency"));
        Type("click boost_2");
        // For example, a price of 100 leaves 4900, and the second click must bring the counter
        // back to 5000.
        Assert.Equal(5000 - boost.price, money());
        Assert.EndsWith("-bought", SpriteOf("boost_2"));
        Type("click boost_2");                                              // given back
        Assert.Equal(5000, money());

        // Emptying the counter makes the third click fail the price check, so it opens the offer
        // window instead of buying.
        if (bananas) Data.bananas = 0; else Data.gems = 0;
        Type("click boost_2", "wait 0.1");                                  // too few: the offer window
        Assert.Equal(bananas ? WinOutOf.OutOfType.bananas : WinOutOf.OutOfType.gems, WinOutOf.outOfType);
        Assert.NotNull(Obj("WinOutOf"));
        Type("click btnClose_outof", "wait 0.1");

        // Play spends one energy from the 5 shown on the map by default, leaving 4.
        Type("click btnPlay_shop", "wait 3");
        Assert.Equal(4, Data.energy);
        Assert.Equal("game", Application.loadedLevelName);
        Assert.Equal(11, Data.selectedLevel.num);
    }

    [Fact]
    public void ShopWithoutEnergyOpensTheEnergyWindowThatRefillsForGems()
    {
        // Zero energy sends Play to the energy offer, and 30 gems are enough for the refill.
        StartWon(12, ("curIsland", 3), ("RateItShower", 0), ("energy", 0), ("gems", 30));
        Type("click btnIsland_03", "wait 2", "click btnLvl_12", "wait 0.5", "click btnPlay_shop", "wait 0.1");
        Assert.Equal(WinOutOf.OutOfType.energy, WinOutOf.outOfType);
        Assert.Equal("interface", Application.loadedLevelName);

        Type("click btnBuyEnergy", "wait 1");                               // the icon flies to the counter
        // The refill restores 5 energy for 20 gems, so 30 − 20 = 10 gems are left.
        Assert.Equal(5, Data.energy);
        Assert.Equal(10, Data.gems);
        Assert.Null(Obj("WinOutOf"));
    }

    [Fact]
    public void WheelBoostBoughtInItsPopupIsAppliedAndUndoRestoresTheLastShot()
    {
        // 50 gems pay for the bomb and then for the 10-gem undo.
        StartWon(12, ("curIsland", 3), ("RateItShower", 0), ("gems", 50));
        Type("click btnIsland_03", "wait 2", "click btnLvl_11", "wait 0.5", "click btnPlay_shop", "wait 7");
        Assert.Equal("game", Application.loadedLevelName);
        var gc = GameController.runtime;
        var popup = WinGame.runtime.boostPopup;
        // Counts the non-null cells in every row, so the undo can be checked to restore the grid
        // exactly.
        Func<int> inGrid = () => CellGrid.runtime.bubbles.Sum(r => r.Count(b => b != null));
        int balls = gc.availableBubbles, grid = inGrid();

        var boost = Wheel.runtime.elements[2].boostInfo;                     // the slot in the middle
        Assert.Equal(BoostInfo.Type.B_BOMB_BUBBLE, boost.type);               // level 11 has unbreakable balls
        Type("click Wheel", "wait 0.1");
        Assert.True(popup.gameObject.activeSelf);
        Assert.Equal(Common.getBoostDescription(boost.type), popup.lbl_Description.text);
        Assert.Equal(boost.price.ToString(), popup.lbl_Price.text);
        Type("click btnBuy", "wait 0.1");
        Assert.False(popup.gameObject.activeSelf);
        Assert.Equal(50 - boost.price, Data.gems);
        // Buying the bomb puts two bomb balls at the head of the queue and adds two to the shot
        // count.
        Assert.Equal(new[] { "boost_bomb", "boost_bomb" }, gc.ballsSpriteNameQueue.Take(2));   // the next two balls
        Assert.Equal(balls + 2, gc.availableBubbles);

        // One bomb is used up: balls + 2 − 1 = balls + 1.
        Type("tap 300 700", "wait 3");                                      // the bomb is thrown
        Assert.True(GameController.score > 0);
        Assert.Equal(balls + 1, gc.availableBubbles);

        Type("drag Wheel -10 0", "wait 1");                                 // a flick turns it by a slot
        Assert.Equal(BoostInfo.Type.B_UNDO, Wheel.runtime.elements[2].boostInfo.type);
        Type("click Wheel", "wait 0.1", "click btnBuy", "wait 0.1");
        // The undo costs 10 gems on top of the bomb: 50 − price − 10.
        Assert.Equal(50 - boost.price - 10, Data.gems);
        Assert.Equal(0, GameController.score);                              // the shot is taken back
        // The grid, the ball count and the head of the queue all return to how they were before
        // the bomb was thrown.
        Assert.Equal(grid, inGrid());
        Assert.Equal(balls + 2, gc.availableBubbles);
        Assert.Equal("boost_bomb", gc.ballsSpriteNameQueue[0]);

        // Starts a second time inside the test. StartWon makes a new data folder, then level 6's
        // XML is written into the updates folder without its LONG_LINE lines.
        StartWon(6, ("curIsland", 2));                                      // a level 6 whose data has no long line
        string xml = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Resources", "LevelsXml", "Level_6.xml"));
        File.WriteAllLines(Data.updatesDirectory + "Level_6.xml", xml.Split('\n').Where(l => !l.Contains("LONG_LINE")));
        // The edited file is read only on a new start, so the process is reset and the preloader
        // is loaded again.
        NewProcess();
        Player.Load("preloader");
        Type("wait 3", "click btnIsland_02", "wait 2", "click btnLvl_06", "wait 1", "click btnClose_tutorial", "click btnPlay_shop", "wait 5");
        Assert.Equal(BoostInfo.Type.B_UNDO, Wheel.runtime.elements[2].boostInfo.type);   // the undo alone
    }

    [Fact]
    public void RateItAfterLevelEightComesBackTenLevelsLaterAndEscapeOnTheMapAsksToExit()
    {
        // Level 9 sets lastPlayedLevel to 8, the level after which rate-it first shows.
        StartWon(9, ("curIsland", 2));
        Type("click btnIsland_02", "wait 2");
        Assert.NotNull(Obj("WinRateIt"));
        Type("click btnClose_later", "wait 0.1");
        Assert.Null(Obj("WinRateIt"));
        // Choosing "later" moves the next showing ten levels on: 8 + 10 = 18. The default 8 passed
        // to GetInt applies only if the key is absent.
        Assert.Equal(18, PlayerPrefs.GetInt("RateItShower", 8));

        Type("click btnZoom_out", "wait 1", "key escape");
        Assert.Contains("exit", output.ToString());
        Assert.False(Player.Execute("answer yes"));                         // the game ends
    }

    [Fact]
    public void GoalsListShowsTheOpenGoalsAndTheChestOpensAtFiveKeys()
    {
        // Range 0..6 marks the goals of seven levels as done, with keys counted from 0 as for the
        // stars.
        var done = Enumerable.Range(0, 7).Select(i => ("Level_" + i + "_goalIsCompleted", 1));   // goals of levels 1-7
        StartWon(8, done.Append(("curIsland", 2)).Append(("availableKeys", 5)).ToArray());
        Type("click btnGoals_map", "wait 0.1");
        Assert.NotNull(WinGoals.runtime);
        var items = WinGoals.runtime.goalsList_Grid.GetComponentsInChildren<GoalsItem>();
        // The list has one item per open goal, and at least one item shows its complete mark.
        Assert.Equal(Data.curNonCompletedGoals.Count, items.Length);
        Assert.Contains(items, i => i.complete.gameObject.activeSelf);
        Type("key escape", "wait 0.1");
        Assert.Null(WinGoals.runtime);

        int bananas = Data.bananas;
        Type("click btnIsland_02", "wait 2");                               // five keys: the chest
        // The chest pays 1000 bananas and uses up all five keys.
        Assert.Equal(bananas + 1000, Data.bananas);
        Assert.Equal(0, Data.availableKeys);
    }

    [Fact]
    public void ShopTutorialOnLevelSixShowsTheShopStep()
    {
        StartWon(6, ("curIsland", 2));
        Type("click btnIsland_02", "wait 2", "click btnLvl_06", "wait 0.5");   // the tutorial opens in the last frame
        Assert.Equal("free", TextOf("boost_1/price"));                     // the tutorial's boost
        Assert.Contains("buy them here", TextOf("WinTutorial/step1"));
        Type("click btnClose_tutorial", "wait 0.1");
        Assert.Null(Tutorial.runtime);
        Assert.NotNull(WinShop.runtime);
    }

    [Fact]
    public void SignedInFromTheSettingsTheMapAndShopShowFriendsAndTheBonusIsGivenOnce()
    {
        // The server reads its JSON from this folder: friends keyed by user id 100, a level for
        // friend 201, and per-level stats.
        string data = Path.Combine(Path.GetTempPath(), "views2-server-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(data);
        File.WriteAllText(Path.Combine(data, "friends.json"), "{\"100\":[{\"id\":\"201\",\"name\":\"Ann\",\"installed\":true}]}");
        File.WriteAllText(Path.Combine(data, "scores.json"), "{\"201\":7}");       // Ann plays level 7
        File.WriteAllText(Path.Combine(data, "stats.json"), "{\"201\":[1,2,3,4,5,4000,4100]}");
        server = new StandInServer { Port = 0, Data = data }.Start();
        // Must be set before StartWon, which copies proxyTo into HTTP_PROXY.
        proxyTo = "http://127.0.0.1:" + server.Port;
        // Matches the "100" key in friends.json.
        Environment.SetEnvironmentVariable("FB_USER_ID", "100");
        StartWon(8, ("curIsland", 2));

        // Signs in from the settings window; escape then closes it so the map is on top again.
        Type("click btnSettings_map", "wait 0.5", "click btnFb_settings", "wait 3", "key escape", "wait 0.5");
        Assert.True(Data.isSignedIn);
        Assert.Equal(40, Data.gems);
        // Avatars arrive from the server in real time, so the count is polled before it is
        // checked.
        Until(() => Obj("btnIsland_02/friendsAvatars").transform.childCount > 0);
        Assert.Equal(1, Obj("btnIsland_02/friendsAvatars").transform.childCount);
        Type("click btnIsland_02", "wait 2");
        // Friend 201 is on level 7 in scores.json, which puts one avatar on level 7's button.
        Assert.Equal(1, Obj("btnLvl_07/friendsAvatars").transform.childCount);
        Type("click btnLvl_06", "wait 1");
        Assert.Contains(Obj("LeaderBoard").GetComponentsInChildren<LeaderBoard_Avatar>(), a => a.nameLabel.text == "Ann");

        NewProcess();                                                       // a new start, still signed in
        Player.Load("preloader");
        Player.Wait(3);
        Assert.True(Data.isSignedIn);
        // The count is still 40 after the new start, so the sign-in bonus is not given a second
        // time.
        Assert.Equal(40, Data.gems);
    }
}
