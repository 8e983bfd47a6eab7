// Unity IAP (billing stand-in): UnityPurchasing initializes the listener with the builder's products, none
// owned, priced as Unity's fake store prices them. A purchase fails unless a test's own call set that product
// paid; then the listener's ProcessPurchase gets it.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable, NonConsumable, Subscription }
    public enum PurchaseProcessingResult { Complete, Pending }
    public enum PurchaseFailureReason { UserCancelled }
    public enum InitializationFailureReason { PurchasingUnavailable }
    public enum Result { True, False, Unsupported }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args);
        void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason);
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
        void ConfirmPendingPurchase(Product product);
    }

    public interface IExtensionProvider { }
    public interface IPurchasingModule { }

    public class StandardPurchasingModule : IPurchasingModule
    {
        public static StandardPurchasingModule Instance() => new StandardPurchasingModule();
    }

    public class ConfigurationBuilder
    {
        internal readonly List<ProductDefinition> Products = new List<ProductDefinition>();
        public static ConfigurationBuilder Instance(IPurchasingModule module) => new ConfigurationBuilder();

        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            if (Products.All(p => p.id != id)) Products.Add(new ProductDefinition(id, type));
            return this;
        }
    }

    public class ProductDefinition
    {
        public readonly string id;
        public readonly ProductType type;
        public ProductDefinition(string id, ProductType type) { this.id = id; this.type = type; }
    }

    public class ProductMetadata
    {
        public string localizedPriceString = "$0.01";
        public string isoCurrencyCode = "USD";
        public decimal localizedPrice = 0.01m;
    }

    public class Product
    {
        public readonly ProductDefinition definition;
        public readonly ProductMetadata metadata = new ProductMetadata();
        public bool availableToPurchase = true;
        public bool hasReceipt;
        public string receipt;
        public string transactionID;
        public Product(ProductDefinition definition) => this.definition = definition;
    }

    public class ProductCollection
    {
        public Product[] all { get; }
        internal ProductCollection(IEnumerable<Product> products) => all = products.ToArray();
        public Product WithID(string id) => all.FirstOrDefault(p => p.definition.id == id);
        public Product WithStoreSpecificID(string id) => WithID(id);
    }

    public class PurchaseEventArgs
    {
        public Product purchasedProduct { get; }
        public PurchaseEventArgs(Product purchasedProduct) => this.purchasedProduct = purchasedProduct;
    }

    public class SubscriptionInfo
    {
        /// <summary>
        /// These answers are fixed; Unity's SubscriptionInfo reads them from the product's receipt.
        /// </summary>
        public Result isSubscribed() => Result.True;
        public Result isExpired() => Result.False;
    }

    public static class UnityPurchasing
    {
        private static HashSet<string> _paid = new HashSet<string>();

        /// <summary>For tests only: the products whose purchases succeed from now on (none by default).</summary>
        public static void SetPaid(params string[] productIds) => _paid = new HashSet<string>(productIds);

        /// <summary>
        /// The listener gets OnInitialized at once, inside this call, and never gets
        /// OnInitializeFailed; Unity answers asynchronously, after the store has retrieved the
        /// products.
        /// </summary>
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder) =>
            listener.OnInitialized(new Store(listener, builder.Products.Select(d => new Product(d))), new Store(listener, new Product[0]));

        private class Store : IStoreController, IExtensionProvider
        {
            private readonly IStoreListener _listener;
            public ProductCollection products { get; }

            public Store(IStoreListener listener, IEnumerable<Product> all)
            {
                _listener = listener;
                products = new ProductCollection(all);
            }

            /// <summary>
            /// The listener is called before InitiatePurchase returns, unlike Unity's asynchronous
            /// store. Every refusal reports UserCancelled. The result of ProcessPurchase is
            /// ignored, so Pending leaves nothing pending, as it would in Unity.
            /// </summary>
            public void InitiatePurchase(Product product)
            {
                Debug.Log($"[IAP] purchase {product.definition.id}: {(_paid.Contains(product.definition.id) ? "paid" : "not paid")}");
                if (!_paid.Contains(product.definition.id))
                {
                    _listener.OnPurchaseFailed(product, PurchaseFailureReason.UserCancelled);
                    return;
                }
                product.hasReceipt = true;
                product.transactionID = Guid.NewGuid().ToString();
                product.receipt = $"{{\"Store\":\"fake\",\"TransactionID\":\"{product.transactionID}\"}}";
                _listener.ProcessPurchase(new PurchaseEventArgs(product));
            }

            /// <summary>
            /// Only logs; in Unity this call completes a purchase that ProcessPurchase left
            /// Pending.
            /// </summary>
            public void ConfirmPendingPurchase(Product product) => Debug.Log($"[IAP] confirmed {product.definition.id}");
        }
    }
}

namespace UnityEngine.Purchasing.Security
{
    public class IAPSecurityException : Exception { }
}
