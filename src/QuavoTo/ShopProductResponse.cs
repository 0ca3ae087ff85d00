/*
 * Builds a ShopProductResponse from a MessagePack reply map, converting each entry of the two list
 * fields with the matching Unpack method.
 */
using System.Collections.Generic;
using System.Linq;
using MsgPack;

namespace QuavoTo
{
	/// <summary>
	/// The shop request's reply: products (060001, positional arrays) and exchange products (060002, maps).
	/// </summary>
	public class ShopProductResponse
	{
		public List<ShopProductMasterData> ProductList { get; set; }

		public List<ExchangeProductMasterData> ExchangeProductList { get; set; }

		public static ShopProductResponse Unpack(MessagePackObjectDictionary reply)
		{
			MessagePackObject v;
			// A missing key yields an empty list rather than null, so callers can iterate both
			// lists without null checks.
			return new ShopProductResponse
			{
				ProductList = reply.TryGetValue(ApiDefine.SH_PRODUCT_LIST, out v) ? v.AsList().Select(ShopProductMasterData.Unpack).ToList() : new List<ShopProductMasterData>(),
				ExchangeProductList = reply.TryGetValue(ApiDefine.SH_EXCHANGE_LIST, out v) ? v.AsList().Select(ExchangeProductMasterData.Unpack).ToList() : new List<ExchangeProductMasterData>()
			};
		}
	}
}
