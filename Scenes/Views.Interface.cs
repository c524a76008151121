/*
 * The "interface" scene (map, level select, shop and their windows) and the prefabs its windows
 * instantiate or load, plus the game scene's boost wheel with its pop-up. Built in code in place
 * of the engine's scene and prefab files: only the objects, components, names and field
 * references the scripts read; nothing for looks.
 */
using System.Collections.Generic;
using UnityEngine;

public static partial class Views
{
    // The interface scene: the UI root (views1's UiRoot: panel, camera, "Anchor" for the loading
    // panel), the MenuController (on the windows' parent, so windows are its children) and the ad.
    static void BuildInterface()
    {
        Kept();                                      // sound (kept across loads) and billing
        var anchor = UiRoot();                       // UIRoot+UIPanel, Camera+UICamera, "Anchor"
        var windows = V2.Go("Windows", anchor);
        windows.AddComponent<UIPanel>();
        var menu = windows.AddComponent<MenuController>();   // Start opens winMap
        menu.parent = windows.transform;
        menu.WindowTransform = WindowPrefabs();
        menu.WindowTransform[(int)MenuController.Window.WinTutorial] = ShopTutorial();   // this scene's steps
        V2.Go("AdModuleObject", anchor).AddComponent<AdModuleObject>();   // the banner while here
    }

    // ---------------------------------------------------------------- the map
    static Transform winMapT;
    static Transform WinMap()
    {
        if (winMapT != null) return winMapT;
        var go = Player.Prefab("winMap");
        var t = go.transform;
        go.AddComponent<UIRootScale>();
        var w = go.AddComponent<global::WinMap>();

        // the scrolling map with its islands, the paths between them, clouds and the lemur head
        var mapGo = V2.Go("MapPanel", t);
        var panel = mapGo.AddComponent<UIPanel>();
        panel.clipRange = new Vector4(0, 0, 768, 1024);
        w.draggablePanel = panel;
        w.dragPanel = mapGo.AddComponent<UIDraggablePanel>();
        w.tweenScale = mapGo.AddComponent<TweenScale>();
        w.tweenScale.duration = 0.5f;
        w.tweenScale.enabled = false;
        var map = mapGo.transform;

        var islands = new BaseButton[10];
        var dots = new GameObject[9];
        for (int i = 0; i < 10; i++)
        {
            string nn = (i + 1).ToString("D2");
            float x = (i % 2 == 0 ? -150 : 150), y = -300 + i * 250;
            var b = V2.Button(map, "btnIsland_" + nn, "open", x, y);
            b.label = V2.Label(b.transform, "lbl_name", "Island " + (i + 1), 0, -80);
            var island = b.gameObject.AddComponent<BtnIsland>();
            var stars = V2.Go("stars", b.transform, 0, 70);
            V2.Sprite(stars.transform, "star", "star", -30, 0);
            island.lbl_starsCount = V2.Label(stars.transform, "lbl_starsCount", "0\\15", 10, 0);
            island.lbl_LatinLetter = V2.Label(b.transform, "lbl_LatinLetter", ((char)('A' + i)).ToString(), 0, 0);
            island.friendsAvatars = V2.Go("friendsAvatars", b.transform, -40, -40).AddComponent<FriendsAvatars>();
            islands[i] = b;
            if (i < 9) dots[i] = V2.Go("dots_" + nn, map, 0, y + 125);
        }
        V2.Set(w, "chapterBtn", islands);
        w.chapterDots = dots;
        var clouds = new GameObject[5];
        for (int i = 0; i < 5; i++)
            clouds[i] = V2.Sprite(map, "cloud_" + (i + 1), "cloud", 0, 200 + i * 500).gameObject;
        V2.Set(w, "cloud", clouds);

        var head = V2.Go("LemurHead", map, islands[0].transform.localPosition.x, islands[0].transform.localPosition.y);
        head.AddComponent<UIPanel>();
        var headAnim = V2.Sprite(head.transform, "LemurHead", "lemur_head", 0, 0).gameObject;
        headAnim.AddComponent<BoxCollider>();
        headAnim.AddComponent<UIButtonMessage>();
        headAnim.AddComponent<Animation>();   // clips "2".."10" forward, "back2".."back10" backward
        w.LemurHead = head;

        w.rightBorder = V2.Sprite(t, "rightBorder", "", 384, 0);
        w.leftBorder = V2.Sprite(t, "leftBorder", "", -384, 0);
        var block = V2.Go("touchBlock", t);
        block.AddComponent<BoxCollider>();
        block.SetActive(false);
        w.touchBlock = block;
        w.playerAvatarBG = new Texture2D(2, 2);

        // the top panel (moved beside the window by WinMap.Start): counters, timer and buttons
        var top = V2.Go("topPanel", t, 0, 460).transform;
        w.topPanel = top.gameObject;
        w.lbl_score = V2.Label(top, "lbl_bananas", "0", -280, 0);
        V2.Button(top, "btnAdd_banan", "plus", -220, 0);
        w.lbl_energy = V2.Label(top, "lbl_energy", "0", -80, 0);
        V2.Button(top, "btnAdd_energy", "plus", -20, 0);
        var timer = V2.Go("energyTimer", top, -80, -40);
        w.lbl_energyTimer = V2.Label(timer.transform, "lbl_energyTimer", "", 0, 0);
        w.lbl_gems = V2.Label(top, "lbl_gems", "0", 120, 0);
        V2.Button(top, "btnAdd_pearls", "plus", 180, 0);
        w.btnGoals = V2.Button(top, "btnGoals_map", "goals", -300, -900).gameObject;
        w.btnSettings = V2.Button(top, "btnSettings_map", "settings", 300, -900).gameObject;
        w.btnFaceBook = V2.Button(top, "btnFacebook_map", "facebook", 300, -800).gameObject;
        w.btnOfferWall = V2.Button(top, "btnOfferWall_map", "offerwall", -300, -800).gameObject;
        w.btnOfferWall.AddComponent<disablerNoAmazon>();   // no offer wall in the Amazon store
        return winMapT = t;
    }

