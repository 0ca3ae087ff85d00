/*
 * Saves and restores one language's translation table as a binary cache; Read consumes exactly the
 * order Write emits: format tag, Version, LanguageId, entry count, then each entry through
 * I18nMasterData.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;

namespace QuavoTo
{
	[System.Serializable]
	public class I18nMaster
	{
		private const int V = 1;

		public I18nMaster()
		{
		}

		public string Version { get; set; }
		public int LanguageId { get; set; }

		private Dictionary<string, I18nMasterData> i18nDict { get; set; }

		public Dictionary<string, I18nMasterData> I18nDict
		{
			get { return this.i18nDict ?? (this.i18nDict = new Dictionary<string, I18nMasterData>()); }
			set { this.i18nDict = value; }
		}

		internal void Write(BinaryWriter writer)
		{
			writer.Write(V);

			writer.Write(this.Version);
			writer.Write(this.LanguageId);

			writer.Write(this.I18nDict.Count);
			foreach(KeyValuePair<string,I18nMasterData> data in this.I18nDict)
			{
				writer.WriteBuffer(data.Value.Write);
			}
		}

		internal void Read(BinaryReader reader)
		{
			int version = reader.ReadInt32();
			if(version != V)
			{
				// On an unknown format tag this returns early and leaves every field unchanged.
				return;
			}

			this.Version = reader.ReadString();
			this.LanguageId = reader.ReadInt32();

			if(version <= 1)
			{
				int count = reader.ReadInt32();
				for(int i = 0; i < count; i++)
				{
					I18nMasterData data = new I18nMasterData();
					reader.ReadBuffer(data.Read);
					// Keyed by each entry's own I18nKey; Add throws on a key already present.
					this.I18nDict.Add(data.I18nKey, data);
				}
			}
		}
	}
}
