// Stand-in for Unity IAP's UnityEngine.Purchasing.UnityPurchasing: a local store that answers unpaid.
// Initialising succeeds with the configured products, which carry no store price (the game then
// shows its own); a purchase fails as PaymentDeclined unless a test has set TestApprovePurchases.
using System;
using System.Collections.Generic;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace UnityEngine.Purchasing
{
    public static class UnityPurchasing
    {
        // Test hook: while true, purchases succeed and reach ProcessPurchase with a receipt.
        public static bool TestApprovePurchases { get; set; }

        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            if (listener == null)
            {
                return;
            }
            var products = new List<Product>();
            foreach (var definition in builder.products)
            {
                products.Add(new Product(definition, new ProductMetadata(string.Empty, string.Empty, 0m), true));
            }
            if (products.Count == 0)
            {
                listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable);
                return;
            }
            var store = new LocalStore(listener, new ProductCollection(products));
            // The listener hears OnInitialized before Initialize returns, while Unity answers only
            // once the store has replied.
            listener.OnInitialized(store, store);
        }

        private static readonly JsonSerializerOptions Plain = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

        private class LocalStore : IStoreController, IExtensionProvider
        {
            private readonly IStoreListener listener;

            public LocalStore(IStoreListener listener, ProductCollection products)
            {
                this.listener = listener;
                this.products = products;
            }

            public ProductCollection products { get; private set; }

            public void InitiatePurchase(string productId)
            {
                var product = products.WithID(productId)
                    ?? new Product(new ProductDefinition(productId, ProductType.Consumable), new ProductMetadata(string.Empty, string.Empty, 0m), false);
                InitiatePurchase(product);
            }

            public void InitiatePurchase(Product product)
            {
                if (product == null || !product.availableToPurchase)
                {
                    listener.OnPurchaseFailed(product, PurchaseFailureReason.ProductUnavailable);
                    return;
                }
                if (!TestApprovePurchases)
                {
                    listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
                    return;
                }
                product.transactionID = "test." + Guid.NewGuid().ToString("N");
                product.receipt = MakeReceipt(product);
                // The result of ProcessPurchase is ignored, so Pending and Complete end alike
                // here, whereas Unity keeps a Pending purchase open until ConfirmPendingPurchase.
                listener.ProcessPurchase(new PurchaseEventArgs(product));
            }

            /// <summary>
            /// Empty here; in Unity this tells the store to finish a purchase left Pending.
            /// </summary>
            public void ConfirmPendingPurchase(Product product)
            {
            }

            // Unity's receipt shape: Store, TransactionID and a Payload holding json and signature.
            private static string MakeReceipt(Product product)
            {
                var json = JsonSerializer.Serialize(new Dictionary<string, object>
                {
                    { "orderId", product.transactionID },
                    { "productId", product.definition.storeSpecificId },
                    { "purchaseTime", DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() }
                }, Plain);
                var payload = JsonSerializer.Serialize(new Dictionary<string, string>
                {
                    { "json", json },
                    { "signature", string.Empty }
                }, Plain);
                return JsonSerializer.Serialize(new Dictionary<string, string>
                {
                    { "Store", "TestStore" },
                    { "TransactionID", product.transactionID },
                    { "Payload", payload }
                }, Plain);
            }
        }
    }
}
