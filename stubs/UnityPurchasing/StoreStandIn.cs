// Stand-in for Unity IAP: the store controller. Purchases are declined (PaymentDeclined); only a test's own call to
// StoreStandIn.ApproveNextPurchase makes the next one succeed. The game and the start never call it.
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
	public class StoreStandIn : IStoreController, IExtensionProvider
	{
		static readonly Queue<string> approvedReceipts = new Queue<string>();

		readonly IStoreListener listener;
		public ProductCollection products { get; private set; }

		internal StoreStandIn(IStoreListener listener, IEnumerable<Product> catalogue)
		{
			this.listener = listener;
			products = new ProductCollection(catalogue);
		}

		// Test hook: the next purchase succeeds, and its product carries this receipt (JSON).
		public static void ApproveNextPurchase(string receiptJson)
		{
			approvedReceipts.Enqueue(receiptJson);
		}

		public void InitiatePurchase(string productId)
		{
			Product product = products.WithID(productId) ?? new Product(new ProductDefinition(productId, ProductType.Consumable), null);
			if (approvedReceipts.Count == 0)
				listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
			else
				listener.ProcessPurchase(new PurchaseEventArgs(new Product(product.definition, approvedReceipts.Dequeue())));
		}

		public void ConfirmPendingPurchase(Product product) { }
	}
}
