using System;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The game's jobs as a player meets them: the scenes as the start builds them (Views), played with the
// console player's commands. The game deals balls at random; a test gives the ball in hand its colour.
public class GameSceneTests : IDisposable
{
	readonly string dir = Path.Combine(Path.GetTempPath(), "views1-" + Guid.NewGuid().ToString("N"));
	readonly string data0 = Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH");
	readonly string proxy0 = Environment.GetEnvironmentVariable("HTTP_PROXY");

	public GameSceneTests()
	{
		Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", dir);
		Environment.SetEnvironmentVariable("HTTP_PROXY", "http://127.0.0.1:9");
	}

	public void Dispose()
	{
		Player.Reset();
		Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", data0);
		Environment.SetEnvironmentVariable("HTTP_PROXY", proxy0);
		try { Directory.Delete(dir, true); } catch (IOException) { }
	}

	// A start as the program makes it, on the saved level to play, past Ready and Go.
	static void Start(int level = 1)
	{
		Player.Reset();
		Views.Register();
		if (level > 1) { PlayerPrefs.SetInt("levelToPlay", level); PlayerPrefs.Save(); }
		Player.Load("preloader");
		Player.Wait(4f);
	}

	static void Do(string command) { Player.Execute(command); }
	static void Click(string name) { Assert.NotNull(GameObject.Find(name)); Do("click " + name); }
	static string Text(string name) { return GameObject.Find(name).GetComponent<UILabel>().text; }
	static string Sprite(string name) { return GameObject.Find(name).GetComponent<UISprite>().spriteName; }
	static Vector3 Pos(string name) { return GameObject.Find(name).transform.position; }
	static Vector3 Ball { get { return GameController.runtime.curMovingBubble.transform.position; } }

	static void TapAt(Vector3 world)
	{
		Vector3 s = Camera.main.WorldToScreenPoint(world);
		Do(string.Format(CultureInfo.InvariantCulture, "tap {0:F0} {1:F0}", s.x, s.y));
	}

	static void Hold(string colour)
	{
		GameController.runtime.ballsSpriteNameQueue[0] = colour;
		GameController.runtime.curMovingBubble.GetComponent<UISprite>().spriteName = colour;
	}

	static void Shoot(string colour, Vector3 at, float wait = 3f) { Hold(colour); TapAt(at); Player.Wait(wait); }

	static void Until(Func<bool> done, float seconds)
	{
		for (float t = 0; t < seconds && !done(); t += 0.1f) Player.Wait(0.1f);
	}

	[Fact]
	public void FirstStartChecksForLevelUpdatesAndOpensLevelOneWithReadyAndGo()
	{
		Directory.CreateDirectory(Path.Combine(dir, "server"));
		string shipped = Path.Combine(AppContext.BaseDirectory, "Resources", "LevelsXml");
		using (var server = new StandInServer { Port = 0, Levels = shipped, Version = 3, Data = Path.Combine(dir, "server") }.Start())
		{
			Environment.SetEnvironmentVariable("HTTP_PROXY", "http://127.0.0.1:" + server.Port);
			Player.Reset();
			Views.Register();
			Player.Load("preloader");
			Until(() => Application.loadedLevelName == "game", 5f);
			Player.Wait(0.5f);
			Assert.Equal(3, PlayerPrefs.GetInt("levelsVersion"));
			Assert.True(File.Exists(Path.Combine(dir, "LevelsXml", "Level_50.xml")));
			Assert.Equal("Level 1", Text("lbl_lvl"));
			Assert.NotNull(GameObject.Find("sprite_Ready"));
			Player.Wait(1.8f);
			Assert.Null(GameObject.Find("sprite_Ready"));
			Assert.NotNull(GameObject.Find("sprite_Go"));
		}
	}

	[Fact]
	public void LevelOnePopsDropsSwapsBouncesWinsAndGoesOn()
	{
		Start();
		Click("btnClose_tutorial");
		Shoot("blue", Pos("Bubble_03_01"));        // four blue pop (10 each), a green cut off drops (400)
		Assert.Equal(440, GameController.score);
		Assert.Equal("8", Text("lbl_availableBubbles"));
		Assert.True(GameObject.Find("score_progress").GetComponent<UISprite>().fillAmount > 0.1f);
		Click("btnClose_tutorial");                 // the second step comes after the first pop
		Hold("green");
		GameController.runtime.ballsSpriteNameQueue[1] = "red";
		TapAt(Bird.runtime.btn_SwapBubbles.transform.position);
		Player.Wait(0.3f);
		Assert.Equal("red", GameController.runtime.curMovingBubble.GetComponent<UISprite>().spriteName);
		TapAt(Ball + new Vector3(3, 3, 0));         // off the right wall into the red top row: the rest drops
		Player.Wait(8f);
		Assert.Equal("header_won", Sprite("sprite_header"));
		Assert.Equal("star", Sprite("sprite_star3"));
		Assert.Equal("150", Text("lbl_bananas"));
		Assert.Equal(GameController.score, GlobalDataKeeper.runtime.levels[0].playerHighScore);
		Click("btnNext_win");
		Player.Wait(1f);
		Assert.Equal("Level 2", Text("lbl_lvl"));
	}

	[Fact]
	public void ABallDroppedAboveTheLemurFallsPastTheBallInHand()
	{
		Start();
		Click("btnClose_tutorial");
		Shoot("blue", Pos("Bubble_03_03") + new Vector3(0.4f, 0, 0));   // the lemur turns right; the green one below the pop drops past its hand
		Assert.Equal(450, GameController.score);
		Assert.Equal("8", Text("lbl_availableBubbles"));
		Assert.False(GameController.runtime.curMovingBubble.enabled);    // in hand, not frozen into the grid
	}

