/*
 * Runs the end-of-level window. Start plays a result sound and, on a win, awards bananas, stars
 * and energy, records a new high score and advances the furthest unlocked level; it also sets the
 * labels and star sprites. Update counts the score and banana labels up over 1.5 seconds. The
 * close and next buttons reload the level scene or go to the interface, and restart does the same
 * without changing the selected level.
 */
using UnityEngine;
using com.daltarix.madagascar.flurry;
using Object = UnityEngine.Object;



public class WinWin : BaseWindow
{
	private const float animTime = 1.5f;
	public UILabel lbl_score;
	public UILabel lbl_bananas;
	public UILabel lbl_highscore;
	public UILabel lbl_energy;
	
	public UISprite sprite_header;
	public UISprite sprite_lemur;
	public UISprite sprite_star1;
	public UISprite sprite_star2;
	public UISprite sprite_star3;

	public GameObject highscore;
	public GameObject newHighscore;
	public GameObject btnNext;
		
	private float timeSinceActivated;
	private int gainedBananas;
	
	private LevelInfo curLvl;

	private bool isFirstGame;
	
	protected override void Start()
	{
		curLvl = GlobalDataKeeper.runtime.selectedLevel;


		if (GameController.isLoose == false)
		{
			// Compares against the stored high score before it is updated further down, so a
			// record picks the new_high_score sound.
			if (curLvl.playerHighScore < GameController.score)
			{
				SoundController.SoundPlay("new_high_score");
			}
			else
			{
				SoundController.SoundPlay("win");
			}
		}
		else
		{
			SoundController.SoundPlay("lose");
		}
		
		base.Start();

		gainedBananas = 0;
		if (GameController.isLoose == false)
		{
			// The star table is read from stars - 1, so two stars read entry 1, and a win needs at
			// least one star.
			gainedBananas = curLvl.staticInfo.stars[GameController.gainedStars - 1].gainedBananas;
			
			// The level keeps its best star count across plays.
			if (curLvl.gainedStars < GameController.gainedStars)
				curLvl.gainedStars = GameController.gainedStars;
			
			GlobalDataKeeper.runtime.bananas += gainedBananas;
		}
		
		lbl_bananas.text = gainedBananas.ToString();
		lbl_highscore.text = curLvl.playerHighScore.ToString();

        try
        {
            // levels[curLvl.num] is the list entry after the one at num - 1. When levelToPlay is
            // unset or behind it, a win moves levelToPlay to it and marks this as a first
            // completion.
            if (GlobalDataKeeper.runtime.levelToPlay == null || GlobalDataKeeper.runtime.levelToPlay.num < GlobalDataKeeper.runtime.levels[curLvl.num].num)
            {
                if (GameController.isLoose == false)
                {
                    FlurryHandler.Instance.EventPlayedLevel("win", gainedBananas);
                    isFirstGame = true;
                    GlobalDataKeeper.runtime.levelToPlay = GlobalDataKeeper.runtime.levels[curLvl.num];
                    GlobalDataKeeper.newLevelOpened = true;
                }
            }
        }
        catch (System.Exception)
        {
            // Indexing past the last level throws, and this branch treats that case as a first win
            // without moving levelToPlay.
            if (GameController.isLoose == false)
            {
                isFirstGame = true;
                FlurryHandler.Instance.EventPlayedLevel("win", gainedBananas);
            }
        }


        if (GameController.isLoose)
        {
            FlurryHandler.Instance.EventPlayedLevel("lose", gainedBananas);
			sprite_star1.spriteName = "empty-star";
			sprite_star2.spriteName = "empty-star";
			sprite_star3.spriteName = "empty-star";
			
			// On a loss the star tweens are removed so the empty stars stay still at native size.
			Destroy(sprite_star1.GetComponent<TweenScale>());
			Destroy(sprite_star2.GetComponent<TweenScale>());
			Destroy(sprite_star3.GetComponent<TweenScale>());
			
			sprite_star1.MakePixelPerfect();
			sprite_star2.MakePixelPerfect();
			sprite_star3.MakePixelPerfect();
			
			sprite_header.spriteName = "header_lose";
			sprite_lemur.spriteName = "lose-lemur-head";
			
			newHighscore.SetActive(false);
			btnNext.SetActive(false);
	  }
		else
		{
            if (isFirstGame == false)
                FlurryHandler.Instance.EventPlayedLevel("replay", gainedBananas);

			sprite_star1.spriteName = GameController.gainedStars > 0 ? "star" : "empty-star";
			sprite_star2.spriteName = GameController.gainedStars > 1 ? "star" : "empty-star";
			sprite_star3.spriteName = GameController.gainedStars > 2 ? "star" : "empty-star";
			
			// Earned stars ease in and out; unearned ones only ease out.
			sprite_star1.GetComponent<TweenScale>().method = GameController.gainedStars > 0 ? UITweener.Method.EaseInOut : UITweener.Method.EaseOut;
			sprite_star2.GetComponent<TweenScale>().method = GameController.gainedStars > 1 ? UITweener.Method.EaseInOut : UITweener.Method.EaseOut;
			sprite_star3.GetComponent<TweenScale>().method = GameController.gainedStars > 2 ? UITweener.Method.EaseInOut : UITweener.Method.EaseOut;
			
			sprite_header.spriteName = "header_won";
			sprite_lemur.spriteName = "win-lemur-head";


		
			if (curLvl.playerHighScore < GameController.score)
			{
				highscore.SetActive(false);
				newHighscore.SetActive(true);
				SoundController.SoundPlay("new_high_score");

                GlobalDataKeeper.runtime.addPlayerHighscore(curLvl, GameController.score);
                
                if (GlobalDataKeeper.runtime.isSignedIn)
                    LeaderboardHandler.Instance.uploadMeScore();
			}
			else
			{
				highscore.SetActive(true);
				newHighscore.SetActive(false);
			}




            
		    EnergyRewarder rewarder = new EnergyRewarder(curLvl.num);
		    var rewardEnergy = rewarder.getRewardEnergy(GameController.gainedStars);
			GlobalDataKeeper.runtime.energy += rewardEnergy;
		    // The reward depends on the level number and star count, and a reward of 0 shows as
		    // -1.
		    lbl_energy.text = rewardEnergy == 0 ? "-1" : rewardEnergy.ToString();

			
			// No next button from the last playable level on.
			if (curLvl.num >= GlobalDataKeeper.qtyPossibleLevels)
				btnNext.SetActive(false);
		}

        timeSinceActivated = 0;

	}
	
