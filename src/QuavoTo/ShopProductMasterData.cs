/*
 * Builds a shop product from a positional MessagePack array: six required elements followed by an
 * optional trailing group of quantity, bonus and deal flag.
 */
using UnityEngine;
using MsgPack;
namespace QuavoTo
{
	public class ShopProductMasterData
	{
		public ShopProductMasterData() { }

		//----- field -----
		// 商品ID
		public int ShopProductId { get; set; }
		// 商品グループID
		public int AssetGroupId { get; set; }
		// タイトル
		public string Title { get; set; }
		// 説明
		public string Description { get; set; }
		// SKU
		public string Sku { get; set; }
		// 価格（文字）
		public string Price { get; set; }
		// 数量
		public int Num { get; set; }
		// ボーナス
		public int Bonus { get; set; }
		// ディールフラグ
		public bool DealFlg { get; set; }

		public static ShopProductMasterData Unpack(MessagePackObject obj)
		{
			var data = new ShopProductMasterData();
			var list = obj.AsList();
			int count = 0;

			//現状はこのフォーマットで受け取り予定
			data.ShopProductId = list[count].AsInt32();
			count++;

			data.AssetGroupId = list[count].AsInt32();
			count++;

			data.Title = list[count].AsString();
			count++;

			data.Description = list[count].AsString();
			count++;

			data.Sku = list[count].AsString();
			count++;

			data.Price = list[count].AsString();
			count++;

			// The trailing group is read all or nothing. With exactly six elements, Num and Bonus
			// stay 0 and DealFlg stays false. Any element past the sixth requires all three.
			if(list.Count > count){
				data.Num = list[count].AsInt32();
				count++;

				data.Bonus = list[count].AsInt32();
				count++;

				data.DealFlg = list[count].AsBoolean();
				count++;
			}

			return data;
		}
	}

}
