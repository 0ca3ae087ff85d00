/*
 * One story save: position ids, a serial, the app version, a dirty flag, game variables in an
 * `Expressions` object and an optional history of text ids. It can be filled from a MessagePack
 * map or written and read as binary. The binary layout is magic id, format version 5, eight ints,
 * the timestamp string, serial, dirty flag, version, the variables as JSON, then the history count
 * and ids. `Read` accepts older versions: it reads the JSON only from version 4 and the history
 * only from version 5. After loading, it drops the "trial" variable.
 */
using System;
using System.Collections.Generic;
using System.IO;
using MsgPack;

namespace QuavoTo
{
	/// <summary>
	/// ユーザーのセーブデータ
	/// </summary>
	[Serializable]
	public class UserSaveData : IBinaryIOItem
	{
		/// <summary>
		/// The format version that `Write` stamps; `Read` uses the stored version to decide which
		/// trailing sections to read.
		/// </summary>
		private const int V = 5;
		private static readonly int MagicID = FileIOManager.ToMagicID('G', 'z', 'S', 'a');

		public UserSaveData(string path)
		{
			// `Path` and `path` refer to the same auto-property, so setting either one changes
			// both.
			this.path = path;
			this.Clear();
		}

		/// <summary>
		/// セーブ再開
		/// </summary>
		public void Clear()
		{
			LastPlayedAt = string.Empty;
			DramaId    = 0;
			Point      = 0;
			EpisodeId  = 0;
			ChapterId  = 0;
			StoryId    = 0;
			LanguageId = 0;
			CommandId  = 0;
			// `Serial` restarts at 1, not 0.
			Serial     = 1;

			Version    = string.Empty;
			IsDirty    = false; 
			// `Clear` gives `Data` a new `Expressions` object, but leaves `HistoryTextIDs` as it
			// was.
			Data       = new Expressions();
			SaveSlot = 0;
		}

#region public member
		/// <summary>
		/// セーブファイルの場所
		/// </summary>
		public string Path { get { return path; } set { path = value; } }
		public string path { get; set; }

		/// <summary>
		/// シリアル番号
		/// </summary>
		public int Serial { get; set; }

		/// <summary>
		/// 保存時のアプリバージョン
		/// </summary>
		public string Version { get; set; }

		/// <summary>
		/// 作品のid
		/// </summary>
		public int DramaId { get; set; }

		/// <summary>
		/// エピソードのid
		/// </summary>
		public int EpisodeId { get; set; }

		/// <summary>
		/// ストーリー(幕)のid
		/// </summary>
		public int StoryId { get; set; }

		/// <summary>
		/// 言語のid
		/// </summary>
		public int LanguageId { get; set; }

		/// <summary>
		/// チャプターのid
		/// </summary>
		public int ChapterId { get; set; }

		/// <summary>
		/// いまのチャプターの何個目のコマンド
		/// </summary>
		public int CommandId { get; set; }

		/// <summary>
		/// セーブデータテーブルのインデックス
		/// </summary>
		public int SaveSlot { get; set; }

		/// <summary>
		/// ポインタ
		/// </summary>
		public int Point { get; set; }
		/// <summary>
		/// True when `ChapterId` equals `Point`; for example, `ChapterId` 3 with `Point` 3 gives
		/// true, and `Point` 2 gives false.
		/// </summary>
		public bool IsReachChapterEnd => ChapterId == Point;

		/// <summary>
		/// 最終再生日時
		/// </summary>
		public string LastPlayedAt { get; set; }
		
		/// <summary>
		/// 変更フラグ
		/// </summary>
		public bool IsDirty { get; set; }
		
		/// <summary>
		/// ゲーム用データ
		/// </summary>
		public Expressions Data { get; set; }
		
		public List<int> HistoryTextIDs { get; set; }

		/// <summary>
		/// Creates the list only when it is null, so existing entries survive repeated calls.
		/// History is written only while this list exists.
		/// </summary>
		public void EnableHistoryLog()
		{
			if (this.HistoryTextIDs == null)
			{
				this.HistoryTextIDs = new List<int>();
			}
		}

