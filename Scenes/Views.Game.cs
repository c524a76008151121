/*
 * The "game" scene and the prefabs it instantiates: the world camera and background, the ball grid
 * with its walls, roof and floor, the lemur and the bird, the game controller, and the interface
 * root where MenuController opens the windows.
 */
using System.Collections.Generic;
using UnityEngine;

public static partial class Views
{
	// Ball sprites by material index (CellGrid): 0-6 colours, 7 plus, 8 star, 9 ice, 10 mud,
	// 11 stone, 12 lightning, 13 water, 14 bat, 15 unbreakable, 16-22 the caged colours.
	static readonly string[] colours = { "red", "green", "blue", "yellow", "purple", "orange", "pink" };
	static readonly string[] specials = { "plus", "star", "ice", "mud", "stone", "Lightning", "water", "bat", "unbreakable" };
	static readonly Color[] tints = { Color.red, Color.green, Color.blue, Color.yellow, Color.magenta, new Color(1, 0.5f, 0), new Color(1, 0.6f, 0.8f) };

	static List<string> BallSprites()
	{
		var r = new List<string>(colours);
		r.AddRange(specials);
		foreach (var c in colours) r.Add("prison_" + c);
		return r;
	}

	static List<T> Many<T>(int n, T value)
	{
		var r = new List<T>();
		for (int i = 0; i < n; i++) r.Add(value);
		return r;
	}

	static void BuildGame()
	{
		Kept();
		int walls = LayerMask.NameToLayer("Walls");

		var camGo = Go("Main Camera");
		camGo.tag = "MainCamera";
		camGo.transform.position = new Vector3(0, 0, -10);
		camGo.AddComponent<Camera>();
		camGo.AddComponent<scaleBubbleCameraController>();
		var bgGo = Go("BG", camGo.transform);
		bgGo.transform.localPosition = new Vector3(0, 0, 20);
		bgGo.AddComponent<Renderer>().material = new Material();
		var bg = bgGo.AddComponent<BG>();
		bg.bg_forest = Tex("bg_forest"); bg.bg_cave = Tex("bg_cave"); bg.bg_ice = Tex("bg_ice");
		bg.bg_water = Tex("bg_water"); bg.bg_mystical = Tex("bg_mystical");

		var anchor = UiRoot();
		Borders(anchor);
		// The windows open under the controller (WinGame looks for an open tutorial among its children).
		var menu = Go("MenuController", anchor).AddComponent<MenuController>();
		var windows = Go("Windows", menu.transform);
		windows.AddComponent<UIPanel>();
		menu.parent = windows.transform;
		menu.WindowTransform = WindowPrefabs();

		// The world panel of the flying ball, pop-ups and babies, and the aim line's dots.
		var ui = Go("ojUIObjects");
		ui.AddComponent<UIPanel>();
		var dots = Go("Waypoints", ui.transform);

		var gridGo = Go("CellGrid");
		var grid = gridGo.AddComponent<CellGrid>();
		grid.prefab_Bubble = BubblePrefab();
		grid.bubbleAtlass = Atlas("atlas_bubbles");
		grid.movingBuubleParent = ui.transform;
		grid.bubbleNameSprites = BallSprites();
		grid.wallLeft = Wall("wallLeft", gridGo.transform, walls);
		grid.wallRight = Wall("wallRight", gridGo.transform, walls);
		grid.roof = Wall("roof", gridGo.transform, LayerMask.NameToLayer("Roof"));
		var floor = Go("floor", gridGo.transform, LayerMask.NameToLayer("Floor"));
		floor.tag = "BabyFloor";
		floor.AddComponent<BoxCollider>();
		grid.floor = floor.transform;
		grid.prefab_fallingBubble = FallingBubblePrefab();
		grid.prefab_Baby = BabyPrefab();
		grid.prefabs_burstAnimations = Many<GameObject>(23, null);
		grid.prefabs_idleAnimations = Many<GameObject>(23, null);
		var c = new List<Color>(tints);
		c.AddRange(Many(9, Color.white));
		c.AddRange(tints);
		grid.bubbleMaterialsColors = c;

		var gc = Go("GameController").AddComponent<GameController>();
		gc.grid = grid;
		gc.prefab_MovingBubble = MovingBubblePrefab();
		gc.prefab_popupScore = ScorePopupPrefab();
		gc.waypointsObject = dots;
		gc.waypointsAtlas = Atlas("atlas_waypoints");
		gc.ojUIObjects = ui;
		gc.waypointsSpriteNames = new List<string>();
		foreach (var n in colours) gc.waypointsSpriteNames.Add("waypoint_" + n);
		gc.waypointsSpriteNames.Add("waypoint");
		gc.boostsMaterials = new List<string> { "boost_longline", "boost_rainbow", "boost_double", "boost_swap", "boost_antibats",
			"boost_matching", "boost_stone", "boost_bomb", "boost_lava", "boost_sneak", "boost_undo", "boost_empty" };
		gc.boostsParticles = Many<GameObject>(12, null);
		gc.boostsBurstParticles = Many<GameObject>(12, null);

		BuildLemur();
		BuildBird();
	}

