// Stands in for UnityEngine.Purchasing.InitializationFailureReason (in-app purchasing).
namespace UnityEngine.Purchasing
{
	public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable, AppNotKnown }
}
