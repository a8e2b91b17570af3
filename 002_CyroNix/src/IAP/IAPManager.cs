/*
 * Keeps one store connection per process through the lazily created Instance, which is also the
 * listener Unity IAP reports back to. InitializeIAP must run first. Until OnInitialized stores the
 * controller, GetLocalPrice gives an empty string and Buy fails at once. Buy keeps its callback in
 * purchaseCallback and starts the purchase. The store later answers through ProcessPurchase or
 * OnPurchaseFailed, and both pass on that stored callback.
 */
using System;
using CyroNix.Utility;
using UnityEngine;
using UnityEngine.Purchasing;

namespace CyroNix.IAP
{
    /// <summary>
    /// Talks to the app store: registers every IAPProduct, gives its local price, and runs a
    /// purchase. A paid purchase reaches IAPProcessHandler, which answers with the product index;
    /// a failed one answers ErrorPurchase with -1. The last receipt stays in last_payload for the
    /// server to check.
    /// </summary>
    public class IAPManager : IStoreListener
    {
        private static IAPManager instance;

        private IStoreController storeController;
        private IAPProcessHandler processHandler = new IAPProcessHandler();
        /// <summary>
        /// Only the most recent Buy's callback is kept, and it is null until the first Buy.
        /// </summary>
        private Action<ApplicationErrorCode, int> purchaseCallback;

        public string last_payload = string.Empty;

        public static IAPManager Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new IAPManager();
                }
                return instance;
            }
        }

        public bool IsInitialized()
        {
            return storeController != null;
        }

        public static void InitializeIAP()
        {
            if (Instance.IsInitialized())
                return;

            ConfigurationBuilder builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
            // Every IAPProduct member needs a CustomDescription. Its Value1 is the store product
            // id and its Value2 must exactly name a ProductType member, such as Consumable;
            // otherwise this loop throws.
            foreach (IAPProduct product in Enum.GetValues(typeof(IAPProduct)))
            {
                CustomDescriptionAttribute description = product.GetCustomDescription();
                builder.AddProduct(description.Value1, (ProductType)Enum.Parse(typeof(ProductType), description.Value2));
            }
            UnityPurchasing.Initialize(Instance, builder);
        }

        public static string GetLocalPrice(IAPProduct product)
        {
            if (!Instance.IsInitialized())
                return string.Empty;

            Product storeProduct = Instance.storeController.products.WithID(product.GetCustomDescription().Value1);
            // The price is also empty when the store returned no product with that id.
            return storeProduct != null ? storeProduct.metadata.localizedPriceString : string.Empty;
        }

        public static void Buy(IAPProduct product, Action<ApplicationErrorCode, int> callback)
        {
            if (!Instance.IsInitialized())
            {
                // This answer is given synchronously, before Buy returns.
                callback(ApplicationErrorCode.ErrorPurchase, -1);
                return;
            }

            Instance.purchaseCallback = callback;
            Instance.storeController.InitiatePurchase(product.GetCustomDescription().Value1);
        }

        public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
        {
            storeController = controller;
        }

        public void OnInitializeFailed(InitializationFailureReason error)
        {
            Debug.LogError("IAP initialization failed: " + error);
        }

        public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
        {
            last_payload = e.purchasedProduct.receipt;
            processHandler.ProcessPurchase(e.purchasedProduct.definition.id, purchaseCallback);
            // Complete tells Unity IAP that the transaction is finished and need not be delivered
            // again.
            return PurchaseProcessingResult.Complete;
        }

        public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
        {
            Debug.Log("IAP purchase failed: " + failureReason);
            // The check is needed because purchaseCallback stays null until Buy has run once.
            if (purchaseCallback != null)
                purchaseCallback(ApplicationErrorCode.ErrorPurchase, -1);
        }
    }
}
