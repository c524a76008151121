/*
 * Runs the level map screen. Islands of five levels each unlock from the level to play, and island
 * buttons show star totals, a player marker, and friends' avatars. A lemur-head animation walks
 * between islands, and choosing an island zooms the map before opening the level select window.
 * Progress and the marker's island live in GlobalDataKeeper and PlayerPrefs ("curIsland",
 * 1-based). Every frame, Update refreshes the currency labels, the visibility of the top buttons
 * and the energy timer. The static runtime reference set in Awake lets the avatar download
 * callbacks reach the live screen, and those callbacks do nothing while it is null.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using com.daltarix.madagascar.flurry;
using com.daltarix.madagascar.tapjoy;

public class WinMap : BaseWindow
{
    /// <summary>
    /// Set in Awake and cleared in OnDestroy, so the static download callbacks can check it for
    /// null before touching the screen.
    /// </summary>
    public static WinMap runtime;
    [SerializeField]
    private GameObject[] cloud;
    [SerializeField]
    BaseButton[] chapterBtn;

    /// <summary>
    /// Entry k is shown once island k+1 is unlocked; Start also shows the entry at the last
    /// unlocked island's index when one exists.
    /// </summary>
    public GameObject[] chapterDots;
    public UILabel lbl_score;
    public UILabel lbl_energy;
    public UILabel lbl_gems;
    public UIDraggablePanel dragPanel;
    public GameObject touchBlock;

    /// <summary>
    /// Holder of the walking head animation; active only while goAvatar runs, which
    /// OnComplitedAvatarDownload relies on.
    /// </summary>
    public GameObject LemurHead;
    public GameObject dot;
    /// <summary>
    /// Button whose island is being zoomed into; OnTweenScaleUpdate keeps recentering on it.
    /// </summary>
    BaseButton selectedIslandButton;
    /// <summary>
    /// Clip range captured before the zoom starts, so each tween frame scales from the unzoomed
    /// size rather than compounding.
    /// </summary>
    Vector4 originalClipRange;
    public GameObject topPanel;
    public UIPanel draggablePanel;

    Vector3 topPanelPosRatio;
    /// <summary>
    /// панель с рейтингом, настройками и замочком фейсбука
    /// </summary>
    public UIPanel btnsPanel;
    public GameObject btnGoals;
    public GameObject btnSettings;
    public GameObject btnFaceBook;
    public GameObject btnOfferWall;

    public UISprite rightBorder;
    public UISprite leftBorder;

    public UILabel lbl_energyTimer;

    public TweenScale tweenScale;

    public Texture playerAvatarBG;

    /// <summary>
    /// The m_current player points.
    /// </summary>
    protected int m_currentPlayerPoints;


    /// <summary>
    /// Returns the signed-in player's downloaded avatar, or null when AvatarsStorage has no entry
    /// for the player yet.
    /// </summary>
    public Texture playerAvatar
    {
        get
        {
            if (AvatarsStorage.Instance.me != null)
                return AvatarsStorage.Instance.me.avatar;
            else
                return null;
        }
    }

    void Awake()
    {
        runtime = this;
    }

    /// <summary>
    /// Builds the map state from saved progress, then starts the coroutine that places or walks the
    /// player marker.
    /// </summary>
    protected override void Start()
    {
        base.Start();

        SoundController.MusicPlay("menu_music", true);

        // Replaces the inspector value with the UIRoot's panel, which Update refreshes when a top
        // button appears or disappears.
        btnsPanel = FindObjectOfType<UIRoot>().GetComponent<UIPanel>();

        // The top panel moves out of this window's hierarchy, so it no longer follows the window
        // and must be destroyed separately in OnDestroy.
        topPanel.transform.parent = transform.parent;
        // Uniform scale from the smaller root axis keeps the panel's proportions; z is forced to 1
        // so depth is not scaled, and the -10 shift draws it in front.
        Vector3 topPanelScale = Vector3.one * Mathf.Min(UIRootScale.originalScaleX, UIRootScale.originalScaleY);
        topPanelScale.z = 1.0f;
        topPanel.transform.localScale = topPanelScale;
        topPanel.transform.localPosition += new Vector3(0.0f, 0.0f, -10.0f);

        // Five levels per island: level 12 gives (12-1)/5 = 2, so islands 0 to 2 are unlocked.
        int lastIsland = (GlobalDataKeeper.runtime.levelToPlay.num - 1) / 5;
        for (int i = 0; i < chapterBtn.Length; i++)
        {
            if (i <= lastIsland)
            {
                chapterBtn[i].enabled = true;
                if (i > 0)
                    chapterDots[i - 1].SetActive(true);

            }
            else
            {
                chapterBtn[i].enabled = false;
                // Locked islands get the lock sprite and lose their star counter, then skip the
                // star totals below.
                chapterBtn[i].enabledSpriteName = "lvl_locked";
                chapterBtn[i].ApplySprite();
                chapterBtn[i].GetComponent<BtnIsland>().lbl_starsCount.transform.parent.gameObject.SetActive(false);

                if (i > 0)
                    chapterDots[i - 1].SetActive(false);

                continue;
            }

            UILabel lbl_starsCount = chapterBtn[i].GetComponent<BtnIsland>().lbl_starsCount;
            int gainedStars = 0;
            // Sums stars over this island's five levels, guarding positions beyond the saved level
            // list so a short list adds nothing instead of throwing.
            for (int j = 0; j < 5; j++)
            {
                int pos = i * 5 + j;
                if (GlobalDataKeeper.runtime.levels.Count > pos)
                    gainedStars += GlobalDataKeeper.runtime.levels[(i * 5) + j].gainedStars;
            }

            // The escaped backslash prints a literal separator, for example "7\15"; the
            // denominator is fixed, not computed.
            lbl_starsCount.text = string.Format("{0}\\{1}", gainedStars, 15);

            // если пришли с интерфейса рестарта
            if (GlobalDataKeeper.fromRestart == true)
            {
                touchBlock.SetActive(true);
            }
            else
            {
                touchBlock.SetActive(false);
            }
        }

        if (lastIsland < chapterDots.Length)
            chapterDots[lastIsland].SetActive(true);

        // Ten levels per cloud: level 25 gives 24/10 = 2, hiding clouds 0 and 1.
        int lastCloud = (GlobalDataKeeper.runtime.levelToPlay.num - 1) / 10;
        for (int i = 0; i < cloud.Length; i++)
            if (i < lastCloud)
                cloud[i].SetActive(false);

        if (GlobalDataKeeper.runtime.levelToPlay != null)
        {
            // Reaching level 5 sets fromLevel, which centerOnIslandButton later treats as a
            // simulated click that opens the island's levels.
            if (GlobalDataKeeper.runtime.levelToPlay.num == 5)
            {
                GlobalDataKeeper.fromLevel = true;
            }

            StartCoroutine(handleLastIslandButton());
        }

        // Persists progress before the analytics timers start and the social scores are published.
        GlobalDataKeeper.runtime.Save();

        FlurryHandler.Instance.RunTimerForTimeBetweenLvl();
        FlurryHandler.Instance.RunTimerForTimeFirstAwake();

        locateFriendsAvatars(true);

        if (GlobalDataKeeper.runtime.isSignedIn)
        {
            FacebookHandler.Instance.publishPlayerScore(GlobalDataKeeper.runtime.levelToPlay.num);
            LeaderboardHandler.Instance.uploadMeScore();
            FacebookHandler.Instance.tryReloadedScoreFriends();
        }
    }

    /// <summary>
    /// Republishes the score and reloads friends' scores each time the app regains focus while
    /// signed in.
    /// </summary>
    void OnApplicationFocus(bool focus)
    {
        if (focus && GlobalDataKeeper.runtime.isSignedIn)
        {
            FacebookHandler.Instance.publishPlayerScore(GlobalDataKeeper.runtime.levelToPlay.num);
            LeaderboardHandler.Instance.uploadMeScore();
            FacebookHandler.Instance.tryReloadedScoreFriends();
        }
    }

    /// <summary>
    /// Walks the lemur head from the saved island to toIsland one island per animation clip, then
    /// stores toIsland and puts the marker there.
    /// </summary>
    IEnumerator goAvatar(int toIsland)
    {
        int curIsland = PlayerPrefs.GetInt("curIsland", 1);
        deletePlayerAvatarOnIslandButton(curIsland);

        string prefixAnimation = string.Empty;
        bool forward = true;
        // Going back uses clips prefixed "back" named after the island being left, for example 3
        // to 1 plays "back3" then "back2"; going forward names the island reached, so 1 to 3 plays
        // "2" then "3".
        if (toIsland < curIsland)
        {
            forward = false;
            prefixAnimation = "back";
        }

        int step = forward ? 1 : -1;

        LemurHead.SetActive(true);
        runtime.draggablePanel.GetComponent<UIPanel>().Refresh();
        LemurHead.GetComponent<UIPanel>().Refresh();
        int i = curIsland;

        while (i != toIsland)
        {
            // A fresh centering component per step keeps the scroll view following the head while
            // the clip plays, and is destroyed after the step.
            UICenterOnChild tmp = LemurHead.AddComponent<UICenterOnChild>();

            tmp.oneShot = false;
            tmp.springStrength = 5.0f;
            tmp.inited = true;

            GameObject go_headAnim = LemurHead.transform.FindChild("LemurHead").gameObject;

            handlePlayerAvatarOnLemurHead();

            // Routes taps on the head to clickingTouchDispatch, which sets the clicked flag
            // checked below.
            go_headAnim.GetComponent<UIButtonMessage>().functionName = "clickingTouchDispatch";
            go_headAnim.GetComponent<UIButtonMessage>().target = this.gameObject;


            go_headAnim.animation.Play(prefixAnimation + (i + (forward ? 1 : 0)).ToString());
            Vector3 curPos = go_headAnim.transform.localPosition;
            while (go_headAnim.animation.isPlaying)
            {
                // A tap jumps i to one step short of the target; the increment after Destroy then
                // lands on toIsland and ends the walk.
                if (clicked)
                {
                    i = toIsland - step;
                    break;
                }

                tmp.Recenter();
                yield return true;
            }
            Destroy(tmp);

            i += step;
        }

        touchBlock.SetActive(true);

        // Reset so a tap during this walk does not cut short the next one.
        clicked = false;

        PlayerPrefs.SetInt("curIsland", toIsland);
        handlePlayerAvatarOnIslandButton(toIsland);
        
        LemurHead.SetActive(false);
        runtime.draggablePanel.GetComponent<UIPanel>().Refresh();
    }

    /// <summary>
    /// Runs once from Start: either plays the first-visit walk to a newly reached island, or puts
    /// the marker back on the saved island, and then centers the map.
    /// </summary>
    IEnumerator handleLastIslandButton()
    {
        LemurHead.SetActive(false);

        int chapter = (GlobalDataKeeper.runtime.levelToPlay.num - 1) / 5;
        int curDotNum = 0;

        // Empty holder named from the chapter, for example "Dots_03", placed at the head's
        // position; it is destroyed only after a walk.
        GameObject curDotParent = new GameObject("Dots_" + (chapter + 1).ToString("D2"));
        curDotParent.transform.parent = LemurHead.transform.parent;
        curDotParent.transform.localPosition = LemurHead.transform.localPosition;
        curDotParent.transform.localRotation = Quaternion.identity;
        curDotParent.transform.localScale = Vector3.one;

        chapterBtn[chapter].label.gameObject.SetActive(false);

        // The walk plays only on a chapter's first level past the first island (levels 6, 11, 16
        // and so on), and only once per chapter, tracked by a 1-based PlayerPrefs key.
        if (chapter >= 1 && GlobalDataKeeper.runtime.levelToPlay.num % 5 == 1)
        {
            if (PlayerPrefs.GetInt("lemur_head_animation_showed_" + (chapter + 1), 0) == 0)
            {
                yield return StartCoroutine(goAvatar(chapter + 1));
                PlayerPrefs.SetInt("lemur_head_animation_showed_" + (chapter + 1), 1);
                Destroy(curDotParent);
            }
            else
                handlePlayerAvatarOnIslandButton(PlayerPrefs.GetInt("curIsland", 1));
        }

        else
        {
            handlePlayerAvatarOnIslandButton(PlayerPrefs.GetInt("curIsland", 1));
        }

        // Centers on the saved island; with fromLevel set the slower centering ends by opening
        // that island as if clicked.
        centerOnIslandButton(chapterBtn[PlayerPrefs.GetInt("curIsland", 1) - 1].gameObject, GlobalDataKeeper.fromLevel);

        yield return true;
    }

    /// <summary>
    /// Takes a 1-based island and returns its button to the plain "open" look, removing any
    /// attached avatar.
    /// </summary>
    void deletePlayerAvatarOnIslandButton(int chapter)
    {
        chapter--;
        // Includes inactive children, and the first sprite found is treated as the marker sprite.
        chapterBtn[chapter].GetComponentsInChildren<UISprite>(true)[0].spriteName = "open";
        chapterBtn[chapter].enabledSpriteName = "open";
        chapterBtn[chapter].pressedSpriteName = "open";
        chapterBtn[chapter].GetComponentsInChildren<UISprite>(true)[0].enabled = true;

        Transform PlayerAvatar_tr = chapterBtn[chapter].transform.FindChild("PlayerAvatar");
        if (PlayerAvatar_tr != null)
        {
            Destroy(PlayerAvatar_tr.gameObject);
        }

        chapterBtn[chapter].ApplySprite();
    }

    /// <summary>
    /// Takes a 1-based island and marks it as current: a "current" sprite when there is no avatar
    /// or the player is signed out, otherwise the player's avatar drawn over a hidden
    /// "current_user" sprite.
    /// </summary>
    void handlePlayerAvatarOnIslandButton(int chapter)
    {
        chapter--;
        if (AvatarsStorage.Instance.me == null || !GlobalDataKeeper.runtime.isSignedIn)
        {
            chapterBtn[chapter].GetComponentsInChildren<UISprite>(true)[0].spriteName = "current";
            chapterBtn[chapter].enabledSpriteName = "current";
            chapterBtn[chapter].pressedSpriteName = "current";
            chapterBtn[chapter].GetComponentsInChildren<UISprite>(true)[0].enabled = true;

            if (chapterBtn[chapter].transform.FindChild("PlayerAvatar") != null)
            {
                Destroy(chapterBtn[chapter].transform.FindChild("PlayerAvatar").gameObject);
            }
        }
        else
        {
            chapterBtn[chapter].GetComponentsInChildren<UISprite>(true)[0].spriteName = "current_user";
            chapterBtn[chapter].enabledSpriteName = "current_user";
            chapterBtn[chapter].pressedSpriteName = "current_user";
            chapterBtn[chapter].GetComponentsInChildren<UISprite>(true)[0].enabled = false;

            // Any existing avatar is removed first, so repeated calls leave exactly one attached.
            if (chapterBtn[chapter].transform.FindChild("PlayerAvatar") != null)
            {
                Destroy(chapterBtn[chapter].transform.FindChild("PlayerAvatar").gameObject);
            }

            GameObject playerAvatarGO = createPlayerAvatarGO(chapterBtn[chapter].transform, playerAvatar);
            // Placed at the marker sprite's position one unit closer so it draws in front; the
            // background matches the sprite's scale and the photo is 80% of it to leave a border.
            playerAvatarGO.transform.localPosition = chapterBtn[chapter].GetComponentInChildren<UISprite>().transform.localPosition + new Vector3(0, 0, -1);
            playerAvatarGO.transform.FindChild("bg").gameObject.SetActive(true);
            playerAvatarGO.transform.FindChild("bg").GetComponent<UITexture>().mainTexture = playerAvatarBG;
            playerAvatarGO.transform.FindChild("bg").GetComponent<UITexture>().transform.localScale = chapterBtn[chapter].GetComponentsInChildren<UISprite>()[0].transform.localScale;

            playerAvatarGO.transform.FindChild("avatar").localScale = chapterBtn[chapter].GetComponentsInChildren<UISprite>()[0].transform.localScale * 0.8f;
        }
        chapterBtn[chapter].ApplySprite();
    }

    /// <summary>
    /// Shows the player's avatar on the walking head, or its default sprite when no avatar is
    /// available or the player is signed out.
    /// </summary>
    void handlePlayerAvatarOnLemurHead()
    {
        GameObject playerAvatarObj = runtime.LemurHead.transform.FindChild("LemurHead").gameObject;
        if (AvatarsStorage.Instance.me == null || !GlobalDataKeeper.runtime.isSignedIn)
        {
            playerAvatarObj.GetComponent<UISprite>().enabled = true;

            // Restores the head sprite's fixed size, since the avatar branch resets the head's
            // scale to one.
            playerAvatarObj.transform.localScale = new Vector3(98, 98, 1);
            
            if (playerAvatarObj.transform.FindChild("PlayerAvatar") != null)
            {
                Destroy(playerAvatarObj.transform.FindChild("PlayerAvatar").gameObject);
            }
        }
        else
        {
            playerAvatarObj.GetComponent<UISprite>().enabled = false;
            

            if (playerAvatarObj.transform.FindChild("PlayerAvatar") == null)
            {
                GameObject playerAvatarGO = runtime.createPlayerAvatarGO(playerAvatarObj.transform, playerAvatar);
                // Moves the head's scale onto the avatar background and resets the head to one, so
                // the child is not scaled twice; the photo takes 80% of that size.
                Vector3 bg_scale = playerAvatarObj.transform.localScale;
                playerAvatarObj.transform.localScale = Vector3.one;
                playerAvatarGO.transform.localScale = Vector3.one;
                playerAvatarGO.transform.localPosition = new Vector3(0, 0, -5);
                playerAvatarGO.transform.FindChild("bg").gameObject.SetActive(true);
                UITexture bgTexture = playerAvatarGO.transform.FindChild("bg").GetComponent<UITexture>();
                bgTexture.mainTexture = playerAvatarBG;
                bgTexture.transform.localScale = bg_scale;
                playerAvatarGO.transform.FindChild("avatar").GetComponent<UITexture>().transform.localScale = bg_scale * 0.8f;
                // Background at z -2 and photo at -3 keep the photo in front of its frame.
                playerAvatarGO.transform.FindChild("bg").localPosition = new Vector3(0,0,-2);
                playerAvatarGO.transform.FindChild("avatar").localPosition = new Vector3(0, 0, -3);

            }
            else
            {
                // An avatar is already attached, so only its texture is refreshed.
                Transform PlayerAvatar_tr = playerAvatarObj.transform.FindChild("PlayerAvatar");
                if (PlayerAvatar_tr != null)
                {
                    PlayerAvatar_tr.FindChild("avatar").GetComponent<UITexture>().mainTexture = playerAvatar;
                }
            }
        }
    }

    /// <summary>
    /// Instantiates the avatar prefab under parent with the exact name the
    /// FindChild("PlayerAvatar") lookups use, resets its placement, and sizes the photo to its
    /// texture; the frame starts hidden, so callers enable and scale it themselves.
    /// </summary>
    public GameObject createPlayerAvatarGO(Transform parent, Texture playerAvatar)
    {
        GameObject playerAvatarGO = Instantiate(Resources.Load("Prefabs/Interface/PlayerAvatar")) as GameObject;
        playerAvatarGO.name = "PlayerAvatar";
        playerAvatarGO.transform.parent = parent;
        playerAvatarGO.transform.localScale = Vector3.one;
        playerAvatarGO.transform.localPosition = Vector3.zero;
        playerAvatarGO.transform.FindChild("bg").gameObject.SetActive(false);
        UITexture avatarTexture = playerAvatarGO.transform.FindChild("avatar").GetComponent<UITexture>();
        avatarTexture.mainTexture = playerAvatar;
        avatarTexture.MakePixelPerfect();
        return playerAvatarGO;
    }

    /// <summary>
    /// Adds a one-shot centering component to the button: a fast spring of 100 for plain centering,
    /// or a slow spring of 8 whose finish opens the saved island as if it were clicked.
    /// </summary>
    void centerOnIslandButton(GameObject btn, bool simulateClick = false)
    {
        UICenterOnChild tmp = btn.AddComponent<UICenterOnChild>();
        tmp.oneShot = true;
        if (simulateClick)
            tmp.springStrength = 8.0f;
        else
            tmp.springStrength = 100.0f;

        if (simulateClick)
            tmp.onFinished = onCenterOnIslandButtonFinished;

        tmp.inited = true;
    }

    void onCenterOnIslandButtonFinished()
    {
        int island = PlayerPrefs.GetInt("curIsland", 1) - 1;
        StartCoroutine(toLevel(chapterBtn[island]));
    }

    void btnIslandClick(BaseButton btn)
    {
        StartCoroutine(toLevel(btn));
    }

    /// <summary>
    /// Exits while the level select window is open or a zoom tween runs, which stops repeated taps
    /// from starting overlapping walks and zooms.
    /// </summary>
    IEnumerator toLevel(BaseButton btn)
    {
        if (WinLevelSelect.runtime != null || tweenScale.enabled)
            yield break;

        // The island number comes from the last two characters of the button name, so "Island_03"
        // gives 3; a name without two trailing digits makes int.Parse throw.
        yield return StartCoroutine(goAvatar(int.Parse(btn.name.Substring(btn.name.Length - 2, 2))));

        GlobalDataKeeper.selectedIsland = int.Parse(btn.name.Substring(btn.name.Length - 2, 2));

        selectedIslandButton = btn;
        originalClipRange = dragPanel.panel.clipRange;

        // Zoom in from 1x to 1.5x; the finish handler opens level select.
        tweenScale.from = Vector3.one;
        tweenScale.to = Vector3.one * 1.5f;
        tweenScale.Reset();

        tweenScale.enabled = true;

        tweenScale.onUpdate = OnTweenScaleUpdate;
        tweenScale.onFinished = OnTweenScaleFinished;
    }

    /// <summary>
    /// Divides the saved clip width and height by the current scale so the visible area stays the
    /// same on screen: a 960-wide clip at 1.5x becomes 640. The clip center comes from the panel's
    /// current values.
    /// </summary>
    void OnTweenScaleUpdate(TweenScale tween)
    {
        Vector4 curClipRange = originalClipRange;
        curClipRange.z /= tween.scale.x;
        curClipRange.w /= tween.scale.y;
        curClipRange.x = dragPanel.panel.clipRange.x;
        curClipRange.y = dragPanel.panel.clipRange.y;
        dragPanel.panel.clipRange = curClipRange;
        centerOnIslandButton(selectedIslandButton.gameObject, false);
    }

    void OnTweenScaleFinished(UITweener tween)
    {
        MenuController.runtime.OpenWindow(MenuController.Window.winLevelSelect, true);
        // Clearing the finish handler keeps the zoom-out tween from reopening level select.
        tween.onFinished = null;
    }

    /// <summary>
    /// Called when level select closes: reverses the zoom from 1.5x back to 1x, keeping the clip
    /// updates and leaving no finish handler.
    /// </summary>
    public void onLevelSelectClose()
    {
        tweenScale.to = Vector3.one;
        tweenScale.from = Vector3.one * 1.5f;
        tweenScale.Reset();

        tweenScale.enabled = true;

        tweenScale.onUpdate = OnTweenScaleUpdate;
        tweenScale.onFinished = null;
    }

    /// <summary>
    /// Always clears every island's friend avatars first; with isLocate it then places each friend
    /// on the island of their current level, otherwise the islands stay empty.
    /// </summary>
    public void locateFriendsAvatars(bool isLocate)
    {
        if (isLocate)
        {
            foreach (var btn in chapterBtn)
            {
                var island = btn.GetComponent<BtnIsland>();
                island.friendsAvatars.deleteAll();
            }

            if (AvatarsStorage.Instance.friends.Count < 1)
                return;

            foreach (var userInfo in AvatarsStorage.Instance.friends)
            {
                // Five levels per island, with the index clamped to 9: level 53 gives 52/5 = 10,
                // which becomes 9.
                int island = (userInfo.currentLevel - 1) / 5;
                if (island >= 10)
                    island = 9;
                chapterBtn[island].GetComponent<BtnIsland>().friendsAvatars.add(userInfo.avatar);
            }
         }
        else
        {
            foreach (var btn in chapterBtn)
            {
                var island = btn.GetComponent<BtnIsland>();
                island.friendsAvatars.deleteAll();
            }
        }
    }

    /// <summary>
    /// Does nothing while the bank window is open; otherwise the button name chooses the bank page
    /// or the out-of-energy window.
    /// </summary>
    void btnAddClick(BaseButton btn)
    {
        if (WinVCBank.runtime != null)
            return;

        switch (btn.name)
        {
            case "btnAdd_banan":
                WinVCBank.bankType = WinVCBank.BankType.bananas;
                MenuController.runtime.OpenWindow(MenuController.Window.WinVCBank, true);
                break;
            case "btnAdd_energy":
                // The energy shop opens only below 5 energy; at 5 or more the button does nothing.
                if (GlobalDataKeeper.runtime.energy < 5)
                {
                    WinOutOf.outOfType = WinOutOf.OutOfType.energy;
                    MenuController.runtime.OpenWindow(MenuController.Window.WinOutOf, true);
                }
                break;
            case "btnAdd_pearls":
                WinVCBank.bankType = WinVCBank.BankType.gems;
                MenuController.runtime.OpenWindow(MenuController.Window.WinVCBank, true);
                break;
        }
    }

    /// <summary>
    /// Answer callback of the exit confirmation; quits only on a positive answer.
    /// </summary>
    private void handlerQuit(bool res)
    {
        if (res)
            Application.Quit();
    }

    void Update()
    {
        // Back/Escape asks to exit only when this window is on top of the open window stack.
        if (Input.GetKeyDown(KeyCode.Escape) && MenuController.runtime.openedWindows.Peek() == transform)
        {
            DialogManager.Instance.ShowSelectDialog("Are you sure you wont to exit?", handlerQuit);
        }

        lbl_score.text = GlobalDataKeeper.runtime.bananas.ToString();
        lbl_energy.text = GlobalDataKeeper.runtime.energy.ToString();
        lbl_gems.text = GlobalDataKeeper.runtime.gems.ToString();

        bool isNeedRepositionTopPanel = false;

        // Settings, Facebook and offer wall show only while this window is on top, and goals also
        // while level select is; any change sets the flag that triggers one panel refresh.
        bool peek = MenuController.runtime.isPeek(this);
        if (btnSettings.activeSelf != peek)
        {
            btnSettings.SetActive(peek);
            isNeedRepositionTopPanel = true;
        }

        peek = MenuController.runtime.isPeek(this) || MenuController.runtime.isPeek(WinLevelSelect.runtime);
        if (btnGoals.activeSelf != peek)
        {
            btnGoals.SetActive(peek);
            isNeedRepositionTopPanel = true;
        }

        peek = MenuController.runtime.isPeek(this) && isShowFBButton;
        if (btnFaceBook.activeSelf != peek)
        {
            btnFaceBook.SetActive(peek);
            isNeedRepositionTopPanel = true;
        }

        peek = MenuController.runtime.isPeek(this);
        if (btnOfferWall != null && btnOfferWall.activeSelf != peek)
        {
            btnOfferWall.SetActive(peek);
            isNeedRepositionTopPanel = true;
        }


        // The countdown shows while energy is below 5 and the last gain time has been set; at 5 or
        // more the timer is hidden, and otherwise it is left unchanged.
        if (GlobalDataKeeper.runtime.energy < 5 && GlobalDataKeeper.runtime.lastEnergyGainInit)
        {
            if (lbl_energyTimer.transform.parent.gameObject.activeSelf == false)
                lbl_energyTimer.transform.parent.gameObject.SetActive(true);

            var difference = GlobalDataKeeper.runtime.time_energyRecharge - (System.DateTime.Now - GlobalDataKeeper.runtime.time_lastEnergyGain);
            int minutes = difference.Minutes;
            int seconds  = difference.Seconds;
            int hours  = difference.Hours;
            // A remainder of exactly whole hours reads 60 minutes, so one hour left shows "60:00"
            // instead of "00:00".
            if (minutes == 0 && seconds == 0 && hours != 0)
                minutes = 60;
            // Notification delay adds 3600 seconds for each missing unit beyond the one counting
            // down: energy 2 with 10:30 left gives 630 + 2*3600 = 7830.
            LocalNotificationHandler.setSecondLastEnergyGain(minutes * 60 + seconds + (5 - GlobalDataKeeper.runtime.energy - 1) * 60 * 60);

            lbl_energyTimer.text = minutes.ToString("D2") + ":" + seconds.ToString("D2") + " left";
        }
        else if (GlobalDataKeeper.runtime.energy >= 5)
        {
            if (lbl_energyTimer.transform.parent.gameObject.activeSelf == true)
                lbl_energyTimer.transform.parent.gameObject.SetActive(false);
        }

        if (btnFaceBook.activeSelf)
        {
            // The Facebook button goes away for good once the bonus key reads 0 or the player is
            // signed in; the default of 40 keeps it while the key is unset.
            int firstGemsFacebookBonus = PlayerPrefs.GetInt("firstGemsFacebookBonus", 40);
            if (firstGemsFacebookBonus == 0 || GlobalDataKeeper.runtime.isSignedIn) {
                disableFacebookButton();
            }
        }

        if (isNeedRepositionTopPanel)
        {
            btnsPanel.Refresh();
        }
    }

    void OnDestroy()
    {
        // The top panel was reparented in Start, so it is not destroyed along with this window.
        if (topPanel)
            Destroy(topPanel);
        runtime = null;
    }

    void btnGoalsClick(BaseButton btn)
    {
        Debug.Log("btnGoalsClick");
        if (WinGoals.runtime == null)
        {
            WinGoals.mode = WinGoals.VisualMode.GoalsList;
            MenuController.runtime.OpenWindow(MenuController.Window.WinGoals, true);
        }
    }

    void btnSettingsClick(BaseButton btn)
    {
        MenuController.runtime.OpenWindow(MenuController.Window.winSettings, true);
    }
    void btnOfferWallClick(BaseButton btn)
    {
        TapjoyHandler.Instance.showOfferWall();
    }
    void btnFacebookClick(BaseButton btn)
    {
        if (GlobalDataKeeper.runtime.isSignedIn)
        {
            FacebookHandler.Instance.tryLogout();
        }
        else
        {
            FacebookHandler.Instance.tryLogin();
        }
    }

    void OnGUI()
    {
        showDebugButtons();
    }

    bool showGUI = false;

    /// <summary>
    /// Calls are compiled only when DEVELOPMENT is defined, so other builds never draw these
    /// buttons.
    /// </summary>
    [System.Diagnostics.Conditional("DEVELOPMENT")]
    void showDebugButtons()
    {
        if (GUILayout.Button("toggle dbg gui", GUILayout.Height(Screen.height * 0.9f / 20)))
            showGUI = !showGUI;

        if (!showGUI)
            return;

        int divisionsNum = 40;
        // Font size is 1/40 of 90% of the screen height, and each button is twice that tall.
        int buttonHeight = (int)(Screen.height * 0.9f / divisionsNum);
        int ratioForButton = buttonHeight * 2;

        int oldSize = GUI.skin.button.fontSize;
        FontStyle oldStyle = GUI.skin.button.fontStyle;

        GUI.skin.button.fontSize = buttonHeight;
        GUI.skin.button.fontStyle = FontStyle.Bold;

        if (GUILayout.Button("Open all levels", GUILayout.Height(ratioForButton)))
        {
            PlayerPrefs.SetInt("RateItShower", 0);
            // Jumps progress to the last level in the list, then reloads the current scene so
            // Start rebuilds the map.
            GlobalDataKeeper.runtime.levelToPlay = GlobalDataKeeper.runtime.levels[GlobalDataKeeper.runtime.levels.Count - 1];
            GlobalDataKeeper.runtime.Save();
            GlobalDataKeeper.runtime.loadLevel(Application.loadedLevelName, true, false);
        }

        if (GUILayout.Button("Clear saves", GUILayout.Height(ratioForButton)))
        {
            PlayerPrefs.DeleteAll();
            PlayerPrefs.Save();
            GlobalDataKeeper.runtime.levels.ForEach(a => a.gainedStars = 0);
            // Keeps only the first level, with its stars cleared, as the level to play and last
            // played level before the saved data is wiped and reloaded.
            GlobalDataKeeper.runtime.levels.RemoveRange(1, GlobalDataKeeper.runtime.levels.Count - 1);
            GlobalDataKeeper.runtime.levelToPlay = GlobalDataKeeper.runtime.levels[0];
            GlobalDataKeeper.runtime.lastPlayedLevel = GlobalDataKeeper.runtime.levels[0];
            GlobalDataKeeper.runtime.availableKeys = 0;
            GlobalDataKeeper.runtime.curNonCompletedGoals.Clear();
            GlobalDataKeeper.runtime.Save();
            GlobalDataKeeper.runtime.gems = 0;
            GlobalDataKeeper.runtime.bananas = 0;
            PlayerPrefs.DeleteAll();
            PlayerPrefs.Save();
            GlobalDataKeeper.runtime.Load();

            GlobalDataKeeper.runtime.loadLevel(Application.loadedLevelName, true, false);
        }

        if (GUILayout.Button("add bananas", GUILayout.Height(ratioForButton)))
        {
            GlobalDataKeeper.runtime.bananas += 10000;
        }
        
        if (GUILayout.Button("add pearls", GUILayout.Height(ratioForButton)))
        {
            GlobalDataKeeper.runtime.gems += 100;
        }
    }

    /// <summary>
    /// Hides the Facebook button on each enable under the same rule Update checks every frame.
    /// </summary>
    void OnEnable()
    {
        int firstGemsFacebookBonus = PlayerPrefs.GetInt("firstGemsFacebookBonus", 40);
        if (firstGemsFacebookBonus == 0 || GlobalDataKeeper.runtime.isSignedIn)
        {
            disableFacebookButton();
        }
    }

    /// <summary>
    /// Also clears isShowFBButton, so Update never shows the button again on this instance.
    /// </summary>
    public void disableFacebookButton()
    {
        isShowFBButton = false;
        btnFaceBook.SetActive(false);
    }

    bool isShowFBButton = true;

    /// <summary>
    /// Set by a tap on the walking head and reset when goAvatar ends.
    /// </summary>
    bool clicked = false;
    public void clickingTouchDispatch()
    {
        clicked = true;
    }

    /// <summary>
    /// Refreshes the marker on the saved island when the player's avatar arrives, but only when no
    /// walk is running; goAvatar places the marker itself when it finishes.
    /// </summary>
    public static void OnComplitedAvatarDownload()
    {
        if (runtime != null)
        {
            if ((runtime.LemurHead != null && !runtime.LemurHead.activeSelf) || runtime.LemurHead == null)
            {
                runtime.handlePlayerAvatarOnIslandButton(PlayerPrefs.GetInt("curIsland", 1));
            }
        }
    }

    public static void OnComplitedFriendsDownload()
    {
        if (runtime != null)
        {
            runtime.locateFriendsAvatars(true);
        }
    }

    /// <summary>
    /// Reverts the saved island's marker to the default sprite when signed out or without an
    /// avatar, and removes all friend avatars.
    /// </summary>
    public static void disableFacebookAvatars()
    {
        if (runtime != null)
        {
            runtime.handlePlayerAvatarOnIslandButton(PlayerPrefs.GetInt("curIsland", 1));
            runtime.locateFriendsAvatars(false);
        }
    }
}
