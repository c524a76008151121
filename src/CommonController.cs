using UnityEngine;
using com.daltarix.madagascar.inapps;

/*
 * Pays for boosts from the player's bananas or gems and, when they fall short, offers the
 * smallest pack that covers the shortfall in the WinOutOf pop-up.
 */
public class CommonController : Singleton<CommonController>
{
	public void init()
	{
		// Instance has made the object that lives across scenes; nothing else to set up.
	}

	int currencyAmount(BoostInfo boost)
	{
		if (boost.currency == BoostInfo.CurrencyType.Bananas)
			return GlobalDataKeeper.runtime.bananas;
		return GlobalDataKeeper.runtime.gems;
	}

	public bool checkCurrencyAmountForBoost(BoostInfo boost)
	{
		return currencyAmount(boost) >= boost.price;
	}

	public void debitCurrencyAmountForBoost(BoostInfo boost)
	{
		if (boost.currency == BoostInfo.CurrencyType.Bananas)
			GlobalDataKeeper.runtime.bananas -= boost.price;
		else
			GlobalDataKeeper.runtime.gems -= boost.price;
	}

	public void returningCurrencyAmountForBoost(BoostInfo boost)
	{
		if (boost.currency == BoostInfo.CurrencyType.Bananas)
			GlobalDataKeeper.runtime.bananas += boost.price;
		else
			GlobalDataKeeper.runtime.gems += boost.price;
	}

	public void showWinOutOf(BoostInfo boost)
	{
		int shortfall = boost.price - currencyAmount(boost);
		if (boost.currency == BoostInfo.CurrencyType.Bananas)
		{
			int i = packIndex(purchasesInfo.bananasValues, shortfall);
			WinOutOf.outOfType = WinOutOf.OutOfType.bananas;
			WinOutOf.offer_count_bananas = purchasesInfo.bananasValues[i];
			WinOutOf.offer_price_bananas = purchasesInfo.bananasPrices[i];
			WinOutOf.buyBanannas = OpenIABHandler.buyBanan;
		}
		else
		{
			int i = packIndex(purchasesInfo.gemsValues, shortfall);
			WinOutOf.outOfType = WinOutOf.OutOfType.gems;
			WinOutOf.offer_count_gems = purchasesInfo.gemsValues[i];
			WinOutOf.offer_price_gems = purchasesInfo.gemsPrices[i];
			WinOutOf.buyGems = OpenIABHandler.buyJewel;
		}
		MenuController.runtime.OpenWindow(MenuController.Window.WinOutOf, true);
	}

	// The first (smallest) pack that covers the shortfall, else the biggest.
	int packIndex(int[] values, int shortfall)
	{
		for (int i = 0; i < values.Length; i++)
		{
			if (values[i] >= shortfall)
				return i;
		}
		return values.Length - 1;
	}
}
