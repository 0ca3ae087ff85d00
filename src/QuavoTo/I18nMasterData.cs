/*
 * One translation pair: Unpack reads it from a MessagePack array, and Write and Read give it the
 * version-tagged binary form that I18nMaster's cache stores per entry.
 */
using UnityEngine;
using System.Collections;
using System.IO;
using System.Collections.Generic;
using System;

namespace QuavoTo
{
	[Serializable]
	public class I18nMasterData
	{
		public string I18nKey;
		public string I18nValue;

		private const int Version = 1;

		public I18nMasterData()
		{
		}

		public static I18nMasterData Unpack(MsgPack.MessagePackObject obj)
		{
			I18nMasterData data = new I18nMasterData();

			IList<MsgPack.MessagePackObject> list = obj.AsList();

			int count = 0;

			// Element 0 is the key and element 1 the value, both trimmed of surrounding
			// whitespace; fewer than two elements throws.
			data.I18nKey = (list[count]).AsString().Trim();
			count = count + 1;

			data.I18nValue = (list[count]).AsString().Trim();

			return data;
		}

		internal void Write(BinaryWriter writer)
		{
			writer.Write(Version);
			writer.Write(this.I18nKey);
			writer.Write(this.I18nValue);
		}

		internal void Read(BinaryReader reader)
		{
			var version = reader.ReadInt32();
			if(version != Version)
			{
				// Throws, unlike I18nMaster.Read, which returns early on a version mismatch.
				throw new Exception("unkown version");
			}
			this.I18nKey = reader.ReadString();
			this.I18nValue = reader.ReadString();
		}
	}
}
