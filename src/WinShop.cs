/*
 * Pre-level window for the selected level that shows earned stars, any uncompleted goal, and which
 * of three boosts the level number unlocks. Clicking a boost ticks and pays for it. Unticking it,
 * or closing the window, refunds it. Play spends one energy, logs the bought boosts and loads the
 * game scene after an energy animation; with no energy it opens the out-of-energy offer instead.
 * Levels 5, 6 and 10 also open the tutorial after a short delay.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using com.daltarix.madagascar.flurry;

public class WinShop : BaseWindow
{
	public static WinShop runtime;

	[SerializeField]
	public BoostBtn[] boostBtn;

	public List<UISprite> sprites_boostsLocked;
	
	public List<UILabel> highscoreLabels;
	public UISprite sprite_star1;
	public UISprite sprite_star2;
	public UISprite sprite_star3;

	public BaseButton btnPlay;
	
	public GameObject go_scoreBoard;
	public GameObject go_Goals;

	public GameObject prefab_energyAnim;

	private GameObject _energyAnim;
	private bool _disabledNativeBack;

	void Awake()
	{
		runtime = this;

		GoalInfo goal = GlobalDataKeeper.runtime.selectedLevel.staticInfo.goal;
		// A goal with no type, or one already completed, is treated as absent and its panel is
		// hidden.
		if(goal.type == GoalInfo.Type.None || goal.isCompleted)
			goal = null;

		if(goal != null)
		{
			go_Goals.SetActive(true);
			go_Goals.GetComponentInChildren<UILabel>().text = goal.text;
		}
		else
		{
			go_Goals.SetActive(false);
		}
	}
	
	protected override void Start ()
	{
		base.Start ();

		//stars
		if(GlobalDataKeeper.runtime.selectedLevel.gainedStars > 0) { sprite_star1.spriteName = "star"; } else { sprite_star1.spriteName = "empty-star"; }
		if(GlobalDataKeeper.runtime.selectedLevel.gainedStars > 1) { sprite_star2.spriteName = "star"; } else { sprite_star2.spriteName = "empty-star"; }
		if(GlobalDataKeeper.runtime.selectedLevel.gainedStars > 2) { sprite_star3.spriteName = "star"; } else { sprite_star3.spriteName = "empty-star"; }

		// Sorting by GameObject name fixes what indices 0 to 2 mean, whatever the inspector order;
		// sprites_boostsLocked must be ordered the same way.
		boostBtn = boostBtn.OrderBy(a=>a.name).ToArray();

		//boosts visible /unvisible/ locked
		if(GlobalDataKeeper.runtime.selectedLevel.num < 6)
		{
			boostBtn[0].gameObject.SetActive(false);
			boostBtn[1].gameObject.SetActive(false);
			boostBtn[2].gameObject.SetActive(false);
		}
		else if(GlobalDataKeeper.runtime.selectedLevel.num < 9) //представляет собой число уровня
		{
			boostBtn[0].gameObject.SetActive(true);
			boostBtn[1].gameObject.SetActive(false);
			boostBtn[2].gameObject.SetActive(false);
		}
		else if(GlobalDataKeeper.runtime.selectedLevel.num == 9) //!!!представляет собой число уровня
		{
			boostBtn[0].gameObject.SetActive(true);
			boostBtn[1].gameObject.SetActive(false);
			boostBtn[2].gameObject.SetActive(true);
		}
		else if(GlobalDataKeeper.runtime.selectedLevel.num == 10)  //!!!представляет собой число уровня
		{
			boostBtn[0].gameObject.SetActive(true);
			boostBtn[1].gameObject.SetActive(true);
			boostBtn[2].gameObject.SetActive(true);
		}

		//buttons
		btnPlay.setSprite("play-empty");
		
		//sprites_boostsLocked & labels for boosts
		for(int i = 0; i<3 ; i++)
		{
			// Each hidden boost shows its lock sprite, and each shown boost shows its price label.
			sprites_boostsLocked[i].gameObject.SetActive(!boostBtn[i].gameObject.activeSelf);
			boostBtn[i].price.gameObject.SetActive(boostBtn[i].gameObject.activeSelf);
		}

		//open tutorial
		if(GlobalDataKeeper.runtime.selectedLevel.num == 5 || GlobalDataKeeper.runtime.selectedLevel.num == 6 || GlobalDataKeeper.runtime.selectedLevel.num == 10)
		{
			WinMap.runtime.touchBlock.SetActive(true);
			int priceIndex = -1;
			// On level 6 boost 0, and on level 10 boost 1, is labelled free and made unclickable
			// for the tutorial.
			if(GlobalDataKeeper.runtime.selectedLevel.num == 6) priceIndex = 0;
			if(GlobalDataKeeper.runtime.selectedLevel.num == 10) priceIndex = 1;

			if(priceIndex != -1)
			{
				runtime.boostBtn[priceIndex].price.text = "free"; //set "free" text for tutorial
				runtime.boostBtn[priceIndex].GetComponent<BoxCollider>().enabled = false; //turn off clickng of iot
			}

			StartCoroutine(openTutorialDelayed());
		}

		FlurryHandler.Instance.SaveHardAndSoftCurrency();
	}

	private IEnumerator openTutorialDelayed()
	{
		yield return new WaitForSeconds(0.5f);
		WinMap.runtime.touchBlock.SetActive(false);

		Tutorial.curStep = 0;
		MenuController.runtime.OpenWindow(MenuController.Window.WinTutorial, true);
	}

	void btnPlayClick(BaseButton btn)
	{
		if(GlobalDataKeeper.runtime.energy > 0)
		{
			for(int i=0; i<boostBtn.Length; i++)
			{
				if(boostBtn[i].boostBuyed)
				{
					FlurryHandler.Instance.BuyBoost(boostBtn[i].boostType, "LevelMenu");
				}
			}

			FlurryHandler.Instance.SaveEnergyAndAttempt();
			//decriment energy and save
			GlobalDataKeeper.runtime.energy--;
			
			//start game
			GlobalDataKeeper.fromLevel = true;

			StartCoroutine(startGameDelayed());		
		}
		else
		{
			// Only outOfType is set, because the energy branch of WinOutOf reads no other static
			// field.
			WinOutOf.outOfType = WinOutOf.OutOfType.energy;
			MenuController.runtime.OpenWindow(MenuController.Window.WinOutOf, true);
		}
	}

	private IEnumerator startGameDelayed()
	{
		// Escape is ignored and UI touch and mouse input are off until the animation ends, so the
		// window can't be closed or clicked during the transition.
		_disabledNativeBack = true;

		UICamera.mainCamera.GetComponent<UICamera>().useTouch = false;
		UICamera.mainCamera.GetComponent<UICamera>().useMouse = false;

		_energyAnim = Instantiate(prefab_energyAnim) as GameObject;
		_energyAnim.transform.parent = transform.FindChild("root");
		_energyAnim.transform.localScale = new Vector3(1.17f, 1.17f, 1);
		_energyAnim.transform.localPosition = _energyAnim.transform.position + new Vector3(0, -69, 0);
		_energyAnim.animation.Play(); //AnimEnergySubtrack

		// Polls once per frame until the animation stops playing.
		while(_energyAnim.animation.isPlaying)
			yield return true;

		UICamera.mainCamera.GetComponent<UICamera>().useTouch = true;
		UICamera.mainCamera.GetComponent<UICamera>().useMouse = true;

		UIRootScale.isPopUp = false;
		GlobalDataKeeper.runtime.loadLevel("game", true);
	}
	
	void btnCloseClick(BaseButton btn)
	{
		clearBuyedBoost();

		GameObject.Destroy(this.gameObject);
		MenuController.runtime.openedWindows.Pop ();
	}

	void boostClick(BaseButton btn)
	{
		BoostBtn boostBtnComponent = btn.GetComponent<BoostBtn>();
		BoostInfo.Type boostType = boostBtnComponent.boostType;
		BoostInfo boostInfo = boostBtnComponent.boostInfo;

		// Clicking a bought boost unticks and refunds it. Otherwise the boost is ticked and
		// debited if the player can afford it, or the out-of window opens.
		if(boostBtnComponent.boostBuyed)
		{ 
			boostBtnComponent.switchTickBuying();
			CommonController.Instance.returningCurrencyAmountForBoost(boostInfo);
		}
		else
		{
			if(CommonController.Instance.checkCurrencyAmountForBoost(boostInfo)){
				boostBtnComponent.switchTickBuying();
				CommonController.Instance.debitCurrencyAmountForBoost(boostInfo);
			}else{
				CommonController.Instance.showWinOutOf(boostInfo);
			}
		}
	}
	
	void btnCloseGoalsClick()
	{ go_Goals.SetActive(false); }
	
	void btnInfoClick(BaseButton btn)
	{
		MenuController.runtime.OpenWindow(MenuController.Window.WinEmpty, true);
	}
	
	void OpenGoalsList()
	{
		if(WinGoals.runtime == null)
		{
			WinGoals.mode = WinGoals.VisualMode.GoalsList;
			MenuController.runtime.OpenWindow(MenuController.Window.WinGoals, true);
		}
	}

	void Update()
	{
		if(Input.GetKeyDown(KeyCode.Escape) && MenuController.runtime.openedWindows.Peek() == this.transform && !_disabledNativeBack)
		{
			btnCloseClick(null);
		}
	}

	void OnDestroy()
	{
		// Clears the static reference so other code sees no open shop.
		runtime = null;
	}

	void clearBuyedBoost()
	{
		for(int i=0; i<boostBtn.Length; i++)
		{
			if(boostBtn[i].boostBuyed)
			{
				boostBtn[i].switchTickBuying();

				// Boosts labelled "free" by the tutorial setup in Start are unticked without a
				// refund.
				if(boostBtn[i].price.text != "free")
				{
					CommonController.Instance.returningCurrencyAmountForBoost(boostBtn[i].boostInfo);
				}
			}
		}
	}
}
