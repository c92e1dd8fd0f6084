// Stand-in for Unity IAP (UnityEngine.Purchasing): a store that initializes with the products it is
// given, prices them itself and answers every purchase unpaid, unless a test's own call approves one.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable, NonConsumable }
    public enum FakeStoreUIMode { StandardUser }
    public enum PurchaseFailureReason { PurchasingUnavailable, ExistingPurchasePending, ProductUnavailable, SignatureInvalid, UserCancelled, PaymentDeclined, DuplicateTransaction, Unknown }
    public enum PurchaseProcessingResult { Complete }
    public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable, AppNotKnown }

    public interface IPurchasingModule { }
    public interface IStoreExtension { }
    public interface IAppleExtensions : IStoreExtension
    {
        void RestoreTransactions(Action<bool> callback);
        void RegisterPurchaseDeferredListener(Action<Product> callback);
    }
    public interface IMicrosoftExtensions : IStoreExtension { }
    public interface IMoolahExtension : IStoreExtension { }
    public interface ISamsungAppsExtensions : IStoreExtension { }
    public interface IExtensionProvider { T GetExtension<T>() where T : IStoreExtension; }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(string productId);
        void InitiatePurchase(Product product, string payload);
    }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product i, PurchaseFailureReason p);
    }

    public class ProductDefinition
    {
        internal ProductDefinition(string id, ProductType type) { this.id = id; storeSpecificId = id; this.type = type; }
        public string id { get; private set; }
        public string storeSpecificId { get; private set; }
        public ProductType type { get; private set; }
        public bool enabled { get { return true; } }
    }

    public class ProductMetadata
    {
        internal ProductMetadata(string price) { localizedPriceString = price; }
        public string localizedPriceString { get; private set; }
    }

    public class Product
    {
        internal Product(ProductDefinition definition, ProductMetadata metadata) { this.definition = definition; this.metadata = metadata; }
        public ProductDefinition definition { get; private set; }
        public ProductMetadata metadata { get; private set; }
        public bool availableToPurchase { get { return metadata != null; } }
        public string receipt { get; internal set; }
        public bool hasReceipt { get { return !string.IsNullOrEmpty(receipt); } }
    }

    public class ProductCollection
    {
        internal ProductCollection(Product[] all) { this.all = all; }
        public Product[] all { get; private set; }
    }

    public class PurchaseEventArgs
    {
        internal PurchaseEventArgs(Product product) { purchasedProduct = product; }
        public Product purchasedProduct { get; private set; }
    }

    public class StandardPurchasingModule : IPurchasingModule
    {
        public static StandardPurchasingModule Instance() { return new StandardPurchasingModule(); }
        public FakeStoreUIMode useFakeStoreUIMode { get; set; }
    }

    public class ConfigurationBuilder
    {
        internal readonly List<ProductDefinition> m_products = new List<ProductDefinition>();

        /// <summary>
        /// The modules are ignored here; in Unity IAP they choose and configure the store that is
        /// used.
        /// </summary>
        public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest) { return new ConfigurationBuilder(); }

        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            if (m_products.Find(p => p.id == id) == null) m_products.Add(new ProductDefinition(id, type));
            return this;
        }
    }

    public static class UnityPurchasing
    {
        /// <summary>Answers on the next frame: OnInitialized with the builder's products, or NoProductsAvailable.</summary>
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            var definitions = builder.m_products.ToArray();
            NextFrame.Run(delegate
            {
                if (definitions.Length == 0) { listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable); return; }
                var store = new StandInStore(listener, definitions);
                listener.OnInitialized(store, store);
            });
        }
    }

    /// <summary>
    /// The stand-in store. Prices are its own tiers by catalogue order ($0.99, $1.99, ...). A purchase
    /// answers OnPurchaseFailed(UserCancelled) on the next frame: nobody pays here.
    /// </summary>
    public sealed class StandInStore : IStoreController, IExtensionProvider, IAppleExtensions, IMicrosoftExtensions, IMoolahExtension, ISamsungAppsExtensions
    {
        internal static readonly byte[] s_signingKey = RandomNumberGenerator.GetBytes(32);
        static readonly HashSet<string> s_approved = new HashSet<string>();
        readonly IStoreListener m_listener;

        static StandInStore() { Host.Resetting += s_approved.Clear; }

        /// <summary>Test hook: the next purchase of this product is paid and delivered through ProcessPurchase.</summary>
        public static void SucceedNextPurchase(string productId) { s_approved.Add(productId); }

        internal StandInStore(IStoreListener listener, ProductDefinition[] definitions)
        {
            m_listener = listener;
            var all = new Product[definitions.Length];
            for (int i = 0; i < all.Length; i++)
                all[i] = new Product(definitions[i], new ProductMetadata("$" + (i + 0.99m).ToString("0.00", CultureInfo.InvariantCulture)));
            products = new ProductCollection(all);
        }

        public ProductCollection products { get; private set; }

        public void InitiatePurchase(string productId)
        {
            var product = Array.Find(products.all, p => p.definition.id == productId);
            InitiatePurchase(product ?? new Product(new ProductDefinition(productId, ProductType.Consumable), null), null);
        }

        public void InitiatePurchase(Product product, string payload)
        {
            Debug.Log("StandInStore: purchase " + product.definition.id);
            bool paid = product.availableToPurchase && s_approved.Remove(product.definition.id);
            NextFrame.Run(delegate
            {
                // A product without metadata fails with Unknown in this stub, whereas Unity IAP
                // reports a product that is not available to purchase as ProductUnavailable.
                if (!paid) { m_listener.OnPurchaseFailed(product, product.availableToPurchase ? PurchaseFailureReason.UserCancelled : PurchaseFailureReason.Unknown); return; }
                product.receipt = MakeReceipt(product.definition.id, Guid.NewGuid().ToString("N"));
                m_listener.ProcessPurchase(new PurchaseEventArgs(product));
            });
        }

        /// <summary>The stand-in receipt: JSON of product, transaction, package and an HMAC over them.</summary>
        internal static string MakeReceipt(string productId, string transactionId)
        {
            string package = Application.identifier;
            return Newtonsoft.Json.JsonConvert.SerializeObject(new Dictionary<string, string> {
                { "Store", "StandInStore" }, { "ProductId", productId }, { "TransactionID", transactionId },
                { "PackageName", package }, { "Signature", Sign(s_signingKey, productId, transactionId, package) } });
        }

        internal static string Sign(byte[] key, string productId, string transactionId, string package)
        {
            using (var hmac = new HMACSHA256(key))
                return Convert.ToBase64String(hmac.ComputeHash(Encoding.UTF8.GetBytes(productId + "|" + transactionId + "|" + package)));
        }

        public T GetExtension<T>() where T : IStoreExtension { return (T)(object)this; }

        /// <summary>
        /// Restoring replays no purchases here: it only reports true on the next frame, while Unity
        /// IAP's Apple restore delivers owned products through ProcessPurchase before the callback.
        /// </summary>
        public void RestoreTransactions(Action<bool> callback) { NextFrame.Run(() => callback(true)); }

        /// <summary>
        /// The callback is never stored or called in this stub, so no purchase is ever reported as
        /// deferred, unlike Unity IAP's Ask to Buy flow.
        /// </summary>
        public void RegisterPurchaseDeferredListener(Action<Product> callback) { }
    }
}
