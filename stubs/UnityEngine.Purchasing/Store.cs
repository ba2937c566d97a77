// Stand-in for the engine's in-app purchasing module and the app store behind it. No store is
// reached: the store's catalogue is the price list the host gives (LocalStore.Prices). It lists
// the configured products that have a price and ANSWERS EVERY PURCHASE UNPAID (PaymentDeclined),
// the failure path the game handles. Only code among the tests may switch it to paid.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.Json;
using UnityEngine.Purchasing.Extension;

namespace UnityEngine.Purchasing.Extension
{
    public interface IPurchasingModule
    {
    }
}

namespace UnityEngine.Purchasing
{
    public enum PurchaseFailureReason
    {
        PurchasingUnavailable,
        ExistingPurchasePending,
        ProductUnavailable,
        SignatureInvalid,
        UserCancelled,
        PaymentDeclined,
        DuplicateTransaction,
        Unknown
    }

    public enum InitializationFailureReason
    {
        PurchasingUnavailable,
        NoProductsAvailable,
        AppNotKnown
    }

    public enum PurchaseProcessingResult
    {
        Complete,
        Pending
    }

    public enum FakeStoreUIMode
    {
        Default,
        StandardUser,
        DeveloperUser
    }

    /// <summary>A product id and kind; two definitions with the same id are equal.</summary>
    public class ProductDefinition
    {
        public string id { get; private set; }
        public string storeSpecificId { get; private set; }
        public ProductType type { get; private set; }

        public ProductDefinition(string id, ProductType type)
        {
            this.id = id;
            storeSpecificId = id;
            this.type = type;
        }

        public override bool Equals(object obj)
        {
            var other = obj as ProductDefinition;
            return other != null && other.id == id;
        }

        public override int GetHashCode()
        {
            return id.GetHashCode();
        }
    }

    public class ProductMetadata
    {
        public decimal localizedPrice { get; internal set; }
        public string localizedPriceString { get; internal set; }
    }

    public class Product
    {
        public ProductDefinition definition { get; internal set; }
        public ProductMetadata metadata { get; internal set; }
        public string transactionID { get; internal set; }
        public string receipt { get; internal set; }
    }

    public class ProductCollection
    {
        public Product[] all { get; internal set; }

        public Product WithID(string id)
        {
            return all.FirstOrDefault(p => p.definition.id == id);
        }
    }

