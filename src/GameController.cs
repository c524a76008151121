/*
 * Runs one level of a bubble shooter. Awake reads the selected level from GlobalDataKeeper, sets
 * the shot budget and trace length from bought boosts, and resets the static per-level flags. Each
 * Update frame then runs the ready/go delay, aiming and the throw, scores the pop streak once a
 * shot settles, and detects the end of the level. ballsSpriteNameQueue holds the upcoming bubbles:
 * index 0 is loaded in curMovingBubble, index 1 is Bird's preview, and boostQueue follows the
 * order of its "boost_" entries. saveCurState pushes a snapshot before every shot, and the undo
 * boost in addBoost pops it back through restoreState.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using com.daltarix.madagascar.flurry;
using UnityEngine;
using Object = UnityEngine.Object;

public class GameController : MonoBehaviour
{
    /// <summary>
    /// Set in Awake and cleared in OnDestroy, so it refers to the controller of the level currently
    /// running.
    /// </summary>
    public static GameController runtime;

    /// <summary>
    /// The inspector value is overwritten in Awake. Each bubble handed to the player takes one off,
    /// so -1 means the last shot has been used up.
    /// </summary>
    public int availableBubbles = 30;

    public CellGrid grid;
    /// <summary>
    /// Stays true until grid.checksCompleted first reports done. Until then Update withholds the
    /// bubble, Lemur and Bird.
    /// </summary>
    public bool initialGridMoveInProgress = true;

    public GameObject prefab_MovingBubble;
    public GameObject prefab_popupScore;

    public GameObject waypointsObject;
    public UIAtlas waypointsAtlas;

    public GameObject ojUIObjects;

    /// <summary>
    /// The first entry whose name is "waypoint_" plus the current bubble sprite is used for trace
    /// dots. Otherwise drawTrace falls back to the last entry.
    /// </summary>
    [HideInInspector]
    public List<string> waypointsSpriteNames;

    public MovingBubble curMovingBubble;

    /// <summary>
    /// While true, Update clears oneShotAfterPause and returns early, so no input is handled.
    /// </summary>
    public bool isPaused;
    /// <summary>
    /// False after a pause, and on the first frame. The first unpaused frame only sets it and
    /// returns, so input from that frame is never read as aiming or a shot.
    /// </summary>
    bool oneShotAfterPause;

    /// <summary>
    /// Ensures the extra-bubbles window is offered only once per run of low shots. It is cleared
    /// again whenever more than one bubble remains.
    /// </summary>
    bool offeredBubblesAfterLose;

    /// <summary>
    /// When true, the level is won by freeing every prison bubble rather than clearing all normal
    /// bubbles.
    /// </summary>
    public bool gridContainsPrisonBubbles;

    public Material material_boostBall;

    /// <summary>
    /// Sprite names for boost bubbles, indexed by the integer value of BoostInfo.Type.
    /// </summary>
    public List<string> boostsMaterials;

    public List<GameObject> boostsParticles;

    public List<GameObject> boostsBurstParticles;

    public Transform trash;

    static int _score;

    /// <summary>
    /// Seconds that must pass after the level starts before "Go" replaces "Ready" and shooting is
    /// allowed.
    /// </summary>
    public float minTimeBetweenReadyAndGo = 2f;

    private float timeBetweenReadyAndGo;

    private bool sprite_Go_showed;

    /// <summary>
    /// Static, so it is reset to 0 in Start. The setter also refreshes the WinGame label and raises
    /// gainedStars.
    /// </summary>
    public static int score
    {
        get
        {
            return _score;
        }
        set
        {
            _score = value;
            if (WinGame.runtime != null)
                WinGame.runtime.lbl_score.text = _score.ToString();

            // Scans the level's star thresholds, starting at an index equal to the stars already
            // gained. For example, with thresholds 1000, 3000 and 5000 (one to three stars) and a
            // score of 3500, gainedStars goes 0 to 1 to 2, and the third threshold is not met. The
            // setter only assigns upward matches, so lowering the score leaves gainedStars
            // unchanged.
            for (int i = gainedStars; i < GlobalDataKeeper.runtime.selectedLevel.staticInfo.stars.Count; i++)
            {
                var star = GlobalDataKeeper.runtime.selectedLevel.staticInfo.stars[i];
                if (star.nedeedPoints <= _score)
                {
                    gainedStars = star.starsNum;
                }
            }
        }
    }

    /// <summary>
    /// Decided only when the level ends. Update and the Baby reactions read it to choose the win or
    /// lose path.
    /// </summary>
    public static bool isLoose;

    public static int gainedStars;

    private bool initialUpdatePassed;

    public List<GameObject> wayPoints;
    /// <summary>
    /// The maximum number of aiming dots: 10 normally, 30 with the long-line boost. Both drawTrace
    /// overloads stop placing dots at this count.
    /// </summary>
    private int maxWayPointscount;
    /// <summary>
    /// Holds bought boost bubbles in the order their "boost_" entries sit in ballsSpriteNameQueue.
    /// throwBubble takes the front entry when a boost sprite is fired.
    /// </summary>
    public List<BoostInfo> boostQueue;
    /// <summary>
    /// The boost carried by the bubble now in flight, or null for an ordinary bubble.
    /// </summary>
    public BoostInfo curBoost;

    //for breaking
    public int bubbleCountBeforeLaunch;
    /// <summary>
    /// Counts consecutive settled shots that reduced the normal bubble count. It resets to 0 after
    /// a shot that pops nothing and drives the pop bonus table in Update.
    /// </summary>
    public int puppingSequence;

    /// <summary>
    /// Kept at three entries by updateBallsMaterialsQueue. throwBubble removes the front entry, and
    /// addBoost and switchBubble reorder the entries.
    /// </summary>
    public List<string> ballsSpriteNameQueue;

    /// <summary>
    /// Once set, Update takes only the end-of-level branch and canShot refuses every shot.
    /// </summary>
    public bool droppingBubbles;

    public bool tutorialShowed = false;

    /// <summary>
    /// prevMatName, lastMatName and newMatRepsCount carry the colour-repeat count across calls of
    /// updateBallsMaterialsQueue. That count lets a colour be excluded after it repeats.
    /// </summary>
    public string prevMatName;
    public string lastMatName;
    public int newMatRepsCount;

    private int _gainedDropBonus;

    /// <summary>
    /// Backing field for the label shared by all drop bonuses of one shot. It is detached and set
    /// to null when the next bubble is fetched.
    /// </summary>
    private GameObject _dropBonusLabel;

    /// <summary>
    /// Assigning the bonus rewrites the label text. Through the getter, the first assignment for a
    /// shot also creates the label.
    /// </summary>
    public int gainedDropBonus
    {
        get
        {
            return _gainedDropBonus;
        }
        set
        {
            _gainedDropBonus = value;
            if (dropBonusLabel != null)
            {
                dropBonusLabel.GetComponent<UILabel>().text = "Drop bonus\n" + _gainedDropBonus.ToString();
            }
        }
    }

    /// <summary>
    /// Creates the drop-bonus label lazily from the score popup prefab, centred in the UI panel.
    /// Its ScorePopupLabel is disabled so the label stays put while bonuses accumulate. Update
    /// re-enables it once the shot settles. Returns null when there is no prefab.
    /// </summary>
    public GameObject dropBonusLabel
    {
        get
        {
            if (_dropBonusLabel == null && prefab_popupScore != null)
            {
                _dropBonusLabel = Instantiate(prefab_popupScore) as GameObject;
                _dropBonusLabel.transform.parent = runtime.ojUIObjects.transform;
                _dropBonusLabel.GetComponent<UILabel>().isRoundPosition = false;
                _dropBonusLabel.GetComponent<UILabel>().pivot = UIWidget.Pivot.Center;
                _dropBonusLabel.transform.position = new Vector3(0, 0, -5);
                _dropBonusLabel.transform.localScale *= 1.1f;
                _dropBonusLabel.GetComponent<ScorePopupLabel>().enabled = false;
            }  
            
            return _dropBonusLabel;
        }
    }

    /// <summary>
    /// The level being played, taken from GlobalDataKeeper in Awake. It is the source of the bubble
    /// count, goal, boosts and level number.
    /// </summary>
    LevelInfo curLvl;

    /// <summary>
    /// Goal flags and counters are static so other components can set them during play. Awake
    /// resets them at the start of each level.
    /// </summary>
    public static bool swapBubblesUsed;
    public static bool notBounceShotUsed;
    public static bool goalBubbleWasPopped;
    public static bool goalBubbleWasDropped;
    public static bool goalBubbleWasNotDestroyed;

    public static int maxPuppingSequence;

    /// <summary>
    /// Set when a goal is first completed on a win. The final frame then opens the goals window
    /// instead of the win window.
    /// </summary>
    public static bool mustOpenGoalWindow;

    /// <summary>
    /// Runs before Start. It registers the singleton and resets every static flag, because statics
    /// keep their values from the previous level.
    /// </summary>
    void Awake()
    {
        runtime = this;
        curLvl = GlobalDataKeeper.runtime.selectedLevel;
        GlobalDataKeeper.runtime.lastPlayedLevel = curLvl;

        gainedStars = 0;

        // With the long-line boost bought, the aiming trace may use 30 dots instead of 10.
        if (curLvl.buyedBoosts.Any(a => a.type == BoostInfo.Type.B_LONG_LINE))
        {
            maxWayPointscount = 30;
        }
        else
        {
            maxWayPointscount = 10;
        }

        availableBubbles = curLvl.staticInfo.bubblesCount;

        // The rainbow boost adds 8 shots to the level's bubble count.
        if (curLvl.buyedBoosts.Any(a => a.type == BoostInfo.Type.B_RAINBOW_BUBBLE))
        {
            availableBubbles += 8;
        }

        bubbleCountBeforeLaunch = 0;
        puppingSequence = 0;

        isLoose = false;

        ballsSpriteNameQueue = new List<string>();
        curBoost = null;

        initialGridMoveInProgress = true;

        timeBetweenReadyAndGo = 0f;
        sprite_Go_showed = false;
        initialUpdatePassed = false;

        swapBubblesUsed = false;
        notBounceShotUsed = false;
        goalBubbleWasPopped = false;
        goalBubbleWasDropped = false;
        goalBubbleWasNotDestroyed = false;

        mustOpenGoalWindow = false;

        maxPuppingSequence = 0;

        // Creates an empty scene object named "BubblesTrash" and keeps its transform in trash.
        trash = new GameObject().transform;
        trash.name = "BubblesTrash";
    }

    /// <summary>
    /// Score values for pop streaks. Of these, only puppingSeq_5 and the three coefficients appear
    /// in the bonus table in Update.
    /// </summary>
    public static int puppingSeq_2 = 100;
    public static int puppingSeq_3 = 150;
    public static int puppingSeq_4 = 200;
    public static int puppingSeq_5 = 300;

    public static int puppingSeq_coeff1 = 100;
    public static int puppingSeq_coeff2 = 1000;
    public static int puppingSeq_coeff3 = 2000;

    /// <summary>
    /// Fills the bubble queue before the first Update reads indices 0 and 1. It then builds the
    /// first moving bubble hidden, and Update reveals it when the grid is ready.
    /// </summary>
    void Start()
    {
        SoundController.SoundPlay("ready", false);
        SoundController.MusicStop();
        playMusic();

        boostQueue = new List<BoostInfo>();

        // Goes through the setter, so the score label and star count are reset as well.
        score = 0;
        isPaused = false;

        updateBallsMaterialsQueue();

        curMovingBubble = (Instantiate(prefab_MovingBubble) as GameObject).GetComponent<MovingBubble>();
        curMovingBubble.gameObject.layer = LayerMask.NameToLayer("Default");
        curMovingBubble.transform.parent = ojUIObjects.transform;
        curMovingBubble.GetComponent<UISprite>().enabled = false;
        curMovingBubble.GetComponent<UISprite>().restrictWithinCamera(Camera.current);

        // The bubble made above is the first shot, so it is taken from the budget here.
        availableBubbles--;
    }

    /// <summary>
    /// Chooses a music track by level number in blocks of ten. Levels 1–10 play "forest" and levels
    /// 41–50 play "mystical". Other numbers start no track.
    /// </summary>
    private void playMusic()
    {
        if (GlobalDataKeeper.runtime.selectedLevel.num >= 1 &&
                GlobalDataKeeper.runtime.selectedLevel.num <= 10)
        {
            SoundController.MusicPlay("forest", true);
        }
        else if (GlobalDataKeeper.runtime.selectedLevel.num >= 11 &&
                 GlobalDataKeeper.runtime.selectedLevel.num <= 20)
        {
            SoundController.MusicPlay("cave", true);
        }
        else if (GlobalDataKeeper.runtime.selectedLevel.num >= 21 &&
                 GlobalDataKeeper.runtime.selectedLevel.num <= 30)
        {
            SoundController.MusicPlay("ice", true);
        }
        else if (GlobalDataKeeper.runtime.selectedLevel.num >= 31 &&
                 GlobalDataKeeper.runtime.selectedLevel.num <= 40)
        {
            SoundController.MusicPlay("water", true);
        }
        else if (GlobalDataKeeper.runtime.selectedLevel.num >= 41 &&
                 GlobalDataKeeper.runtime.selectedLevel.num <= 50)
        {
            SoundController.MusicPlay("mystical", true);
        }
    }

    /// <summary>
    /// The scale offset of the first trace dot moves between 0 and 0.03 by this delta on each
    /// drawTrace call, giving the dots a pulse.
    /// </summary>
    private float firstWayPointScaleCoeff = 0.03f;
    private float firstWayPointScaleCoeffDelta = 0.0005f;

    /// <summary>
    /// Before initialUpdatePassed is set, the early returns for the grid setup and the Go delay are
    /// skipped, so the first frames run through to the pause check. After that, this method waits
    /// for the grid, then the Go sprite. It then handles aiming and throwing, the per-shot scoring
    /// and end checks, and finally tears down the level once falling bubbles are gone.
    /// </summary>
    void Update()
    {
        // The timer stops growing once it passes the limit, so it cannot grow without bound.
        if (timeBetweenReadyAndGo <= minTimeBetweenReadyAndGo)
        {
            timeBetweenReadyAndGo += Time.deltaTime;
        }
        if (initialGridMoveInProgress)
        {
            // The grid is ready, so the first bubble and the Bird preview take the first two queue
            // entries, and the characters appear.
            if (grid.checksCompleted)
            {
                initialGridMoveInProgress = false;
                curMovingBubble.GetComponent<UISprite>().enabled = true;
                curMovingBubble.GetComponent<UISprite>().spriteName = ballsSpriteNameQueue[0];
                Bird.runtime.bubble.GetComponent<UISprite>().spriteName = ballsSpriteNameQueue[1];

                Lemur.runtime.gameObject.SetActive(true);
                Bird.runtime.gameObject.SetActive(true);

                curMovingBubble.rigidbody.position = new Vector3(curMovingBubble.rigidbody.position.x,
                    curMovingBubble.rigidbody.position.y, 0);
                curMovingBubble.transform.position = new Vector3(curMovingBubble.transform.position.x,
                    curMovingBubble.transform.position.y, 0);
                // Places the revealed bubble at the Lemur's hand.
                curMovingBubble.rigidbody.position = Lemur.runtime.bubblePoint.transform.position + new Vector3(0f, 0f, -0.1f);
            }
            else if (initialUpdatePassed)
            {
                return;
            }
        }

        if (!sprite_Go_showed)
        {
            // The Go sprite is set active here. canShot keeps refusing shots until the Go sprite
            // has been destroyed and compares equal to null.
            if (timeBetweenReadyAndGo >= minTimeBetweenReadyAndGo)
            {
                sprite_Go_showed = true;
                SoundController.SoundPlay("go", false);
                WinGame.runtime.sprite_Ready.SetActive(false);
                WinGame.runtime.sprite_Go.SetActive(true);
            }
            else if (initialUpdatePassed)
            {
                return;
            }
        }

        if (isPaused)
        {
            oneShotAfterPause = false;
            return;
        }

        if (!oneShotAfterPause)
        {
            oneShotAfterPause = true;
            return;
        }

        if (!initialUpdatePassed)
            initialUpdatePassed = true;

        // Levels 1–4 open the tutorial once the Go sprite is gone. Later levels just mark the
        // tutorial as shown.
        if (curLvl.num <= 4 && !tutorialShowed && WinGame.runtime.sprite_Go == null)
        {
            Tutorial.curStep = 0;
            MenuController.runtime.OpenWindow(MenuController.Window.WinTutorial, true);
            tutorialShowed = true;
        }
        else if (curLvl.num >= 5)
        {
            tutorialShowed = true;
        }

        if (!droppingBubbles)
        {
            // A disabled bubble is not flying. It is either resting in the Lemur's hand or being
            // carried by the throw animation.
            if (curMovingBubble != null && curMovingBubble.enabled == false)
            {
                if (Lemur.runtime.throwLemur.activeSelf)
                {
                    // The current frame index of the throw animation selects a per-frame hand
                    // offset. That offset is scaled by the throw sprite's world scale, so
                    // mirroring for left throws also mirrors the bubble.
                    int frameInd = Lemur.runtime.throwLemur.GetComponentsInChildren<UISpriteAnimation>(true)[0].mIndex;

                    if (frameInd < Lemur.runtime.throwDeltas.Count)
                    {
                        Vector3 bubbleDelta = Lemur.runtime.throwDeltas[frameInd];
                        bubbleDelta.x *= Lemur.runtime.throwLemur.transform.lossyScale.x;
                        bubbleDelta.y *= Lemur.runtime.throwLemur.transform.lossyScale.y;

                        curMovingBubble.rigidbody.position = Lemur.runtime.throwLemur.transform.position +
                                                             bubbleDelta + new Vector3(0f, 0f, -0.1f);
                    }
                }
                else
                {
                    // Refreshed on every idle frame, so the value in place when the throw starts
                    // is the count just before launch. Scoring compares against it later.
                    bubbleCountBeforeLaunch = grid.normalBubbleCount;

                    // A shot is fired on release. The state is pushed for undo first, then the
                    // mouse and launch positions are stored, and throwBubble uses them later to
                    // set the velocity.
                    if (Input.GetMouseButtonUp(0) && canShot())
                    {
                        Singleton<FlurryHandler>.Instance.bubble_used++;
                        saveCurState();

                        throwMousePos = Input.mousePosition;

                        throwBubblePos = Lemur.runtime.bubblePoint_physics.transform.position + new Vector3(0f, 0f, -0.1f);

                        Lemur.runtime.throwLemur.GetComponentsInChildren<UISpriteAnimation>(true).ToList().ForEach(a => a.Reset());
                        Lemur.runtime.throwLemur.SetActive(true);
                        Lemur.runtime.normalLemur.SetActive(false);

                        curMovingBubble.gameObject.layer = LayerMask.NameToLayer("MovingBubble");
                        curMovingBubble.transform.parent = ojUIObjects.transform;

                        ojUIObjects.GetComponent<UIPanel>().Refresh();

                        // No shots remain after this one, so Bird stops showing the extra-bubble
                        // offer.
                        if (availableBubbles == 0)
                        {
                            Bird.runtime.mustShowingExtraBubbles = false;
                        }
                    }
                    if (Input.GetMouseButton(0) && canShot())
                    {
                        drawTrace();
                        // While the button is held, the Lemur faces the half of the screen the
                        // cursor is on by flipping its x scale.
                        if (Input.mousePosition.x > Screen.width / 2)
                        {
                            if (Lemur.runtime.transform.localScale.x < 0f)
                            {
                                Lemur.runtime.transform.localScale = new Vector3(1f, 1f, 1f);
                            }
                        }
                        else
                        {
                            if (Lemur.runtime.transform.localScale.x > 0f)
                            {
                                Lemur.runtime.transform.localScale = new Vector3(-1f, 1f, 1f);
                            }
                        }
                    }
                    else
                    {
                        // Hides every pooled dot when the player is not aiming.
                        if (wayPoints != null)
                            foreach (var item in wayPoints)
                            {
                                if (item.activeSelf)
                                    item.SetActive(false);
                            }
                    }

                    // Keeps the resting bubble pinned to the hand each frame, including on the
                    // release frame.
                    curMovingBubble.rigidbody.position = Lemur.runtime.bubblePoint.transform.position +
                                                         new Vector3(0f, 0f, -0.1f);

                }
            }

            // Runs every frame so colours that have disappeared from the grid are replaced before
            // they are fired.
            updateBallsMaterialsQueue();

            if (curMovingBubble == null || curMovingBubble.enabled)
            {
                Lemur.runtime.bubblePoint.transform.localPosition = new Vector3(44.2f, -10.86365f, -1.5f);
            }

            // The previous bubble is gone and the Lemur is back in its normal pose, so the shot
            // has settled. The next bubble is fetched, the shot is scored, and one is taken from
            // the budget.
            if (curMovingBubble == null && grid.checksCompleted && Lemur.runtime.normalLemur.activeSelf)
            {
                curMovingBubble = Lemur.runtime.getNewMovingBubble();
                if (curMovingBubble != null)
                {
                    curMovingBubble.GetComponent<UISprite>().spriteName = ballsSpriteNameQueue[0];
                    Bird.runtime.bubble.GetComponent<UISprite>().spriteName = ballsSpriteNameQueue[1];
                }
                if (availableBubbles > 1)
                {
                    offeredBubblesAfterLose = false;
                }

                //when the bubble stops
                if (_dropBonusLabel != null)
                {
                    _dropBonusLabel.GetComponent<ScorePopupLabel>().enabled = true;
                    _dropBonusLabel = null;
                    _gainedDropBonus = 0;
                }


                // A shot counts toward the streak only if the normal bubble count fell below the
                // count at launch.
                if (grid.normalBubbleCount < bubbleCountBeforeLaunch)
                {
                    if (curLvl.num == 1 && Tutorial.curStep == 1)
                    {
                        MenuController.runtime.OpenWindow(MenuController.Window.WinTutorial, true);
                    }
                    puppingSequence++;
                    int addScore = 0;

                    // Bonus by streak length: 1 gives 0, 2 to 4 give 50 per step (100, 150, 200),
                    // and 5 gives 300. From 6 to 16 it is 300 + 100 per step, so 16 gives 1400.
                    // From 17 to 19 it is 1400 + 1000 per step, so 19 gives 4400. From 20 on, each
                    // step adds 2000, so 20 gives 6400.
                    if (puppingSequence <= 1)
                    {
                        addScore = 0;
                    }
                    else if (puppingSequence <= 5)
                    {
                        addScore = puppingSequence * 50;
                        if (puppingSequence == 5)
                        {
                            addScore += 50;
                        }

                    }
                    else if (puppingSequence <= 16)
                    {
                        addScore = puppingSeq_5;
                        addScore += puppingSeq_coeff1 * (puppingSequence - 5);
                    }
                    else if (puppingSequence <= 19)
                    {
                        addScore = 1400;
                        addScore += puppingSeq_coeff2 * (puppingSequence - 16);
                    }
                    else
                    {
                        addScore = 4400;
                        addScore += puppingSeq_coeff3 * (puppingSequence - 19);
                    }
                    
                    score += addScore;

                    // The popup appears where the last bubble stopped and is tinted with that
                    // bubble's colour. If the colour is not in the grid's list, the tint is white.
                    if (prefab_popupScore != null && addScore != 0)
                    {
                        GameObject bonusPopup = Instantiate(runtime.prefab_popupScore) as GameObject;
                        bonusPopup.transform.parent = runtime.ojUIObjects.transform;
                        bonusPopup.transform.localScale *= 1.1f;
                        bonusPopup.transform.position = MovingBubble.lastPos - new Vector3(0, 0, 5);
                        bonusPopup.GetComponent<UILabel>().text = "Pop bonus\n" + addScore.ToString();
                        Color effectColor = Color.white;
                        int ind = CellGrid.runtime.bubbleNameSprites.FindIndex(a => a == MovingBubble.lastMatName);
                        if (ind != -1)
                        {
                            effectColor = CellGrid.runtime.bubbleMaterialsColors[ind];
                        }
                        bonusPopup.GetComponent<UILabel>().effectColor = effectColor;  
                    }
                   
                    maxPuppingSequence = Mathf.Max(maxPuppingSequence, puppingSequence);
                }
                else
                {
                    puppingSequence = 0;
                }
                availableBubbles--;
            }

            // End conditions are checked only when the grid is not mid-destruction. The level ends
            // when no normal bubbles remain, when a prison level has freed every prisoner, or when
            // the budget has reached -1.
            if (CellGrid.runtime.destroyingBubbles == false)
            {
                if (grid.normalBubbleCount == 0 ||
                    (gridContainsPrisonBubbles && grid.prisonBubbleCount == 0) ||
                    availableBubbles == -1)
                {

                    // The first time shots run out with prisoners left, this offers extra bubbles
                    // and disables this component instead of ending. Disabling stops Update until
                    // it is enabled again.
                    if (availableBubbles == -1 && !offeredBubblesAfterLose && grid.prisonBubbleCount != 0)
                    {
                        MenuController.runtime.OpenWindow(MenuController.Window.WinExtraAmun, true);
                        offeredBubblesAfterLose = true;
                        enabled = false;
                        return;
                    }


                    // For the pop-all-of-a-colour goal, one bubble of that colour still on the
                    // grid fails it.
                    if (curLvl.staticInfo.goal.type == GoalInfo.Type.PopAllBallColor &&
                        grid.bubbles.Any(a => a != null && a.Any(b => b != null && b.sprite.spriteName == grid.bubbleNameSprites[curLvl.staticInfo.goal.info])))
                    {
                        goalBubbleWasNotDestroyed = true;
                    }
                    // Prison levels are lost if any prisoner remains. Other levels are lost if any
                    // normal bubble remains.
                    if (gridContainsPrisonBubbles)
                    {
                        isLoose = grid.prisonBubbleCount != 0;
                    }
                    else
                    {
                        isLoose = grid.normalBubbleCount != 0;
                    }

                    //проверяем не выполнена ли цель:
                    if (!isLoose)
                    {
                         GoalInfo goal = curLvl.staticInfo.goal;
                        // Goals are judged only on a win, and a goal already completed is not
                        // rechecked. Completing one grants a key and queues the goals window.
                        if ((goal.type != GoalInfo.Type.None) && (!goal.isCompleted))
                        {
                            //check if any goal is completed to achieve the goal
                            if (goal.type == GoalInfo.Type.DontUseSwap)
                            {
                                goal.isCompleted = !swapBubblesUsed;
                            }
                            else if (goal.type == GoalInfo.Type.OnlyBounceShots)
                            {
                                goal.isCompleted = !notBounceShotUsed;
                            }
                            else if (goal.type == GoalInfo.Type.PopSequence)
                            {
                                goal.isCompleted = maxPuppingSequence >= goal.info;
                            }
                            else if (goal.type == GoalInfo.Type.DontPopBallColor)
                            {
                                goal.isCompleted = !goalBubbleWasPopped;
                            }
                            else if (goal.type == GoalInfo.Type.PopAllBallColor)
                            {
                                goal.isCompleted = !goalBubbleWasDropped && !goalBubbleWasNotDestroyed;
                            }

                            if (goal.isCompleted)
                            {
                                mustOpenGoalWindow = true;
                                GlobalDataKeeper.runtime.availableKeys++;
                            }
                        }
                    }

                    // From the next frame on, Update runs only the branch that waits for falling
                    // bubbles to clear.
                    droppingBubbles = true;

                    if (!isLoose)
                    {
                        // On a win, every bubble left in the grid is marked dropped and destroyed.
                        // The Lemur stops producing bubbles, and the unused shots are spent by
                        // bubblesFirework.
                        foreach (var row in grid.bubbles)
                        {
                            foreach (var bubble in row)
                            {
                                if (bubble != null)
                                {
                                    bubble.isDropped = true;
                                    bubble.simularDestroy();
                                }
                            }
                        }
                        Lemur.runtime.forbidCreatingMovingBubble();
                        Lemur.runtime.deleteMovingBubble();

                        Lemur.runtime.winLemur.SetActive(true);
                        Lemur.runtime.normalLemur.SetActive(false);
                        Lemur.runtime.sadLemur.SetActive(false);

                        ojUIObjects.GetComponent<UIPanel>().Refresh();

                        FindObjectsOfType(typeof(Baby)).ToList().ForEach(a => (a as Baby).playJoy(false));
                        StartCoroutine(bubblesFirework());
                    }
                    else
                    {
                        Lemur.runtime.sadLemur.SetActive(true);
                        Lemur.runtime.normalLemur.SetActive(false);
                        Lemur.runtime.winLemur.SetActive(false);

                        ojUIObjects.GetComponent<UIPanel>().Refresh();

                        FindObjectsOfType(typeof(Baby)).ToList().ForEach(a => (a as Baby).playLose());
                    }
                }
            }
        }
        else
        {
            // Finishes the level when no FallingBubble is left. The double-score boost doubles the
            // final score, and the grid and this controller are destroyed. Then either the goals
            // window or the win window opens, the latter after a one-second delay on a loss.
            if (FindObjectOfType(typeof(FallingBubble)) == null)
            {
                if (curLvl.buyedBoosts.Any(a => a.type == BoostInfo.Type.B_DOUBLE_SCORE))
                {
                    score *= 2;
                }
                Destroy(grid.gameObject);
                Destroy(gameObject);

                Lemur.runtime.enabled = false;
                if (!isLoose)
                {
                    FindObjectsOfType(typeof(Baby)).ToList().ForEach(a => (a as Baby).playJoy(false));
                }

                if (curMovingBubble != null)
                {
                    curMovingBubble.gameObject.SetActive(false);
                }

                Bird.runtime.gameObject.SetActive(false);
                if (mustOpenGoalWindow)
                {
                    WinGoals.mode = WinGoals.VisualMode.GoalCompleted;
                    MenuController.runtime.OpenWindow(MenuController.Window.WinGoals, false);
                }
                else
                {
                    MenuController.runtime.OpenWindowDelayed(MenuController.Window.winWin, isLoose ? 1f : 0f, false);
                }
            }
        }
    }

    /// <summary>
    /// Saved on the release frame and read when throwBubble later launches the bubble.
    /// </summary>
    Vector3 throwMousePos;
    Vector3 throwBubblePos;

    /// <summary>
    /// Launches the held bubble. It snaps the bubble to the stored launch point on z 0 and aims it
    /// at the stored cursor position at speed 20. A boost sprite consumes the front of boostQueue.
    /// The fired entry leaves the queue, and Bird then previews the entry now at index 1.
    /// </summary>
    public void throwBubble()
    {
        curMovingBubble.rigidbody.position = throwBubblePos;
        curMovingBubble.rigidbody.position = new Vector3(curMovingBubble.rigidbody.position.x,
            curMovingBubble.rigidbody.position.y, 0);
        curMovingBubble.transform.position = new Vector3(curMovingBubble.transform.position.x,
            curMovingBubble.transform.position.y, 0);

        var mousePos = throwMousePos;
        // ScreenToWorldPoint needs a depth, and 10 units from the camera is used here.
        mousePos.z = 10;//Distance From camera
        mousePos = Camera.main.ScreenToWorldPoint(mousePos);
        var dir = mousePos - curMovingBubble.transform.position;
        dir.z = 0f;

        curMovingBubble.speed = dir.normalized * 20;
        curMovingBubble.enabled = true;

        // Boost bubbles are recognised only by the "boost_" prefix of their sprite name.
        if (curMovingBubble.GetComponent<UISprite>().spriteName.Contains("boost_"))
        {
            curBoost = boostQueue[0];
            boostQueue.RemoveAt(0);
        }
        else
        {
            curBoost = null;
        }

        ballsSpriteNameQueue.RemoveAt(0);

        //видимость стекла в руке обезьяны
        Bird.runtime.bubble.SetActive(availableBubbles > 1);
        
        //меняем спрайт в стекле в руке обезьяны
        Bird.runtime.bubble.GetComponent<UISprite>().spriteName = ballsSpriteNameQueue[1];
    }

    /// <summary>
    /// Predicts the flight path with sphere casts of radius 0.3 against walls, roof and bubbles.
    /// Dots are placed along each segment. The path reflects off walls by negating x and stops at
    /// the roof or a bubble. The raw hit points go to curMovingBubble.keyPositions, and pooled dots
    /// not reached this call are hidden.
    /// </summary>
    void drawTrace()
    {
        if (wayPoints == null)
        {
            wayPoints = new List<GameObject>();
        }

        Vector3 globalMouse = Input.mousePosition;
        Vector3 launchPos = Lemur.runtime.bubblePoint_physics.transform.position + new Vector3(0f, 0f, -0.1f);
        launchPos.z = 0;
        globalMouse.z = 10; //Distance From camera
        globalMouse = Camera.main.ScreenToWorldPoint(globalMouse);
        var dir = globalMouse - launchPos;
        dir.z = 0f;

        var start = launchPos;

        string waypointSpriteName = waypointsSpriteNames.FirstOrDefault(a => a == "waypoint_" + curMovingBubble.GetComponent<UISprite>().spriteName);

        if (waypointSpriteName == null)
        {
            waypointSpriteName = waypointsSpriteNames[waypointsSpriteNames.Count - 1];
        }

        // Each dot along the trace steps its scale by 0.002, opposite to the first dot's current
        // direction. This makes the pulse appear to travel along the line.
        curWayPointScaleCoeffDelta = 0.002f * -Mathf.Sign(firstWayPointScaleCoeffDelta);
        firstWayPointScaleCoeff += firstWayPointScaleCoeffDelta;
        // At either bound the value is clamped and the direction reverses, keeping the first dot's
        // offset within 0 to 0.03.
        if (firstWayPointScaleCoeff >= 0.03f || firstWayPointScaleCoeff <= 0f)
        {
            firstWayPointScaleCoeff = Mathf.Clamp(firstWayPointScaleCoeff, 0f, 0.03f);
            firstWayPointScaleCoeffDelta *= -1;
        }
        curWayPointScaleCoeff = firstWayPointScaleCoeff;

        RaycastHit hit;

        int k = 0;
        var prevPos = start;
        var keyPositions = new List<Vector3>();
        // k counts dots placed so far, so a long path ends at maxWayPointscount even if more
        // bounces remain.
        while (k < maxWayPointscount && Physics.SphereCast(start, 0.3f, dir, out hit, 1000f,
            (1 << LayerMask.NameToLayer("Walls"))
            | (1 << LayerMask.NameToLayer("Roof"))
            | (1 << LayerMask.NameToLayer("Bubble"))
            ))
        {
            var pos = hit.point;
            pos.z = 0;

            Debug.DrawLine(start, pos, Color.red);
            Debug.DrawRay(start, dir * 100, Color.green);

            var centerPointWhenCollidingWithBubble = pos;

            // A sphere can graze a bubble that a thin ray from the same start misses. If the thin
            // ray hits the same collider, the point nearest that hit on its bounds is used.
            // Otherwise a point between the bubble's surface and the path line is computed and
            // moved 0.15 along the path.
            if (hit.collider.gameObject.layer == LayerMask.NameToLayer("Bubble"))
            {
                RaycastHit zeroLengthCenterPointHit;
                if (Physics.Raycast(start, dir, out zeroLengthCenterPointHit, 1000f, (1 << LayerMask.NameToLayer("Bubble"))))
                {
                    if (hit.collider == zeroLengthCenterPointHit.collider)
                    {
                        centerPointWhenCollidingWithBubble = hit.collider.ClosestPointOnBounds
                            (zeroLengthCenterPointHit.point);
                    }
                    else
                    {
                        centerPointWhenCollidingWithBubble = getClosestPointToLine(start, start + dir,
                            hit.collider.transform.position, 0.5f);
                        centerPointWhenCollidingWithBubble += dir.normalized * 0.15f;
                    }
                }
                // Remembers which bubble the predicted shot will reach, or null when the segment
                // ends on a wall or the roof.
                curMovingBubble.bubbleToBounce = hit.collider.gameObject;
            }
            else
            {
                curMovingBubble.bubbleToBounce = null;
            }

            Debug.DrawLine(start, centerPointWhenCollidingWithBubble, Color.blue);

            // Steps back by the cast radius so the last dot of the segment marks where the
            // bubble's centre would be, not the contact point.
            centerPointWhenCollidingWithBubble -= dir.normalized * 0.3f;
            centerPointWhenCollidingWithBubble.z = 0f;
            drawTrace(prevPos, centerPointWhenCollidingWithBubble, waypointSpriteName, ref k);

            prevPos = centerPointWhenCollidingWithBubble;

            keyPositions.Add(pos);
            // Only wall hits continue the path, from the hit point with x reflected.
            if (hit.collider.gameObject.layer == LayerMask.NameToLayer("Walls"))
            {
                start = pos;
                dir.x *= -1;
            }
            else
            {
                break;
            }
        }
        curMovingBubble.keyPositions = keyPositions;
        for (int i = k; i < wayPoints.Count; i++)
        {
            if (wayPoints[i].activeSelf)
                wayPoints[i].SetActive(false);
        }
    }

    /// <summary>
    /// Projects sphereCenter onto the line through the two points to get verticalPoint. It then
    /// takes the point on the sphere surface facing that line and returns the midpoint of the two.
    /// For example, with the line from (0,0) to (1,0), centre (0.5,0.3) and radius 0.5, the
    /// projection is (0.5,0), the surface point is (0.5,-0.2), and the result is (0.5,-0.1).
    /// </summary>
    Vector3 getClosestPointToLine(Vector3 linePoint1, Vector3 linePoint2, Vector3 sphereCenter, float radius)
    {
        Vector3 needVector = new Vector3();
        Vector3 verticalPoint = new Vector3();
        verticalPoint.x = ((linePoint2.x - linePoint1.x) * (linePoint2.y - linePoint1.y) * (sphereCenter.y - linePoint1.y) + linePoint1.x * Mathf.Pow(linePoint2.y - linePoint1.y, 2) + sphereCenter.x * Mathf.Pow(linePoint2.x - linePoint1.x, 2))
               / (Mathf.Pow(linePoint2.y - linePoint1.y, 2) + Mathf.Pow(linePoint2.x - linePoint1.x, 2));
        // y is found from the line's slope, which divides by the x difference of the two points.
        verticalPoint.y = (linePoint2.y - linePoint1.y) * (verticalPoint.x - linePoint1.x) / (linePoint2.x - linePoint1.x) + linePoint1.y;

        needVector = -sphereCenter + verticalPoint;
        needVector = sphereCenter + needVector.normalized * radius;

        Debug.DrawLine(sphereCenter, verticalPoint, Color.yellow);
        Debug.DrawLine(sphereCenter, needVector, Color.black);
        return (needVector + verticalPoint) / 2;
    }

    /// <summary>
    /// Places dots from startPos toward finishPos in steps of 1/1.5 ≈ 0.67 units. It stops when the
    /// direction to finishPos no longer matches the step, meaning the end has been passed, or when
    /// the dot limit is reached. If room remains, one more dot goes exactly on finishPos.
    /// </summary>
    void drawTrace(Vector3 startPos, Vector3 finishPos, string waypointSpriteName, ref int usedWaypointsCount)
    {
        var dir = finishPos - startPos;
        dir.z = 0f;
        dir = dir.normalized / 1.5f;

        dir.z = 0;

        var integratedPos = startPos;
        while (true)
        {
            drawTraceWaypoint(integratedPos, waypointSpriteName, ref usedWaypointsCount);
            integratedPos += dir;

            if (usedWaypointsCount >= maxWayPointscount)
                break;

            //chech if over it
            Vector3 dirOverIntegratedPos = (finishPos - integratedPos).normalized / 1.5f;
            dirOverIntegratedPos.z = 0;

            // Unity's vector inequality allows a tiny tolerance, so rounding drift along the same
            // line does not end the segment early.
            if (dirOverIntegratedPos != dir)
                break;
        }

        if (usedWaypointsCount < maxWayPointscount)
            drawTraceWaypoint(finishPos, waypointSpriteName, ref usedWaypointsCount);
    }

    float curWayPointScaleCoeff;
    float curWayPointScaleCoeffDelta;

    /// <summary>
    /// Reuses the dot at the current index from the pool, or creates one as a UISprite under
    /// waypointsObject when the pool is too short. Each dot's scale is 0.02 plus the travelling
    /// pulse, so it ranges from 0.02 to 0.05.
    /// </summary>
    void drawTraceWaypoint(Vector3 pos, string waypointSpriteName, ref int usedWaypointsCount)
    {
        GameObject waypoint = null;
        if (wayPoints.Count <= usedWaypointsCount)
        {
            waypoint = new GameObject();
            var sprite = waypoint.AddComponent<UISprite>();
            sprite.atlas = waypointsAtlas;
            sprite.transform.parent = waypointsObject.transform;
            Destroy(waypoint.collider);

            wayPoints.Add(waypoint);
        }
        else
        {
            waypoint = wayPoints[usedWaypointsCount];
        }

        curWayPointScaleCoeff += curWayPointScaleCoeffDelta;
        if (curWayPointScaleCoeff >= 0.03f || curWayPointScaleCoeff <= 0f)
        {
            curWayPointScaleCoeff = Mathf.Clamp(curWayPointScaleCoeff, 0f, 0.03f);
            curWayPointScaleCoeffDelta *= -1;
        }
        waypoint.transform.localScale = Vector3.one * (curWayPointScaleCoeff + 0.02f);

        waypoint.GetComponent<UISprite>().spriteName = waypointSpriteName;
        waypoint.transform.position = pos;
        // The first four dots are positioned but kept inactive, so the visible trace begins about
        // 2.7 units from the launch point.
        waypoint.SetActive(usedWaypointsCount > 3);
        usedWaypointsCount++;
    }

    /// <summary>
    /// On a win, spends each remaining shot as a FallingBubble every 0.16 s from Bird's bubble.
    /// Each uses a random colour used in the level with any "prison_" prefix removed. The first
    /// three are worth 350, the next three 450, and the rest 550. Update waits for these to finish
    /// before ending the level.
    /// </summary>
    IEnumerator bubblesFirework()
    {
        int fireworkBubbleInd = 0;

        while (availableBubbles > 0)
        {
            fireworkBubbleInd++;
            FallingBubble fallingBubble = (Instantiate(grid.prefab_fallingBubble) as GameObject).GetComponent<FallingBubble>();
            fallingBubble.transform.parent = CellGrid.runtime.transform;
            Vector3 startPos = Bird.runtime.bubble.transform.position;
            startPos.z = 0;
            fallingBubble.transform.position = startPos;

            fallingBubble.GetComponent<UISprite>().spriteName = grid.bubbleNameSprites[
                grid.matsUsedInLevelIndexes.randomElement()
                ].Replace("prison_", string.Empty);
            fallingBubble.isGoingDownOnStart = false;

            if (fireworkBubbleInd <= 3)
            {
                fallingBubble.score = 350;
            }
            else if (fireworkBubbleInd <= 6)
            {
                fallingBubble.score = 450;
            }
            else
            {
                fallingBubble.score = 550;
            }

            availableBubbles--;

            yield return new WaitForSeconds(0.16f);
        }
    }

    /// <summary>
    /// Works only while the bubble is resting. It exchanges the loaded and preview bubbles. With
    /// the 3-bubble-swap boost it also exchanges the preview and third entries, so [A,B,C] becomes
    /// [B,C,A]. boostQueue is reordered only when the entries exchanged are all boosts, because it
    /// tracks boost order alone.
    /// </summary>
    public void switchBubble()
    {
        if (curMovingBubble != null && curMovingBubble.enabled == false)
        {
            if (ballsSpriteNameQueue[0].Contains("boost_") && ballsSpriteNameQueue[1].Contains("boost_"))
                boostQueue.Swap(0, 1);

            ballsSpriteNameQueue.Swap(0, 1);

            if (curLvl.buyedBoosts.Any(a => a.type == BoostInfo.Type.B_3_BUBBLE_SWAP))
            {
                if (ballsSpriteNameQueue[1].Contains("boost_") &&
                    ballsSpriteNameQueue[2].Contains("boost_") && ballsSpriteNameQueue[0].Contains("boost_"))
                    boostQueue.Swap(1, 2);

                ballsSpriteNameQueue.Swap(1, 2);
            }

            curMovingBubble.GetComponent<UISprite>().spriteName = ballsSpriteNameQueue[0];
            Bird.runtime.bubble.GetComponent<UISprite>().spriteName = ballsSpriteNameQueue[1];

            // Records the swap for the no-swap goal.
            swapBubblesUsed = true;

            curMovingBubble.handleParticles();
        }
    }

    /// <summary>
    /// First drops queued colours the grid no longer contains, keeping boosts. It then inserts
    /// sprites for boosts not yet shown, up to three entries. Finally it tops up with random
    /// colours. The repeat counter excludes a colour once the tail of the queue has repeated it
    /// twice.
    /// </summary>
    void updateBallsMaterialsQueue()
    {
        var actualMaterials = grid.getActualMaterials();
        ballsSpriteNameQueue.RemoveAll(a => (!actualMaterials.Contains(a)) && (!a.Contains("boost_")));

        while (ballsSpriteNameQueue.Count < 3 &&
               ballsSpriteNameQueue.Where(a => a.Contains("boost_")).Count() < boostQueue.Count)
        {
            int amount = ballsSpriteNameQueue.Where(a => a.Contains("boost_")).Count();

            ballsSpriteNameQueue.Add(boostsMaterials[(int)boostQueue[amount].type]);
            // Clearing the previous colour after a boost restarts the repeat count, so a boost
            // breaks a run of the same colour.
            prevMatName = string.Empty;
        }

        while (ballsSpriteNameQueue.Count < 3)
        {
            var excludeMaterial = string.Empty;
            if (ballsSpriteNameQueue.Count != 0)
            {
                lastMatName = ballsSpriteNameQueue[ballsSpriteNameQueue.Count - 1];
                if (prevMatName == lastMatName)
                {
                    newMatRepsCount++;
                }
                else
                {
                    newMatRepsCount = 0;
                    prevMatName = string.Empty;
                }
            }

            // After two counted repeats, the repeated colour is passed to getRandomBubbles as the
            // one to avoid, and the counter restarts.
            if (newMatRepsCount == 2)
            {
                excludeMaterial = prevMatName;
                newMatRepsCount = 0;
            }

            var newMat = grid.getRandomBubbles(excludeMaterial);
            prevMatName = lastMatName;
            lastMatName = newMat;

            ballsSpriteNameQueue.Add(newMat);
        }
    }

    /// <summary>
    /// Refuses a shot while the Go sprite exists, while bubbles drop, or while the wheel or a Bird
    /// button is held. Otherwise the cursor must be above the bubble on screen and more than 10°
    /// above horizontal. For example, with the bubble at (500,100), a cursor at (600,110) gives
    /// 5.7° and is refused, while (600,200) gives 45° and is allowed.
    /// </summary>
    private bool canShot()
    {
        if ((WinGame.runtime.sprite_Go != null) ||
            droppingBubbles ||
            Wheel.runtime.isPressed ||
            Bird.runtime.isButtonPressed(Bird.runtime.btn_SwapBubbles) ||
            Bird.runtime.isButtonPressed(Bird.runtime.btn_AddBubbles))
        {
            return false;
        }

        Vector2 targetScreenPoint = Camera.main.WorldToScreenPoint(curMovingBubble.transform.position);

        Vector2 mousePos = Input.mousePosition;

        if (targetScreenPoint.y < mousePos.y && getAngle(targetScreenPoint, mousePos) > 10)
        {
            return true;
        }
        return false;
    }

    private float getAngle(Vector2 a, Vector2 b)
    {
        Vector2 aToB = new Vector2(get1DDistance(a.x, b.x), get1DDistance(a.y, b.y));
        // Both sides are absolute differences, so the angle is between 0 and 90. A zero x
        // difference with a positive y difference gives an infinite ratio, and Atan returns 90.
        return Mathf.Atan(aToB.y / aToB.x) * Mathf.Rad2Deg;
    }

    private float get1DDistance(float a, float b)
    {
        if (a > b)
            return a - b;
        else return b - a;
    }

    /// <summary>
    /// Undo rebuilds the grid from the last saved shot and keeps the boost on the panel. Anti-bats,
    /// 3-bubble swap, double score and long line become lasting level boosts and leave the panel.
    /// Rainbow adds 8 shots. Any other boost queues two boost bubbles behind the existing ones and
    /// adds two shots.
    /// </summary>
    public void addBoost(int boostId, out bool mustRemoveBoostFromPanel)
    {
        if (boostId == (int)BoostInfo.Type.B_UNDO)
        {
            grid.clearGrid();

            restoreState(savedStates.Pop());

            mustRemoveBoostFromPanel = false;

            return;
        }

        BoostInfo boughtBoost = curLvl.staticInfo.boosts.FirstOrDefault(a => (int) a.type == boostId);

        // These boosts are added to buyedBoosts, which the code here checks with Any. Long line
        // also raises the dot limit at once.
        if (boughtBoost.type == BoostInfo.Type.B_ANTI_BATS ||
            boughtBoost.type == BoostInfo.Type.B_3_BUBBLE_SWAP ||
            boughtBoost.type == BoostInfo.Type.B_DOUBLE_SCORE || boughtBoost.type == BoostInfo.Type.B_LONG_LINE)
        {
            if (boughtBoost.type == BoostInfo.Type.B_LONG_LINE)
            {
                maxWayPointscount = 30;
            }
            curLvl.buyedBoosts.Add(boughtBoost);
            mustRemoveBoostFromPanel = true;
        }
        else
        {
            if (boughtBoost.type == BoostInfo.Type.B_RAINBOW_BUBBLE)
            {
                availableBubbles += 8;
            }
            else
            {
                boostQueue.Add(boughtBoost);
                boostQueue.Add(boughtBoost);

                // Two boost sprites go right after the last queued boost, each insertion removing
                // the entry it pushed out so the queue keeps its length. For example, [red, blue,
                // green] with no boosts becomes [b, blue, green] and then [b, b, green].
                int lastBoostInd = ballsSpriteNameQueue.FindLastIndex(a => a.Contains("boost_"));
                ballsSpriteNameQueue.Insert(lastBoostInd + 1, boostsMaterials[(int)boughtBoost.type]);
                if (ballsSpriteNameQueue.Count > lastBoostInd + 2)
                    ballsSpriteNameQueue.RemoveAt(lastBoostInd + 2);

                ballsSpriteNameQueue.Insert(lastBoostInd + 2, boostsMaterials[(int)boughtBoost.type]);
                if (ballsSpriteNameQueue.Count > lastBoostInd + 3)
                    ballsSpriteNameQueue.RemoveAt(lastBoostInd + 3);

                if (curMovingBubble != null)
                    curMovingBubble.GetComponent<UISprite>().spriteName = ballsSpriteNameQueue[0];
                Bird.runtime.bubble.GetComponent<UISprite>().spriteName = ballsSpriteNameQueue[1];

                availableBubbles += 2;
            }

           
            mustRemoveBoostFromPanel = false;
        }


    }

    //Reverse
    public Stack<ActiveGameState> savedStates;

    /// <summary>
    /// Captures the controller fields, grid dimensions and placement, every grid cell as its
    /// bubbleTypeId (-1 for an empty cell), the Baby count, and the bananas and gems held. The
    /// lists are copied so later changes do not alter the snapshot. Update calls this on every
    /// release that fires a shot.
    /// </summary>
    public void saveCurState()
    {
        ActiveGameState state = new ActiveGameState();

        state.GCAvailableBubbles = availableBubbles;
        state.GCBoostQueue = new List<BoostInfo>();
        state.GCBoostQueue.AddRange(boostQueue);
        state.GCBubblesCountBeforeLaunch = bubbleCountBeforeLaunch;
        state.GCCurBoost = curBoost;
        state.GCGGridContainsPrisonBubbles = gridContainsPrisonBubbles;
        state.GCPuppingSquence = puppingSequence;
        state.GCScore = score;
        state.GCBallsSpriteNameQueue = new List<string>();
        state.GCBallsSpriteNameQueue.AddRange(ballsSpriteNameQueue);
        state.gridHeight = grid.height;
        state.gridWidth = grid.width;
        state.gridPosition = grid.transform.position;
        state.gridSizeInUnits = grid.sizeInUnits;
        state.GCActiveBabiesCount = FindObjectsOfType(typeof(Baby)).Length;
        state.gridBubbles = new List<List<int>>();

        for (int i = 0; i < grid.bubbles.Count; i++)
        {
            state.gridBubbles.Add(new List<int>());
            for (int j = 0; j < grid.bubbles[i].Count; j++)
            {
                if (grid.bubbles[i][j] == null)
                {
                    state.gridBubbles[i].Add(-1);
                }
                else
                {
                    state.gridBubbles[i].Add(grid.bubbles[i][j].bubbleTypeId);
                }
            }
        }

        state.GDKBananasCount = GlobalDataKeeper.runtime.bananas;
        state.GDKGemsCount = GlobalDataKeeper.runtime.gems;

        if (savedStates == null)
        {
            savedStates = new Stack<ActiveGameState>();
        }
        savedStates.Push(state);
    }

    /// <summary>
    /// Puts back what saveCurState captured and rebuilds the grid from the saved cell ids. It makes
    /// sure a moving bubble exists, asking the Lemur to create one if none is available, and
    /// reloads the bubble and preview sprites. Finally it removes Baby objects beyond the saved
    /// count.
    /// </summary>
    public void restoreState(ActiveGameState state)
    {
        availableBubbles = state.GCAvailableBubbles;
        boostQueue = new List<BoostInfo>();
        boostQueue.AddRange(state.GCBoostQueue);
        bubbleCountBeforeLaunch = state.GCBubblesCountBeforeLaunch;
        curBoost = state.GCCurBoost;
        gridContainsPrisonBubbles = state.GCGGridContainsPrisonBubbles;
        puppingSequence = state.GCPuppingSquence;
        score = state.GCScore;
        ballsSpriteNameQueue = new List<string>();
        ballsSpriteNameQueue.AddRange(state.GCBallsSpriteNameQueue);
        grid.height = state.gridHeight;
        grid.width = state.gridWidth;
        grid.transform.position = state.gridPosition;
        grid.sizeInUnits = state.gridSizeInUnits;
        grid.init(state.gridBubbles, true);

        if (curMovingBubble == null)
        {
            curMovingBubble = Lemur.runtime.getNewMovingBubble();
            if (curMovingBubble == null)
            {
                Lemur.runtime.creatNewMovingBubble();
                curMovingBubble = Lemur.runtime.getNewMovingBubble();
            }
        }
        curMovingBubble.GetComponent<UISprite>().spriteName = ballsSpriteNameQueue[0];
        if(ballsSpriteNameQueue.Count > 1)
        {
        Bird.runtime.bubble.GetComponent<UISprite>().spriteName = ballsSpriteNameQueue[1];
        }

        while (FindObjectsOfType(typeof(Baby)).Length > state.GCActiveBabiesCount)
        {
            // DestroyImmediate removes the object at once, so the count in the loop condition
            // falls on each pass. A deferred destroy would leave the count unchanged and never end
            // the loop.
            DestroyImmediate((FindObjectOfType(typeof(Baby)) as Baby).gameObject);
        }
    }

    /// <summary>
    /// Clears the boosts bought for the selected level, so Awake finds none the next time a level
    /// starts.
    /// </summary>
    void OnDestroy()
    {
        GlobalDataKeeper.runtime.selectedLevel.buyedBoosts.Clear();
        runtime = null;
    }
}
