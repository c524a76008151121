/*
 * Currency bank for bananas or gems, chosen by the static bankType, which must be set before the
 * window starts. Start restyles the icons and labels for that type and fills four offers from the
 * purchasesInfo tables. Each buy button passes a fixed index from 0 to 3 to the matching purchase
 * handler. The game is paused in Start and unpaused only by btnCloseClick.
 */
using UnityEngine;
using System.Collections.Generic;
using com.daltarix.madagascar.inapps;

public class WinVCBank : BaseWindow
{
	public enum BankType
	{
		bananas,
		gems
	}

	public static WinVCBank runtime;

	public static BankType bankType;

	public UISprite cur_price_label;
	public List<UISprite> lines_old_price = new List<UISprite>();
	public List<UISprite> sprite_currencyIcons = new List<UISprite>();

	public List<UILabel> lbl_offers = new List<UILabel>();
	public List<UILabel> lbl_old_offers = new List<UILabel>();
	private List<int> curValues;

	void Awake()
	{
		runtime = this;
	}

	protected override void Start ()
	{
		base.Start();

		if(bankType == BankType.bananas)
		{
			sprite_currencyIcons[0].spriteName = "buy_pos1";
			sprite_currencyIcons[1].spriteName = "buy_pos2";
			sprite_currencyIcons[2].spriteName = "buy_pos3-4";
			sprite_currencyIcons[3].spriteName = "buy_pos3-4";

			//fix values def(+6x) + pos(depends of picture)
			foreach(UILabel offer in lbl_offers)
			{
				offer.transform.localScale-=new Vector3(6,6);
			}
			foreach(UISprite sprite in sprite_currencyIcons)
				sprite.transform.localPosition+=new Vector3(-5,15);

			// lbl_offers later reads this copy, so the table needs at least as many values as
			// there are offer labels.
			curValues = new List<int>(purchasesInfo.bananasValues);
			for(int i = 0; i < lbl_old_offers.Count; i++)
			{
				// The old price for offer i is the first value times the next price plus 0.01. For
				// example, a value of 100 and a price of 4.99 gives about 500.
				lbl_old_offers[i].text = (curValues[0]*(purchasesInfo.bananasPrices[i + 1] + 0.01f)).ToString();
			}
			cur_price_label.spriteName = "19-99";

		}
		else if(bankType == BankType.gems)
		{
			sprite_currencyIcons[0].spriteName = "buy_ppos1";
			sprite_currencyIcons[1].spriteName = "buy_ppos2";
			sprite_currencyIcons[2].spriteName = "buy_ppos-3";
			sprite_currencyIcons[3].spriteName = "buy_ppos-4";

			//fix labels old
			foreach(UISprite line in lines_old_price)
				line.transform.localScale-=new Vector3(35,5);

			curValues = new List<int>(purchasesInfo.gemsValues);
			for(int i = 0; i < lbl_old_offers.Count; i++)
			{
				lbl_old_offers[i].text = (curValues[0]*(purchasesInfo.gemsPrices[i + 1] + 0.01f)).ToString();
			}
			cur_price_label.spriteName = "9-99";
		}

		//fixing all icons positions
		foreach(UISprite icon in sprite_currencyIcons)
		{
			icon.MakePixelPerfect();
		}

		for(int i=0; i<lbl_offers.Count; i++)
		{
			lbl_offers[i].text = curValues[i].ToString();
		}

		if(GameController.runtime != null)
			GameController.runtime.isPaused = true;
	}

	/// <summary>
	/// The four handlers map to offer indices 0 to 3 in order.
	/// </summary>
	void buyButton_1()
	{
		addCurrency(0);
	}

	void buyButton_5()
	{
		addCurrency(1);
	}

	void buyButton_10()
	{
		addCurrency(2);
	}
	
	void buyButton_20()
	{
		addCurrency(3);
	}

	void addCurrency(int offerIndex)
	{
		if(bankType == BankType.bananas)
		{
			// Only indices 0 to 3 reach the purchase handler; any other index is only logged.
			if(offerIndex >= 0 && offerIndex <= 3)
			{
				OpenIABHandler.buyBanan(offerIndex);
			}
			else Debug.LogError("incorrect bank index");
		}
		else if(bankType == BankType.gems)
		{
			if(offerIndex >= 0 && offerIndex <= 3)
			{
				OpenIABHandler.buyJewel(offerIndex);
			}
			else Debug.LogError("incorrect bank index");
		}
	}

	void btnCloseClick(BaseButton btn)
	{
		MenuController.runtime.openedWindows.Pop();

		if(GameController.runtime != null)
			GameController.runtime.isPaused = false;

		GameObject.Destroy(this.gameObject);
	}
	
	void Update()
	{
		// Escape closes the window only while it is on top of the menu stack.
		if(Input.GetKeyDown(KeyCode.Escape) && MenuController.runtime.openedWindows.Peek() == transform)
		{
			btnCloseClick(null);
		}
	}

	void OnDestroy()
	{
		runtime = null;
	}
}
