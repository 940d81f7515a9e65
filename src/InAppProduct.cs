/*
 * Shop button for one in-app product. Init fills the price from either an Amazon or a Google
 * product. A click logs an analytics event and then buys with the Amazon SKU when the Amazon store
 * is active and an Amazon product was given, otherwise with the Google product id.
 */
using UnityEngine;

public class InAppProduct : MonoBehaviour
{
    public UILabel Value;
    public UILabel Price;
    private GoogleSkuInfo mProduct;
    private com.amazon.device.iap.cpt.ProductData mAmazonProduct;

    void OnClick()
    {
        AnalyticsManager.Get.LogEvent("BuyInApp", "Price", Price.text, ChouchouData.Get.LastLevelWon());

        if (Global.Get.AmazonStore && mAmazonProduct != null)
        {
            InAppManager.Get.Buy(mAmazonProduct.Sku);
        } 
        else if (mProduct != null)
        {
            InAppManager.Get.Buy(mProduct.productId);
        }
    }

    public void Init(com.amazon.device.iap.cpt.ProductData product)
    {
        mAmazonProduct = product;
        Price.text = (product.Price);
    }

    public void Init(GoogleSkuInfo product)
    {
        mProduct = product;
        Price.text = product.price;
    }
}
