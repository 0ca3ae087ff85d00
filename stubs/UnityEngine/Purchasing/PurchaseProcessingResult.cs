// Stands in for UnityEngine.Purchasing.PurchaseProcessingResult (in-app purchasing).
namespace UnityEngine.Purchasing
{
	public enum PurchaseProcessingResult { Complete, Pending }
}