    // ---------------------------------------------------------------- level select (one island)
    static Transform winLevelSelectT;
    static Transform WinLevelSelect()
    {
        if (winLevelSelectT != null) return winLevelSelectT;
        var go = Player.Prefab("winLevelSelect");
        go.AddComponent<UIRootScale>();
        var w = go.AddComponent<global::WinLevelSelect>();
        var root = V2.Go("root", go.transform).transform;
        var levels = new btnLevel[5];
        for (int i = 0; i < 5; i++)
        {
            var b = V2.Button(root, "btnLvl_" + (i + 1).ToString("D2"), "level", -240 + i * 120, 0);
            var l = b.gameObject.AddComponent<btnLevel>();
            l.btn = b;
            V2.Set(l, "lable", b.label = V2.Label(b.transform, "label", "", 0, 0));
            V2.Set(l, "star", V2.Sprite(b.transform, "star", "stars0", 0, -50));
            l.friendsAvatars = V2.Go("friendsAvatars", b.transform, 0, 50).AddComponent<FriendsAvatarInLevelPack>();
            levels[i] = l;
        }
        V2.Set(w, "btnLevels", levels);
        var zoom = V2.Button(root, "btnZoom_out", "zoom-out", 300, -400);
        zoom.gameObject.AddComponent<UIAnchor>();
        w.btn_Zoom = zoom.gameObject;

        var particles = Player.Prefab("newLevelParticles");
        particles.AddComponent<DelayedDestroy>().delay = 2f;
        w.prefab_newLevelParticles = particles;
        return winLevelSelectT = go.transform;
    }

    // ---------------------------------------------------------------- the shop (before a level)
    static Transform winShopT;
    static Transform WinShop()
    {
        if (winShopT != null) return winShopT;
        var go = Player.Prefab("winShop");
        go.AddComponent<UIRootScale>();
        var w = go.AddComponent<global::WinShop>();
        var root = V2.Go("root", go.transform).transform;

        var header = V2.Go("header", root, 0, 400).AddComponent<headerWinShop>();
        header.label = V2.Sprite(header.transform, "label", "level", -60, 0);
        header.firstDigit = V2.Sprite(header.transform, "firstDigit", "", 40, 0);
        header.secondDigit = V2.Sprite(header.transform, "secondDigit", "", 70, 0);

        w.sprite_star1 = V2.Sprite(root, "star1", "empty-star", -80, 300);
        w.sprite_star2 = V2.Sprite(root, "star2", "empty-star", 0, 320);
        w.sprite_star3 = V2.Sprite(root, "star3", "empty-star", 80, 300);

        var boosts = new BoostBtn[3];
        w.sprites_boostsLocked = new List<UISprite>();
        for (int i = 0; i < 3; i++)
        {
            var b = V2.Button(root, "boost_" + (i + 1), "boost" + (i + 1), -150 + i * 150, 0);
            var bb = b.gameObject.AddComponent<BoostBtn>();
            bb.price = V2.Label(b.transform, "price", "", 0, -60);
            bb.sprite_currency = V2.Sprite(b.transform, "currency", "", -40, -60);
            b.label = bb.price;
            boosts[i] = bb;
            w.sprites_boostsLocked.Add(V2.Sprite(root, "boostLocked_" + (i + 1), "locked", -150 + i * 150, 0));
        }
        w.boostBtn = boosts;

        w.btnPlay = V2.Button(root, "btnPlay_shop", "play", 0, -350);
        V2.Button(root, "btnClose_shop", "close", 300, 420);
        V2.Button(root, "btnInfo_shop", "info", -300, 420);

        var board = V2.Go("LeaderBoard", root, 0, -180);
        var lb = board.AddComponent<LeaderBoard>();
        lb.ojParentAvatars = V2.Go("avatars", board.transform, -300, 0);
        lb.prefabAvatar = LeaderboardAvatar();
        w.go_scoreBoard = board;

        // the level's goal: its text, a cross that hides it and a tap that opens the goals list
        var goals = V2.Go("goals", root, 0, 180);
        V2.Label(goals.transform, "lbl_goal", "", 0, 0);
        V2.Message(goals.transform, "btnCloseGoals", "close", go, "btnCloseGoalsClick", 200, 0);
        V2.Message(goals.transform, "goalsIcon", "goals", go, "OpenGoalsList", -200, 0);
        w.go_Goals = goals;

        var anim = Player.Prefab("AnimEnergySubtrack");
        anim.AddComponent<Animation>();
        V2.Sprite(anim.transform, "energy", "energy", 0, 0);
        V2.Label(anim.transform, "lbl", "-1", 30, 0);
        w.prefab_energyAnim = anim;
        return winShopT = go.transform;
    }

