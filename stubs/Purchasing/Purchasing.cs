// Stand-in for the in-app purchase plug-in (UnityEngine.Purchasing) and the app store behind it.
// It knows the products it is given and their prices from StoreCatalog (the store's own setup);
// every purchase answers unpaid (PaymentDeclined), on a later frame than the one that asked, as
// the store answers once its own dialog is done. Only a test's own call to
// StoreStandIn.PayNextPurchase makes the next purchase go through, with a receipt made from the
// product id and a transaction number.
using System;
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
    public enum ProductType
    {
        Consumable,
        NonConsumable,
        Subscription
    }

    public enum InitializationFailureReason
    {
        PurchasingUnavailable,
        NoProductsAvailable,
        AppNotKnown
    }

    public enum PurchaseFailureReason
    {
        PurchasingUnavailable,
        ExistingPurchasePending,
        ProductUnavailable,
        SignatureInvalid,
        UserCancelled,
        PaymentDeclined,
        DuplicateTransaction,
        Unknown
    }

    public enum PurchaseProcessingResult
    {
        Complete,
        Pending
    }

    public class ProductDefinition
    {
        public string id;
        public ProductType type;
    }

    public class ProductMetadata
    {
        public string localizedPriceString;
    }

    public class Product
    {
        public ProductDefinition definition;
        public ProductMetadata metadata;
        public string receipt;
        public string transactionID;
        public bool availableToPurchase;
    }

    public class ProductCollection
    {
        private readonly List<Product> all = new List<Product>();

        internal void Add(Product product)
        {
            all.Add(product);
        }

        public Product WithID(string id)
        {
            return all.Find(p => p.definition.id == id);
        }
    }

    public class PurchaseEventArgs
    {
        public Product purchasedProduct;
    }

    public interface IExtensionProvider
    {
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
        void InitiatePurchase(string productId);
    }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason);
    }

    public class StandardPurchasingModule
    {
        private static readonly StandardPurchasingModule instance = new StandardPurchasingModule();

        public static StandardPurchasingModule Instance()
        {
            return instance;
        }
    }

    public class ConfigurationBuilder
    {
        internal readonly List<ProductDefinition> definitions = new List<ProductDefinition>();

        public static ConfigurationBuilder Instance(StandardPurchasingModule module)
        {
            return new ConfigurationBuilder();
        }

        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            definitions.Add(new ProductDefinition { id = id, type = type });
            return this;
        }
    }

    public static class UnityPurchasing
    {
        /// <summary>
        /// Answers on the listener at once; products the store catalogue lacks are unavailable.
        /// </summary>
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            StoreController controller = new StoreController(listener);
            foreach (ProductDefinition definition in builder.definitions)
            {
                string price;
                bool known = StoreCatalog.Prices.TryGetValue(definition.id, out price);
                controller.products.Add(new Product
                {
                    definition = definition,
                    metadata = new ProductMetadata { localizedPriceString = known ? price : string.Empty },
                    availableToPurchase = known
                });
            }
            // Only an empty builder fails here; if every product is missing from StoreCatalog,
            // initialisation still succeeds with each product marked unavailable, whereas Unity
            // IAP reports NoProductsAvailable when none of the products is available for purchase.
            if (builder.definitions.Count == 0)
            {
                listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable);
                return;
            }
            listener.OnInitialized(controller, new ExtensionProvider());
        }

        private class ExtensionProvider : IExtensionProvider
        {
        }

        private class StoreController : IStoreController
        {
            private readonly IStoreListener listener;
            private readonly ProductCollection productCollection = new ProductCollection();

            public StoreController(IStoreListener listener)
            {
                this.listener = listener;
            }

            public ProductCollection products { get { return productCollection; } }

            public void InitiatePurchase(string productId)
            {
                InitiatePurchase(productCollection.WithID(productId));
            }

            public void InitiatePurchase(Product product)
            {
                Engine.RunNextFrame(() => Answer(product));
            }

            private void Answer(Product product)
            {
                if (product == null || !product.availableToPurchase)
                {
                    listener.OnPurchaseFailed(product, PurchaseFailureReason.ProductUnavailable);
                    return;
                }
                if (!StoreStandIn.TakePayment())
                {
                    listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
                    return;
                }
                product.transactionID = product.definition.id + "." + StoreStandIn.NextTransaction();
                // The receipt uses Unity's Store, TransactionID and Payload keys, but its Payload
                // is only the product id, where Unity's carries the store's own receipt data.
                product.receipt = "{\"Store\":\"StandIn\",\"TransactionID\":\"" + product.transactionID + "\",\"Payload\":\"" + product.definition.id + "\"}";
                // The listener's return value is ignored, so a Pending answer is neither kept nor
                // delivered again, whereas Unity IAP keeps such a transaction pending and hands it
                // to ProcessPurchase again until it is confirmed.
                listener.ProcessPurchase(new PurchaseEventArgs { purchasedProduct = product });
            }
        }
    }

    /// <summary>
    /// The store's answer to a payment: unpaid, unless a test has paid for the next purchase.
    /// </summary>
    public static class StoreStandIn
    {
        private static bool paid;
        private static int transaction;

        public static void PayNextPurchase()
        {
            paid = true;
        }

        internal static bool TakePayment()
        {
            bool result = paid;
            paid = false;
            return result;
        }

        internal static int NextTransaction()
        {
            return ++transaction;
        }
    }

    /// <summary>
    /// Prices as the store's console would list them for the game's products.
    /// </summary>
    internal static class StoreCatalog
    {
        public static readonly Dictionary<string, string> Prices = new Dictionary<string, string>
        {
            { "com.cyronix.jalnovik.iap001", "$0.99" },
            { "com.cyronix.jalnovik.iap002", "$4.99" },
            { "com.cyronix.jalnovik.iap003", "$9.99" },
            { "com.cyronix.jalnovik.iap004", "$19.99" },
            { "com.cyronix.jalnovik.iap005", "$49.99" },
            { "com.cyronix.jalnovik.iap006", "$99.99" }
        };
    }
}
