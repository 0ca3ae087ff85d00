// Stands in for UnityEngine.Purchasing.ProductCollection (in-app purchasing): the store's products.
using System.Linq;

namespace UnityEngine.Purchasing
{
	public class ProductCollection
	{
		public Product[] all { get; private set; }

		public ProductCollection(Product[] products) { all = products; }

		public Product WithID(string id) { return all.FirstOrDefault(p => p.definition.id == id); }
	}
}
