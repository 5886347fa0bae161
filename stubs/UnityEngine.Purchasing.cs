// Stand-in for Unity IAP (UnityEngine.Purchasing), a billing service that answers unpaid: Initialize lists the
// products ConfigurationBuilder was given and calls OnInitialized at once; every InitiatePurchase answers
// OnPurchaseFailed(PaymentDeclined). Only a test calling BillingStandIn.ApproveNextPurchase makes the next
// purchase go through (ProcessPurchase with a receipt). Apple RestoreTransactions answers true, nothing restored.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable, NonConsumable }
    public enum PurchaseProcessingResult { Complete, Pending }
    public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable, AppNotKnown }
    public enum PurchaseFailureReason { PurchasingUnavailable, ExistingPurchasePending, ProductUnavailable, SignatureInvalid, UserCancelled, PaymentDeclined, Unknown }

    public static class GooglePlay { public const string Name = "GooglePlay"; }
    public static class AppleAppStore { public const string Name = "AppleAppStore"; }

    // Store-specific product codes: { code, storeName }.
    public class IDs : IEnumerable<KeyValuePair<string, string>>
    {
        readonly Dictionary<string, string> codeByStore = new Dictionary<string, string>();
        public void Add(string code, string storeName) { codeByStore[storeName] = code; }
        public bool TryGetCode(string storeName, out string code) { return codeByStore.TryGetValue(storeName, out code); }
        public IEnumerator<KeyValuePair<string, string>> GetEnumerator() { return codeByStore.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    public class ProductDefinition
    {
        public string id;
        public string storeSpecificId;
    }

    public class Product
    {
        public ProductDefinition definition;
        public bool availableToPurchase = true;
        public string transactionID;
        public string receipt;
    }

    public class ProductCollection
    {
        readonly List<Product> products;
        public ProductCollection(List<Product> products) { this.products = products; }
        public Product WithID(string id) { return products.Find(p => p.definition.id == id); }
    }

    public class PurchaseEventArgs
    {
        public PurchaseEventArgs(Product purchasedProduct) { this.purchasedProduct = purchasedProduct; }
        public Product purchasedProduct { get; private set; }
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
    }

    public interface IStoreExtension { }
    public interface IAppleExtensions : IStoreExtension { void RestoreTransactions(Action<bool> callback); }

    public interface IExtensionProvider { T GetExtension<T>() where T : IStoreExtension; }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason);
    }

    public class StandardPurchasingModule
    {
        /// <summary>
        /// Returns a new module on each call, where Unity returns one shared instance.
        /// </summary>
        public static StandardPurchasingModule Instance() { return new StandardPurchasingModule(); }
    }

    public class ConfigurationBuilder
    {
        internal readonly List<Product> products = new List<Product>();

        public static ConfigurationBuilder Instance(StandardPurchasingModule module) { return new ConfigurationBuilder(); }

        public ConfigurationBuilder AddProduct(string id, ProductType type, IDs storeIDs)
        {
            string code;
            // The GooglePlay code is chosen whatever Application.platform says; real Unity IAP
            // uses the code for the store the app runs on.
            string storeSpecificId = storeIDs != null && storeIDs.TryGetCode(GooglePlay.Name, out code) ? code : id;
            products.Add(new Product { definition = new ProductDefinition { id = id, storeSpecificId = storeSpecificId } });
            return this;
        }
    }

    public static class UnityPurchasing
    {
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            StandInStore store = new StandInStore(listener, new ProductCollection(new List<Product>(builder.products)));
            listener.OnInitialized(store, store);
        }
    }

    // The test-only way to let one purchase through; nothing else does.
    public static class BillingStandIn
    {
        internal static string approvedTransactionId;

        public static void ApproveNextPurchase(string transactionId) { approvedTransactionId = transactionId; }

        public static void Reset() { approvedTransactionId = null; }
    }

    class StandInStore : IStoreController, IExtensionProvider, IAppleExtensions
    {
        readonly IStoreListener listener;

        public StandInStore(IStoreListener listener, ProductCollection products) { this.listener = listener; this.products = products; }

        public ProductCollection products { get; private set; }

        public void InitiatePurchase(Product product)
        {
            string transactionId = BillingStandIn.approvedTransactionId;
            BillingStandIn.approvedTransactionId = null;
            if (transactionId == null)
            {
                Console.Error.WriteLine("Billing stand-in: purchase of " + product.definition.id + " declined");
                listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
                return;
            }
            Console.Error.WriteLine("Billing stand-in: purchase of " + product.definition.id + " approved (" + transactionId + ")");
            product.transactionID = transactionId;
            product.receipt = "{\"Store\":\"BillingStandIn\",\"TransactionID\":\"" + transactionId + "\",\"Payload\":\"\"}";
            // The returned Complete or Pending is ignored, so a Pending purchase is never
            // delivered again; Unity IAP keeps it and redelivers it.
            listener.ProcessPurchase(new PurchaseEventArgs(product));
        }

        public T GetExtension<T>() where T : IStoreExtension { return (T)(IStoreExtension)this; }

        public void RestoreTransactions(Action<bool> callback) { callback(true); }
    }
}
