/*
 * Describes one episode unpacked from a MessagePack map with string keys, skipping keys it does
 * not know. Its icon URL depends on the parent drama, which is looked up through MasterDataManager
 * by DramaId, so DramaId must first be filled from drama_id.
 */
using System;
using System.Collections.Generic;
using MsgPack;

namespace QuavoTo {
	/// <summary>
	/// エピソードマスターデータ
	/// </summary>
	public class EpisodeMasterData {

		/// <summary>エピソードID</summary>
		public int EpisodeId { get; set; }
		/// <summary>URL起動の際に、サーバへ通知する</summary>
		public string key { get; set; }
		/// <summary>タイトル/フォルダ名</summary>
		public string title { get; set; }
		/// <summary>エピソードの説明</summary>
		public string description { get; set; }
		/// <summary>ストーリーID</summary>
		public int StoryId { get; set; }
		/// <summary>エピソード種別ID</summary>
		public int EpisodeTypeId { get; set; }
		/// <summary>チャプター番号</summary>
		public int ChapterNum { get; set; }

		/// <summary>GetUrl に渡すアイコンの大きさ</summary>
		public static class Size {
			public const int B160x090 = 2;
			public const int B320x180 = 3;
		}

		public string GetUrl(int thumbnailTypeId) {
			var _drama = MasterDataManager.Instance.GetDramaMasterData (DramaId);
			// An empty string is returned when no drama with this DramaId can be found.
			if (_drama == null) {
				return string.Empty;
			}
			var os = DeviceUtil.GetOSType();
			// Unlike the drama icon, this hashed string leaves out the language. For example,
			// episode 12 with type 3 gives "episode12-3-{os}-{package}" before hashing, and the
			// drama's package name is used in both the hash and the folder.
			var str = $"episode{EpisodeId}-{thumbnailTypeId}-{os}-{_drama.PackageName}";
			var hash = FileUtil.GetHashString(str);
			var url = $"{NetworkDefine.GetAssetURL()}icon/{_drama.PackageName}/{hash}";
			return url;
		}
		/// <summary>ドラマID</summary>
		public int DramaId {get;set;}

		public EpisodeMasterData() {
		}
		
		public static EpisodeMasterData Unpack(MsgPack.MessagePackObject obj) {
			var _data = new EpisodeMasterData();
			var dict = obj.AsDictionary();
			// Keys may come in any order; a key that is absent leaves its property at the default
			// of 0 or null.
			foreach(KeyValuePair<MessagePackObject, MessagePackObject> pair in dict) {
				var key1 = pair.Key.AsString();
				var value = pair.Value;
				if(string.Equals("episode_id", key1)) {
					_data.EpisodeId = value.AsInt32();
				} else if(string.Equals("key", key1)) {
					_data.key = value.AsString();
				} else if(string.Equals("title", key1)) {
					_data.title = value.AsString();
				} else if(string.Equals("desc", key1)) {
					_data.description = value.AsString();
				} else if(string.Equals("story_id", key1)) {
					_data.StoryId = value.AsInt32();
				} else if(string.Equals("episode_type", key1)) {
					_data.EpisodeTypeId = value.AsInt32();
				} else if(string.Equals("chapter_num", key1)) {
					_data.ChapterNum = value.AsInt32();
				} else if(string.Equals("drama_id", key1)) {
					_data.DramaId = value.AsInt32();
				}
			}
			return _data;
		}
	}
}
