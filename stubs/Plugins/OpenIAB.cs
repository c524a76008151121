// Stands in for the in-app billing SDK (namespace OnePF). Billing here answers unpaid: a purchase is
// refused (logged, no purchaseSucceededEvent). Only test code may set OpenIAB.paidForTests to have purchases succeed.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace OnePF
{
    public class Options
    {
        public Dictionary<string, string> storeKeys = new Dictionary<string, string>();
        public string[] prefferedStoreNames = new string[0];
    }

    public class Purchase
    {
        public string Sku { get; internal set; }
    }

    public class Inventory
    {
        readonly List<Purchase> purchases;
        internal Inventory(IEnumerable<Purchase> owned) { purchases = new List<Purchase>(owned); }
        public List<Purchase> GetAllPurchases() { return new List<Purchase>(purchases); }
    }

    public static class OpenIAB_Android
    {
        public static readonly string STORE_GOOGLE = "com.google.play";
        public static readonly string STORE_AMAZON = "com.amazon.apps";
    }

    public static class OpenIAB_iOS
    {
        public static readonly string STORE = "appstore";
    }

    public static class OpenIABEventManager
    {
        public static event Action billingSupportedEvent;
        public static event Action<Inventory> queryInventorySucceededEvent;
        public static event Action<Purchase> purchaseSucceededEvent;

        // Events reach the game on the main loop, after the call that caused them has returned.
        internal static void BillingSupported() { Player.Post(() => { if (billingSupportedEvent != null) billingSupportedEvent(); }); }
        internal static void Inventory(Inventory i) { Player.Post(() => { if (queryInventorySucceededEvent != null) queryInventorySucceededEvent(i); }); }
        internal static void Bought(Purchase p) { Player.Post(() => { if (purchaseSucceededEvent != null) purchaseSucceededEvent(p); }); }
    }

    public static class OpenIAB
    {
        /// Test code only: makes purchases succeed. Nothing else (no key, setting or variable) sets it.
        public static bool paidForTests;

        static Options options;
        static readonly List<Purchase> owned = new List<Purchase>();

        public static void init(Options options)
        {
            OpenIAB.options = options;
            Debug.Log("OpenIAB: init, stores " + string.Join(",", options.prefferedStoreNames ?? new string[0]));
            OpenIABEventManager.BillingSupported();
        }

        /// The purchases owned and not consumed yet among the given products.
        public static void queryInventory(string[] skus)
        {
            if (options == null) { Debug.Log("OpenIAB: inventory asked before init"); return; }
            var found = owned.FindAll(p => skus == null || Array.IndexOf(skus, p.Sku) >= 0);
            OpenIABEventManager.Inventory(new Inventory(found));
        }

        public static void purchaseProduct(string sku, string developerPayload = "")
        {
            Debug.Log("OpenIAB: purchase " + sku);
            if (options == null) { Debug.Log("OpenIAB: purchase refused, billing not initialised"); return; }
            if (!paidForTests) { Debug.Log("OpenIAB: purchase of " + sku + " not paid"); return; }
            var p = new Purchase { Sku = sku };
            owned.Add(p);
            OpenIABEventManager.Bought(p);
        }

        public static void consumeProduct(Purchase purchase)
        {
            if (owned.Remove(purchase)) Debug.Log("OpenIAB: consumed " + purchase.Sku);
        }
    }
}
