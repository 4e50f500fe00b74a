/*
 * Holds the in-app product catalogue as four serialized lists grouped in Products. Callers can
 * flatten it, look up a product by store ID, and attach Google Play SKU details to matching
 * products. Each Product reports its price from the attached store details when present and from
 * its own pay amount otherwise. On Awake the manager becomes the singleton and passes itself to
 * ConfigDataManager when one exists.
 */
using UnityEngine;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using Prime31;

public class EconomyManager : MonoBehaviour
{
    public static EconomyManager Singleton { get; private set; }

    [System.Serializable]
    public class Product
    {
        public ObscuredString name;

        public ObscuredString spriteName;

        public ObscuredString IAPProductId = string.Empty;
        public ObscuredString IOSProductId = string.Empty;

        public Price buyInGameCurrency;
        public BuyResourcesButton.Resource payCurrency;
        public ObscuredFloat payAmount;

        public ObscuredBool bestValue;
        public ObscuredBool mostPopular;

        public GoogleSkuInfo googleProduct;

        public string getFullIAPProductID()
        {
            return IAPProductId;
        }

        public string formattedPrice
        {
            // Falls back to payAmount as plain text, e.g. 0.99 gives "0.99"; once Google SKU info
            // is attached, its price string is used instead.
            get
            {
                string result=payAmount.ToString();
                if(googleProduct != null)
                {
                    result = googleProduct.price;
                }
                return result;
            }
        }
    }
    
    [System.Serializable]
    public class Products
    {
        public Product testProduct;

        public List<Product> cashProducts;
        public List<Product> goldProducts;
        public List<Product> offerProducts;
        public List<Product> discountProducts;

        public List<Product> getAllProducts
        {
            // Builds a new list on each call by inserting every group at index 0, so the result
            // runs discount, offer, gold, then cash products; testProduct is not included.
            get
            {
                List<Product> result = new List<Product>();
                result.InsertRange(0, cashProducts);
                result.InsertRange(0, goldProducts);
                result.InsertRange(0, offerProducts);
                result.InsertRange(0, discountProducts);
                return result;
            }
        }

        public string[] getAllIOSProductIds
        {
            // Each entry is getFullIAPProductID of the product at the same index in
            // getAllProducts.
            get {
                List<Product> list = getAllProducts;
                string[] result = new string[list.Count];
                for (int i = 0; i < list.Count; i++)
                {
                    result[i] = list[i].getFullIAPProductID();
                }
                return result;
            }
        }

        public Product getProductByID(string id)
        {
            // Linear search over a freshly flattened list; the first product with that ID wins,
            // and null means no match.
            List<Product> products = getAllProducts;
            for(int i=0; i<products.Count; i++)
            {
                if (products[i].getFullIAPProductID() == id)
                {
                    return products[i];
                }
            }
            return null;
        }

        public void setAndroidIAPProducts(List<GoogleSkuInfo> _products)
        {
            // Each SKU is attached to the product whose IAP ID equals its productId; SKUs with no
            // matching product are logged as errors and skipped.
            for (int i = 0; i < _products.Count; i++)
            {
                Product p = getProductByID(_products[i].productId);
                if (p != null)
                {
                    if (Debug.isDebugBuild) Debug.Log((string)p.IAPProductId + " : " + p.payAmount);
                    p.googleProduct = _products[i];
                }
                else
                {
                    Debug.LogError("Economy Manager: haven't found "+_products[i].productId);
                }
            }
        }
    }
    
    public Products products;

    public string iosBundleID="com.dorvira.game.racingwars";

    public static bool productsReceived;

    public static bool waitForResponse = false;

    void Awake()
    {
        Singleton = this;

        if (ConfigDataManager.Singleton != null)
        {
            ConfigDataManager.Singleton.setData(this);
        }
    }

}
