/*
 * Wraps Unity IAP as a singleton store listener. InitializePurchasing registers every SKU from the
 * master data and starts initialization, and OnInitialized later stores the controller and
 * extensions that every other call checks. The three buy methods share one path that records the
 * caller's success and failure callbacks in fields, then starts the store purchase. When the store
 * reports the purchase, it is handed to ApiManager and left pending, and CompleteReceipt later
 * confirms it by transaction id and reports it for tracking.
 */
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.Networking;
using System;
using Facebook.Unity;

namespace QuavoTo
{
    public class PurchaseManager : SingletonMonoBehaviour<PurchaseManager>, IStoreListener
    {
        /// <summary>
        /// Both fields are static and set only in OnInitialized. Until then, IsInitialized is false
        /// and every purchase call fails at once.
        /// </summary>
        private static IStoreController m_StoreController;
        private static IExtensionProvider m_StoreExtensionProvider;

        private Action cbPurchaseSuccess;
        private Action cbPurchaseFailed;


        public void Awake()
        {
            // Destroy(this) removes only this duplicate component and leaves its GameObject in
            // place.
            if (this != SingletonMonoBehaviour<PurchaseManager>.Instance)
            {
                Destroy(this);
                return;
            }
        }


        void Start()
        {
        }


        // Initialize Unity IAP
        public void InitializePurchasing()
        {
            if (IsInitialized())
            {
                return;
            }

            try
            {
                var module = StandardPurchasingModule.Instance();
                var builder = ConfigurationBuilder.Instance(module);

                // Every product is registered as Consumable whatever buy method is used later. If
                // the master data is not loaded yet, the exception is logged below and IAP stays
                // uninitialized.
                SingletonMonoBehaviour<MasterDataManager>.Instance.ShopProductResponseData.ProductList.ForEach(delegate (ShopProductMasterData p)
                {
		            builder.AddProduct(p.Sku, ProductType.Consumable);
                });

                // Initialization is asynchronous, and the result arrives through OnInitialized or
                // OnInitializeFailed.
                UnityPurchasing.Initialize(this, builder);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }


        public bool IsInitialized()
        {
            return m_StoreController != null && m_StoreExtensionProvider != null;
        }


        public Product GetProduct(string productId)
        {
            if (IsInitialized())
            {
                // An unknown id or a product the store marks unavailable both yield null.
                Product product = m_StoreController.products.WithID(productId);

                if (product != null && product.availableToPurchase)
                {
                    return product;
                }
            }
            return null;
        }


        // Buy Consumable product item
        public void BuyConsumable(string productId, Action cbSuccess, Action cbFailed)
        {
            BuyProductID(productId, cbSuccess, cbFailed);
        }


        // Buy Non-consumable product item
        public void BuyNonConsumable(string productId, Action cbSuccess, Action cbFailed)
        {
            BuyProductID(productId, cbSuccess, cbFailed);
        }


        // Buy Subscription item
        public void BuySubscription(string productId, Action cbSuccess, Action cbFailed)
        {
            BuyProductID(productId, cbSuccess, cbFailed);
        }


        // Buy product item
        private void BuyProductID(string productId, Action cbSuccess, Action cbFailed)
        {
            // The callbacks are stored before any check because the store events below call them
            // later. Starting another purchase before the first ends replaces them.
            this.cbPurchaseSuccess = cbSuccess;
            this.cbPurchaseFailed = cbFailed;

            if (IsInitialized())
            {
                Product product = m_StoreController.products.WithID(productId);

                if (product != null && product.availableToPurchase)
                {
                    m_StoreController.InitiatePurchase(product);
                }
                else
                {
                    if (cbFailed != null)
                    {
                        cbFailed();
                    }
                }
            }
            else
            {
                if (cbFailed != null)
                {
                    cbFailed();
                }
            }
        }


        // Restore purchases previously made by this customer. 
        public void RestorePurchases()
        {
            // If IAP system hasn't been initialized yet
            if (!IsInitialized())
            {
                return;
            }

            // Restore is attempted only on iOS and macOS players. Elsewhere the call does nothing.
            if (Application.platform == RuntimePlatform.IPhonePlayer
                || Application.platform == RuntimePlatform.OSXPlayer)
            {
                IAppleExtensions apple = m_StoreExtensionProvider.GetExtension<IAppleExtensions>();
                apple.RestoreTransactions((bool result) => {
                });
            }
        }


        // Called when Unity IAP is ready to make purchases
        public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
        {
            m_StoreController = controller;
            m_StoreExtensionProvider = extensions;
        }


        // Called when Unity IAP encounters an initialization error
        public void OnInitializeFailed(InitializationFailureReason error)
        {
        }


        // Completed Receipt
        public void CompleteReceipt(string transactionId)
        {
            // Each product whose current transaction id equals the given one is tracked with its
            // store id, currency and localized price. It is then confirmed, which ends the pending
            // state set by ProcessPurchase.
            foreach (var item in m_StoreController.products.all)
            {
                if (string.Equals(transactionId, item.transactionID))
                {
                    AdManager.TrackPurchase(item.definition.storeSpecificId, item.metadata.isoCurrencyCode, (double)item.metadata.localizedPrice);
                    m_StoreController.ConfirmPendingPurchase(item);
                }
            }
        }


        // Called when a purchase completes.
        public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
        {
            // The purchased product goes to ApiManager, and whichever outcome it reports runs the
            // callback stored by the last BuyProductID call.
            SingletonMonoBehaviour<ApiManager>.Instance.RequestPurchase(
                args.purchasedProduct
                , delegate ()
                {
                    if (cbPurchaseSuccess != null)
                    {
                        cbPurchaseSuccess();
                    }
                }
                , delegate ()
                {
                    if (cbPurchaseFailed != null)
                    {
                        cbPurchaseFailed();
                    }
                }
                );

            // Pending keeps the transaction open until ConfirmPendingPurchase is called through
            // CompleteReceipt.
            return PurchaseProcessingResult.Pending;
        }


        // Called when a purchase fails.
        public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
        {
            // The failure reason is ignored, and only the stored callback runs.
            if (cbPurchaseFailed != null)
            {
                cbPurchaseFailed();
            }
        }
    }
}
