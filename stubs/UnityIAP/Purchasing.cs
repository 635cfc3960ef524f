// Stand-in for Unity IAP (UnityEngine.Purchasing), a billing service: the store answers with the configured products and every purchase fails unpaid unless a test sets it paid.
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
    public enum ProductType
    {
        Consumable
    }

    public enum InitializationFailureReason
    {
        NoProductsAvailable
    }

    public enum PurchaseFailureReason
    {
        ProductUnavailable,
        PaymentDeclined
    }

    public enum PurchaseProcessingResult
    {
        Complete
    }

    public class ProductDefinition
    {
        public string id { get; private set; }

        internal ProductDefinition(string id)
        {
            this.id = id;
        }
    }

    public class ProductMetadata
    {
        public string localizedPriceString { get; private set; }

        public string isoCurrencyCode { get; private set; }

        public decimal localizedPrice { get; private set; }

        internal ProductMetadata(string priceString, string currencyCode, decimal localizedPrice)
        {
            localizedPriceString = priceString;
            isoCurrencyCode = currencyCode;
            this.localizedPrice = localizedPrice;
        }
    }

    public class Product
    {
        public ProductDefinition definition { get; private set; }

        public ProductMetadata metadata { get; private set; }

        public bool availableToPurchase { get; private set; }

        public string receipt { get; internal set; }

        internal Product(ProductDefinition definition, ProductMetadata metadata)
        {
            this.definition = definition;
            this.metadata = metadata;
            availableToPurchase = true;
        }
    }

    public class ProductCollection
    {
        private readonly List<Product> products;

        internal ProductCollection(List<Product> products)
        {
            this.products = products;
        }

        public Product WithID(string id)
        {
            return products.Find(p => p.definition.id == id);
        }
    }

    public class PurchaseEventArgs
    {
        public Product purchasedProduct { get; private set; }

        internal PurchaseEventArgs(Product purchasedProduct)
        {
            this.purchasedProduct = purchasedProduct;
        }
    }

    public interface IStoreListener
    {
        void OnInitializeFailed(InitializationFailureReason error);

        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);

        void OnPurchaseFailed(Product i, PurchaseFailureReason p);

        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
    }

    public interface IStoreController
    {
        ProductCollection products { get; }

        void InitiatePurchase(Product product);
    }

    public interface IExtensionProvider
    {
    }

    public interface IPurchasingModule
    {
    }

    public class StandardPurchasingModule : IPurchasingModule
    {
        private static readonly StandardPurchasingModule instance = new StandardPurchasingModule();

        public static StandardPurchasingModule Instance()
        {
            return instance;
        }
    }

    public class ConfigurationBuilder
    {
        public HashSet<ProductDefinition> products { get; private set; }

        private ConfigurationBuilder()
        {
            products = new HashSet<ProductDefinition>();
        }

        public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest)
        {
            // This stub ignores the modules passed in.
            return new ConfigurationBuilder();
        }

        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            // The product type is ignored, and only the id is kept.
            products.Add(new ProductDefinition(id));
            return this;
        }
    }

    public static class UnityPurchasing
    {
        // Stand-in only: set by a test's own call; nothing in the game, the player or any setting touches it.
        public static bool StandInPurchasesPaid;

        /// <summary>
        /// This stub calls the listener back before returning, while Unity IAP reports
        /// initialization later, once the store has answered.
        /// </summary>
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            List<Product> products = new List<Product>();
            foreach (ProductDefinition definition in builder.products)
            {
                // Every product gets the same fixed price and currency here, while Unity IAP takes
                // them from the store.
                products.Add(new Product(definition, new ProductMetadata("$0.01", "USD", 0.01m)));
            }
            if (products.Count == 0)
            {
                listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable);
                return;
            }
            StandInStore store = new StandInStore(listener, new ProductCollection(products));
            listener.OnInitialized(store, store);
        }

        private class StandInStore : IStoreController, IExtensionProvider
        {
            private readonly IStoreListener listener;
            private int transactions;

            public ProductCollection products { get; private set; }

            public StandInStore(IStoreListener listener, ProductCollection products)
            {
                this.listener = listener;
                this.products = products;
            }

            public void InitiatePurchase(Product product)
            {
                if (product == null || !product.availableToPurchase)
                {
                    listener.OnPurchaseFailed(product, PurchaseFailureReason.ProductUnavailable);
                }
                else if (!StandInPurchasesPaid)
                {
                    Debug.Log("[IAP] purchase of " + product.definition.id + " declined: not paid");
                    listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
                }
                else
                {
                    product.receipt = "{\"Store\":\"fake\",\"TransactionID\":\"standin-" + (++transactions) + "\",\"Payload\":\"ThisIsFakeReceiptData\"}";
                    Debug.Log("[IAP] purchase of " + product.definition.id + " paid");
                    // The result that ProcessPurchase returns is ignored here, while in Unity IAP
                    // a pending result keeps the purchase to be delivered again.
                    listener.ProcessPurchase(new PurchaseEventArgs(product));
                }
            }
        }
    }
}
