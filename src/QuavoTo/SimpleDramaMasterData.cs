/*
 * Builds a lightweight drama listing entry from a MessagePack map, matching each string key
 * ordinally to a property; unknown keys are skipped and absent ones leave 0 or null.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

namespace QuavoTo
{
	public class SimpleDramaMasterData
	{
		public SimpleDramaMasterData() { }

		//---- field ----
		// ドラマID
		public int DramaId { get; set; }

		// ドラマタイトル
		public string title { get; set; }

		// ドラマ情報
		public string comment { get; set; }

		//new/hot_flg
		public int NewFlg { get; set; }

		// パッケージ名
		public string PackageName { get; set; }

		public static SimpleDramaMasterData Unpack(MsgPack.MessagePackObject obj)
		{
			SimpleDramaMasterData data = new SimpleDramaMasterData();

			// Unlike the recommendation entry, this record touches no shared state; it only fills
			// its own properties.
			MsgPack.MessagePackObjectDictionary dictionary = obj.AsDictionary();
			foreach (KeyValuePair<MsgPack.MessagePackObject, MsgPack.MessagePackObject> pair in dictionary)
			{
				string key = pair.Key.AsString();
				MsgPack.MessagePackObject value = pair.Value;

				if (string.Equals("drama_id", key))
				{
					data.DramaId = value.AsInt32();

				}
				else if (string.Equals("title", key))
				{
					data.title = value.AsString();

				}
				else if (string.Equals("comment", key))
				{
					data.comment = value.AsString();

				}
				else if (string.Equals("new_flg", key))
				{
					// new_flg is kept as a plain int, so whatever integer the server sends is
					// stored unchanged.
					data.NewFlg = value.AsInt32();

				}
				else if (string.Equals("package_name", key))
				{
					data.PackageName = value.AsString();
				}
			}
			return data;
		}
	}
}
