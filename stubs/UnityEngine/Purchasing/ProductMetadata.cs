// Stands in for UnityEngine.Purchasing.ProductMetadata (in-app purchasing): a product's price as the store shows it.
namespace UnityEngine.Purchasing
{
	public class ProductMetadata
	{
		public string localizedPriceString { get; private set; }
		public string isoCurrencyCode { get; private set; }
		public decimal localizedPrice { get; private set; }

		public ProductMetadata(string priceString, string currencyCode, decimal price)
		{
			localizedPriceString = priceString;
			isoCurrencyCode = currencyCode;
			localizedPrice = price;
		}
	}
}
