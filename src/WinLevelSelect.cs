/*
 * Sets up the level-select window for the current island. Each button index maps to the global
 * level (island - 1) * 5 + index + 1. Start names, labels and checks each button, and makes the
 * level to play pulse, with particles the first time a new level opens. It then may click a level
 * automatically, restore the last played level after a restart, or open the chest reward.
 * btnLvlClick reads the level number back from the button name. Friends' avatars move between
 * WinMap and these buttons through locateFriendsAvatars.
 */
using UnityEngine;
using System;
using com.daltarix.madagascar.charboost;

public class WinLevelSelect : BaseWindow
{
    #region variables
    public static WinLevelSelect runtime;

    #region Levels buttons
    [SerializeField]
    btnLevel[] btnLevels;
    public btnLevel[] LevelsButtons { get { return btnLevels; } }
    #endregion Levels buttons

    #region Particles
    public GameObject prefab_newLevelParticles;
    public GameObject newLevelParticles;
    #endregion Particles

    public GameObject btn_Zoom;
    #endregion

    #region unity functions
    void Awake()
    {
        runtime = this;
    }

    protected override void Start()
    {
        for (int i = 0; i < btnLevels.Length; i++)
        {
            // For example, island 3 with i = 0 gives level 11, and "D2" pads single digits, so
            // level 3 becomes "03".
            int number = i + 1 + (GlobalDataKeeper.selectedIsland - 1) * 5;
            string txt = number.ToString("D2");
            btnLevels[i].gameObject.name = "btnLvl_" + txt;           
            btnLevels[i].SetLable(txt);
            btnLevels[i].CheckLevelStatus();

            // Only the button for levelToPlay gets a tween that pulses from grey to white every
            // second in ping-pong.
            if (number == GlobalDataKeeper.runtime.levelToPlay.num)
            {
                TweenColor tweenCol = btnLevels[i].gameObject.AddComponent<TweenColor>();
                tweenCol.from = new Color(150 / 255f, 150 / 255f, 150 / 255f, 1f);
                tweenCol.to = Color.white;
                tweenCol.duration = 1f;
                tweenCol.style = UITweener.Style.PingPong;



                // The flag is cleared here, so the particles play only on the first visit after a
                // level opens.
                if (GlobalDataKeeper.newLevelOpened)
                {
                    GlobalDataKeeper.newLevelOpened = false;
                    newLevelParticles = Instantiate(prefab_newLevelParticles) as GameObject;
                    newLevelParticles.transform.position = btnLevels[i].transform.position;
                    newLevelParticles.SetActive(true);
                }
                else
                {
                    // Other openings leave newLevelParticles null.
                    newLevelParticles = null;
                }
            }
        }
        base.Start();
        // The three branches are exclusive, so level 5 takes precedence over a restart and over
        // the five-key reward.
        if (GlobalDataKeeper.runtime.levelToPlay.num == 5)
        {
            btnLvlClick(btnLevels[4].btn);
        }
        else if (GlobalDataKeeper.fromRestart)
        {
            // The last level is turned into a button slot; for example, level 13 gives (13 - 1) %
            // 5 = 2, the third button.
            btnLvlClick(btnLevels[(GlobalDataKeeper.runtime.lastPlayedLevel.num - 1) % 5].btn);
            WinMap.runtime.touchBlock.SetActive(false);
            // fromRestart is reset so that later openings don't restore the level again.
            GlobalDataKeeper.fromRestart = false;
        }
        //Open boxWindow
        else if (GlobalDataKeeper.runtime.availableKeys == 5)
        {
            WinGoals.mode = WinGoals.VisualMode.Reward;
            MenuController.runtime.OpenWindow(MenuController.Window.WinGoals, true);
        }

        // tryShow receives the number of the level just before levelToPlay.
        WinRateIt.tryShow(GlobalDataKeeper.runtime.levelToPlay.num - 1);


        btn_Zoom.GetComponent<UIAnchor>().widgetContainer = WinMap.runtime.rightBorder;

        if (WinMap.runtime != null)
        {
            // The map gives up its avatars before this window places them on its own buttons.
            WinMap.runtime.locateFriendsAvatars(false);
        }
        
        locateFriendsAvatars(true);
        WinMap.runtime.touchBlock.SetActive(false);
    }




    void btnLvlClick(BaseButton btn)
    {
        CBHandler.Instance.incPointsForShowing();
        CBHandler.Instance.tryShow();
        // Removing the 7-character "btnLvl_" prefix set in Start leaves the number; "btnLvl_12"
        // gives 12, which selects levels[11].
        int number = Int32.Parse(btn.name.Remove(0, 7));
        GlobalDataKeeper.runtime.selectedLevel = GlobalDataKeeper.runtime.levels[number - 1];
        MenuController.runtime.OpenWindow(MenuController.Window.winShop, true);
    }

    void btnGoalsClick(BaseButton btn)
    {
        Debug.Log("btnGoalsClick");
        // The check stops a second goals list from opening over one that is already open.
        if (WinGoals.runtime == null)
        {
            WinGoals.mode = WinGoals.VisualMode.GoalsList;
            MenuController.runtime.OpenWindow(MenuController.Window.WinGoals, true);
        }
    }

    void btnSettingsClick(BaseButton btn)
    {
        MenuController.runtime.OpenWindow(MenuController.Window.winSettings);
    }

    void btnZoomClick(BaseButton btn)
    {
        int cnt = (GlobalDataKeeper.runtime.levels.Count - 1) / 5;

        for (int i = 0; i < cnt; i++)
        {
            if (i == GlobalDataKeeper.selectedIsland - 1 &&
                GlobalDataKeeper.selectedIsland - 1 != (GlobalDataKeeper.runtime.lastPlayedLevel.num - 1) / 5)
            {
                continue;
            }
        }

        // The window is destroyed and popped from the stack before WinMap.onLevelSelectClose runs.
        GlobalDataKeeper.fromLevel = false;
        Destroy(this.gameObject);
        MenuController.runtime.openedWindows.Pop();
        Debug.Log( "btnZoomClick");
        WinMap.runtime.onLevelSelectClose();

    }

    public void locateFriendsAvatars(bool isLocate)
    {
        if (isLocate)
        {
            if (AvatarsStorage.Instance.friends.Count == 0)
            {
                return;
            }
            foreach (var friend in AvatarsStorage.Instance.friends)
            {
                // The island index is capped at 9. For example, level 57 gives 11 and is capped to
                // 9, so the avatar lands on slot (57 - 1) % 5 = 1 of the last island.
                int islandIndex = (friend.currentLevel - 1) / 5;
                if (islandIndex >= 10)
                    islandIndex = 10 - 1;
                // Only friends whose level falls on the island now shown get an avatar on a
                // button.
                if (GlobalDataKeeper.selectedIsland - 1 == islandIndex)
                {
                    btnLevels[(friend.currentLevel - 1) % 5].friendsAvatars.add(friend.avatar);
                }
            }
        }
    }


    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape) && MenuController.runtime.openedWindows.Peek() == transform)
            btnZoomClick(null);
    }
    #endregion
    #region events handling
    void OnDestroy()
    {
        locateFriendsAvatars(false);
        if (WinMap.runtime != null)
        {
            // The avatars go back to the map when this window closes, but only if the map still
            // exists.
            WinMap.runtime.locateFriendsAvatars(true);
        }
        runtime = null;
    }
    #endregion
}
