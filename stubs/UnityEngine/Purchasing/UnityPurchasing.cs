// Stand-in for Unity IAP's UnityPurchasing with a local store that lists the products and declines every payment.
using System;
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
	public static class UnityPurchasing
	{
		/// <summary>The listener hears OnInitialized (or OnInitializeFailed with no products) at the next frame.</summary>
		public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
		{
			LocalStore.Open(listener, builder.products);
		}

		/// <summary>
		/// Test only: the store takes the payment for productId and hands the purchase to the
		/// listener's ProcessPurchase now, with a receipt; a purchase of it that was waiting for
		/// its answer gets this one instead of the decline.
		/// </summary>
		public static PurchaseProcessingResult TestDeliverPaidPurchase(string productId)
		{
			return LocalStore.DeliverPaidPurchase(productId);
		}
	}

	/// <summary>
	/// The store behind UnityPurchasing: lives on a DontDestroyOnLoad object and answers its
	/// listener at the next frame, on the main thread.
	/// </summary>
	internal class LocalStore : MonoBehaviour, IStoreController, IExtensionProvider
	{
		static LocalStore s_Current;

		IStoreListener m_Listener;
		ProductCollection m_Products;
		Product m_Pending;
		List<Action> m_Queue = new List<Action>();

		public ProductCollection products { get { return m_Products; } }

		internal static void Open(IStoreListener listener, List<ProductDefinition> definitions)
		{
			if (s_Current == null)
			{
				s_Current = new GameObject("UnityPurchasing").AddComponent<LocalStore>();
				DontDestroyOnLoad(s_Current.gameObject);
			}
			LocalStore store = s_Current;
			store.m_Listener = listener;
			store.m_Pending = null;
			store.m_Products = new ProductCollection(definitions.ConvertAll(d =>
				new Product(d, new ProductMetadata("$0.01", "Fake title for " + d.id), true)).ToArray());
			Console.WriteLine("[UnityPurchasing] local store: " + definitions.Count + " products");
			store.m_Queue.Add(() =>
			{
				if (store.m_Products.all.Length == 0)
					listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable);
				else
					listener.OnInitialized(store, store);
			});
		}

		public void InitiatePurchase(Product product)
		{
			if (m_Pending != null)
			{
				m_Queue.Add(() => m_Listener.OnPurchaseFailed(product, PurchaseFailureReason.ExistingPurchasePending));
				return;
			}
			m_Pending = product;
			Console.WriteLine("[UnityPurchasing] purchase of " + product.definition.id + ": no billing here, the payment is declined");
			m_Queue.Add(() =>
			{
				// a test's paid delivery may have answered this purchase already
				if (m_Pending != product)
					return;
				m_Pending = null;
				m_Listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
			});
		}

		internal static PurchaseProcessingResult DeliverPaidPurchase(string productId)
		{
			LocalStore store = s_Current;
			if (store == null || store.m_Products == null)
				throw new InvalidOperationException("UnityPurchasing is not initialized");
			Product product = store.m_Products.WithID(productId);
			if (product == null)
				throw new ArgumentException("no product " + productId);
			if (store.m_Pending == product)
				store.m_Pending = null;
			string transactionId = Guid.NewGuid().ToString("N");
			product.receipt = "{\"Store\":\"LocalStore\",\"TransactionID\":\"" + transactionId + "\",\"Payload\":\"\"}";
			Console.WriteLine("[UnityPurchasing] test delivers a paid purchase of " + productId + ", transaction " + transactionId);
			return store.m_Listener.ProcessPurchase(new PurchaseEventArgs(product));
		}

		void Update()
		{
			if (m_Queue.Count == 0)
				return;
			// answers queued by these callbacks wait for the next frame
			List<Action> due = m_Queue;
			m_Queue = new List<Action>();
			foreach (Action answer in due)
				answer();
		}
	}
}
