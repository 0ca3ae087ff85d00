/*
 * Builds a drama group from a MessagePack map by matching string keys and skipping any key it does
 * not know. Each banner entry's short keys are copied into a dictionary under longer names.
 */
using System;
using System.Collections.Generic;
using MsgPack;

namespace QuavoTo {
	public class DramaGroupData {
		public string Name { get; set; }
		public int DisplayType { get; set; }
		public List<Dictionary<string, int>> BannerList { get; set; }

		public DramaGroupData() {
		}

		public static DramaGroupData Unpack(MsgPack.MessagePackObject obj) {
			DramaGroupData _data = new DramaGroupData();
			// The list is created before parsing, so it is empty rather than null when the map has
			// no banner_list.
			_data.BannerList = new List<Dictionary<string, int>>();
			var dict = obj.AsDictionary ();
			foreach(KeyValuePair<MessagePackObject, MessagePackObject> pair in dict) {
				var key1 = pair.Key.AsString();
				var value = pair.Value;
				if(string.Equals("name", key1)) {
					_data.Name = value.AsString();
				} else if(string.Equals("type", key1)) {
					_data.DisplayType = value.AsInt32();
				} else if(string.Equals("banner_list", key1)) {
					foreach(MessagePackObject obj2 in value.AsList()) {
						Dictionary<string, int> dic = new Dictionary<string, int>();
						// Each banner map is expected to carry dr, ep and thumb as integers; for
						// example, {dr:5, ep:2, thumb:3} becomes drama_id 5, episode_id 2 and
						// thumbnail_type_id 3.
						dic["drama_id"] = obj2.AsDictionary ()["dr"].AsInt32 ();
						dic["episode_id"] = obj2.AsDictionary ()["ep"].AsInt32 ();
						dic["thumbnail_type_id"] = obj2.AsDictionary ()["thumb"].AsInt32 ();
						_data.BannerList.Add (dic);
					}
				}
			}
			return _data;
		}
	}
}
