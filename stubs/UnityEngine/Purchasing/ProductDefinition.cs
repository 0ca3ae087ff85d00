// Stands in for UnityEngine.Purchasing.ProductDefinition (in-app purchasing): a product's id.
namespace UnityEngine.Purchasing
{
	public class ProductDefinition
	{
		public string id { get; private set; }
		public string storeSpecificId { get; private set; }
		public ProductType type { get; private set; }

		public ProductDefinition(string id, ProductType type)
		{
			this.id = storeSpecificId = id;
			this.type = type;
		}
	}
}
