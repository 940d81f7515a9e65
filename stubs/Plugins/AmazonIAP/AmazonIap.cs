// Stands in for the Amazon in-app purchasing plugin. The store answers unpaid: a product query returns
// the asked products with no price, and every purchase fails.
using System;
using System.Collections.Generic;

namespace com.amazon.device.iap.cpt
{
    public class ProductData
    {
        public string Sku;
        public string Price;
    }

    public static class AmazonIap
    {
        public static event Action<List<ProductData>> ProductDataReceived;

        public static void GetProductData(string[] skus)
        {
            var products = new List<ProductData>();
            foreach (string sku in skus)
            {
                products.Add(new ProductData { Sku = sku, Price = "" });
            }
            if (ProductDataReceived != null) ProductDataReceived(products);
        }

        public static void Purchase(string sku)
        {
            Console.WriteLine("[Store] purchase " + sku + " refused: unpaid");
        }
    }
}
