/*
 * Turns a MessagePack array of maps into a list of content manifests, one per map in array order,
 * each filled by matching its string keys.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using MsgPack;

namespace QuavoTo
{
	[Serializable]
	public class ManifestData
	{
		public int drama_id;
		public string url;
		public string hash;
		public string encryption_key;
		public string version;
		public int serial;

		public ManifestData()
		{
		}

		public static List<ManifestData> Unpack(MsgPack.MessagePackObject obj)
		{
			List<ManifestData> result = new List<ManifestData>();

			foreach(MessagePackObject list in obj.AsList())
			{
				ManifestData data = new ManifestData();
				MessagePackObjectDictionary dictionary = list.AsDictionary();
				foreach(KeyValuePair<MessagePackObject, MessagePackObject> pair in dictionary)
				{
					string key = pair.Key.AsString();
					MsgPack.MessagePackObject value = pair.Value;

					if (string.Equals("url", key)) {
						data.url = value.AsString();

					} else if (string.Equals("hash", key)) {
						data.hash = value.AsString();

					} else if (string.Equals("version", key)) {
						data.version = value.AsString();

					} else if (string.Equals("key", key)) {
						// The wire key "key" fills encryption_key; the other fields share names
						// with their keys, and missing keys leave 0 or null.
						data.encryption_key = value.AsString();

					} else if (string.Equals("serial", key)) {
						data.serial = value.AsInt32();

					} else if (string.Equals("drama_id", key)) {
						data.drama_id = value.AsInt32();
					
					}
				}
				// Every element is added even when none of its keys matched, so the list length
				// always equals the array length, and an empty array gives an empty list.
				result.Add(data);
			}

			return result;
		}
	}
}
