/*
 * Wraps Unity IAP behind one shared instance. initialize registers the catalogue, and the store
 * calls OnInitialized, after which buy can start purchases. Only one purchase runs at a time: buy
 * stores the success and failure callbacks, and ProcessPurchase or OnPurchaseFailed takes them,
 * clears both and only then calls one, so that callback may start the next purchase.
 */
using System;
using UnityEngine;
using UnityEngine.Purchasing;

namespace logic
{
    // In-app purchases: registers ProductsList.diamonds with the store and buys them by product id.
    public class StoreManager : IStoreListener
    {
        public const string currency = "KRW";

        private static StoreManager _instance = null;
        private IStoreController _controller;
        private Action<string> _whenPurchased;
        private Action<string> _whenFailed;

        public static StoreManager Instance()
        {
            if (_instance == null)
                _instance = new StoreManager();
            return _instance;
        }

        public void initialize()
        {
            // Once the store has reported in, a repeated call does nothing.
            if (_controller != null)
                return;

            ConfigurationBuilder builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
            foreach (ProductsList.Diamond d in ProductsList.diamonds)
            {
                // The ad entry has no store id and is left out.
                if (d.id != string.Empty)
                    builder.AddProduct(d.id, ProductType.Consumable);
            }
            UnityPurchasing.Initialize(this, builder);
        }

        // Starts a purchase: whenPurchased(receipt) or whenFailed(reason) follows. False when the store
        // is not ready, the id is unknown or another purchase is under way.
        public bool buy(string productId, Action<string> whenPurchased, Action<string> whenFailed)
        {
            // A stored _whenPurchased marks a purchase under way; ProcessPurchase and
            // OnPurchaseFailed clear it.
            if (_controller == null || _whenPurchased != null)
                return false;

            Product product = _controller.products.WithID(productId);
            if (product == null)
                return false;

            _whenPurchased = whenPurchased;
            _whenFailed = whenFailed;
            _controller.InitiatePurchase(product);
            return true;
        }

        public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
        {
            _controller = controller;
        }

        public void OnInitializeFailed(InitializationFailureReason error)
        {
            Debug.Log("Store initialize failed: " + error);
        }

        public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
        {
            Product product = e.purchasedProduct;
            string id = product.definition.id;
            ProductsList.Diamond d = ProductsList.find(ProductsList.diamonds, id);
            // Analytics and purchase logging run for any known diamond product, even when no buy
            // call left a callback waiting.
            if (d != null)
            {
                AnalyticsManager.newBusinessEventBuyDiamonds(currency, d.price, id, "shop", product.receipt);
                Networks.Instance().logPurchase(id, d.price);
            }

            // Both callbacks are cleared before f runs, so f can start another purchase.
            Action<string> f = _whenPurchased;
            _whenPurchased = null;
            _whenFailed = null;
            if (f != null)
                f(product.receipt);
            // Complete tells the store the purchase is consumed, and it is returned even for an
            // unknown id.
            return PurchaseProcessingResult.Complete;
        }

        public void OnPurchaseFailed(Product product, PurchaseFailureReason reason)
        {
            Debug.Log("Purchase failed: " + (product != null ? product.definition.id : "") + " " + reason);
            Action<string> f = _whenFailed;
            _whenPurchased = null;
            _whenFailed = null;
            if (f != null)
                f(reason.ToString());
        }
    }
}
