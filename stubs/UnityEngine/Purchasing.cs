// Stand-in for the Unity Purchasing (IAP) SDK, UnityEngine.Purchasing: an outside service, not Unity itself.
// Initialize answers at once with a store listing the registered products. A purchase answers unpaid on the
// next frame (OnPurchaseFailed with PaymentDeclined, ProcessPurchase is not called) unless a test has set
// UnityPurchasing.TestPaysPurchases, in which case ProcessPurchase gets the product. Apple restore finds nothing.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable, NonConsumable, Subscription }
    public enum PurchaseProcessingResult { Complete, Pending }
    public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable, AppNotKnown }
    public enum PurchaseFailureReason { PurchasingUnavailable, ExistingPurchasePending, ProductUnavailable, SignatureInvalid, UserCancelled, PaymentDeclined, DuplicateTransaction, Unknown }

    public class ProductDefinition
    {
        public ProductDefinition(string id, ProductType type) { this.id = id; this.type = type; }
        public string id { get; }
        public ProductType type { get; }
    }

    public class Product
    {
        internal Product(ProductDefinition d) { definition = d; }
        public ProductDefinition definition { get; }
        /// <summary>
        /// This is always true here, while in Unity it depends on what the store reports.
        /// </summary>
        public bool availableToPurchase => true;
    }

    public class ProductCollection
    {
        internal readonly List<Product> _all;
        internal ProductCollection(IEnumerable<Product> all) { _all = all.ToList(); }
        public Product WithID(string id) => _all.FirstOrDefault(p => p.definition.id == id);
        public Product[] all => _all.ToArray();
    }

    public class PurchaseEventArgs
    {
        internal PurchaseEventArgs(Product p) { purchasedProduct = p; }
        public Product purchasedProduct { get; }
    }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product i, PurchaseFailureReason p);
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
    }

    public interface IStoreExtension { }
    public interface IAppleExtensions : IStoreExtension { void RestoreTransactions(Action<bool> callback); }
    public interface IExtensionProvider { T GetExtension<T>() where T : IStoreExtension; }
    public interface IPurchasingModule { }

    public class StandardPurchasingModule : IPurchasingModule
    {
        public static StandardPurchasingModule Instance() => new StandardPurchasingModule();
    }

    public class ConfigurationBuilder
    {
        internal readonly List<ProductDefinition> _products = new List<ProductDefinition>();
        public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest) => new ConfigurationBuilder();
        public ConfigurationBuilder AddProducts(IEnumerable<ProductDefinition> products) { _products.AddRange(products); return this; }
    }

    public static class UnityPurchasing
    {
        /// <summary>Stand-in switch for tests: when true a purchase is paid (ProcessPurchase); otherwise it is declined.</summary>
        public static bool TestPaysPurchases;
        /// <summary>Ids of every purchase started, in order (stand-in record).</summary>
        public static readonly List<string> PurchasesStarted = new List<string>();

        static UnityPurchasing() { Host.OnReset += () => { TestPaysPurchases = false; PurchasesStarted.Clear(); }; }

        /// <summary>
        /// The listener's OnInitializeFailed is never called, even with no products, unlike Unity,
        /// which reports failures there.
        /// </summary>
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            var store = new Store(listener, new ProductCollection(builder._products.GroupBy(p => p.id).Select(g => new Product(g.First()))));
            listener.OnInitialized(store, store);
        }

        class Store : IStoreController, IExtensionProvider, IAppleExtensions
        {
            readonly IStoreListener _listener;
            public Store(IStoreListener l, ProductCollection p) { _listener = l; products = p; }
            public ProductCollection products { get; }
            public void InitiatePurchase(Product product)
            {
                PurchasesStarted.Add(product.definition.id);
                bool paid = TestPaysPurchases;
                StandIn.NextFrame(() =>
                {
                    // ProcessPurchase's result is ignored, so Pending has no effect, unlike Unity,
                    // which holds a pending purchase until it is confirmed.
                    if (paid) _listener.ProcessPurchase(new PurchaseEventArgs(product));
                    else _listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
                });
            }
            public T GetExtension<T>() where T : IStoreExtension => this is T t ? t : default;
            public void RestoreTransactions(Action<bool> callback) => StandIn.NextFrame(() => callback?.Invoke(true));
        }
    }
}
