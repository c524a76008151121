/*
 * The window prefabs MenuController opens, in the order of MenuController.Window. Each window root
 * carries UIRootScale (it scales the window for the screen) and its window script; buttons are
 * BaseButtons named <handler prefix>_..., or carry a UIButtonMessage where the script's method takes
 * no argument.
 */
using System;
using UnityEngine;

public static partial class Views
{
	/// <summary>
	/// The fourteen entries sit in the order of MenuController.Window, since the interface scene
	/// reaches a slot by casting that enum (WinTutorial), so moving an entry makes another window
	/// open in its place.
	/// </summary>
	static Transform[] WindowPrefabs()
	{
		return new[] { WinGame(), WinPause(), WinSettings(), WinWin(), WinLevelSelect(), WinShop(), WinMap(),
			WinGoals(), WinVCBank(), WinTutorial(), WinOutOf(), WinEmpty(), WinExtraAmun(), WinRateIt() };
	}

	/// <summary>
	/// Each window prefab gets UIRootScale first, then its script T; fill receives the root
	/// transform and the new script so it can build children and set the script's fields in one
	/// place.
	/// </summary>
	static Transform Win<T>(string name, Action<Transform, T> fill) where T : Component
	{
		return Prefab(name, g =>
		{
			g.AddComponent<UIRootScale>();
			fill(g.transform, g.AddComponent<T>());
		}).transform;
	}

	static Transform WinGame()
	{
		return Win<WinGame>("winGame", (t, w) =>
		{
			Button("btnPause_game", t, "pause");
			w.sprite_Ready = Sprite("sprite_Ready", t, "ready").gameObject;
			var go = Sprite("sprite_Go", t, "go");
			// "Go" is kept inactive in the prefab, carrying a one-second DelayedDestroy, while
			// "Ready" stays active.
			go.gameObject.AddComponent<DelayedDestroy>().delay = 1f;
			go.gameObject.SetActive(false);
			w.sprite_Go = go.gameObject;
			var goal = Go("goalInfo", t);
			Label("lbl_goal", goal.transform);
			// The goal text slides from the window's origin to 200 units up over three seconds.
			var tp = goal.AddComponent<TweenPosition>();
			tp.from = Vector3.zero;
			tp.to = new Vector3(0, 200, 0);
			tp.duration = 3f;
			w.goalInfo_GO = goal;
			var top = Go("topPanel", t);
			top.AddComponent<UIPanel>();
			w.topPanel = top;
			w.lbl_score = Label("lbl_score", top.transform);
			w.lbl_highScore = Label("lbl_highScore", top.transform);
			w.lbl_lvl = Label("lbl_lvl", top.transform);
			var bar = Go("bar", top.transform).AddComponent<winGameBarScore>();
			bar.stars_progress = Filled("stars_progress", bar.transform);
			bar.score_progress = Filled("score_progress", bar.transform);
			// BoostWheel returns the wheel with its pop-up built as an inactive child.
			w.boostWheel = BoostWheel(t);
			// The true argument makes the search include inactive objects; without it the inactive
			// pop-up would not be found and [0] would throw on an empty array.
			w.boostPopup = w.boostWheel.GetComponentsInChildren<IngameBoostPopup>(true)[0];
		});
	}

	static UISprite Filled(string name, Transform parent)
	{
		// The sprite name is the object's own name, and the Filled type lets the bar draw only
		// part of the sprite.
		var s = Sprite(name, parent, name);
		s.type = UIBasicSprite.Type.Filled;
		return s;
	}

	static Transform WinPause()
	{
		return Win<WinPause>("winPause", (t, w) =>
		{
			Button("btnResume_pause", t, "resume");
			Button("btnReplay_pause", t, "replay");
			Button("btnSettings_pause", t, "settings");
			Button("btnSelect_pause", t, "select");
		});
	}

