/*
 * Holds a downloadable drama resource record that is unpacked from a positional MessagePack array
 * rather than a keyed map.
 */
using System;
using MsgPack;

namespace QuavoTo {
	/// <summary>
	/// マスターデータ、ドラマアイコンとかプロフィールとかの内容
	/// </summary>
	public class DramaResourceMasterData {
		/// <summary>ドラマ画像URL</summary>
		public string Url { get; set; }
		/// <summary>ローカル保存パス</summary>
		public string Path { get; set; }
		/// <summary>ファイルハッシュ</summary>
		public string Hash { get; set; }
		/// <summary>キロバイトサイズ</summary>
		public int Kb { get; set; }
		/// <summary>暗号化キー</summary>
		public string EncryptionKey { get; set; }
		
		public DramaResourceMasterData() {
		}
		
		/// <returns>The unpack.</returns>
		/// <param name="obj">Object.</param>
		public static DramaResourceMasterData Unpack(MsgPack.MessagePackObject obj) {
			
			var _data = new DramaResourceMasterData();
			var list = obj.AsList();
			
			// Values are read by position: url, path, hash, encryption key, then the size in KB as
			// an integer. The array needs at least five items in this order, which differs from
			// the order the properties are declared in.
			var _count = 0;
			_data.Url = list[_count++].AsString();
			_data.Path = list[_count++].AsString();
			_data.Hash = list[_count++].AsString();
			_data.EncryptionKey = list[_count++].AsString();
			_data.Kb = list[_count++].AsInt32();
			
			return _data;
		}
	}
}
