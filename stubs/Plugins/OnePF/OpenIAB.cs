// Stand-in for the OnePF OpenIAB in-app billing plug-in: a store that answers at once and unpaid.
// Billing is supported (unless RunBillingSupported is false); the inventory lists each queried SKU
// with details made from the SKU itself (see Details); nothing is owned and purchases fail as not
// paid, unless a test's own call marked the SKU paid (TestMarkPaid) or owned (TestMarkOwned).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;

namespace OnePF
{
    public enum OptionsVerifyMode { VERIFY_EVERYTHING, VERIFY_SKIP, VERIFY_ONLY_KNOWN }

    public class Options
    {
        public OptionsVerifyMode verifyMode;
        public Dictionary<string, string> storeKeys = new Dictionary<string, string>();
    }

    public static class OpenIAB_iOS { public const string STORE = "appstore"; }
    public static class OpenIAB_Android
    {
        public const string STORE_GOOGLE = "com.google.play";
        public const string STORE_AMAZON = "com.amazon.apps";
    }

    public class SkuDetails
    {
        public string Sku { get; internal set; }
        public string Title { get; internal set; }
        public string Description { get; internal set; }
        public string Price { get; internal set; }
        public override string ToString() { return Sku + ": " + Title + ", " + Price; }
    }

    public class Purchase
    {
        public string Sku { get; internal set; }
        public string OrderId { get; internal set; }
        public string DeveloperPayload { get; internal set; }
        public override string ToString() { return "Purchase " + Sku + " order " + OrderId; }
    }

    public class Inventory
    {
        internal readonly Dictionary<string, SkuDetails> Skus = new Dictionary<string, SkuDetails>();
        internal readonly Dictionary<string, Purchase> Purchases = new Dictionary<string, Purchase>();

        public bool HasDetails(string sku) { return Skus.ContainsKey(sku); }
        public SkuDetails GetSkuDetails(string sku) { SkuDetails d; return Skus.TryGetValue(sku, out d) ? d : null; }
        public bool HasPurchase(string sku) { return Purchases.ContainsKey(sku); }
        public Purchase GetPurchase(string sku) { Purchase p; return Purchases.TryGetValue(sku, out p) ? p : null; }
        public List<string> GetAllOwnedSkus() { return Purchases.Keys.ToList(); }

        public override string ToString()
        {
            return "Inventory {skus: " + string.Join("; ", Skus.Values) + "} {owned: " + string.Join(", ", Purchases.Keys) + "}";
        }
    }

    public static class OpenIABEventManager
    {
        public static Action billingSupportedEvent;
        public static Action<string> billingNotSupportedEvent;
        public static Action<Inventory> queryInventorySucceededEvent;
        public static Action<string> queryInventoryFailedEvent;
        public static Action<Purchase> purchaseSucceededEvent;
        public static Action<int, string> purchaseFailedEvent;
        public static Action<Purchase> consumePurchaseSucceededEvent;
        public static Action<string> consumePurchaseFailedEvent;
        public static Action<string> transactionRestoredEvent;
        public static Action<string> restoreFailedEvent;
        public static Action<string> restoreSucceededEvent;
    }

    public static class OpenIAB
    {
        /// <summary>Run setting: false makes init answer billingNotSupportedEvent (no store).</summary>
        public static bool RunBillingSupported = true;

        static readonly HashSet<string> _paid = new HashSet<string>();
        static readonly HashSet<string> _owned = new HashSet<string>();
        static readonly Dictionary<string, string> _storeSkus = new Dictionary<string, string>();
        static bool _ready;
        static int _orders;

        /// <summary>Test hook: purchases of this SKU are paid from now on.</summary>
        public static void TestMarkPaid(string sku) { _paid.Add(sku); }
        /// <summary>Test hook: the player owns this SKU (listed as owned by later inventory queries).</summary>
        public static void TestMarkOwned(string sku) { _owned.Add(sku); }
        /// <summary>Test hook: nothing paid or owned, billing supported at the next init.</summary>

        static void Log(string s) { Debug.Log("OpenIAB: " + s); }

