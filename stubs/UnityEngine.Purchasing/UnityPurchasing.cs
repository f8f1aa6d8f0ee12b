// Stand-in for UnityEngine.Purchasing (Unity IAP): a store that lists the products and answers every purchase unpaid.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Purchasing.Extension;

namespace UnityEngine.Purchasing.Extension
{
    public interface IPurchasingModule
    {
    }

    public abstract class AbstractPurchasingModule : IPurchasingModule
    {
    }
}

namespace UnityEngine.Purchasing
{
    /// <summary>
    /// Only Consumable is defined here; Unity IAP also has NonConsumable and Subscription.
    /// </summary>
    public enum ProductType
    {
        Consumable
    }

    public enum PurchaseProcessingResult
    {
        Complete
    }

    /// <summary>
    /// Only UserCancelled is defined here; Unity IAP has further reasons, such as PaymentDeclined.
    /// </summary>
    public enum PurchaseFailureReason
    {
        UserCancelled
    }

    public enum InitializationFailureReason
    {
        NoProductsAvailable
    }

    public class StandardPurchasingModule : AbstractPurchasingModule
    {
        private static readonly StandardPurchasingModule _instance = new StandardPurchasingModule();

        public static StandardPurchasingModule Instance()
        {
            return _instance;
        }
    }

    public class GooglePlay
    {
        public const string Name = "GooglePlay";
    }

    public class AppleAppStore
    {
        public const string Name = "AppleAppStore";
    }

    /// <summary>
    /// A product's id in each store (store name → id).
    /// </summary>
    public class IDs : IEnumerable<KeyValuePair<string, string>>
    {
        private readonly Dictionary<string, string> _ids = new Dictionary<string, string>();

        public void Add(string id, params string[] stores)
        {
            foreach (var store in stores)
            {
                _ids[store] = id;
            }
        }

        public IEnumerator<KeyValuePair<string, string>> GetEnumerator()
        {
            return _ids.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public class ProductDefinition
    {
        internal ProductDefinition(string id)
        {
            this.id = id;
        }

        public string id { get; private set; }
    }

    /// <summary>
    /// The store's listing: the stand-in store has no price list, so every product shows the test
    /// price of Unity's fake store.
    /// </summary>
    public class ProductMetadata
    {
        public string localizedPriceString { get { return "$0.01"; } }
        public decimal localizedPrice { get { return 0.01m; } }
        public string isoCurrencyCode { get { return "USD"; } }
    }

    public class Product
    {
        internal Product(ProductDefinition definition, string receipt, string transactionID)
        {
            this.definition = definition;
            this.receipt = receipt;
            this.transactionID = transactionID;
            metadata = new ProductMetadata();
        }

        public ProductDefinition definition { get; private set; }
        public ProductMetadata metadata { get; private set; }
        /// <summary>
        /// Always true in this stub; in Unity IAP it reflects what the store reported for the
        /// product.
        /// </summary>
        public bool availableToPurchase { get { return true; } }
        public bool hasReceipt { get { return !string.IsNullOrEmpty(receipt); } }
        public string receipt { get; private set; }
        public string transactionID { get; private set; }
    }

    public class ProductCollection
    {
        private readonly Dictionary<string, Product> _products = new Dictionary<string, Product>();

        internal ProductCollection(IEnumerable<ProductDefinition> definitions)
        {
            foreach (var definition in definitions)
            {
                _products[definition.id] = new Product(definition, null, null);
            }
        }

        public Product WithID(string id)
        {
            Product product;
            _products.TryGetValue(id, out product);
            return product;
        }
    }

    public class PurchaseEventArgs
    {
        internal PurchaseEventArgs(Product purchasedProduct)
        {
            this.purchasedProduct = purchasedProduct;
        }

        public Product purchasedProduct { get; private set; }
    }

    public class ConfigurationBuilder
    {
        internal readonly List<ProductDefinition> Products = new List<ProductDefinition>();

        private ConfigurationBuilder()
        {
        }

        /// <summary>
        /// The modules are ignored in this stub; in Unity IAP they supply the store that the
        /// builder configures.
        /// </summary>
        public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest)
        {
            return new ConfigurationBuilder();
        }

        /// <summary>
        /// The type and store IDs are dropped here, so a product keeps only its id; Unity IAP keeps
        /// both in the product's definition.
        /// </summary>
        public ConfigurationBuilder AddProduct(string id, ProductType type, IDs storeIDs)
        {
            Products.Add(new ProductDefinition(id));
            return this;
        }
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
    }

    public interface IExtensionProvider
    {
    }

    public interface IStoreListener
    {
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product i, PurchaseFailureReason p);
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
    }

    /// <summary>
    /// Connects to the store a frame later: OnInitialized with the configured products, or
    /// OnInitializeFailed(NoProductsAvailable) when none were added.
    /// </summary>
    public static class UnityPurchasing
    {
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            var products = new ProductCollection(builder.Products);
            ServiceFrames.After(1, () =>
            {
                if (builder.Products.Count == 0)
                {
                    listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable);
                    return;
                }
                var store = new StoreStandIn(listener, products);
                listener.OnInitialized(store, store);
            });
        }
    }

    /// <summary>
    /// The store. Nobody pays here: every purchase fails a frame later (UserCancelled), unless a
    /// test's own call to SucceedNextPurchase arms one success.
    /// </summary>
    public sealed class StoreStandIn : IStoreController, IExtensionProvider
    {
        private static string _nextReceipt;
        private static bool _succeedNext;
        private static int _transactionCount;

        private readonly IStoreListener _listener;

        internal StoreStandIn(IStoreListener listener, ProductCollection products)
        {
            _listener = listener;
            this.products = products;
        }

        public ProductCollection products { get; private set; }

        /// <summary>
        /// Test hook, never called by the game or the Player: the next InitiatePurchase reaches
        /// ProcessPurchase with this receipt and a new transaction id. The game's receipt check
        /// still applies (the validator stand-in refuses every receipt).
        /// </summary>
        public static void SucceedNextPurchase(string receipt)
        {
            _succeedNext = true;
            _nextReceipt = receipt;
        }

        public void InitiatePurchase(Product product)
        {
            bool succeed = _succeedNext;
            string receipt = _nextReceipt;
            _succeedNext = false;
            _nextReceipt = null;

            ServiceFrames.After(1, () =>
            {
                if (!succeed)
                {
                    _listener.OnPurchaseFailed(product, PurchaseFailureReason.UserCancelled);
                    return;
                }
                string transactionId = "GPA.stand-in." + (++_transactionCount);
                var purchased = new Product(product.definition, receipt, transactionId);
                // The returned result is ignored here; in Unity IAP, a Pending result keeps the
                // transaction open until it is confirmed.
                _listener.ProcessPurchase(new PurchaseEventArgs(purchased));
            });
        }
    }
}
