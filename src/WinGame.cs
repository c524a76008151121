/*
 * Drives the in-game HUD window. On wake it registers itself as the static runtime instance,
 * zeroes both score labels, hides the goal banner and starts a level timer on FlurryHandler. Start
 * then moves and rescales the top panel, boost wheel and boost popup, and fills in the high score
 * and level labels from the selected level. Each frame, Update shows the level goal banner once
 * sprite_Go is null and destroys the banner when its tween stops. Escape and application pause
 * both go through btnPauseClick, which guards the opening of the pause window.
 */
using UnityEngine;
using System.Linq;
using com.daltarix.madagascar.flurry;

public class WinGame : BaseWindow
{
    #region variables
    public static WinGame runtime;

    public UILabel lbl_score;
    public UILabel lbl_highScore;
    public UILabel lbl_lvl;


    public GameObject sprite_Ready;
    public GameObject sprite_Go;

    public GameObject topPanel;
    public GameObject boostWheel;

    public IngameBoostPopup boostPopup;

    public GameObject goalInfo_GO;
    #endregion

    #region unity functions

    private void Awake()
    {
        runtime = this;      
        lbl_score.text = "0";
        lbl_highScore.text = "0";
        goalInfo_GO.SetActive(false);
        FlurryHandler.Instance.RunTimerForTimeSpandOnLvl();
    }

    protected override void Start()
    {
        base.Start();
        handlePanel(topPanel);
        handlePanel(boostWheel);
        handlePanel(boostPopup.gameObject);
        lbl_highScore.text = GlobalDataKeeper.runtime.selectedLevel.playerHighScore.ToString();
        lbl_lvl.text = "Level " + GlobalDataKeeper.runtime.selectedLevel.num;
        if (GlobalDataKeeper.runtime.selectedLevel.num == 11 && !PlayerPrefs.HasKey("End_tutorial_"))
        {
            PlayerPrefs.SetString("End_tutorial_", "End_tutorial_");
        }
        FlurryHandler.Instance.SetNumAttempt();
        FlurryHandler.Instance.RunTimerForTimeBetweenLvl();
    }

    void handlePanel(GameObject panel)
    {
        // Moving the panel to this window's parent means it no longer inherits this window's own
        // transform.
        panel.transform.parent = transform.parent;

        // The smaller of the two original root scale factors is applied to every axis, so the
        // panel keeps its aspect ratio; for example, 0.8 and 1.2 give 0.8 on x, y and z.
        var scale = Vector3.one * Mathf.Min(UIRootScale.originalScaleX, UIRootScale.originalScaleY);
        // Only a panel tree with no clipping panel anywhere gets z reset to 1; a clipped tree
        // keeps the uniform z.
        if(!panel.GetComponentsInChildren<UIPanel>().Any(a=>a.clipping != UIDrawCall.Clipping.None))
        {
            scale.z = 1.0f; //on 2d panels we need perfect x/y aspect but must-have z aspect = 1
        }
        panel.transform.localScale = scale;
    }


    void btnPauseClick(BaseButton btn)
    {
        // Pausing is ignored until the tutorial has been shown and no Tutorial exists under the
        // menu controller.
        if (GameController.runtime.tutorialShowed && MenuController.runtime.GetComponentInChildren<Tutorial>() == null)
            MenuController.runtime.OpenWindow(MenuController.Window.winPause, true);
    }

    void Update()
    {
        // goalInfo_GO is set to null once the banner finishes, so this block stops running for the
        // rest of the level.
        if (sprite_Go == null && goalInfo_GO != null)
        {
            if (!goalInfo_GO.activeSelf)
            {
                // The banner is shown only for a real, still unfinished goal, and only while no
                // tutorial is running.
                if (GlobalDataKeeper.runtime.selectedLevel.staticInfo.goal.type != GoalInfo.Type.None 
                    && !GlobalDataKeeper.runtime.selectedLevel.staticInfo.goal.isCompleted && Tutorial.runtime == null)
                {
                    goalInfo_GO.SetActive(true);
                    UILabel label = goalInfo_GO.GetComponentInChildren<UILabel>();
                    label.text = GlobalDataKeeper.runtime.selectedLevel.staticInfo.goal.text;
                }
                
            }
            else
            {
                // A disabled child TweenPosition is taken to mean the banner's animation has
                // ended.
                if (!goalInfo_GO.GetComponentInChildren<TweenPosition>().enabled)
                {
                    Destroy(goalInfo_GO);
                    goalInfo_GO = null;
                }
                else
                {
                    // A tutorial appearing while the banner is still animating hides the banner,
                    // and the next frame can show it again.
                    if (Tutorial.runtime != null)
                    {
                        goalInfo_GO.SetActive(false);
                    }
                }
            }
        }

        // Escape only acts when this window is on top of the menu controller's window stack.
        if (Input.GetKeyDown(KeyCode.Escape) && MenuController.runtime.openedWindows.Peek() == transform)
            btnPauseClick(null);


    }


    
	#endregion  
    #region events handling
    void OnApplicationPause(bool pauseStatus)
    {
        // Backgrounding the application opens the pause window unless the game is already paused.
        if (pauseStatus && !GameController.runtime.isPaused) btnPauseClick(null);
      
    }

    void OnDestroy()
    {
        runtime = null;
    }
    #endregion
}