	static Texture2D Tex(string name)
	{
		var t = new Texture2D(1, 1);
		t.name = name;
		return t;
	}

	static Transform Wall(string name, Transform parent, int layer)
	{
		var w = Go(name, parent, layer);
		w.AddComponent<BoxCollider>();
		w.AddComponent<Renderer>();
		return w.transform;
	}

	// The frame around the field: six sprites anchored to the sides, atlas per world.
	static void Borders(Transform anchor)
	{
		var g = Go("Borders", anchor);
		var b = g.AddComponent<BorderControll>();
		b.atlas_borders_forest = Atlas("atlas_borders_forest"); b.atlas_borders_cave = Atlas("atlas_borders_cave");
		b.atlas_borders_ice = Atlas("atlas_borders_ice"); b.atlas_borders_water = Atlas("atlas_borders_water");
		b.atlas_borders_mystical = Atlas("atlas_borders_mystical");
		b.border_LeftTop = Border("border_LeftTop", g.transform); b.border_RightTop = Border("border_RightTop", g.transform);
		b.border_LeftBottom = Border("border_LeftBottom", g.transform); b.border_RightBottom = Border("border_RightBottom", g.transform);
		b.border_Left = Border("border_Left", g.transform); b.border_Right = Border("border_Right", g.transform);
	}

	static UISprite Border(string name, Transform parent)
	{
		var s = Sprite(name, parent);
		s.gameObject.AddComponent<UIAnchor>();
		return s;
	}

	// The thrower: its body is drawn in pixels (scale 0.01), the ball sits at bubblePoint. The throw
	// lets go of the ball at frame 12 (its last), so a new ball is in hand before a short shot lands.
	static void BuildLemur()
	{
		var g = Go("Lemur");
		var body = Go("body", g.transform);
		body.transform.localScale = Vector3.one * 0.01f;
		var l = g.AddComponent<Lemur>();
		l.bubblePoint = Go("bubblePoint", body.transform);
		l.bubblePoint.transform.localPosition = new Vector3(44.2f, -10.86365f, -1.5f);
		l.normalLemur = Sprite("normalLemur", body.transform, "lemur").gameObject;
		l.sadLemur = Sprite("sadLemur", body.transform, "lemur_sad").gameObject;
		l.winLemur = Sprite("winLemur", body.transform, "lemur_win").gameObject;
		l.sadLemur.SetActive(false);
		l.winLemur.SetActive(false);
		var th = Anim("throwLemur", body.transform, "throw_", 13, false);
		th.framesPerSecond = 20;
		l.throwLemur = th.gameObject;
		l.throwLemur.SetActive(false);
		l.throwDeltas = Many(13, new Vector3(44.2f, -10.86365f, 0));
	}

