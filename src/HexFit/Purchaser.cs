/*
 * Sets up Unity IAP, buys products through it and reports each outcome. The lazily created
 * singleton registers four products in its constructor and starts initialisation, which finishes
 * later in OnInitialized; until then IsInitialized is false and every Buy call fails at once. A
 * Buy call goes through BuyProductID to InitiatePurchase, and the store then calls ProcessPurchase
 * or OnPurchaseFailed. Each path, including RestorePurchases, ends in PurchaseResult, which raises
 * purchaseEvent with the outcome and the product ID.
 */
using System;
using UnityEngine;
using UnityEngine.Purchasing;

namespace HexFit
{
    /// <summary>
    /// Unity IAP's store listener: registers the products, buys them, and reports each result through
    /// purchaseEvent. A paid tips product adds its tips; remove-ads turns ads off.
    /// </summary>
    public class Purchaser : IStoreListener
    {
        public const string kProductIDRemoveAd = "removead";
        public const string kProductID10Tips = "tips10";
        public const string kProductID50Tips = "tips50";
        public const string kProductID80Tips = "tips80";

        private static Purchaser s_instance;

        /// <summary>
        /// The first access constructs the Purchaser and so starts store initialisation.
        /// </summary>
        public static Purchaser instance
        {
            get
            {
                if (s_instance == null)
                {
                    s_instance = new Purchaser();
                }
                return s_instance;
            }
        }

        /// <summary>
        /// Receives success or failure and the product ID; the ID is null for a restore.
        /// </summary>
        public event Action<bool, string> purchaseEvent;

        private IStoreController m_StoreController;
        private IExtensionProvider m_StoreExtensionProvider;

        private Purchaser()
        {
            ConfigurationBuilder builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
            builder.AddProduct(kProductIDRemoveAd, ProductType.NonConsumable);
            builder.AddProduct(kProductID10Tips, ProductType.Consumable);
            builder.AddProduct(kProductID50Tips, ProductType.Consumable);
            builder.AddProduct(kProductID80Tips, ProductType.Consumable);
            UnityPurchasing.Initialize(this, builder);
        }

        public bool IsInitialized()
        {
            return m_StoreController != null && m_StoreExtensionProvider != null;
        }

        public string GetProductPrice(string productId)
        {
            // Reads m_StoreController without a check, so callers need IsInitialized to be true
            // first; the title getter has the same precondition.
            return m_StoreController.products.WithID(productId).metadata.localizedPriceString;
        }

        public string GetProductTitle(string productId)
        {
            return m_StoreController.products.WithID(productId).metadata.localizedTitle;
        }

        public void Buy10Tips()
        {
            BuyProductID(kProductID10Tips);
        }

        public void Buy50Tips()
        {
            BuyProductID(kProductID50Tips);
        }

        public void Buy80Tips()
        {
            BuyProductID(kProductID80Tips);
        }

        public void RemoveAd()
        {
            BuyProductID(kProductIDRemoveAd);
        }

        /// <summary>
        /// Google Play restores purchases by itself when the store initialises, so here there is
        /// nothing to restore.
        /// </summary>
        public void RestorePurchases()
        {
            Debug.Log("RestorePurchases is not supported on " + Application.platform);
            PurchaseResult(false, null);
        }

        void BuyProductID(string productId)
        {
            // The ternary keeps WithID from running before initialisation; an unknown or
            // unavailable product takes the failure branch.
            Product product = IsInitialized() ? m_StoreController.products.WithID(productId) : null;
            if (product != null && product.availableToPurchase)
            {
                Debug.Log("Purchasing product " + productId);
                m_StoreController.InitiatePurchase(product);
            }
            else
            {
                Debug.Log("BuyProductID failed: " + productId + " is not available");
                // This failure is reported during the Buy call itself, before it returns.
                PurchaseResult(false, productId);
            }
        }

        public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
        {
            m_StoreController = controller;
            m_StoreExtensionProvider = extensions;
        }

        public void OnInitializeFailed(InitializationFailureReason error)
        {
            Debug.Log("Purchasing failed to initialize: " + error);
        }

        /// <summary>
        /// Grants what was bought and then reports success; returning Complete tells Unity IAP that
        /// the purchase has been handled.
        /// </summary>
        public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
        {
            string productId = args.purchasedProduct.definition.id;
            switch (productId)
            {
                // The three consumables add 10, 50 or 80 tips; any other product ID grants nothing
                // but is still reported as a success below.
                case kProductID10Tips:
                    GameManager.instance.GetTips(10);
                    break;
                case kProductID50Tips:
                    GameManager.instance.GetTips(50);
                    break;
                case kProductID80Tips:
                    GameManager.instance.GetTips(80);
                    break;
                case kProductIDRemoveAd:
                    GameManager.instance.adEnabled = false;
                    break;
            }
            PurchaseResult(true, productId);
            return PurchaseProcessingResult.Complete;
        }

        public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
        {
            Debug.Log("Purchase of " + product.definition.id + " failed: " + failureReason);
            PurchaseResult(false, product.definition.id);
        }

        void PurchaseResult(bool succeed, string productId)
        {
            // With no subscriber the outcome is dropped.
            if (purchaseEvent != null)
            {
                purchaseEvent(succeed, productId);
            }
        }
    }
}