    public class PurchaseEventArgs
    {
        public Product purchasedProduct { get; internal set; }
    }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product product, PurchaseFailureReason reason);
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(string productId);
        void ConfirmPendingPurchase(Product product);
        void FetchAdditionalProducts(HashSet<ProductDefinition> products, Action successCallback, Action<InitializationFailureReason> failCallback);
    }

    public interface IStoreExtension
    {
    }

    public interface IAppleExtensions : IStoreExtension
    {
    }

    public interface IExtensionProvider
    {
        T GetExtension<T>() where T : IStoreExtension;
    }

    public interface IStoreConfiguration
    {
    }

    public interface IGooglePlayConfiguration : IStoreConfiguration
    {
        void SetPublicKey(string key);
    }

    public class StandardPurchasingModule : IPurchasingModule
    {
        private static readonly StandardPurchasingModule s_instance = new StandardPurchasingModule();

        public FakeStoreUIMode useFakeStoreUIMode { get; set; }

        public static StandardPurchasingModule Instance()
        {
            return s_instance;
        }
    }

    public class ConfigurationBuilder : IGooglePlayConfiguration
    {
        public HashSet<ProductDefinition> products { get; private set; }
        public string publicKey { get; private set; }

        private ConfigurationBuilder()
        {
            products = new HashSet<ProductDefinition>();
        }

        /// <summary>
        /// The modules passed in are ignored and each call returns a fresh builder, whereas in
        /// Unity the modules supply the stores and their configuration.
        /// </summary>
        public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest)
        {
            return new ConfigurationBuilder();
        }

        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            products.Add(new ProductDefinition(id, type));
            return this;
        }

        public T Configure<T>() where T : IStoreConfiguration
        {
            return this is T ? (T)(object)this : default(T);
        }

        /// <summary>
        /// The key is only stored and nothing in this stub reads it, whereas Unity passes it on to
        /// its Google Play store.
        /// </summary>
        public void SetPublicKey(string key)
        {
            publicKey = key;
        }
    }

    public static class UnityPurchasing
    {
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            // The listener is called back before Initialize returns, whereas Unity initializes
            // asynchronously and calls back later.
            var store = new LocalStore(listener);
            if (store.AddPriced(builder.products) == 0)
                listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable);
            else
                listener.OnInitialized(store, store);
        }
    }

    /// <summary>
    /// The store on this machine. Products are listed only when Prices holds a price for them.
    /// A purchase is answered unpaid unless PaysPurchases is set, which only the tests can do;
    /// a paid purchase gets a transaction id and a receipt and stays pending until confirmed.
    /// </summary>
    public class LocalStore : IStoreController, IExtensionProvider, IAppleExtensions
    {
        /// <summary>The store catalogue: price of each product id, in dollars.</summary>
        public static readonly Dictionary<string, decimal> Prices = new Dictionary<string, decimal>();
        public static bool PaysPurchases { get; internal set; }

        private readonly IStoreListener m_listener;
        private readonly List<Product> m_products = new List<Product>();
        public readonly List<Product> Pending = new List<Product>();
        public readonly List<Product> Confirmed = new List<Product>();

        internal LocalStore(IStoreListener listener)
        {
            m_listener = listener;
        }

        public ProductCollection products
        {
            get { return new ProductCollection { all = m_products.ToArray() }; }
        }

        internal int AddPriced(IEnumerable<ProductDefinition> definitions)
        {
            int added = 0;
            foreach (var definition in definitions)
            {
                decimal price;
                if (!Prices.TryGetValue(definition.id, out price) || products.WithID(definition.id) != null)
                    continue;
                // The price text is always a dollar sign and two decimals in the invariant
                // culture, where Unity shows the localized text the store returns; a price of 4.5
                // becomes "$4.50".
                var metadata = new ProductMetadata { localizedPrice = price, localizedPriceString = "$" + price.ToString("0.00", CultureInfo.InvariantCulture) };
                m_products.Add(new Product { definition = definition, metadata = metadata });
                added++;
            }
            return added;
        }

        public void InitiatePurchase(string productId)
        {
            Product product = products.WithID(productId);
            if (product == null)
            {
                m_listener.OnPurchaseFailed(new Product { definition = new ProductDefinition(productId, ProductType.Consumable) }, PurchaseFailureReason.ProductUnavailable);
                return;
            }
            if (!PaysPurchases)
            {
                m_listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
                return;
            }
            product.transactionID = Guid.NewGuid().ToString("N");
            string json = JsonSerializer.Serialize(new Dictionary<string, string> { { "orderId", product.transactionID }, { "productId", productId }, { "purchaseToken", "token-" + product.transactionID } });
            string payload = JsonSerializer.Serialize(new Dictionary<string, string> { { "json", json } });
            product.receipt = JsonSerializer.Serialize(new Dictionary<string, string> { { "Store", "LocalStore" }, { "TransactionID", product.transactionID }, { "Payload", payload } });
            Pending.Add(product);
            if (m_listener.ProcessPurchase(new PurchaseEventArgs { purchasedProduct = product }) == PurchaseProcessingResult.Complete)
                ConfirmPendingPurchase(product);
        }

        public void ConfirmPendingPurchase(Product product)
        {
            if (Pending.Remove(product))
                Confirmed.Add(product);
        }

        public void FetchAdditionalProducts(HashSet<ProductDefinition> definitions, Action successCallback, Action<InitializationFailureReason> failCallback)
        {
            // Products are added and a callback runs at once, with no store round trip as in
            // Unity. Only ids with a price that are not yet listed count, so fetching the same ids
            // again fails.
            if (AddPriced(definitions) > 0)
                successCallback();
            else
                failCallback(InitializationFailureReason.NoProductsAvailable);
        }

        public T GetExtension<T>() where T : IStoreExtension
        {
            return this is T ? (T)(object)this : default(T);
        }
    }
}
