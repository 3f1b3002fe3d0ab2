// Stand-in for the maker's in-app billing wrapper: no store here, so every purchase ends unpaid unless a test approves it with ApproveNextPurchase.
using System;
using System.Collections.Generic;

public class ProductsManager
{
    public const string StatusCompleted = "Completed";
    public const string StatusFailed = "Failed";
    public const string StatusCancelled = "Cancelled";

    // (status, transaction id, product, restored)
    public static event Action<string, string, ProductIdentity, bool> OnTransactionComplete;

    public class ProductInfo
    {
        public decimal Price;
        public string CurrencySymbol;

        public string GetFormatPriceOnly() { return Price.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture); }
        public string GetCurrencySymbol() { return CurrencySymbol; }
    }

    public class ProductIdentity
    {
        public string ID;
        public string SKU;
        // Null until a store has loaded the product.
        public ProductInfo info;
    }

    readonly Dictionary<string, ProductIdentity> products = new Dictionary<string, ProductIdentity>();
    readonly List<ProductIdentity> bought = new List<ProductIdentity>();
    ProductInfo storeInfo;
    int approved;

    public ProductIdentity GetProduct(string id)
    {
        if (string.IsNullOrEmpty(id))
            return null;
        ProductIdentity p;
        if (!products.TryGetValue(id, out p))
            products[id] = p = new ProductIdentity { ID = id, SKU = id, info = storeInfo };
        return p;
    }

    // The reply comes on a later frame: failed while no store has loaded, cancelled unless approved.
    public void Buy(ProductIdentity product)
    {
        string status = product.info == null ? StatusFailed : approved > 0 ? StatusCompleted : StatusCancelled;
        if (status == StatusCompleted)
        {
            approved--;
            bought.Add(product);
        }
        string transaction = status == StatusCompleted ? Guid.NewGuid().ToString("N") : string.Empty;
        ServiceCallbacks.Later(() =>
        {
            if (OnTransactionComplete != null)
                OnTransactionComplete(status, transaction, product, false);
        });
    }

    // The store replays the purchases paid for so far, each as restored, on a later frame.
    public void RestorePurchases()
    {
        foreach (var product in bought.ToArray())
            ServiceCallbacks.Later(() =>
            {
                if (OnTransactionComplete != null)
                    OnTransactionComplete(StatusCompleted, string.Empty, product, true);
            });
    }

    // Test hooks: a store answers with prices, and the next purchase is paid for.
    public void LoadStore(decimal price, string currencySymbol)
    {
        storeInfo = new ProductInfo { Price = price, CurrencySymbol = currencySymbol };
        foreach (var p in products.Values)
            p.info = storeInfo;
    }

    public void ApproveNextPurchase()
    {
        approved++;
    }
}
