/*
 * Holds one drama save: a drama id, a nickname, a version string and a dirty flag. It can be built
 * from a MessagePack map or written and read as a fixed binary layout: magic id, format version 1,
 * `DramaId`, `NickName`, `IsDirty`, `Version`. `Read` expects the fields in exactly the order
 * `Write` emits them.
 */
using System.IO;
using System;
using MsgPack;

namespace QuavoTo
{
    /// <summary>
    /// ユーザーの他作品セーブデータ
    /// </summary>

    [Serializable]
    public class UserDramaSaveData : IBinaryIOItem
    {
        private const int V = 1;
        /// <summary>
        /// Built from the same four characters as `UserSaveData`'s magic, so the magic check alone
        /// does not tell the two formats apart; the version check does.
        /// </summary>
        private static readonly int MagicID = FileIOManager.ToMagicID('G', 'z', 'S', 'a');

        public UserDramaSaveData(string path)
        {
            this.Path = path;
            // `Clear` resets the data fields but leaves `Path` as given.
            this.Clear();
        }

        /// <summary>
        /// セーブ再開
        /// </summary>
        public void Clear()
        {
            NickName = string.Empty;
            DramaId = 0;
            IsDirty = false; 
            Version = string.Empty;
        }
        #region public member

        public string Path { get; set; }
        /// <summary>	
        ///セーブデータの作品ID	
        /// </summary>	
        public int DramaId { get; set; }
        /// <summary>	
        ///セーブデータのニックネーム	
        /// </summary>	
        public string NickName { get; set; }
        /// <summary>	
        ///変更フラグ	
        /// </summary>	
        public bool IsDirty { get; set; }
        /// <summary>	
        ///バージョン	
        /// </summary>	
        public string Version { get; set; }

        #endregion
        public static UserDramaSaveData Unpack(MessagePackObject obj)
        {
            // Keys other than the three handled ones are ignored, and missing keys keep the
            // defaults from `Clear`. The result has an empty `Path`.
            var instance = new UserDramaSaveData(string.Empty);

            var objs = obj.AsDictionary();
            foreach (var kvp in objs)
            {
                var key = kvp.Key.AsString();
                var val = kvp.Value;

                if (string.Equals("drama_id", key)) { instance.DramaId = val.AsInt32(); }
                else if (string.Equals("nickname", key)) { instance.NickName = val.AsString(); }
                else if (string.Equals("version", key)) { instance.Version = val.AsString(); }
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
            // `BinaryWriter` writes strings length-prefixed, which is how `ReadString` finds their
            // end.
            writer.Write(this.NickName);

            writer.Write(IsDirty);
            writer.Write(Version);
        }

        public void Read(BinaryReader reader)
        {
            var readFileID = reader.ReadInt32();
            // A wrong magic id throws before any field is changed.
            if (readFileID != MagicID) { throw new Exception("read file id error"); }

            var version = reader.ReadInt32();
            // Only format version 1 is accepted; any other value throws and leaves the fields
            // unchanged.
            if (version != V) { throw new Exception("unkown version"); }

            this.DramaId = reader.ReadInt32();
            this.NickName = reader.ReadString();

            this.IsDirty = reader.ReadBoolean();
            Version = reader.ReadString();
        }
    }
}