	static Transform WinSettings()
	{
		return Win<WinSettings>("winSettings", (t, w) =>
		{
			w.btnSound = Button("btnSound_settings", t, "sound_on");
			w.btnAlert = Button("btnAlert_settings", t, "alert_on");
			w.btnFb = Button("btnFb_settings", t, "settings_facebook");
			Button("btnHelp_settings", t, "help");
			Button("btnBack_settings", t, "back");
		});
	}

	static Transform WinWin()
	{
		return Win<WinWin>("winWin", (t, w) =>
		{
			w.sprite_header = Sprite("sprite_header", t);
			w.sprite_lemur = Sprite("sprite_lemur", t);
			w.sprite_star1 = Star("sprite_star1", t);
			w.sprite_star2 = Star("sprite_star2", t);
			w.sprite_star3 = Star("sprite_star3", t);
			w.lbl_score = Label("lbl_score", t);
			w.lbl_bananas = Label("lbl_bananas", t);
			w.lbl_energy = Label("lbl_energy", t);
			w.highscore = Go("highscore", t);
			w.lbl_highscore = Label("lbl_highscore", w.highscore.transform);
			w.newHighscore = Sprite("newHighscore", t, "new_highscore").gameObject;
			w.btnNext = Button("btnNext_win", t, "next").gameObject;
			Button("btnRestart_win", t, "restart");
			Button("btnClose_win", t, "close");
		});
	}

	static UISprite Star(string name, Transform parent)
	{
		// Each star starts as "empty-star" and carries a half-second TweenScale from zero to full
		// size.
		var s = Sprite(name, parent, "empty-star");
		var ts = s.gameObject.AddComponent<TweenScale>();
		ts.from = Vector3.zero;
		ts.to = Vector3.one;
		ts.duration = 0.5f;
		return s;
	}

	static Transform WinGoals()
	{
		return Win<WinGoals>("WinGoals", (t, w) =>
		{
			// GoalItem caches its prefab, so every call hands back the same object.
			w.prefab_GoalsList_GoalItem = GoalItem();
			w.goalsList_GO = Go("goalsList", t);
			w.goalsList_Grid = Go("grid", w.goalsList_GO.transform).AddComponent<UIGrid>();
			w.goalsList_availableKeysSprites = Keys(w.goalsList_GO.transform);
			w.goalCompleted_GO = Go("goalCompleted", t);
			Label("lbl_goal", w.goalCompleted_GO.transform);
			w.goalCompleted_availableKeysSprites = Keys(w.goalCompleted_GO.transform);
			w.goalCompleted_sprite_chest = Sprite("chest", w.goalCompleted_GO.transform, "treasure-locked-1");
			w.reward_GO = Go("reward", t);
			w.reward_lbl_bananaCount = Label("lbl_bananaCount", w.reward_GO.transform);
			w.reward_lbl_pearlCount = Label("lbl_pearlCount", w.reward_GO.transform);
			w.btn_close_cross = Button("btnClose_cross", t, "close").gameObject;
			w.btn_close_ok = Button("btnClose_ok", t, "ok").gameObject;
		});
	}

	static System.Collections.Generic.List<UISprite> Keys(Transform parent)
	{
		var r = new System.Collections.Generic.List<UISprite>();
		// Five key slots, "key1" to "key5", all starting as "key_empty"; the list index is the key
		// number minus one.
		for (int i = 1; i <= 5; i++) r.Add(Sprite("key" + i, parent, "key_empty"));
		return r;
	}

	// The game opens step 1 on levels 1-4 and, on level 1, step 2 after the first pop.
	static Transform WinTutorial()
	{
		return Win<Tutorial>("WinTutorial", (t, w) =>
		{
			// The list holds steps in text order, so step 1 is index 0; the interface scene swaps
			// this whole window for its single-step shop tutorial.
			string[] texts = { "Touch above the lemur to aim, let go to throw.",
				"Three or more of a colour pop; balls cut off from the top fall for a drop bonus." };
			w.steps = new System.Collections.Generic.List<GameObject>();
			for (int i = 0; i < texts.Length; i++)
				w.steps.Add(Label("step" + (i + 1), t, texts[i]).gameObject);
			Button("btnClose_tutorial", t, "ok");
		});
	}

