// Stands in for Unity IAP (UnityEngine.Purchasing), the store's billing. Payments are never approved:
// every purchase fails with PaymentDeclined, unless a test (tests/ only) sets Billing.paid.
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
	public static class Billing
	{
		// Set by tests only: the store then approves payments.
		public static bool paid = false;
		static int _receipts;
		internal static int Next() => ++_receipts;
	}

	public enum ProductType { Consumable }

	public enum InitializationFailureReason { NoProductsAvailable }

	public enum PurchaseFailureReason { ProductUnavailable, PaymentDeclined }

	public enum PurchaseProcessingResult { Complete }

	public interface IExtensionProvider { }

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
		void InitiatePurchase(Product product);
	}

	public class ProductDefinition
	{
		public string id;
		public ProductType type;
	}

	public class Product
	{
		public ProductDefinition definition;
		public string receipt;
	}

	public class ProductCollection
	{
		internal readonly Dictionary<string, Product> byId = new Dictionary<string, Product>();

		public Product WithID(string id)
		{
			Product p;
			return byId.TryGetValue(id, out p) ? p : null;
		}
	}

	public class PurchaseEventArgs
	{
		public Product purchasedProduct;
	}

	public interface IPurchasingModule { }

	public class StandardPurchasingModule : IPurchasingModule
	{
		public static StandardPurchasingModule Instance() { return new StandardPurchasingModule(); }
	}

	public class ConfigurationBuilder
	{
		internal readonly List<ProductDefinition> products = new List<ProductDefinition>();

		public static ConfigurationBuilder Instance(IPurchasingModule module) { return new ConfigurationBuilder(); }

		public ConfigurationBuilder AddProduct(string id, ProductType type)
		{
			products.Add(new ProductDefinition { id = id, type = type });
			return this;
		}
	}

	public static class UnityPurchasing
	{
		public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
		{
			if (builder.products.Count == 0)
			{
				listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable);
				return;
			}
			StoreController controller = new StoreController(listener);
			foreach (ProductDefinition d in builder.products)
			{
				controller.products.byId[d.id] = new Product { definition = d };
			}
			// The listener is called before Initialize returns, and with null extensions, whereas
			// Unity IAP reports initialization later and passes an extension provider.
			listener.OnInitialized(controller, null);
		}

		class StoreController : IStoreController
		{
			readonly IStoreListener _listener;
			readonly ProductCollection _products = new ProductCollection();

			public StoreController(IStoreListener listener) { _listener = listener; }

			public ProductCollection products { get { return _products; } }

			public void InitiatePurchase(Product product)
			{
				if (product == null || _products.WithID(product.definition.id) != product)
				{
					_listener.OnPurchaseFailed(product, PurchaseFailureReason.ProductUnavailable);
					return;
				}
				if (!Billing.paid)
				{
					_listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
					return;
				}
				product.receipt = "{\"Store\":\"StandIn\",\"TransactionID\":\"T" + Billing.Next() + "\",\"Payload\":\"" + product.definition.id + "\"}";
				// Called before InitiatePurchase returns, and the PurchaseProcessingResult it
				// gives is ignored. In Unity IAP that result decides whether the transaction is
				// finished or kept pending until confirmed.
				_listener.ProcessPurchase(new PurchaseEventArgs { purchasedProduct = product });
			}
		}
	}
}
