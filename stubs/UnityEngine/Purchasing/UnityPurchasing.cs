// Stand-in for Unity IAP's UnityPurchasing with a local store that lists the products and declines every payment.
using System;
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
	public static class UnityPurchasing
	{
		/// <summary>The listener hears OnInitialized at the next frame.</summary>
		public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
		{
			LocalStore.Open(listener, builder.products);
		}

		/// <summary>
		/// Test only: the store takes the payment for productId and hands the purchase to the
		/// listener's ProcessPurchase now, with a receipt.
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
	internal class LocalStore : MonoBehaviour, IStoreController, IExtensionProvider, IAppleExtensions
	{
		static LocalStore s_Current;

		IStoreListener m_Listener;
		ProductCollection m_Products;
		List<Action> m_Queue = new List<Action>();

		public ProductCollection products { get { return m_Products; } }

		public T GetExtension<T>() { return (T)(object)this; }

		/// <summary>No purchase is ever deferred here, so the listener is never called.</summary>
		public void RegisterPurchaseDeferredListener(Action<Product> callback) { }

		internal static void Open(IStoreListener listener, List<ProductDefinition> definitions)
		{
			if (s_Current == null)
			{
				s_Current = new GameObject("UnityPurchasing").AddComponent<LocalStore>();
				DontDestroyOnLoad(s_Current.gameObject);
			}
			LocalStore store = s_Current;
			store.m_Listener = listener;
			store.m_Products = new ProductCollection(definitions.ConvertAll(d =>
				new Product(d, new ProductMetadata("$0.01", "Fake title for " + d.id), true)).ToArray());
			Console.WriteLine("[UnityPurchasing] local store: " + definitions.Count + " products");
			store.m_Queue.Add(() => listener.OnInitialized(store, store));
		}

		public void InitiatePurchase(Product product)
		{
			Console.WriteLine("[UnityPurchasing] purchase of " + product.definition.id + ": no billing here, the payment is declined");
			m_Queue.Add(() => m_Listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined));
		}

		internal static PurchaseProcessingResult DeliverPaidPurchase(string productId)
		{
			LocalStore store = s_Current;
			Product product = store.m_Products.WithID(productId);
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
