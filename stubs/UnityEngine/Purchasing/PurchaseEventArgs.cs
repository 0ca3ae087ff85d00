// Stands in for UnityEngine.Purchasing.PurchaseEventArgs (in-app purchasing): a completed purchase.
namespace UnityEngine.Purchasing
{
	public class PurchaseEventArgs
	{
		public Product purchasedProduct { get; private set; }

		public PurchaseEventArgs(Product purchasedProduct) { this.purchasedProduct = purchasedProduct; }
	}
}
