/*
 * Reads a recommendation entry from a MessagePack map holding a title and a nested drama record
 * under "dmd".
 */
using UnityEngine;
using System.Collections.Generic;
using System;

namespace QuavoTo
{
	public class RecommendDramaData
	{
		public RecommendDramaData() { }

		//----- field -----
		// タイトル
		public string Title { get; set; }
		public int DramaId { get; set; }

		public static RecommendDramaData Unpack(MsgPack.MessagePackObject obj)
		{
			RecommendDramaData data = new RecommendDramaData();

			MsgPack.MessagePackObjectDictionary dictionary = obj.AsDictionary();
			foreach (KeyValuePair<MsgPack.MessagePackObject, MsgPack.MessagePackObject> pair in dictionary)
			{
				string key = pair.Key.AsString();
				MsgPack.MessagePackObject value = pair.Value;

				if (string.Equals("title", key))
				{
					data.Title = value.AsString();

				}
				else if (string.Equals("dmd", key))
				{
					// Unpacking has a side effect: the nested drama record is handed to the shared
					// MasterDataManager instance, and this entry keeps only its DramaId. Without
					// "dmd", DramaId stays 0.
					var dramaMasterData = DramaMasterData.Unpack(value);
					MasterDataManager.Instance.SetDramaMasterData(dramaMasterData);
					data.DramaId = dramaMasterData.DramaId;
				}
			}
			return data;
		}
	}
}
