/*
 * Builds one of three popups chosen by the static mode field: a list of unfinished goals, a
 * goal-completed card or a chest reward. All the work is done in Awake, so callers must set mode
 * before they open the window. Awake hides all three sections and fills the chosen one. It shows
 * earned keys through handleAvailableKeys and picks which close button is visible. The reward mode
 * also changes the shared GlobalDataKeeper totals. Closing the popup pops it from the menu
 * controller's stack and destroys it, and in the game scene it then opens the win window.
 */
using UnityEngine;
using System.Collections.Generic;
using com.daltarix.madagascar.flurry;

public class WinGoals : BaseWindow
{
    #region variables
    public static WinGoals runtime;

    /// <summary>
    /// mode is static, so its value carries over to the next time this window is opened unless a
    /// caller sets it again.
    /// </summary>
    public static VisualMode mode;


    public GameObject prefab_GoalsList_GoalItem;
    public GameObject goalsList_GO;
    public UIGrid goalsList_Grid;
    public List<UISprite> goalsList_availableKeysSprites;

    public GameObject goalCompleted_GO;
    public List<UISprite> goalCompleted_availableKeysSprites;
    public UISprite goalCompleted_sprite_chest;

    public GameObject reward_GO;
    public UILabel reward_lbl_bananaCount;
    public UILabel reward_lbl_pearlCount;

    public GameObject btn_close_cross;
    public GameObject btn_close_ok;
    #endregion

    #region unity functions

    private void Awake()
    {
        runtime = this;
        goalsList_GO.SetActive(false);
        goalCompleted_GO.SetActive(false);
        reward_GO.SetActive(false);
        if (mode == VisualMode.GoalsList)
        {
            goalsList_GO.SetActive(true);
            foreach (var goal in GlobalDataKeeper.runtime.curNonCompletedGoals)
            {
                GameObject go = NGUITools.AddChild(goalsList_Grid.gameObject, prefab_GoalsList_GoalItem);
                // childCount already includes the item just added, so the first goal is named "1_"
                // followed by the prefab name.
                go.name = goalsList_Grid.transform.childCount.ToString() + "_" + go.name;
                go.transform.GetComponent<GoalsItem>().init(goal.text, goal.isCompleted);
            }
            // Reposition is called only after every item has been added, so the grid is laid out
            // once with the full list.
            goalsList_Grid.Reposition();
            handleAvailableKeys(goalsList_availableKeysSprites);
            btn_close_cross.SetActive(true);
            btn_close_ok.SetActive(false);
        }
        else if (mode == VisualMode.GoalCompleted)
        {
            SoundController.SoundPlay("goal_completed", false);
            goalCompleted_GO.SetActive(true);
            handleAvailableKeys(goalCompleted_availableKeysSprites);
            // The chest is shown open only at exactly five keys; any other count shows it locked.
            if (GlobalDataKeeper.runtime.availableKeys == 5)
            {
                goalCompleted_sprite_chest.spriteName = "treasure-open-1";
            }
            else
            {
                goalCompleted_sprite_chest.spriteName = "treasure-locked-1";
            }
            goalCompleted_sprite_chest.MakePixelPerfect();
            goalCompleted_GO.GetComponentInChildren<UILabel>().text = GlobalDataKeeper.runtime.selectedLevel.staticInfo.goal.text;
            // Flurry
            FlurryHandler.Instance.GetGoalCompleted(GlobalDataKeeper.runtime.selectedLevel.num);
            btn_close_cross.SetActive(false);
            btn_close_ok.SetActive(true);
        }
        else if (mode == VisualMode.Reward)
        {
            // Flurry
            FlurryHandler.Instance.GetChestCompleted();
            reward_GO.SetActive(true);
            reward_lbl_bananaCount.text = "1000";
            reward_lbl_pearlCount.text = "10";

            // The reward is applied when the window wakes, not when it closes. The five keys it
            // spends match the count at which WinLevelSelect opens this mode.
            GlobalDataKeeper.runtime.bananas += 1000;
            GlobalDataKeeper.runtime.gems += 10;
            GlobalDataKeeper.runtime.energy += 5;
            GlobalDataKeeper.runtime.availableKeys -= 5;

            btn_close_cross.SetActive(true);
            btn_close_ok.SetActive(false);
        }
    }

    void handleAvailableKeys(List<UISprite> keysSpritesList)
    {
        // The first availableKeys sprites get the key sprite; for example, 3 keys and 5 sprites
        // mark indices 0 to 2. The rest keep whatever sprite the prefab set.
        for (int i = 0; i < keysSpritesList.Count; i++)
        {
            if ((i + 1) <= GlobalDataKeeper.runtime.availableKeys)
            {
                keysSpritesList[i].spriteName = "key";
            }
        }
    }

    protected override void Start()
    {
        base.Start();
    }


    void btnCloseClick(BaseButton btn)
    {
        // The pop comes first, which assumes this window is the top of the stack, so the window
        // below becomes current again.
        MenuController.runtime.openedWindows.Pop();
        Destroy(gameObject);
        // The win window opens only when this popup was raised inside the game scene, as in the
        // goal-completed case.
        if (Application.loadedLevelName == "game")
        {
            MenuController.runtime.OpenWindow(MenuController.Window.winWin, false);
        }
    }

    void Update()
    {
        // Escape closes the popup only when it is the topmost window.
        if (Input.GetKeyDown(KeyCode.Escape) && MenuController.runtime.openedWindows.Peek() == transform)
            btnCloseClick(null);
    }
    #endregion
    #region events handling
    void OnDestroy()
    {
        runtime = null;
    }
    #endregion

    public enum VisualMode
    {
        GoalsList,
        GoalCompleted,
        Reward
    }
}
