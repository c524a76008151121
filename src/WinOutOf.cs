/*
 * Shows a "you ran out" offer for bananas, gems or energy, chosen by static fields that the caller
 * must set before opening the window, since Awake reads them only once. Banana and gem offers pass
 * a pack index to a purchase delegate. The energy offer spends gems, and when there are too few it
 * reopens itself as a gem offer. Every instance pauses the game and stays in the static runtime
 * list from Awake until OnDestroy.
 */
using UnityEngine;
using System.Collections.Generic;
using com.daltarix.madagascar.flurry;
using com.daltarix.madagascar.inapps;

public class WinOutOf : BaseWindow
{
	public enum OutOfType
	{
		bananas,
		gems,
		energy
	}

	/// <summary>
	/// Read only in Awake, so changing it affects the next window that opens, not this one.
	/// </summary>
	public static WinOutOf.OutOfType outOfType;

	public GameObject go_bananas;
	public GameObject go_pearls;
	public GameObject go_energy;

	public UILabel lbl_offer_count_bananas;
	public UILabel lbl_offer_price_bananas;
	public static int offer_count_bananas;
	public static float offer_price_bananas;
	/// <summary>
	/// Receives the index of the pack in purchasesInfo.bananasValues, not the pack count itself.
	/// </summary>
	public static System.Action<int> buyBanannas;

	public UILabel lbl_offer_count_gems;
	public UILabel lbl_offer_price_gems;
	public static int offer_count_gems;
	public static float offer_price_gems;
	public static System.Action<int> buyGems;

	public UILabel lbl_offer_price_energy;
	public UILabel lbl_timer_energy;

	public float offer_price_energy;
	public UILabel lbl_count_energy;
	public UISprite energy_icon;

	public static List<WinOutOf> runtime = new List<WinOutOf>();

	void Awake()
	{
		if(outOfType == OutOfType.bananas)
		{
			go_bananas.SetActive(true);
			lbl_offer_count_bananas.text = offer_count_bananas.ToString();
			lbl_offer_price_bananas.text = offer_price_bananas.ToString("F2") + "$";
		}
		else if (outOfType == OutOfType.gems)
		{
			go_pearls.SetActive(true);
			lbl_offer_count_gems.text = offer_count_gems.ToString();
			lbl_offer_price_gems.text = offer_price_gems.ToString("F2") + "$";
		}
		else if (outOfType == OutOfType.energy)
		{
			go_energy.SetActive(true);
			// The energy price is fixed here on every open and overwrites any inspector value;
			// endEnergyAnimatiuon later deducts this same amount.
			offer_price_energy = 20;
			lbl_offer_price_energy.text = offer_price_energy.ToString("F0");
		}

		if(GameController.runtime != null)
			GameController.runtime.isPaused = true;

		runtime.Add(this);
	}

	void btn_BuyBananasClicked()
	{
		if(buyBanannas == null)
		{
			Debug.LogError("NOT CHOOSED PRICE BANANAS");
			btnCloseClick(null);
			return;
		}

		// The pack count is read back from the label written in Awake and looked up in the pack
		// table to get its index. Non-numeric label text makes int.Parse throw. A count missing
		// from the table is only logged, and the window still closes.
		int cur = int.Parse(lbl_offer_count_bananas.text);
		int goodIndex = -1;
		for(int i=0; i<purchasesInfo.bananasValues.Length; i++)
		{
			if(purchasesInfo.bananasValues[i] == cur)
			{
				goodIndex = i;
				break;
			}
		}

		if(goodIndex == -1)
		{
			Debug.LogError("NOT FOUND INDEX FOR PURCHASE");
		}
		else
		{
			buyBanannas(goodIndex);
		}

		btnCloseClick(null);
	}

	void btn_BuyGemsClicked()
	{
		if(buyGems == null)
		{
			Debug.LogError("NOT CHOOSED PRICE GEMS");
			btnCloseClick(null);
			return;
		}

		int cur = int.Parse(lbl_offer_count_gems.text);
		int goodIndex = -1;
		for(int i=0; i<purchasesInfo.gemsValues.Length; i++)
		{
			if(purchasesInfo.gemsValues[i] == cur)
			{
				goodIndex = i;
				break;
			}
		}

		if(goodIndex == -1)
		{
			Debug.LogError("NOT FOUND INDEX FOR PURCHASE");
		}
		else
		{
			buyGems(goodIndex);
		}

		btnCloseClick(null);
	}