	[Fact]
	public void RunningOutOfBallsLosesAndRestartReplays()
	{
		Start();
		Click("btnClose_tutorial");
		GameController.runtime.availableBubbles = 0;    // the last ball is in hand
		Shoot("red", Pos("Bubble_03_00"), 4f);          // beside green and blue: nothing pops
		Assert.Equal("header_lose", Sprite("sprite_header"));
		Assert.Null(GameObject.Find("btnNext_win"));
		Click("btnRestart_win");
		Player.Wait(1f);
		Assert.Equal("Level 1", Text("lbl_lvl"));
		Assert.Equal("9", Text("lbl_availableBubbles"));
	}

	[Fact]
	public void TutorialPauseSettingsEscapeAndTheExtraBallsOffer()
	{
		Start(2);
		Assert.NotNull(GameObject.Find("step1"));
		Click("btnClose_tutorial");
		Click("btnPause_game");
		Assert.True(GameController.runtime.isPaused);
		Click("btnSettings_pause");
		Click("btnSound_settings");
		Click("btnAlert_settings");
		Assert.Equal("sound_off", Sprite("btnSound_settings"));
		Assert.False(GlobalDataKeeper.runtime.isSoundOn || GlobalDataKeeper.runtime.isAlertOn);
		Do("key escape");                            // settings back to pause
		Assert.Null(GameObject.Find("winSettings"));
		Do("key escape");                            // pause resumes
		Assert.Null(GameObject.Find("winPause"));
		Assert.False(GameController.runtime.isPaused);
		Do("key escape");                            // the game pauses
		Player.Wait(0.1f);
		Click("btnResume_pause");
		GlobalDataKeeper.runtime.gems = 5;
		GameController.runtime.availableBubbles = 0;
		Shoot("red", Pos("Bubble_03_00"), 2.5f);     // out of balls, two babies still caged
		int left = int.Parse(Text("lbl_timer"));
		Player.Wait(1f);
		Assert.Equal((left - 1).ToString(), Text("lbl_timer"));
		Click("btnBuy_extra");                       // 8 gems wanted
		Player.Wait(0.5f);
		Assert.Equal("22", GameObject.Find("pearls").GetComponentInChildren<UILabel>().text);
	}

	[Fact]
	public void WaterBatStarAndLightningFreeTheBaby()
	{
		Start(3);
		Click("btnClose_tutorial");
		int n = GameController.runtime.availableBubbles;
		Shoot("red", Pos("Bubble_02_00"));           // water swallows the ball
		Assert.Equal(n - 1, GameController.runtime.availableBubbles);
		Assert.Equal(1, CellGrid.runtime.waterBubbleCount);
		Shoot("red", Pos("Bubble_02_03"));           // the bat takes three more balls and goes
		Assert.Equal(n - 5, GameController.runtime.availableBubbles);
		Assert.Equal(0, CellGrid.runtime.batBubbleCount);
		Shoot("green", Pos("Bubble_02_06"));         // the star takes every green ball
		Assert.Null(GameObject.Find("Bubble_00_02"));
		Assert.Null(GameObject.Find("Bubble_01_06"));
		Shoot("blue", Pos("Bubble_01_02"));          // lightning clears its row: the caged red one is freed
		Assert.NotNull(UnityEngine.Object.FindObjectOfType(typeof(Baby)));
		Player.Wait(5f);
		Assert.Equal("header_won", Sprite("sprite_header"));
	}

	[Fact]
	public void PlusMudIceAndStone()
	{
		Start(2);
		Click("btnClose_tutorial");
		int n = GameController.runtime.availableBubbles;
		Shoot("red", Pos("Bubble_02_03"));           // plus: three more balls
		Assert.Equal(n + 2, GameController.runtime.availableBubbles);
		Shoot("red", Pos("Bubble_01_05"));           // mud takes the colour, its neighbours turn to mud
		Assert.Equal("red", Sprite("Bubble_01_05"));
		Assert.Equal("mud", Sprite("Bubble_01_04"));
		Shoot("blue", Pos("Bubble_03_01"));          // the blue group pops, the caged baby is freed, ice thaws
		Assert.Equal("blue", Sprite("Bubble_01_02"));
		Assert.NotNull(UnityEngine.Object.FindObjectOfType(typeof(Baby)));
		Assert.Equal("stone", Sprite("Bubble_01_00"));
	}

	[Fact]
	public void ProgressIsKeptAfterQuitAndANewStart()
	{
		Start();
		Click("btnClose_tutorial");
		Shoot("red", Ball + new Vector3(3, 3, 0), 8f);
		int best = GlobalDataKeeper.runtime.levels[0].playerHighScore;
		Player.Run(new StringReader("wait 4\nclick btnClose_tutorial\nclick btnPause_game\nclick btnSettings_pause\nclick btnSound_settings\nquit\n"),
			new StringWriter(), "game");
		Start();
		Assert.Equal("Level 2", Text("lbl_lvl"));
		Assert.Equal(best, GlobalDataKeeper.runtime.levels[0].playerHighScore);
		Assert.Equal(3, GlobalDataKeeper.runtime.levels[0].gainedStars);
		Assert.Equal(150, GlobalDataKeeper.runtime.bananas);
		Assert.False(GlobalDataKeeper.runtime.isSoundOn);
	}
}
