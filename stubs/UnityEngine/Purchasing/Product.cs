// Stands in for UnityEngine.Purchasing.Product (in-app purchasing): a product the store offers (a test's own store may build a paid one).
namespace UnityEngine.Purchasing
{
	public class Product
	{
		public ProductDefinition definition { get; private set; }
		public ProductMetadata metadata { get; private set; }
		public bool availableToPurchase { get { return true; } }
		public string transactionID { get; private set; }
		public string receipt { get; private set; }
		public bool hasReceipt { get { return !string.IsNullOrEmpty(receipt); } }

		public Product(ProductDefinition definition, ProductMetadata metadata, string transactionID = null, string receipt = null)
		{
			this.definition = definition;
			this.metadata = metadata;
			this.transactionID = transactionID;
			this.receipt = receipt;
		}
	}
}
