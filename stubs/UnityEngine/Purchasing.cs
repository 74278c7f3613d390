// Stand-in for Unity IAP (UnityEngine.Purchasing). No store is reached and nothing is paid:
// Initialize answers OnInitialized at once with the products the game configured, with no price;
// every purchase answers OnPurchaseFailed(PurchasingUnavailable) on the next frame; Apple's restore
// finds nothing. Only tests may switch StandInStore.paid on, to see ProcessPurchase run.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable, NonConsumable, Subscription }
    public enum PurchaseProcessingResult { Complete, Pending }
    public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable, AppNotKnown }
    public enum PurchaseFailureReason
    {
        PurchasingUnavailable, ExistingPurchasePending, ProductUnavailable, SignatureInvalid, UserCancelled,
        PaymentDeclined, DuplicateTransaction, Unknown,
    }

    /// <summary>The stand-in store's one switch.</summary>
    public static class StandInStore
    {
        /// <summary>
        /// False: every purchase fails (unpaid). Only tests set this to true, to have purchases
        /// answered with ProcessPurchase; the game and the host never set it.
        /// </summary>
        public static bool paid = false;
    }

    public class ProductDefinition
    {
        public string id { get; }
        public string storeSpecificId { get; }
        public ProductType type { get; }
        public ProductDefinition(string id, string storeSpecificId, ProductType type) { this.id = id; this.storeSpecificId = storeSpecificId; this.type = type; }
        public ProductDefinition(string id, ProductType type) : this(id, id, type) { }
    }

    /// <summary>Store data of a product; here there is no price.</summary>
    public class ProductMetadata
    {
        public string localizedPriceString { get; } = "";
        public string isoCurrencyCode { get; } = "";
        public decimal localizedPrice { get; } = 0m;
    }

    public class Product
    {
        public ProductDefinition definition { get; }
        public ProductMetadata metadata { get; } = new ProductMetadata();
        /// <summary>
        /// Always true here, where Unity reports whether the store actually offers the product.
        /// </summary>
        public bool availableToPurchase => true;
        public string transactionID { get; internal set; }
        public string receipt { get; internal set; }
        public bool hasReceipt => !string.IsNullOrEmpty(receipt);
        internal Product(ProductDefinition definition) { this.definition = definition; }
    }

    public class ProductCollection
    {
        readonly List<Product> products;
        internal ProductCollection(IEnumerable<Product> products) { this.products = products.ToList(); }
        public Product WithID(string id) => products.FirstOrDefault(p => p.definition.id == id);
    }

    public class PurchaseEventArgs
    {
        public Product purchasedProduct { get; }
        internal PurchaseEventArgs(Product product) { purchasedProduct = product; }
    }

    public interface IStoreListener
    {
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product i, PurchaseFailureReason p);
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
    }

    /// <summary>
    /// Unity's IStoreController also has ConfirmPendingPurchase and FetchAdditionalProducts; this
    /// one has neither, so a Pending result from ProcessPurchase cannot be confirmed.
    /// </summary>
    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
    }

    public interface IStoreExtension { }
    public interface IAppleExtensions : IStoreExtension
    {
        void RestoreTransactions(Action<bool> callback);
    }

    public interface IExtensionProvider
    {
        T GetExtension<T>() where T : IStoreExtension;
    }

    public interface IPurchasingModule { }

    public class StandardPurchasingModule : IPurchasingModule
    {
        static readonly StandardPurchasingModule instance = new StandardPurchasingModule();
        public static StandardPurchasingModule Instance() => instance;
    }

    public class ConfigurationBuilder
    {
        internal readonly List<ProductDefinition> products = new List<ProductDefinition>();
        ConfigurationBuilder() { }

        public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest) => new ConfigurationBuilder();

        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            if (!string.IsNullOrEmpty(id) && !products.Any(p => p.id == id)) products.Add(new ProductDefinition(id, type));
            return this;
        }
    }

    public static class UnityPurchasing
    {
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            var store = new StandInController(listener, builder.products.Select(d => new Product(d)));
            Debug.Log("Purchasing: initialized with " + builder.products.Count + " products (no store: purchases fail)");
            listener.OnInitialized(store, store);
        }
    }

    /// <summary>The store controller and its extensions.</summary>
    sealed class StandInController : IStoreController, IExtensionProvider, IAppleExtensions
    {
        readonly IStoreListener listener;
        static int transactions;
        public ProductCollection products { get; }

        public StandInController(IStoreListener listener, IEnumerable<Product> products)
        {
            this.listener = listener;
            this.products = new ProductCollection(products);
        }

        public void InitiatePurchase(Product product)
        {
            Debug.Log("Purchasing: InitiatePurchase " + product?.definition.id);
            if (!StandInStore.paid || product == null)
            {
                NextFrame.Add(() => listener.OnPurchaseFailed(product, PurchaseFailureReason.PurchasingUnavailable));
                return;
            }
            // Test-only path (StandInStore.paid): the purchase goes through with a receipt of the
            // Unity IAP shape (a JSON wrapper whose Payload holds "json" and "signature").
            string id = "standin." + (++transactions);
            string payload = System.Text.Json.JsonSerializer.Serialize(new Dictionary<string, string>
            {
                ["json"] = System.Text.Json.JsonSerializer.Serialize(new Dictionary<string, string> { ["orderId"] = id, ["productId"] = product.definition.id }),
                ["signature"] = "",
            });
            product.transactionID = id;
            product.receipt = System.Text.Json.JsonSerializer.Serialize(new Dictionary<string, string>
            {
                ["Store"] = "StandIn", ["TransactionID"] = id, ["Payload"] = payload,
            });
            NextFrame.Add(() => listener.ProcessPurchase(new PurchaseEventArgs(product)));
        }

        public T GetExtension<T>() where T : IStoreExtension => this is T t ? t : default;

        public void RestoreTransactions(Action<bool> callback)
        {
            Debug.Log("Purchasing: RestoreTransactions (nothing to restore)");
            // In Unity the bool reports whether the restore succeeded, so false here reads as a
            // failed restore rather than an empty one.
            NextFrame.Add(() => callback?.Invoke(false));
        }
    }
}