	void btn_BuyEnergyClicked()
	{
		//если не хватает гемов то открывается окно покупки гемов я покупки гемов, гемы соответственно увеличиваются. 
		if(GlobalDataKeeper.runtime.gems < offer_price_energy)
		{
			// Rewrites the shared static state to the first gem pack and opens a second WinOutOf
			// on top of this one, leaving the energy window open underneath.
			outOfType = OutOfType.gems;
			buyGems = OpenIABHandler.buyJewel;
			offer_count_gems = purchasesInfo.gemsValues[0];
			offer_price_gems = purchasesInfo.gemsPrices[0];
			MenuController.runtime.OpenWindow (MenuController.Window.WinOutOf, true);
			return;
		}

		WinMap.runtime.touchBlock.SetActive(true);
		FlurryHandler.Instance.BuyEnergy();

		startEnergyAnimation();
	}

	void startEnergyAnimation()
	{
		float animTime = 0.6f;
		TweenScale.Begin(energy_icon.gameObject, animTime, energy_icon.transform.localScale / 2);

		TweenPosition tp = TweenPosition.Begin(energy_icon.gameObject, animTime, WinMap.runtime.lbl_energy.transform.localPosition);
		tp.method = UITweener.Method.EaseIn;
		Vector3 save = energy_icon.transform.localScale; //записываем текущий скейл, т.к. комонента перетаскивания иконки сохраняет его в позицию
		// Reparenting the icon under the label's parent puts both in the same local space, so the
		// label's localPosition can serve as the target. The icon stops 50 units left of the
		// label. tp.from is set after the move because reparenting changes localPosition.
		energy_icon.transform.parent = WinMap.runtime.lbl_energy.transform.parent;
		tp.to = WinMap.runtime.lbl_energy.transform.localPosition - new Vector3(50, 0, 0);
		tp.from = energy_icon.transform.localPosition;
		energy_icon.transform.localScale = save;
		// The tween calls this method by name on eventReceiver, so the string must match the
		// method's spelling exactly.
		tp.callWhenFinished =  "endEnergyAnimatiuon";
		tp.eventReceiver = gameObject;
	}

	void endEnergyAnimatiuon()
	{
		Destroy(energy_icon.gameObject);
		
		// update energy and gems
		GlobalDataKeeper.runtime.energy = 5;
		GlobalDataKeeper.runtime.gems -= (int)offer_price_energy;

		WinMap.runtime.touchBlock.SetActive(false);
		btnCloseClick(null);
	}

	void Update()
	{
		if(go_energy.activeSelf)
		{
			// Remaining time is the recharge period minus the time since the last gain. For
			// example, a 30-minute period with 12:15 elapsed shows 17:45.
			int min = GlobalDataKeeper.runtime.time_energyRecharge.Subtract(System.DateTime.Now.Subtract(GlobalDataKeeper.runtime.time_lastEnergyGain)).Minutes;
			int sec = GlobalDataKeeper.runtime.time_energyRecharge.Subtract(System.DateTime.Now.Subtract(GlobalDataKeeper.runtime.time_lastEnergyGain)).Seconds;
			int hour = GlobalDataKeeper.runtime.time_energyRecharge.Subtract(System.DateTime.Now.Subtract(GlobalDataKeeper.runtime.time_lastEnergyGain)).Hours;
			
			if(min == 0 && sec == 0 && hour != 0)
				min = 60; //случай хак фейса. когда прошло 1 час + 32 минуты. невероятно но я таких случаев встречал )
			
			lbl_timer_energy.text = "+1 in " + min.ToString("D2") + ":" + sec.ToString("D2");
		}
		
		lbl_count_energy.text = "You Have\n" + GlobalDataKeeper.runtime.energy + "/5";
	}

	void btnCloseClick(BaseButton btn)
	{
		// Pops the top of the menu stack, so this window must be topmost; OnDestroy then unpauses
		// the game and removes the window from the list.
		MenuController.runtime.openedWindows.Pop ();
		GameObject.Destroy (this.gameObject);
	}

	void OnDestroy()
	{
		if(GameController.runtime != null)
			GameController.runtime.isPaused = false;

		runtime.Remove(this);
	}
}