		#endregion
		public static UserSaveData Unpack(MessagePackObject obj)
		{
			// Unknown keys are ignored, and absent keys keep the values from `Clear`.
			// `HistoryTextIDs` is never set here.
			var instance = new UserSaveData(string.Empty);

			var objs = obj.AsDictionary();
			foreach (var kvp in objs)
			{
				var key = kvp.Key.AsString();
				var val = kvp.Value;

				if (string.Equals("drama_id", key)) { instance.DramaId = val.AsInt32(); }
				else if (string.Equals("episode_id", key)) { instance.EpisodeId = val.AsInt32(); }
				else if (string.Equals("story_id", key)) { instance.StoryId = val.AsInt32(); }
				else if (string.Equals("language_id", key)) { instance.LanguageId = val.AsInt32(); }
				else if (string.Equals("chapter_id", key)) { instance.ChapterId = val.AsInt32(); }
				else if (string.Equals("command_id", key)) { instance.CommandId = val.AsInt32(); }
				else if (string.Equals("save_slot", key)) { instance.SaveSlot = val.AsInt32(); }
				else if (string.Equals("point", key)) { instance.Point = val.AsInt32(); }
				else if (string.Equals("last_played_at", key)) { instance.LastPlayedAt = val.AsString(); }
				else if (string.Equals("serial", key)) { instance.Serial = val.AsInt32(); }
				else if (string.Equals("version", key)) { instance.Version = val.AsString(); }
				else if (string.Equals("data", key)) { instance.Data.FromJson(val.AsString());}
			}

			return instance;
		}

		public void Write(BinaryWriter writer)
		{
			//ID
			writer.Write(MagicID);
			//バージョン
			writer.Write(V);

			writer.Write(this.DramaId);
			writer.Write(this.EpisodeId);
			writer.Write(this.StoryId);
			writer.Write(this.LanguageId);
			writer.Write(this.ChapterId);
			writer.Write(this.CommandId);
			writer.Write(this.SaveSlot);
			writer.Write(this.Point);

			writer.Write(this.LastPlayedAt);

			writer.Write(this.Serial);
			writer.Write(this.IsDirty);
			writer.Write(this.Version);

			//データ部分はjson化して保存
			writer.Write(Data.ToJson());
			
			// Example: the history [7, 9] is written as 2, 7, 9. A null list is written as a
			// single 0, which `Read` turns back into null, so an empty list also loads as null.
			if (HistoryTextIDs != null)
			{
				writer.Write(HistoryTextIDs.Count);
				for (int i = 0; i < HistoryTextIDs.Count; i++)
				{
					writer.Write(HistoryTextIDs[i]);
				}
			}
			else
			{
				writer.Write(0);
			}
		}

		public void Read(BinaryReader reader)
		{
			var readFileID = reader.ReadInt32();
			if (readFileID != MagicID) { throw new Exception("read file id error"); }

			// Nothing compares this value with `V`; it only gates the trailing sections read
			// below.
			var version = reader.ReadInt32();

			this.DramaId = reader.ReadInt32();
			this.EpisodeId = reader.ReadInt32();
			this.StoryId = reader.ReadInt32();
			this.LanguageId = reader.ReadInt32();
			this.ChapterId = reader.ReadInt32();
			this.CommandId = reader.ReadInt32();
			this.SaveSlot = reader.ReadInt32();
			this.Point = reader.ReadInt32();

			this.LastPlayedAt = reader.ReadString();
			
			this.Serial = reader.ReadInt32();
			this.IsDirty = reader.ReadBoolean();
			this.Version = reader.ReadString();

			//v4(4.8.0)以降は汎用変数保存のためjson化したものを付与
			if (version >= 4)
			{
				this.Data.FromJson(reader.ReadString());
			}

			if (version >= 5)
			{
				var logLength = reader.ReadInt32();
				// A positive count replaces any existing history with exactly that many ids read
				// in order.
				if (logLength > 0)
				{
					if (HistoryTextIDs != null)
					{
						HistoryTextIDs.Clear();
					}
					else
					{
						HistoryTextIDs = new List<int>();
					}

					for (int i = 0; i < logLength; i++)
					{
						var log = reader.ReadInt32();
						HistoryTextIDs.Add(log);
					}
				}
				else
				{
					HistoryTextIDs = null;
				}
			}

			var data = this.Data;
			// After every load, "trial" is removed from the variables, so it stays out of memory
			// and out of the next `Write`.
			if (data.Variables.ContainsKey("trial"))
			{
				//v10.5.0以降 trialフラグはセーブデータへ保存必要がない
				data.Variables.Remove("trial");
			}
		}
	}
}