	// The bird beside the lemur: the next ball, the ball counter, swap and extra-balls buttons
	// (world colliders the game's own rays look for).
	static void BuildBird()
	{
		var g = Go("Bird");
		var b = g.AddComponent<Bird>();
		b.bubble = Sprite("bubble", g.transform).gameObject;
		b.bubble.transform.localPosition = new Vector3(0.6f, 1.3f, 0);   // above the floor: win fireworks start here
		b.sprite_ballsMany = Sprite("sprite_ballsMany", g.transform, "balls_many").gameObject;
		b.sprite_ballsLess = Sprite("sprite_ballsLess", g.transform, "balls_less").gameObject;
		b.sprite_Droplet = Sprite("sprite_Droplet", g.transform, "droplet").gameObject;
		b.lbl_availableBubbles = Label("lbl_availableBubbles", g.transform, "0");
		b.btn_SwapBubbles = Sprite("btn_SwapBubbles", g.transform, "swap").gameObject;
		b.btn_SwapBubbles.transform.localScale = new Vector3(1.6f, 1.6f, 1);
		b.btn_SwapBubbles.AddComponent<BoxCollider>();
		b.btn_AddBubbles = Sprite("btn_AddBubbles", g.transform, "add_bubbles").gameObject;
		b.btn_AddBubbles.transform.localPosition = new Vector3(0, 1.8f, 0);
		b.btn_AddBubbles.AddComponent<BoxCollider>();
	}

	static GameObject BubblePrefab()
	{
		return Prefab("Bubble", g =>
		{
			g.layer = LayerMask.NameToLayer("Bubble");
			g.AddComponent<UISprite>();
			g.AddComponent<SphereCollider>().radius = 0.5f;
			g.AddComponent<Bubble>();
		});
	}

	// The ball in the lemur's hand: its MovingBubble stays off until the throw.
	static GameObject MovingBubblePrefab()
	{
		return Prefab("MovingBubble", g =>
		{
			g.AddComponent<UISprite>();
			var s = g.AddComponent<SphereCollider>();
			s.radius = 0.3f;
			s.isTrigger = true;
			var r = g.AddComponent<Rigidbody>();
			r.useGravity = false;
			r.isKinematic = true;
			g.AddComponent<MovingBubble>().enabled = false;
		});
	}

	static GameObject FallingBubblePrefab()
	{
		return Prefab("FallingBubble", g =>
		{
			g.AddComponent<UISprite>();
			g.AddComponent<SphereCollider>().isTrigger = true;
			g.AddComponent<Rigidbody>();
			g.AddComponent<FallingBubble>();
		});
	}

	static GameObject BabyPrefab()
	{
		return Prefab("Baby", g =>
		{
			g.AddComponent<Rigidbody>();
			g.AddComponent<SphereCollider>().isTrigger = true;
			var b = g.AddComponent<Baby>();
			b.go_flight = Sprite("flight", g.transform, "baby_flight").gameObject;
			b.go_stroll = Sprite("stroll", g.transform, "baby_stroll").gameObject;
			b.go_joy = Anim("joy", g.transform, "baby_joy_", 8, false).gameObject;
			b.go_loss = Anim("loss", g.transform, "baby_loss_", 8, false).gameObject;
			b.go_flight.SetActive(false);
			b.go_stroll.SetActive(false);
			b.go_joy.SetActive(false);
			b.go_loss.SetActive(false);
		});
	}

	static GameObject ScorePopupPrefab()
	{
		return Prefab("popupScore", g =>
		{
			g.AddComponent<UILabel>().effectStyle = UILabel.Effect.Outline;
			g.AddComponent<TweenPosition>().enabled = false;
			var fade = g.AddComponent<TweenAlpha>();
			fade.to = 0;
			fade.enabled = false;
			g.AddComponent<ScorePopupLabel>();
		});
	}
}