    // The tutorial window as this scene holds it: the shop's step (levels 5, 6 and 10), not the game's.
    static Transform shopTutorialT;
    static Transform ShopTutorial()
    {
        if (shopTutorialT != null) return shopTutorialT;
        var go = Player.Prefab("WinTutorial");
        go.AddComponent<UIRootScale>();
        var w = go.AddComponent<Tutorial>();
        w.steps = new List<GameObject> { V2.Label(go.transform, "step1", "Boosts help you win: buy them here before you play.", 0, 0).gameObject };
        V2.Button(go.transform, "btnClose_tutorial", "ok", 0, -200);
        return shopTutorialT = go.transform;
    }

    // ---------------------------------------------------------------- rate-it
    static Transform winRateItT;
    static Transform WinRateIt()
    {
        if (winRateItT != null) return winRateItT;
        var go = Player.Prefab("WinRateIt");
        go.AddComponent<UIRootScale>();
        go.AddComponent<global::WinRateIt>();
        var root = V2.Go("root", go.transform).transform;
        V2.Label(root, "lbl_text", "Do you like the game? Rate it!", 0, 100);
        V2.Button(root, "btnRateIt_ok", "rate", 0, -100);
        V2.Button(root, "btnClose_later", "later", 0, -200);
        return winRateItT = go.transform;
    }

    // ---------------------------------------------------------------- game scene: boost wheel
    // The wheel (five slots under "root", turned by dragging, the middle one bought by a click)
    // with its pop-up "IngameBoostPopup" as an inactive child: WinGame.boostPopup takes it and
    // WinGame.Start moves both beside the window.
    static GameObject BoostWheel(Transform parent)
    {
        var wheel = new GameObject("Wheel");
        wheel.SetActive(false);
        wheel.transform.parent = parent;
        wheel.transform.localPosition = new Vector3(280, -420, -5);
        wheel.transform.localScale = Vector3.one;
        wheel.AddComponent<BoxCollider>();
        wheel.AddComponent<Wheel>();
        var root = V2.Go("root", wheel.transform).transform;
        var positions = new[] { new Vector3(-134.6f, -51.6f, 0), new Vector3(-141f, 30f, 0),
            new Vector3(-101f, 101f, 0), new Vector3(-30f, 141f, 0), new Vector3(51.6f, 134.6f, 0) };
        for (int i = 0; i < 5; i++)
        {
            var e = V2.Go("element_" + (i + 1), root, positions[i].x, positions[i].y).AddComponent<WheelElement>();
            e.visual = V2.Sprite(e.transform, "visual", "", 0, 0);
            e.sprite_locked = V2.Sprite(e.transform, "locked", "wheel_locked", 0, 0);
            e.sprite_bought = V2.Sprite(e.transform, "bought", "wheel_bought", 0, 0);
            e.sprite_locked.gameObject.SetActive(false);
            e.sprite_bought.gameObject.SetActive(false);
        }

        // the pop-up: a tap outside closes it (OnClick), "btnBuy" buys, "btnAdd" opens the bank
        var popGo = V2.Go("IngameBoostPopup", wheel.transform, 0, 0);
        popGo.AddComponent<BoxCollider>();
        var pop = popGo.AddComponent<IngameBoostPopup>();
        var pr = V2.Go("root", popGo.transform);
        pr.AddComponent<UIAnchor>();
        var p = pr.transform;
        pop.sprite_boost = V2.Sprite(p, "sprite_boost", "", 0, 100);
        pop.lbl_Description = V2.Label(p, "lbl_Description", "", 0, 20);
        pop.sprite_currency = V2.Sprite(p, "sprite_currency", "", -40, -60);
        pop.lbl_Price = V2.Label(p, "lbl_Price", "", 20, -60);
        pop.sprite_top_currency = V2.Sprite(p, "sprite_top_currency", "", -40, 200);
        pop.lbl_gemsCount = V2.Label(p, "lbl_gemsCount", "", 20, 200);
        V2.Message(p, "btnBuy", "buy", popGo, "BuyButtonClicked", 0, -140);
        V2.Message(p, "btnAdd", "plus", popGo, "btnAddClick", 100, 200);
        popGo.SetActive(false);
        V2.Layer(wheel.transform, 5);   // "UI": not hit by the game's Default-layer rays
        wheel.SetActive(true);
        return wheel;
    }

