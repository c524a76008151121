/*
 * Pauseable in-game offer for one boost. It shows the boost's price in bananas or gems and lets
 * the player buy it or open the matching bank. Closing the popup in any way also clears the game's
 * pause flag.
 */
using UnityEngine;

public class IngameBoostPopup : MonoBehaviour 
{
	//Prefabs
	public UILabel lbl_Description;
	public UILabel lbl_Price;
	public UILabel lbl_gemsCount;
	
	public UISprite sprite_top_currency;
	public UISprite sprite_currency;
	public UISprite sprite_boost;

	//Not prefabs
	public GameObject root;
	public BoostInfo boost;

	void Start()
	{
		// FindChild yields null if no child is named "root", and the next line would then throw.
		root = transform.FindChild ("root").gameObject;
		root.GetComponent <UIAnchor>().uiCamera = UICamera.mainCamera;
	}
	
	void BuyButtonClicked()
	{
		// The popup closes and play resumes before the purchase check, so the same thing happens
		// whether the player can pay or not.
		gameObject.SetActive(false);
		GameController.runtime.isPaused = false;

		if(Singleton<CommonController>.Instance.checkCurrencyAmountForBoost(boost))
		{
			// The cost is debited before the wheel receives the boost, and only after the check
			// has passed.
			Singleton<CommonController>.Instance.debitCurrencyAmountForBoost(boost);
			Wheel.runtime.onBuyBoost(boost);
		}
		else
		{
			Singleton<CommonController>.Instance.showWinOutOf(boost);
		}
	}
	
	void OnClick()
	{		
		gameObject.SetActive(false);
		GameController.runtime.isPaused = false;
	}

	/// <summary>
	/// Only Bananas and Gems change the sprites and count; any other value changes nothing except
	/// the pixel-perfect refresh of the top sprite.
	/// </summary>
	public void setCurrency(BoostInfo.CurrencyType currency)
	{
		if(currency == BoostInfo.CurrencyType.Bananas)
		{
			sprite_currency.spriteName = "banan";
			sprite_currency.transform.localScale = new Vector3(37, 44, 1);
			
			sprite_top_currency.spriteName = "top_banan";
			lbl_gemsCount.text = GlobalDataKeeper.runtime.bananas.ToString();
			lbl_gemsCount.transform.localScale = new Vector3(28, 28, 1);

		}
		else if(currency == BoostInfo.CurrencyType.Gems)
		{
			sprite_currency.spriteName = "price-pearl";
			sprite_currency.transform.localScale = new Vector3(40, 40, 1);
			
			sprite_top_currency.spriteName = "wheel_cash";
			lbl_gemsCount.text = GlobalDataKeeper.runtime.gems.ToString();
			lbl_gemsCount.transform.localScale = new Vector3(32, 32, 1);
			
		}
		sprite_top_currency.MakePixelPerfect();
	}
	
	public void btnAddClick()
	{
		// Any currency other than Bananas maps to the gems bank.
		if(boost.currency == BoostInfo.CurrencyType.Bananas)
		{
			WinVCBank.bankType = WinVCBank.BankType.bananas;
		}
		else
		{
			WinVCBank.bankType = WinVCBank.BankType.gems;
		}

		// bankType is already set when OpenWindow creates the bank window, which opens as a popup
		// over the current screen.
		MenuController.runtime.OpenWindow(MenuController.Window.WinVCBank, true);
		OnClick();
	}
}