	static Transform WinExtraAmun()
	{
		return Win<WinExtraAmun>("WinExtraAmun", (t, w) =>
		{
			Label("lbl_offer", t, "+8 balls for 8 gems");
			w.lbl_timer = Label("lbl_timer", t, "15");
			w.btnBuy = Button("btnBuy_extra", t, "buy").gameObject;
			w.btnClose = Button("btnClose_extra", t, "close").gameObject;
		});
	}

	static Transform WinOutOf()
	{
		return Win<WinOutOf>("WinOutOf", (t, w) =>
		{
			// The buy buttons send their messages to the window root, where the WinOutOf script
			// sits.
			var g = t.gameObject;
			w.go_bananas = Go("bananas", t);
			w.lbl_offer_count_bananas = Label("lbl_count", w.go_bananas.transform);
			w.lbl_offer_price_bananas = Label("lbl_price", w.go_bananas.transform);
			MessageButton("btnBuyBananas", w.go_bananas.transform, g, "btn_BuyBananasClicked");
			w.go_pearls = Go("pearls", t);
			w.lbl_offer_count_gems = Label("lbl_count", w.go_pearls.transform);
			w.lbl_offer_price_gems = Label("lbl_price", w.go_pearls.transform);
			MessageButton("btnBuyGems", w.go_pearls.transform, g, "btn_BuyGemsClicked");
			w.go_energy = Go("energy", t);
			w.lbl_offer_price_energy = Label("lbl_price", w.go_energy.transform);
			w.lbl_timer_energy = Label("lbl_timer", w.go_energy.transform);
			w.energy_icon = Sprite("energy_icon", w.go_energy.transform, "energy");
			MessageButton("btnBuyEnergy", w.go_energy.transform, g, "btn_BuyEnergyClicked");
			// All three offer groups start hidden; the energy count label is added afterwards,
			// under the already inactive energy group, so it starts hidden too.
			w.go_bananas.SetActive(false);
			w.go_pearls.SetActive(false);
			w.go_energy.SetActive(false);
			w.lbl_count_energy = Label("lbl_count_energy", w.go_energy.transform);
			Button("btnClose_outof", t, "close");
		});
	}

	static Transform WinVCBank()
	{
		return Win<WinVCBank>("WinVCBank", (t, w) =>
		{
			w.cur_price_label = Sprite("cur_price", t);
			// One handler name per offer, matched by index: offer 1 calls buyButton_1, offer 4
			// calls buyButton_20.
			string[] buys = { "buyButton_1", "buyButton_5", "buyButton_10", "buyButton_20" };
			for (int i = 0; i < 4; i++)
			{
				var offer = Go("offer" + (i + 1), t).transform;
				// These lists are added to, not assigned, so the WinVCBank script must already
				// hold them when it is added.
				w.sprite_currencyIcons.Add(Sprite("icon", offer));
				w.lbl_offers.Add(Label("lbl_offer", offer));
				// Only offers 2 to 4 get an old price and its strike line, so those two lists hold
				// three items each against four icons and offer labels; item 0 there belongs to
				// offer 2.
				if (i > 0)
				{
					w.lbl_old_offers.Add(Label("lbl_old_offer", offer));
					w.lines_old_price.Add(Sprite("line_old_price", offer, "line"));
				}
				MessageButton("btnBuy" + (i + 1), offer, t.gameObject, buys[i]);
			}
			Button("btnClose_bank", t, "close");
		});
	}

	static Transform WinEmpty()
	{
		return Win<WinEmpty>("WinEmpty", (t, w) =>
		{
			// A plain help window: fixed text and a close button, with no fields of the script
			// set.
			Label("lbl_text", t, "Help");
			Button("btnClose_empty", t, "close");
		});
	}
}
