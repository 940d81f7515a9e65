using System.Collections.Generic;
using UnityEngine;
using com.amazon.device.iap.cpt;

// The in-app store: asks the store (Amazon or Google Play, as Global says) for the products of
// Skus, hands them in that order to the Products buttons, and starts the purchases they ask for.
public class InAppManager : MonoBehaviour
{
    const string GOOGLE_PUBLIC_KEY = "YOUR_GOOGLE_PLAY_PUBLIC_KEY";

    public string[] Skus;
    public List<InAppProduct> Products;

    private static InAppManager sInstance;
    public static InAppManager Get { get { return sInstance; } }

    void Awake()
    {
        sInstance = this;
    }

    void Start()
    {
        if (Global.Get.AmazonStore)
        {
            AmazonIap.ProductDataReceived += HandleAmazonProducts;
            AmazonIap.GetProductData(Skus);
        }
        else
        {
            GoogleIABManager.queryInventorySucceededEvent += HandleGoogleProducts;
            GoogleIAB.init(GOOGLE_PUBLIC_KEY);
            GoogleIAB.queryInventory(Skus);
        }
    }

    void OnDestroy()
    {
        AmazonIap.ProductDataReceived -= HandleAmazonProducts;
        GoogleIABManager.queryInventorySucceededEvent -= HandleGoogleProducts;
    }

    public void Buy(string sku)
    {
        if (Global.Get.AmazonStore)
        {
            AmazonIap.Purchase(sku);
        }
        else
        {
            GoogleIAB.purchaseProduct(sku);
        }
    }

    void HandleAmazonProducts(List<ProductData> products)
    {
        for (int i = 0; i < products.Count && i < Products.Count; i++)
        {
            Products[i].Init(products[i]);
        }
    }

    void HandleGoogleProducts(List<GoogleSkuInfo> products)
    {
        for (int i = 0; i < products.Count && i < Products.Count; i++)
        {
            Products[i].Init(products[i]);
        }
    }
}
