// Stands in for Prime31's Google Play billing plugin. The store answers unpaid: a query returns the asked products with no price, and every purchase fails.
using System;
using System.Collections.Generic;

public class GoogleSkuInfo
{
    public string productId;
    public string price;
}

public static class GoogleIABManager
{
    public static event Action<List<GoogleSkuInfo>> queryInventorySucceededEvent;

    internal static void RaiseQuerySucceeded(List<GoogleSkuInfo> skus) { if (queryInventorySucceededEvent != null) queryInventorySucceededEvent(skus); }
}

public static class GoogleIAB
{
    public static void init(string publicKey)
    {
    }

    public static void queryInventory(string[] skus)
    {
        var infos = new List<GoogleSkuInfo>();
        foreach (string sku in skus)
        {
            infos.Add(new GoogleSkuInfo { productId = sku, price = "" });
        }
        GoogleIABManager.RaiseQuerySucceeded(infos);
    }

    public static void purchaseProduct(string sku)
    {
        Console.WriteLine("[Store] purchase " + sku + " refused: unpaid");
    }
}