        /// <summary>The product table: title = the SKU's last dot-part in words + " (Store)"; price =
        /// $0.99, $1.99 ... $4.99 chosen by the sum of the SKU's character codes modulo 5.</summary>
        static SkuDetails Details(string sku)
        {
            string last = sku.Substring(sku.LastIndexOf('.') + 1);
            string words = string.Join(" ", last.Split(new[] { '_', '-', ' ' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(w => char.ToUpperInvariant(w[0]) + w.Substring(1)));
            int price = sku.Sum(c => (int)c) % 5;
            return new SkuDetails {
                Sku = sku, Title = words + " (Store)", Description = words + " for your game.",
                Price = "$" + (price + 0.99).ToString("0.00", CultureInfo.InvariantCulture) };
        }

        public static void mapSku(string sku, string storeName, string storeSku)
        {
            _storeSkus[storeName + "/" + sku] = storeSku;
        }

        public static void enableDebugLogging(bool enabled) { Log("debug logging " + enabled); }

        /// <summary>
        /// The options are ignored. The real plug-in connects to a store using their store keys and
        /// verify mode, while this stub decides support from RunBillingSupported alone.
        /// </summary>
        public static void init(Options options)
        {
            Log("init (" + _storeSkus.Count + " sku mappings)");
            _ready = RunBillingSupported;
            if (_ready) { if (OpenIABEventManager.billingSupportedEvent != null) OpenIABEventManager.billingSupportedEvent(); }
            else if (OpenIABEventManager.billingNotSupportedEvent != null) OpenIABEventManager.billingNotSupportedEvent("Billing service unavailable on device");
        }

        /// <summary>
        /// Titles and prices come from Details, not from a store catalogue. An owned SKU also gets
        /// a new order id on every query, whereas a store reports the purchase's own order each
        /// time.
        /// </summary>
        public static void queryInventory(string[] skus)
        {
            Log("queryInventory " + string.Join(" ", skus));
            if (!_ready)
            {
                if (OpenIABEventManager.queryInventoryFailedEvent != null) OpenIABEventManager.queryInventoryFailedEvent("Billing is not initialised");
                return;
            }
            var inv = new Inventory();
            foreach (string sku in skus)
            {
                inv.Skus[sku] = Details(sku);
                if (_owned.Contains(sku)) inv.Purchases[sku] = new Purchase { Sku = sku, OrderId = "order-" + (++_orders) };
            }
            if (OpenIABEventManager.queryInventorySucceededEvent != null) OpenIABEventManager.queryInventorySucceededEvent(inv);
        }

        /// <summary>
        /// No store dialog opens, and developerPayload is only copied into the purchase. The
        /// outcome depends on the test hooks alone.
        /// </summary>
        public static void purchaseProduct(string sku, string developerPayload = "")
        {
            Log("purchaseProduct " + sku);
            string error = !_ready ? "Billing is not initialised" : _owned.Contains(sku) ? "Item already owned"
                : !_paid.Contains(sku) ? "Payment not completed" : null;
            if (error != null)
            {
                Log("purchase failed: " + error);
                if (OpenIABEventManager.purchaseFailedEvent != null) OpenIABEventManager.purchaseFailedEvent(error == "Item already owned" ? 7 : 6, error);
                return;
            }
            _owned.Add(sku);
            var p = new Purchase { Sku = sku, OrderId = "order-" + (++_orders), DeveloperPayload = developerPayload };
            Log("purchased " + p);
            if (OpenIABEventManager.purchaseSucceededEvent != null) OpenIABEventManager.purchaseSucceededEvent(p);
        }

        /// <summary>
        /// Consumption only checks and clears the stub's owned set, and nothing is reported to a
        /// store.
        /// </summary>
        public static void consumeProduct(Purchase purchase)
        {
            Log("consumeProduct " + purchase.Sku);
            if (_owned.Remove(purchase.Sku)) { if (OpenIABEventManager.consumePurchaseSucceededEvent != null) OpenIABEventManager.consumePurchaseSucceededEvent(purchase); }
            else if (OpenIABEventManager.consumePurchaseFailedEvent != null) OpenIABEventManager.consumePurchaseFailedEvent("Item not owned: " + purchase.Sku);
        }
    }
}
