// Stands in for UnityEngine.Purchasing.ProductType (in-app purchasing).
namespace UnityEngine.Purchasing
{
	public enum ProductType { Consumable, NonConsumable, Subscription }
}
