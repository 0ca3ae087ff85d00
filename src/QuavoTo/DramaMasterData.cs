/*
 * Describes one drama from the master data. It is unpacked from a MessagePack map, and the nested
 * episode_list and manifest_list values are handed to the EpisodeMasterData and ManifestData
 * parsers. Helper methods build a hashed icon URL, pick the prologue episode, find a manifest by
 * serial and map an episode to its story. The binary Write and Read carry only a version number,
 * and Read rejects any other version.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

using MsgPack.Serialization;
using MsgPack;

namespace QuavoTo {
	/// <summary>
	/// マスターデータ、ドラマの内容
	/// </summary>
	[Serializable]
	public class DramaMasterData {
		private const int V = 1;	// バージョン

		/// <summary>ドラマID</summary>
		public int DramaId { get; set; }
		/// <summary>バージョン</summary>
		public string Version { get; set; }
		/// <summary>シリアルID</summary>
		public int Serial { get; set; }
		/// <summary>題名</summary>
		public string title { get; set; }
		/// <summary>プラットフォームの依存したアプリでの識別名</summary>
		public string PackageName { get; set; }
		/// <summary>ストーリー説明文</summary>
		public string comment { get; set; }
		public string description { get; set; }
		/// <summary>ドラマ種別</summary>
		public int DramaTypeId { get; set; }
		/// <summary>エピソードリスト</summary>
		public List<EpisodeMasterData> EpisodeList {get;set;}

		/// <summary>GetUrl に渡すアイコンの大きさ</summary>
		public static class Size {
			public const int B480x270 = 2;
			public const int B640x360 = 3;
		}
		
		/// <summary>
		/// ドラマアイコンURLを返す
		/// </summary>
		/// <returns>The URL,</returns>
		/// <param name="thumbnailTypeId">Thumbnail type identifier.</param>
		public string GetUrl(int thumbnailTypeId) {
			var lang = UserDataManager.Instance.UserStatus.LanguageId;
			var os = DeviceUtil.GetOSType();
			// The icon file name is a hash of a string made from the drama ID, the user's language
			// ID, the thumbnail type, the OS type and the package name. For example, drama 5,
			// language 1 and type 2 give "drama5-1-2-{os}-{package}" before hashing.
			var str = $"drama{DramaId}-{lang}-{thumbnailTypeId}-{os}-{PackageName}";
			var hash = FileUtil.GetHashString(str);
			var url = $"{NetworkDefine.GetAssetURL()}icon/{PackageName}/{hash}";
			return url;
		}

		public int PrologueEpisodeId {
			get {
				EpisodeMasterData episode;
				// With two or more episodes, the prologue is found by its type. With exactly one
				// episode, that episode is used whatever its type. An empty list yields null.
				if (EpisodeList.Count > 1) {
					// 複数ある場合、プロローグエピソードを探す
					episode = EpisodeList.Where(e=>e.EpisodeTypeId == (int)Constants.EpisodeInfo.EpisodeType.Prologue).FirstOrDefault();
				} else {
					// 唯一のエピソードを採用（typeとかどうでもいい）
					episode = EpisodeList.FirstOrDefault();
				}
				
				// 0 means no episode was found, either because the list is empty or because
				// several episodes exist and none is a prologue.
				return episode == null ? 0 : episode.EpisodeId;
			}
		}

		public List<ManifestData> ManifestList {get;set;}
		/// <summary>
		/// 指定シリアルIDのマニフェストデータを返す
		/// </summary>
		/// <returns>The manifest.</returns>
		/// <param name="_serial">Serial.</param>
		public ManifestData GetManifestData(int _serial) {
			// Returns the first manifest whose serial matches exactly. If none matches and the
			// requested serial is above every known serial, it falls back to the highest one; for
			// example, with serials 1 to 3 a request for 7 returns serial 3. A request at or below
			// the maximum that has no match returns null.
			var manifestData = ManifestList.Where(data => data.serial == _serial).FirstOrDefault();
			var maxSerial = ManifestList.Max(data => data.serial);

			// 目的のマニフェストデータが取れず、引数の指すシリアル番号がマニフェストデータの最大値を上回っていたら最大のシリアル番号のマニフェストデータを返す
			if (manifestData == null && _serial > maxSerial)
				return manifestData = ManifestList.Where(data => data.serial == maxSerial).FirstOrDefault();

			return manifestData;
		}

		/// <summary>
		/// 指定エピソードIDのストーリーデータを返す
		/// </summary>
		/// <returns>The story identifier.</returns>
		/// <param name="episodeId">Episode identifier.</param>
		public int GetStoryId(int episodeId) {
			foreach(EpisodeMasterData episodeMasterData in EpisodeList) {
				if(episodeMasterData.EpisodeId == episodeId) {
					return episodeMasterData.StoryId;
				}
			}

			// 0 is returned when no episode has this ID.
			return 0;
		}

		public static DramaMasterData Unpack(MsgPack.MessagePackObject obj) {
			var _data = new DramaMasterData();
			var dict = obj.AsDictionary();
			foreach(KeyValuePair<MessagePackObject, MessagePackObject> pair in dict) {
				var key1 = pair.Key.AsString();
				var value = pair.Value;
				if(string.Equals("drama_id", key1)) {
					_data.DramaId = value.AsInt32();
				} else if(string.Equals("version", key1)) {
					_data.Version = value.AsString();
				} else if(string.Equals("serial", key1)) {
					_data.Serial = value.AsInt32();
				} else if(string.Equals("title", key1)) {
					_data.title = value.AsString();
				} else if(string.Equals("package_name", key1)) {
					_data.PackageName = value.AsString();
				} else if(string.Equals("comment", key1)) {
					_data.comment = value.AsString();
				} else if(string.Equals("desc", key1)) {
					_data.description = value.AsString();
				} else if(string.Equals("drama_type_id", key1)) {
					_data.DramaTypeId = value.AsInt32();
				} else if(string.Equals("episode_list", key1)) {
					// Each episode_list entry is unpacked and added in list order.
					_data.EpisodeList = new List<EpisodeMasterData>();
					foreach(MessagePackObject obj2 in value.AsList()) {
						var _episode = EpisodeMasterData.Unpack(obj2);
						_data.EpisodeList.Add(_episode);
					}
				} else if(string.Equals("manifest_list", key1)) {
					// ManifestData.Unpack takes the whole manifest_list value and returns the
					// finished list.
					_data.ManifestList = ManifestData.Unpack(value);
				}
			}
			return _data;
		}
		
		/// <summary>
		/// Only the version number goes into the stream; none of the record's properties are
		/// written.
		/// </summary>
		internal void Write(System.IO.BinaryWriter writer) {
			// ファイルにバージョン情報を保存
			writer.Write(V);
		}
		
		internal void Read(System.IO.BinaryReader reader) {
			// ファイルからバージョン情報を取得
			var version = reader.ReadInt32();
			// Any version other than the current one throws instead of being read.
			if (version != V) {
				throw new Exception("unkown version");
			}
		}
	}
}
