// Stand-in only: the billing stand-in's store. It reports the configured products (a price taken from the
// number in the id) and answers every purchase unpaid, on a later frame; there is no switch to paid.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;

namespace UnityEngine.Purchasing
{
	internal sealed class UnpaidStore : IStoreController, IExtensionProvider, IAppleExtensions
	{
		readonly IStoreListener listener;

		public ProductCollection products { get; private set; }

		internal UnpaidStore(IStoreListener listener, List<ProductDefinition> definitions)
		{
			this.listener = listener;
			products = new ProductCollection(definitions.Select(d => new Product(d, Price(d.id))).ToArray());
		}

		static ProductMetadata Price(string id)
		{
			var m = Regex.Match(id, @"(\d+)\D*$");
			int n = m.Success ? int.Parse(m.Groups[1].Value, CultureInfo.InvariantCulture) : 0;
			decimal price = Math.Max(1, Math.Min(n, 1000) / 10) - 0.01m;
			return new ProductMetadata("$" + price.ToString("0.00", CultureInfo.InvariantCulture), "USD", price);
		}

		public void InitiatePurchase(Product product)
		{
			Host.Output.WriteLine("purchase " + product.definition.id + ": unpaid");
			Host.Post(() => listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined));
		}

		public void ConfirmPendingPurchase(Product product) { }

		public T GetExtension<T>() { return this is T t ? t : default(T); }

		public void RestoreTransactions(Action<bool> callback) { Host.Post(() => callback?.Invoke(false)); }
	}
}
