/*
 * The views: what the engine's scene and prefab files held, built in code. Each scene builder makes
 * the objects, components, names, layers, tags and references the scripts read; nothing for looks
 * (sprites keep blank or plain names). Prefabs are templates from Player.Prefab, built once and kept.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using com.daltarix.madagascar.inapps;

public static partial class Views
{
	public static void Register()
	{
		Player.RegisterScene("preloader", BuildPreloader);
		Player.RegisterScene("game", BuildGame);
		Player.RegisterScene("interface", BuildInterface);
		Player.RegisterResource("Prefabs/Interface/PlayerAvatar", () => PlayerAvatar());
		// The project's physics settings: the ball in hand (Default) and the grid's balls (Bubble) never meet.
		Physics.IgnoreLayerCollision(LayerMask.NameToLayer("Default"), LayerMask.NameToLayer("Bubble"), true);
	}

	// The first scene: the data keeper (loads the levels, checks for updates, opens the next scene),
	// its loading panel under "Anchor", the interface camera it needs while loading, and the objects
	// kept for the whole run.
	static void BuildPreloader()
	{
		UiRoot();
		var gdk = Go("GlobalDataKeeper").AddComponent<GlobalDataKeeper>();
		gdk.panel_loading = LoadingPanel();
		var notes = Go("LocalNotificationHandler");
		notes.AddComponent<PushNotificationsAndroid>();
		notes.AddComponent<LocalNotificationHandler>();
		Kept();
	}

	// Sound and billing keep themselves across loads and drop a second copy, so each scene that may
	// come first after the preloader has them.
	public static void Kept()
	{
		var sc = Go("SoundController").AddComponent<SoundController>();
		sc.sound = Clips("5_shots_left", "baby", "bubble_pop", "bubble_throw", "go", "goal_completed", "lose", "negative", "new_high_score", "ready", "win");
		sc.music = Clips("menu_music", "forest", "cave", "ice", "water", "mystical");
		Go("OpenIABHandler").AddComponent<OpenIABHandler>();
	}

	static AudioClip[] Clips(params string[] names)
	{
		var r = new AudioClip[names.Length];
		for (int i = 0; i < names.Length; i++)
			r[i] = AudioClip.Create(names[i], 44100, 1, 44100, false, false);
		return r;
	}

	// The interface root: UIRoot with its camera (UICamera) and "Anchor", the parent of the loading
	// panel; returns the anchor. Kept far from the world so the game camera's rays never meet it.
	public static Transform UiRoot()
	{
		var root = Go("UI Root");
		root.AddComponent<UIRoot>();
		root.AddComponent<UIPanel>();
		root.transform.position = new Vector3(0, 1000, 0);
		var cam = Go("Camera", root.transform);
		var c = cam.AddComponent<Camera>();
		c.orthographicSize = 1;
		c.nearClipPlane = -10;
		cam.AddComponent<UICamera>();
		var anchor = Go("Anchor", cam.transform);
		anchor.AddComponent<UIAnchor>().uiCamera = c;
		return anchor.transform;
	}

	static GameObject LoadingPanel()
	{
		return Prefab("panel_loading", g =>
		{
			g.AddComponent<UIPanel>();
			Label("lbl_loading", g.transform, "Loading...");
		});
	}

	static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();

	// A template built once (again after Player.Reset destroyed it).
	static GameObject Prefab(string name, Action<GameObject> fill)
	{
		GameObject g;
		if (prefabs.TryGetValue(name, out g) && g != null)
			return g;
		g = Player.Prefab(name);
		prefabs[name] = g;
		fill(g);
		return g;
	}

	static GameObject Go(string name, Transform parent = null, int layer = 0)
	{
		var g = new GameObject(name);
		g.layer = layer;
		if (parent != null)
		{
			g.transform.parent = parent;
			g.transform.localPosition = Vector3.zero;
			g.transform.localScale = Vector3.one;
		}
		return g;
	}

	static UILabel Label(string name, Transform parent, string text = "")
	{
		var l = Go(name, parent).AddComponent<UILabel>();
		l.text = text;
		return l;
	}

	static UISprite Sprite(string name, Transform parent, string sprite = "")
	{
		var s = Go(name, parent).AddComponent<UISprite>();
		s.spriteName = sprite;
		return s;
	}

	// A window button: BaseWindow calls <name before "_">Click on its window.
	static BaseButton Button(string name, Transform parent, string sprite = "")
	{
		var s = Sprite(name, parent, sprite);
		s.gameObject.AddComponent<BoxCollider>();
		var b = s.gameObject.AddComponent<BaseButton>();
		b.sprite = s;
		b.enabledSpriteName = b.pressedSpriteName = b.disabledSpriteName = sprite;
		return b;
	}

	// A button wired by name to a method of its window (no argument).
	static GameObject MessageButton(string name, Transform parent, GameObject target, string method)
	{
		var g = Sprite(name, parent).gameObject;
		g.AddComponent<BoxCollider>();
		var m = g.AddComponent<UIButtonMessage>();
		m.target = target;
		m.functionName = method;
		return g;
	}

	static UIAtlas Atlas(string name, string prefix = null, int frames = 0)
	{
		return Prefab(name, g =>
		{
			var a = g.AddComponent<UIAtlas>();
			for (int i = 0; i < frames; i++)
				a.spriteNames.Add(prefix + i.ToString("D2"));
		}).GetComponent<UIAtlas>();
	}

	// A sprite animation with frames named prefix00.. in its own atlas.
	static UISpriteAnimation Anim(string name, Transform parent, string prefix, int frames, bool loop)
	{
		var s = Sprite(name, parent, prefix + "00");
		s.atlas = Atlas("atlas_" + prefix, prefix, frames);
		var a = s.gameObject.AddComponent<UISpriteAnimation>();
		a.namePrefix = prefix;
		a.loop = loop;
		return a;
	}
}
