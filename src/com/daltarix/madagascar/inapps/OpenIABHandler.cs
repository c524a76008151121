/*
 * Sets up in-app billing through OpenIAB and credits bought currency packs. Awake keeps a single
 * static instance, initialises the stores and fills SKUS, whose slots 0-3 are banana packs and
 * slots 4-7 are gem packs, each in purchasesInfo order. Once billing is supported, the inventory
 * is queried. Purchases found there, or reported by a successful buy, are matched against SKUS. A
 * match adds the pack amount to GlobalDataKeeper, saves it to PlayerPrefs, consumes the product
 * and reports it to Flurry ten seconds later.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using OnePF;
using com.daltarix.madagascar.flurry;

namespace com.daltarix.madagascar.inapps
{
    public class OpenIABHandler : MonoBehaviour
    {
        static private string _prefixBananasSku;
        static private string _prefixGemsSku;
        
        protected  string m_publicKey = "YOUR_GOOGLE_PLAY_PUBLIC_KEY";
        
        public static OpenIABHandler runtime;

        /// <summary>
        /// Eight slots, because purchasesInfo has four banana packs and four gem packs.
        /// </summary>
        private static string[] SKUS = new string[8];
		
		private void OnEnable()
		{
			// The subscriptions live in OnEnable/OnDisable, so a disabled handler neither queries
			// nor credits purchases.
			OpenIABEventManager.billingSupportedEvent += billingSupportedEvent;
			OpenIABEventManager.queryInventorySucceededEvent += queryInventorySucceededEvent;
			OpenIABEventManager.purchaseSucceededEvent += purchaseSucceededEvent;
		}

		private void OnDisable()
		{
			OpenIABEventManager.billingSupportedEvent -= billingSupportedEvent;
			OpenIABEventManager.queryInventorySucceededEvent -= queryInventorySucceededEvent;				
			OpenIABEventManager.purchaseSucceededEvent -= purchaseSucceededEvent;
		}
		
		void Awake()
		{
			// Only the first instance becomes runtime; a later one removes its own component
			// before it can initialise billing again.
			if(runtime != null)
			{
				Debug.LogError("second OpenIABHandler Object");
				Destroy(this);
				return;
			}
			runtime = this;

			var options = new Options();
			options.storeKeys = new Dictionary<string, string>{
				
				{OpenIAB_Android.STORE_GOOGLE, m_publicKey}};
			// The order of the preferred stores decides which store OpenIAB tries first when
			// several are available.
			options.prefferedStoreNames = new[]{OpenIAB_Android.STORE_AMAZON, OpenIAB_Android.STORE_GOOGLE, OpenIAB_iOS.STORE};
			OpenIAB.init(options);
			
			initSKUS();
		}
		
		private void initSKUS()
		{
			bool isVendingEnabled = true;
			bool isIOS = false;
						
			// When AmazonChecker reports Amazon, SKU suffixes come from prices with the decimal
			// point removed; otherwise they come from the pack amounts, e.g. bundle +
			// ".bananas5500".
			AmazonChecker amazonChecker = AmazonChecker.getInstance();
			if(amazonChecker.isAmazon()) isVendingEnabled = true;
			else isVendingEnabled = false;
						
			if(isIOS)
			{
				_prefixBananasSku 		= GlobalConstants.BundleName + ".bananas";
				_prefixGemsSku 			= GlobalConstants.BundleName + ".pearls";
				
				for(int i = 0; i < purchasesInfo.bananasPrices.Length; ++i)
				{
					SKUS[i]	= _prefixBananasSku + purchasesInfo.bananasValues[i].ToString();
				}
				for(int i = 0; i < purchasesInfo.gemsPrices.Length; ++i)
				{
					SKUS[i + 4]	= _prefixGemsSku + purchasesInfo.gemsValues[i].ToString();
				}
			}
			else
			if(isVendingEnabled)
			{
				_prefixBananasSku 		= GlobalConstants.BundleName + ".banan";
				_prefixGemsSku 			= GlobalConstants.BundleName + ".jewel";
				
				for(int i = 0; i < purchasesInfo.bananasPrices.Length; ++i)
				{
					// E.g. a price of 0.99 becomes "099", giving bundle + ".banan099".
					SKUS[i]	= _prefixBananasSku + ParsingPriceInString(purchasesInfo.bananasPrices[i]);
				}
				for(int i = 0; i < purchasesInfo.gemsPrices.Length; ++i)
				{
					SKUS[i + 4]	= _prefixGemsSku + ParsingPriceInString(purchasesInfo.gemsPrices[i]);
				}
			}
			else
			{
				_prefixBananasSku 		= GlobalConstants.BundleName + ".bananas";
				_prefixGemsSku 			= GlobalConstants.BundleName + ".pearls";
				
				for(int i = 0; i < purchasesInfo.bananasPrices.Length; ++i)
				{
					SKUS[i]	= _prefixBananasSku + purchasesInfo.bananasValues[i].ToString();
				}
				for(int i = 0; i < purchasesInfo.gemsPrices.Length; ++i)
				{
					SKUS[i + 4]	= _prefixGemsSku + purchasesInfo.gemsValues[i].ToString();
				}
			}
		}
		
		private void billingSupportedEvent()
		{
			Debug.Log(SKUS);
			// The query triggers queryInventorySucceededEvent, which credits any purchases still
			// owned.
			OpenIAB.queryInventory(SKUS);
		}
		
		private void queryInventorySucceededEvent(Inventory inventory)
		{
			List<Purchase> purchases =  inventory.GetAllPurchases();
			if(purchases.Count > 0)
			{
				CheckPurchases(purchases);
			}
		}

		private void purchaseSucceededEvent(Purchase purchase)
		{
			CheckPurchase(purchase);			
		}
		
		private void CheckPurchase(Purchase purchase)
		{
			List<Purchase> purchases = new List<Purchase>(1);
			purchases.Add(purchase);
			CheckPurchases(purchases);
		}
		
		/// <summary>
		/// The loop runs over the four pack indexes and checks each one against both the banana
		/// slot i and the gem slot i + 4. Handling stops at the first purchase that matches,
		/// because of the returns.
		/// </summary>
		private void CheckPurchases(List<Purchase> purchases)
		{	
			foreach(var target in purchases)
			{
				for(int i = 0; i < purchasesInfo.bananasValues.Length; ++i)
				{
					string sku_0 = SKUS[i];
					string sku_1 = SKUS[i + 4];
					if(target.Sku == sku_0)
					{
						GlobalDataKeeper.runtime.bananas += purchasesInfo.bananasValues[i];
						PlayerPrefs.SetInt("bananas", GlobalDataKeeper.runtime.bananas);
						PlayerPrefs.Save();
						// Consuming the product lets the same pack be bought again, and it keeps a
						// later inventory query from crediting it a second time.
						OpenIAB.consumeProduct(target);
						
						StartCoroutine(FlurryEventBuyWithDelay("bananas", i));
						return;
					}
					if(target.Sku == sku_1)
					{
						GlobalDataKeeper.runtime.gems += purchasesInfo.gemsValues[i];
						PlayerPrefs.SetInt("gems", GlobalDataKeeper.runtime.gems);
						PlayerPrefs.Save();
						OpenIAB.consumeProduct(target);
						
						StartCoroutine(FlurryEventBuyWithDelay("gems", i));

						return;
					}
				}
			}
		}

        /// <summary>
        /// Waits ten seconds, then sends the Flurry purchase event with the currency name and the
        /// pack index.
        /// </summary>
        IEnumerator FlurryEventBuyWithDelay(string s, int i)
        {
            yield return new WaitForSeconds(10); // Wait 10 seconds
            FlurryHandler.Instance.BuyCurrency(s, i);
        }
		
		/// <summary>
		/// The index is the pack position 0-3, and it is shifted into the gem half of SKUS.
		/// </summary>
		static public void buyJewel(int index)
		{
			OpenIAB.purchaseProduct(SKUS[index+4], string.Empty);
		}
		static public void buyBanan(int index)
		{
			OpenIAB.purchaseProduct(SKUS[index], string.Empty);
		}
		
		/// <summary>
		/// Uses the invariant culture so the separator is always '.', then drops it; e.g. 19.99
		/// gives "1999". A price that formats without a '.', such as 5, gives an empty string.
		/// </summary>
		static private string ParsingPriceInString(float price)
		{
			string temp = price.ToString(CultureInfo.InvariantCulture);
			for(int i = 0; i < temp.Length; ++i)
			{
				if(temp[i] == '.')
					return temp.Remove(i, 1);
			}
			return string.Empty;
		}
    }
}
