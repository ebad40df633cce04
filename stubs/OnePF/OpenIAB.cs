// Stand-in for the OpenIAB billing plugin (namespace OnePF): a store that answers unpaid. Init succeeds,
// the inventory owns no purchase and gives each queried product the store lists its details (Products),
// every purchase fails as cancelled by the user and every consume fails. Not the real plugin; nothing here
// can make a purchase succeed except a test's own call of the internal hook OpenIAB.TestPurchaseSucceeds.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace OnePF
{
    public static class OpenIAB
    {
        /// <summary>The code and message Google Play's helper gives when the user backs out of the purchase.</summary>
        internal const int UserCancelledCode = -1005;
        internal const string UserCancelledMessage = "User canceled";

        /// <summary>The products the store lists, each with its own price and type ("inapp" a product, "subs" a subscription).</summary>
        internal static readonly Dictionary<string, SkuDetails> Products = StorePrices.List.ToDictionary(p => p.Sku,
            p => new SkuDetails { Sku = p.Sku, Price = "$" + p.Price, CurrencyCode = p.Currency, ItemType = p.Type });

        static Purchase granted;   // set only by a test's own call of TestPurchaseSucceeds

        public static void mapSku(string sku, string storeName, string storeSku)
        {
            Console.WriteLine("[standin] billing map " + sku + " -> " + storeName + ":" + storeSku);
        }

        public static void init(Options options)
        {
            Console.WriteLine("[standin] billing init " + string.Join(",", options.availableStoreNames ?? new string[0]));
            Engine.Post(OpenIABEventManager.OnBillingSupported);
        }

        public static void queryInventory(string[] skus)
        {
            Console.WriteLine("[standin] billing query " + string.Join(",", skus ?? new string[0]) + ": no purchases");
            Engine.Post(() => OpenIABEventManager.OnQueryInventorySucceeded(new Inventory(skus)));
        }

        public static void purchaseProduct(string sku)
        {
            var purchase = granted;
            granted = null;
            if (purchase != null)
            {
                Console.WriteLine("[standin] billing purchase " + sku + ": succeeded (test hook)");
                Engine.Post(() => OpenIABEventManager.OnPurchaseSucceeded(purchase));
                return;
            }
            Console.WriteLine("[standin] billing purchase " + sku + ": failed " + UserCancelledCode + " " + UserCancelledMessage);
            Engine.Post(() => OpenIABEventManager.OnPurchaseFailed(UserCancelledCode, UserCancelledMessage));
        }

        public static void consumeProduct(Purchase purchase)
        {
            Console.WriteLine("[standin] billing consume " + purchase?.Sku + ": failed");
            Engine.Post(() => OpenIABEventManager.OnConsumePurchaseFailed("Item not owned"));
        }

        /// <summary>
        /// TEST HOOK, for a test's own call only: the next purchase succeeds with this purchase (purchaseSucceededEvent
        /// on the next frame). No key, setting, env var or player command reaches it.
        /// </summary>
        internal static void TestPurchaseSucceeds(Purchase purchase) => granted = purchase;
    }

    public static class OpenIABEventManager
    {
        public static event Action billingSupportedEvent;
        public static event Action<string> billingNotSupportedEvent;
        public static event Action<Inventory> queryInventorySucceededEvent;
        public static event Action<string> queryInventoryFailedEvent;
        public static event Action<Purchase> purchaseSucceededEvent;
        public static event Action<int, string> purchaseFailedEvent;
        public static event Action<Purchase> consumePurchaseSucceededEvent;
        public static event Action<string> consumePurchaseFailedEvent;

        internal static void OnBillingSupported() => billingSupportedEvent?.Invoke();
        internal static void OnQueryInventorySucceeded(Inventory inventory) => queryInventorySucceededEvent?.Invoke(inventory);
        internal static void OnPurchaseSucceeded(Purchase purchase) => purchaseSucceededEvent?.Invoke(purchase);
        internal static void OnPurchaseFailed(int code, string message) => purchaseFailedEvent?.Invoke(code, message);
        internal static void OnConsumePurchaseFailed(string error) => consumePurchaseFailedEvent?.Invoke(error);
    }

    public static class OpenIAB_Android
    {
        public const string STORE_GOOGLE = "com.google.play";
    }

    public class Options
    {
        public int checkInventoryTimeoutMs;
        public int discoveryTimeoutMs;
        public bool checkInventory;
        public OptionsVerifyMode verifyMode;
        public string[] prefferedStoreNames;
        public string[] availableStoreNames;
        public Dictionary<string, string> storeKeys;
        public SearchStrategy storeSearchStrategy;
    }

    public enum OptionsVerifyMode { VERIFY_EVERYTHING }
    public enum SearchStrategy { INSTALLER_THEN_BEST_FIT }

    /// <summary>No purchase is owned; each queried product the store lists has its details.</summary>
    public class Inventory
    {
        readonly string[] skus;
        internal Inventory(string[] skus = null) { this.skus = skus ?? new string[0]; }
        public Purchase GetPurchase(string sku) => null;
        public SkuDetails GetSkuDetails(string sku) =>
            Array.IndexOf(skus, sku) < 0 ? null : OpenIAB.Products.GetValueOrDefault(sku);
        public override string ToString() => "{purchaseMap:{},skuMap:{" + string.Join(",", skus) + "}}";
    }

    public class Purchase
    {
        public string Sku { get; internal set; }
        public string OriginalJson { get; internal set; }
        public string Signature { get; internal set; }
        public string PackageName { get; internal set; }
        public string Token { get; internal set; }
        public string OrderId { get; internal set; }
        public override string ToString() => "SKU:" + Sku + ";" + OriginalJson;
    }

    public class SkuDetails
    {
        public string Sku { get; internal set; }
        public string Price { get; internal set; }
        public string CurrencyCode { get; internal set; }
        public string ItemType { get; internal set; }
    }
}
