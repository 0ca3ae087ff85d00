/*
 * Analytics record for one chapter's asset download, with its own version number inside the queue
 * file's per-item block.
 */
using System;
using System.IO;

namespace QuavoTo
{
    /// <summary>
    /// 章のアセットのダウンロードにかかった時間 (ミリ秒)
    /// </summary>
    [Serializable]
    public class AssetDownloadAnalyticsData : AnalyticsDataBase
    {
        public override string type
        {
            get { return "asset_download"; }
        }

        public int drama_id;
        public int episode_id;
        public int chapter_id;
        public int asset_num;
        public double ms;

        private const int V = 0;

        internal override void Write(BinaryWriter writer)
        {
            writer.Write(V);
            writer.Write(id);
            writer.Write(drama_id);
            writer.Write(episode_id);
            writer.Write(chapter_id);
            writer.Write(asset_num);
            writer.Write(ms);
        }

        internal override void Read(BinaryReader reader)
        {
            int version = reader.ReadInt32();
            // A block from another version is left unread and the record keeps its default fields
            // and fresh id. AnalyticsData reads each item inside a length-prefixed block, so the
            // following items still load.
            if (version != V) return;
            id = reader.ReadString();
            drama_id = reader.ReadInt32();
            episode_id = reader.ReadInt32();
            chapter_id = reader.ReadInt32();
            asset_num = reader.ReadInt32();
            ms = reader.ReadDouble();
        }
    }
}