    // ---------------------------------------------------------------- small prefabs
    static GameObject goalItemP, leaderboardAvatarP, playerAvatarP;

    // one line of the goals list (WinGoals adds it to its grid and calls init)
    static GameObject GoalItem()
    {
        if (goalItemP != null) return goalItemP;
        var go = Player.Prefab("GoalItem");
        var g = go.AddComponent<GoalsItem>();
        g.message = V2.Label(go.transform, "message", "", 0, 0);
        g.complete = V2.Sprite(go.transform, "complete", "tick", 200, 0);
        g.complete.gameObject.SetActive(false);
        return goalItemP = go;
    }

    // one place on the shop's leaderboard
    static GameObject LeaderboardAvatar()
    {
        if (leaderboardAvatarP != null) return leaderboardAvatarP;
        var go = Player.Prefab("LeaderBoard_Avatar");
        var a = go.AddComponent<LeaderBoard_Avatar>();
        a.picture = V2.Sprite(go.transform, "picture", "icon1", 0, 0);
        a.nameLabel = V2.Label(go.transform, "nameLabel", "", 0, -50);
        a.score = V2.Label(go.transform, "score", "", 0, -80);
        return leaderboardAvatarP = go;
    }

    // "Prefabs/Interface/PlayerAvatar": a frame "bg" and the picture "avatar"
    static GameObject PlayerAvatar()
    {
        if (playerAvatarP != null) return playerAvatarP;
        var go = Player.Prefab("PlayerAvatar");
        V2.Go("bg", go.transform).AddComponent<UITexture>();
        V2.Go("avatar", go.transform).AddComponent<UITexture>();
        return playerAvatarP = go;
    }

    // builders of this part (named apart from views1's)
    static class V2
    {
        public static GameObject Go(string name, Transform parent, float x = 0, float y = 0)
        {
            var g = new GameObject(name);
            g.transform.parent = parent;
            g.transform.localPosition = new Vector3(x, y, 0);
            g.transform.localScale = Vector3.one;
            return g;
        }

        public static UILabel Label(Transform p, string name, string text, float x, float y)
        {
            var l = Go(name, p, x, y).AddComponent<UILabel>();
            l.text = text;
            return l;
        }

        public static UISprite Sprite(Transform p, string name, string sprite, float x, float y)
        {
            var s = Go(name, p, x, y).AddComponent<UISprite>();
            s.spriteName = sprite;
            return s;
        }

        // a window button: its own sprite, a collider to be clicked, BaseButton (name "prefix_...")
        public static BaseButton Button(Transform p, string name, string sprite, float x, float y)
        {
            var s = Sprite(p, name, sprite, x, y);
            s.gameObject.AddComponent<BoxCollider>();
            var b = s.gameObject.AddComponent<BaseButton>();
            b.sprite = s;
            b.enabledSpriteName = sprite;
            return b;
        }

        // a button wired as the engine's UIButtonMessage: a click calls target.functionName()
        public static UIButtonMessage Message(Transform p, string name, string sprite, GameObject target, string fn, float x, float y)
        {
            var s = Sprite(p, name, sprite, x, y);
            s.gameObject.AddComponent<BoxCollider>();
            var m = s.gameObject.AddComponent<UIButtonMessage>();
            m.target = target;
            m.functionName = fn;
            return m;
        }

        public static void Layer(Transform t, int layer)
        {
            t.gameObject.layer = layer;
            for (int i = 0; i < t.childCount; i++) Layer(t.GetChild(i), layer);
        }

        // a [SerializeField] private field, as the scene file would hold it
        public static void Set(object o, string field, object value)
        {
            o.GetType().GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic
                | System.Reflection.BindingFlags.Public).SetValue(o, value);
        }
    }
}
