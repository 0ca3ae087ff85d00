/*
 * Holds the queue of analytics items waiting to be sent and persists it in a versioned binary
 * form. Read clears the list and rebuilds each entry through Create. A type name it does not know
 * yields null, and that entry's block is read and thrown away.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace QuavoTo
{
	/// <summary>
	/// 送信待ちの分析データ。ファイル: int V, int 件数, 件数 × (string type, WriteBuffer{item.Write})
	/// </summary>
	public class AnalyticsData
	{
		private const int V = 1;

		public List<AnalyticsDataBase> Items { get; } = new List<AnalyticsDataBase>();

		// type から空の項目を作る。知らない type は null (読み飛ばす)
		private static AnalyticsDataBase Create(string type)
		{
			switch (type)
			{
				case "click": return new UserClickBehavior();
				case "review": return new ReviewAnalyticsData();
				case "metrics": return new MetricsAnalyticsData();
				case "asset_download": return new AssetDownloadAnalyticsData();
				default: return null;
			}
		}

		internal void Write(BinaryWriter writer)
		{
			writer.Write(V);
			writer.Write(Items.Count);
			foreach (var item in Items)
			{
				writer.Write(item.type);
				writer.WriteBuffer(item.Write);
			}
		}

		internal void Read(BinaryReader reader)
		{
			var version = reader.ReadInt32();
			// A different version throws before Items is cleared, so the items already held stay.
			if (version != V) { throw new Exception("unkown version"); }

			Items.Clear();
			var count = reader.ReadInt32();
			for (var i = 0; i < count; i++)
			{
				var item = Create(reader.ReadString());
				// The block is consumed even when item is null, which keeps the stream aligned for
				// the next entry.
				reader.ReadBuffer(r => item?.Read(r));
				if (item != null)
				{
					Items.Add(item);
				}
			}
		}
	}
}
