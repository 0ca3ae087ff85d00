// Stands in for UnityEngine.Purchasing.StandardPurchasingModule (in-app purchasing): the platform store, here the billing stand-in.
namespace UnityEngine.Purchasing
{
	public class StandardPurchasingModule
	{
		static readonly StandardPurchasingModule instance = new StandardPurchasingModule();

		public static StandardPurchasingModule Instance() { return instance; }
	}
}
