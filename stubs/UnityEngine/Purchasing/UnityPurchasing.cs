// Stands in for UnityEngine.Purchasing.UnityPurchasing (in-app purchasing): starts the billing stand-in.
namespace UnityEngine.Purchasing
{
	public static class UnityPurchasing
	{
		public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
		{
			var store = new UnpaidStore(listener, builder.products);
			if (store.products.all.Length == 0) listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable);
			else listener.OnInitialized(store, store);
		}
	}
}
