/*
 * Builds bare game objects by hand and drives single game classes with them: a dropped ball
 * falling to a floor, a lightning ball popping its row, the three-star win window and the ball
 * swap. Objects are made inactive or disabled so that their own start-up code stays off. The
 * static GlobalDataKeeper.runtime is filled with a single level, and CellGrid and Bubble objects
 * are laid out cell by cell. Each test then steps or waits the player and checks the resulting
 * state, and most also check that Player logged no errors.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

// The game's own classes (src/), reached through the scripts that call them.
public class GameClassTests : World
{
	/// <summary>
	/// The object is parented first and only then activated or deactivated. Components added to an
	/// inactive object don't start until it is made active.
	/// </summary>
	static GameObject Go(string name, GameObject parent = null, bool active = true)
	{
		GameObject go = new GameObject(name);
		if (parent != null)
			go.transform.parent = parent.transform;
		go.SetActive(active);
		return go;
	}

	static T Child<T>(GameObject parent, string name) where T : Component
	{
		return Go(name, parent).AddComponent<T>();
	}

	// GlobalDataKeeper as a plain data holder (its Awake would start the whole game).
	static LevelInfo Keeper(int num)
	{
		// Empty lists rather than null, so code that reads boosts and score boards finds nothing
		// instead of failing.
		LevelInfo lvl = new LevelInfo { num = num, buyedBoosts = new List<BoostInfo>(), scoreBoard = new List<HighscoreEntry>() };
		lvl.staticInfo = new XMLLevelInfo { boosts = new List<BoostInfo>(), goal = new GoalInfo(), stars = new List<XMLStarInfo>() };
		for (int i = 1; i <= 3; i++)
			lvl.staticInfo.stars.Add(new XMLStarInfo { starsNum = i, nedeedPoints = i * 1000, gainedBananas = i * 10 });
		// Made inactive before GlobalDataKeeper is added, so the keeper exists without its Awake
		// running.
		GlobalDataKeeper.runtime = Go("keeper", null, false).AddComponent<GlobalDataKeeper>();
		GlobalDataKeeper.runtime.levels = new List<LevelInfo> { lvl };
		GlobalDataKeeper.runtime.selectedLevel = lvl;
		GlobalDataKeeper.runtime.lastPlayedLevel = lvl;
		GlobalDataKeeper.runtime.levelToPlay = lvl;
		GlobalDataKeeper.runtime.TimeSpendOnLevel = GlobalDataKeeper.runtime.gameObject.AddComponent<Timer>();
		GlobalDataKeeper.runtime.TimeSpendBetweenLvl = GlobalDataKeeper.runtime.gameObject.AddComponent<Timer>();
		// Score and stars are static, so they are reset here to keep one test's values out of the
		// next.
		GameController.gainedStars = 0;
		GameController.score = 0;
		return lvl;
	}

	// Grid and game controller as the game scene holds them, without their own start-up.
	static CellGrid Grid(int width, int height)
	{
		GameController game = Go("game").AddComponent<GameController>();
		game.gameObject.SetActive(false);
		CellGrid grid = Go("grid").AddComponent<CellGrid>();
		grid.enabled = false;
		grid.width = width;
		grid.height = height;
		grid.bubbles = new List<List<Bubble>>();
		// Each row holds width nulls, which are empty cells. Cells are indexed bubbles[y][x].
		for (int y = 0; y < height; y++)
			grid.bubbles.Add(new List<Bubble>(new Bubble[width]));
		// Sixteen null slots in each animation list, so each index below 16 finds an entry.
		for (int i = 0; i < 16; i++)
		{
			grid.prefabs_idleAnimations.Add(null);
			grid.prefabs_burstAnimations.Add(null);
		}
		grid.bubbleNameSprites = new List<string> { "red", "green", "blue" };
		return grid;
	}

	static Bubble Ball(CellGrid grid, int x, int y, string sprite, Bubble.Type type = Bubble.Type.normal)
	{
		GameObject go = Go("Bubble_" + y + "_" + x, grid.gameObject);
		// Row y sits y units down, and each ball's collider radius is 0.5.
		go.transform.localPosition = new Vector3(x, -y, 0);
		go.AddComponent<UISprite>().spriteName = sprite;
		go.AddComponent<SphereCollider>().radius = 0.5f;
		Bubble b = go.AddComponent<Bubble>();
		b.posInGrid = new BubblePos(x, y);
		b.bubbleType = type;
		b.distanceToEnshrinedBubble = y;
		// Start is called directly so the ball is set up before the test acts, without waiting for
		// a frame.
		b.Start();
		grid.bubbles[y][x] = b;
		return b;
	}

	[Fact]
	public void ADroppedBubbleFallsAddsItsScoreAndDropBonusOnTheFloorAndIsGone()
	{
		Keeper(12);
		CellGrid grid = Grid(1, 1);
		grid.prefab_fallingBubble = Player.Prefab("FallingBubble");
		Bubble ball = Ball(grid, 0, 0, "red");
		GameObject floor = Go("floor");
		floor.layer = LayerMask.NameToLayer("Floor");
		floor.AddComponent<BoxCollider>();
		floor.transform.position = new Vector3(0, -4, 0);
		floor.transform.localScale = new Vector3(100, 0.5f, 100);

		// After 0.2 s the ball has started to fall with nothing scored yet. Within the next 3 s it
		// reaches the floor at y -4, score_dropped is added to both the score and the drop bonus,
		// and the falling ball and the original are gone.
		ball.isDropped = true;
		ball.simularDestroy();
		Player.Wait(0.2f);
		Assert.True(ball.transform.position.y < 0);
		Assert.Equal(0, GameController.score);

		Player.Wait(3);
		Assert.Equal(Bubble.score_dropped, GameController.score);
		Assert.Equal(Bubble.score_dropped, GameController.runtime.gainedDropBonus);
		Assert.Null(Object.FindObjectOfType(typeof(FallingBubble)));
		Assert.True(ball == null);

		Bubble caged = Ball(grid, 0, 0, "prison_red");                  // a caged ball dropped scores its 500 at once
		caged.isDropped = true;
		caged.simularDestroy();
		Assert.Equal(Bubble.score_dropped + Bubble.score_prisonBubble, GameController.score);
		Assert.Empty(Player.Errors);
	}

	[Fact]
	public void ALightningBubblePopsItsRowNearestFirst()
	{
		Keeper(12);
		CellGrid grid = Grid(7, 2);
		var row = new List<Bubble>();
		for (int x = 0; x < 7; x++)
			row.Add(Ball(grid, x, 0, x == 3 ? "Lightning" : "green", x == 3 ? Bubble.Type.lightning : Bubble.Type.normal));
		GameController.runtime.curMovingBubble = Go("moving", null, false).AddComponent<MovingBubble>();
		Bubble shot = Ball(grid, 2, 1, "blue"); // odd row: touches (2,0) and the lightning at (3,0)

		Bubble.handleNewBubble(shot);
		var popped = new List<int>();
		// Up to 120 frames, recording each column in the order its ball goes inactive.
		for (int frame = 0; frame < 120 && popped.Count < 7; frame++)
		{
			Player.Step();
			for (int x = 0; x < 7; x++)
				if (!popped.Contains(x) && !row[x].gameObject.activeSelf)
					popped.Add(x);
		}

		Assert.Equal(7, popped.Count);
		int[] distance = popped.ConvertAll(x => BubblePos.distance(new BubblePos(x, 0), new BubblePos(3, 0))).ToArray();
		// Distances from the lightning ball at column 3, in pop order: the expected 0, 1, 1, 2, 2,
		// 3, 3 means the row pops outward one column on each side at a time.
		Assert.Equal(new[] { 0, 1, 1, 2, 2, 3, 3 }, distance);
		Assert.False(shot.gameObject.activeSelf);
		Assert.Equal(7 * Bubble.score_pupped, GameController.score); // six green and the shot
		Assert.Empty(Player.Errors);
	}

	[Fact]
	public void AThreeStarWinFromLevelFiveGivesTheEnergyBack()
	{
		// A high score of 100000 keeps this 3000 from being a new best. Energy starts at 2.
		Keeper(5).playerHighScore = 100000;
		GlobalDataKeeper.runtime.energy = 2;
		GameController.isLoose = false;
		GameController.score = 3000;
		// gainedStars was reset to 0 in Keeper, yet it reads 3 here, following the score: 3000
		// meets the third threshold of 3*1000.
		Assert.Equal(3, GameController.gainedStars);
		GameObject win = Go("winWin", null, false);
		WinWin w = win.AddComponent<WinWin>();
		// The window's public fields are set by name through reflection. Each sprite also gets a
		// TweenScale.
		foreach (var f in new[] { "lbl_score", "lbl_bananas", "lbl_highscore", "lbl_energy" })
			typeof(WinWin).GetField(f).SetValue(w, Child<UILabel>(win, f));
		foreach (var f in new[] { "sprite_header", "sprite_lemur", "sprite_star1", "sprite_star2", "sprite_star3" })
		{
			UISprite s = Child<UISprite>(win, f);
			s.gameObject.AddComponent<TweenScale>();
			typeof(WinWin).GetField(f).SetValue(w, s);
		}
		w.highscore = Go("highscore", win);
		w.newHighscore = Go("newHighscore", win);
		w.btnNext = Go("btnNext", win);

		// Activating the window and stepping once lets it start, and it is expected to raise
		// energy from 2 to 3 and show "1" on the energy label.
		win.SetActive(true);
		Player.Step();

		Assert.Equal(3, GlobalDataKeeper.runtime.energy);
		Assert.Equal("1", w.lbl_energy.text);
		Assert.Empty(Player.Errors);
	}

	[Fact]
	public void SwitchBubbleSwapsTheQueue()
	{
		LevelInfo lvl = Keeper(12);
		GameController game = Go("game").AddComponent<GameController>();
		game.gameObject.SetActive(false);
		game.curMovingBubble = Go("moving", null, false).AddComponent<MovingBubble>();
		game.curMovingBubble.gameObject.AddComponent<UISprite>();
		game.curMovingBubble.enabled = false;
		Bird.runtime = Go("bird", null, false).AddComponent<Bird>();
		Bird.runtime.bubble = Go("next");
		Bird.runtime.bubble.AddComponent<UISprite>();
		game.ballsSpriteNameQueue = new List<string> { "red", "green", "blue" };

		// Without the boost the first two colours swap: the shot shows queue[0] and the bird's
		// ball shows queue[1].
		game.switchBubble();
		Assert.Equal(new[] { "green", "red", "blue" }, game.ballsSpriteNameQueue);
		Assert.Equal("green", game.curMovingBubble.GetComponent<UISprite>().spriteName);
		Assert.Equal("red", Bird.runtime.bubble.GetComponent<UISprite>().spriteName);

		lvl.buyedBoosts.Add(new BoostInfo { type = BoostInfo.Type.B_3_BUBBLE_SWAP });
		// With B_3_BUBBLE_SWAP bought, the three colours rotate instead: green, red, blue becomes
		// red, blue, green.
		game.switchBubble();
		Assert.Equal(new[] { "red", "blue", "green" }, game.ballsSpriteNameQueue);
		Assert.Empty(Player.Errors);
	}
}
