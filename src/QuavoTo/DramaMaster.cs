/*
 * Keeps drama master records keyed by drama ID and writes or reads them as a binary stream. The
 * stream holds a version number, then a count, then each record through WriteBuffer and
 * ReadBuffer. Read expects exactly the layout that Write produces.
 */
using System;
using System.IO;
using System.Collections.Generic;

using UnityEngine;

using MsgPack.Serialization;


namespace QuavoTo {
	/// <summary>
	/// Drama master：マスターデータ
	/// </summary>
	[Serializable]
	public class DramaMaster {
		private const int V = 0;	// バージョン

		/// <summary>ドラマリスト</summary>
		private Dictionary<int, DramaMasterData> dramaList {get;set;}	// private to disable XML Serialize
		public Dictionary<int, DramaMasterData> DramaList {
			// The dictionary is created on first access, so callers never get null, even after the
			// setter has been given null.
			get { return dramaList ?? (dramaList = new Dictionary<int, DramaMasterData>()); }
			set { dramaList = value; }
		}
		
		internal void Write(System.IO.BinaryWriter writer) {
			// ファイルにバージョン情報を保存
			writer.Write(V);

			// The count goes before the records so that Read knows how many buffers follow.
			writer.Write(DramaList.Count);
			foreach (KeyValuePair<int, DramaMasterData> pair in DramaList) {
				writer.WriteBuffer(pair.Value.Write);
			}
		}
		
		internal void Read(System.IO.BinaryReader reader) {
			// ファイルからバージョン情報を取得
			var version = reader.ReadInt32 ();
			// A stream from a newer format version is skipped entirely, which leaves DramaList
			// unchanged.
			if (version > V) {
				// 失敗は起動不能になるので無し
			} else {
				var dramaMasterListCount = reader.ReadInt32();
				for (var i = 0; i < dramaMasterListCount; i++) {
					DramaMasterData data = new DramaMasterData();
					reader.ReadBuffer(data.Read);
					DramaList.Add(data.DramaId, data);
				}
			}
		}
	}
}
