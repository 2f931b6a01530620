/*
 * Wraps Unity IAP in a MonoBehaviour and reaches it through one static instance: Awake stores the
 * instance, and Init builds the product configuration and starts initialization with that instance
 * as the store listener. Store callbacks are forwarded to static events for init result, purchase
 * success and purchase failure. Buy records analytics meta on the instance before starting a
 * purchase. ProcessPurchase then validates the receipt locally, raises success or failure, sends
 * the purchase and that meta to SGAnalytics, resets the meta and completes the transaction. The
 * static members rely on Awake having run, and all of them except Init also need initialization to
 * have succeeded; otherwise they throw or return null or defaults.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;
using System.Linq;
using UnityEngine.Purchasing.Security;

namespace DalriVex.Center
{
    /// <summary>
    /// Unity adds an SGCenter to the same GameObject when this component is added.
    /// </summary>
    [RequireComponent(typeof(SGCenter))]
    public class SGIAP : MonoBehaviour, IStoreListener
    {
        public delegate void DOnInitResult(bool success, string error);
        public static event DOnInitResult OnInitResult;
    
        public delegate void DOnPurchaseFailure(Product i, PurchaseFailureReason p);
        public static event DOnPurchaseFailure OnPurchaseFailure;
    
        public delegate void DOnPurchaseSuccess(Product product);
        public static event DOnPurchaseSuccess OnPurchaseSuccess;

        /// <summary>
        /// Set in Awake; if more than one SGIAP wakes, the last one wins.
        /// </summary>
        private static SGIAP instance;
    
        /// <summary>
        /// When true, OnInitialized calls RestoreTransactions after raising OnInitResult.
        /// </summary>
        public bool autoRestoreTransactionsOnInit = true;
 
        private IStoreController controller;
        
        private IExtensionProvider extensions;


        /// <summary>
        /// Only one purchase's meta is held at a time: a second Buy before ProcessPurchase runs
        /// overwrites the first.
        /// </summary>
        private SGAnalytics.PurchaseAnalyticsMeta meta;
    
        /// <summary>
        /// Null until OnInitialized has stored the controller.
        /// </summary>
        public static UnityEngine.Purchasing.ProductCollection Products
        {
            get
            {
                if (instance == null || instance.controller == null)
                {
                    return null;
                }
            
                return instance.controller.products;
            }
        }

        public void Awake()
        {
            instance = this;
        }
    
        /// <summary>
        /// Awake must already have run, because the static instance is passed to UnityPurchasing as
        /// the listener.
        /// </summary>
        public static void Init(IEnumerable<ProductDefinition> products)
        {
            var module = StandardPurchasingModule.Instance();
            var builder = ConfigurationBuilder.Instance(module);
            builder.AddProducts(products);
            UnityPurchasing.Initialize(instance, builder);
        }
        
        public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
        {
            // The controller is stored before OnInitResult is raised, so handlers may call Buy
            // straight away.
            this.controller = controller;
            this.extensions = extensions;
            if (OnInitResult != null)
            {
                OnInitResult(true, string.Empty);
            }
            if (autoRestoreTransactionsOnInit)
            {
                RestoreTransactions();
            }
        }

        /// <summary>
        /// The controller stays null after a failure, so Buy and ConfirmPendingPurchase keep
        /// throwing.
        /// </summary>
        public void OnInitializeFailed(InitializationFailureReason error)
        {
            Debug.LogWarning("IAP initializing failed: " + error.ToString());
            if (OnInitResult != null)
            {
                OnInitResult(false, error.ToString());
            }
        }
        
        public void OnPurchaseFailed(Product i, PurchaseFailureReason p)
        {
            if (OnPurchaseFailure != null)
            {
                OnPurchaseFailure(i, p);
            }
        }

        
        /// <summary>
        /// Throws NullReferenceException before initialization succeeds; the meta is stored first
        /// so ProcessPurchase can attach it.
        /// </summary>
        public static void Buy(string productId, SGAnalytics.PurchaseAnalyticsMeta meta)
        {
            if (instance == null || instance.controller == null)
            {
                throw new NullReferenceException("Can't buy. Please initialize IAP first.");
            }
            instance.meta = meta;
            instance.controller.InitiatePurchase(productId);
        }
        
        public static void RestoreTransactions()
        {
        }
        

        public static void Buy(Product product, SGAnalytics.PurchaseAnalyticsMeta meta)
        {
            if (instance == null || instance.controller == null)
            {
                throw new NullReferenceException("Can't buy. Please initialize IAP first.");
            }
            instance.meta = meta;
            instance.controller.InitiatePurchase(product);
        }

        public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
        {

            bool valid = true;

            // Checks the receipt on the device against the Google Play and Apple tangle data and
            // the bundle identifier.
            var validator = new CrossPlatformValidator(GooglePlayTangle.Data(), AppleTangle.Data(), Bundle.identifier);

            try
            {
                
                // An invalid receipt throws IAPSecurityException; exceptions of any other type are
                // not caught here and leave ProcessPurchase.
                IPurchaseReceipt[] result = validator.Validate(e.purchasedProduct.receipt);
                
                Debug.Log("Receipt is valid. Contents:");
                foreach (IPurchaseReceipt productReceipt in result) {
                    Debug.LogFormat("Product[{0}, {1}, {2}]", productReceipt.transactionID, productReceipt.purchaseDate, productReceipt.productID);
                }
                
            }
            catch (IAPSecurityException)
            {
                // If the purchase is invalid... 
                Debug.LogError("Invalid receipt, not unlocking content");
                valid = false;
            }

            // Exceptions from event handlers are caught so that the analytics call and completion
            // still happen.
            try
            {
                if (valid)
                {
                    if (OnPurchaseSuccess != null)
                    {
                        OnPurchaseSuccess(e.purchasedProduct);
                    }
                }
                else
                {
                    // An invalid receipt is reported as ProductUnavailable through
                    // OnPurchaseFailed, which raises OnPurchaseFailure.
                    OnPurchaseFailed(e.purchasedProduct, PurchaseFailureReason.ProductUnavailable);
                }
            }
            catch (Exception exp)
            {
                Debug.LogErrorFormat("CRITICAL !!! Exception while buying IAP {0}. Stack Trace: {1}", e.purchasedProduct.definition.id, exp.StackTrace);
            }
            try
            {
                SGAnalytics.LogIAP(e.purchasedProduct, meta);
                
            }
            catch (Exception exp)
            {
                Debug.LogErrorFormat("Exception. Couldn't send IAP to SGAnalytics {0}. Stack Trace: {1}", e.purchasedProduct.definition.id, exp.StackTrace);

            }
            // Reset so that a later purchase not started through Buy gets empty meta, not stale
            // meta.
            meta = new SGAnalytics.PurchaseAnalyticsMeta();

            
            // The transaction is always reported as complete, whether the receipt was valid or
            // not, so no purchase is left pending.
            return PurchaseProcessingResult.Complete;
        }
        
        public static void ConfirmPendingPurchase(Product product)
        {
            if (instance == null || instance.controller == null)
            {
                throw new NullReferenceException("Can't do it. Please initialize IAP first.");
            }
            instance.controller.ConfirmPendingPurchase(product);
        }
        
        public static void ConfirmPendingPurchase(string productId)
        {
            if (instance == null || instance.controller == null)
            {
                throw new NullReferenceException("Can't do it. Please initialize IAP first.");
            }
            
            // An unknown id gives null from FirstOrDefault, and that null is passed on as is.
            ConfirmPendingPurchase(Products.all.FirstOrDefault(p => p.definition.id == productId));
        }
        
        /// <summary>
        /// Returns defPrice when the store is not initialized, when the id is unknown, or when the
        /// localized price string is empty; otherwise it returns the store's localized string.
        /// </summary>
        internal static string GetPrice(string key, string defPrice)
        {
            if(Products == null)
            {
                return defPrice;
            }
            var product = Products.WithID(key);
            if (product != null && product.metadata != null)
            {
                if(string.IsNullOrEmpty(product.metadata.localizedPriceString))
                {
                    return defPrice;
                }
                return product.metadata.localizedPriceString;
            }
      
            return defPrice;
        }
    }
}