	/// <summary>
	/// For levels numbered below 4 the scene reloads: after a win with levels[curLevelNum]
	/// selected, so winning level 2 selects levels[2], and after a loss with the same level. From
	/// level 4 up it loads the interface scene.
	/// </summary>
	private void btnCloseClick(BaseButton btn)
	{
		int curLevelNum = curLvl.num;

        if (curLevelNum + 1 < 5)
		{
			FlurryHandler.Instance.RunTimerForTimeBetweenLvl();
		    if (GameController.isLoose == false)
		    {
				GlobalDataKeeper.runtime.selectedLevel = GlobalDataKeeper.runtime.levels[curLevelNum];
	   		    GlobalDataKeeper.runtime.loadLevel(Application.loadedLevelName, true);
		    }
		    else
		    {
		        GlobalDataKeeper.runtime.loadLevel(Application.loadedLevelName, true);		        		        
		    }
            return;
        }
        GlobalDataKeeper.runtime.loadLevel("interface", true);
        Destroy(gameObject);
	}
	
	private void btnNextClick(BaseButton btn)
	{
		btnCloseClick(btn);
	}
	
	/// <summary>
	/// For levels numbered below 4 the current scene reloads. From level 4 up the window hides,
	/// fromRestart is set and the interface scene loads.
	/// </summary>
	private void btnRestartClick(BaseButton btn)
	{
        if (curLvl.num + 1 < 5)
		{
			FlurryHandler.Instance.RunTimerForTimeBetweenLvl();
    		GlobalDataKeeper.runtime.loadLevel(Application.loadedLevelName, true);
            return;
        }
        gameObject.SetActive(false);
		FlurryHandler.Instance.SetHcScEnergyWhenRestart();
        GlobalDataKeeper.fromRestart = true;
		// When the furthest unlocked level opens a block of five (1, 6, 11, ...), the flag for
		// that block is set: level 6 gives (6 - 1) / 5 = 1 and key suffix 2.
		if (GlobalDataKeeper.runtime.levelToPlay.num % 5 == 1)
		{
			int curWorldIndex = (GlobalDataKeeper.runtime.levelToPlay.num - 1) / 5;
			PlayerPrefs.SetInt("lemur_head_animation_showed_" + (curWorldIndex + 1), 1);
		}
		GlobalDataKeeper.runtime.loadLevel("interface", true);

    }
	
	private void Update()
	{
		if (timeSinceActivated <= animTime)
		{
			// Linear count-up rounded by F0: at 0.75 s a score of 1000 shows 500.
			lbl_score.text = (GameController.score * timeSinceActivated / animTime).ToString("F0");
	      	lbl_bananas.text = (gainedBananas * timeSinceActivated / animTime).ToString("F0");

			timeSinceActivated += Time.deltaTime;
		}
		else if (timeSinceActivated != float.MaxValue) {
	      	lbl_score.text = GameController.score.ToString();
	      	lbl_bananas.text = gainedBananas.ToString();
      		timeSinceActivated = float.MaxValue;
		}

		// Escape closes only when this window is on top of the open-window stack.
		if (Input.GetKeyDown(KeyCode.Escape) && MenuController.runtime.openedWindows.Peek() == transform)
			btnCloseClick(null);
	}
}
