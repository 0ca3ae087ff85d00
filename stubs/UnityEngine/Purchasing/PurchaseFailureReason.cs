// Stands in for UnityEngine.Purchasing.PurchaseFailureReason (in-app purchasing).
namespace UnityEngine.Purchasing
{
	public enum PurchaseFailureReason { PurchasingUnavailable, ProductUnavailable, UserCancelled, PaymentDeclined, Unknown }
}
