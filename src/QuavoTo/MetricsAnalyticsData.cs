/*
 * Analytics record for a single key/value pair, written with a version number first. Read skips
 * the rest of the record when the version does not match.
 */
using System;
using System.IO;

namespace QuavoTo
{
    /// <summary>
    /// キーと値だけの計測 (Metrics のクリックや広告の表示・ジャンプ)
    /// </summary>
    [Serializable]
    public class MetricsAnalyticsData : AnalyticsDataBase
    {
        public override string type
        {
            get { return "metrics"; }
        }

        public string key;
        public string value;

        private const int V = 0;

        public static void PushData(string key, string value)
        {
            AnalyticsHelper.PushData(new MetricsAnalyticsData() { key = key, value = value });
        }

        internal override void Write(BinaryWriter writer)
        {
            // The version goes first, so Read can check it before reading anything else.
            writer.Write(V);
            writer.Write(id);
            // Null fields are written as empty strings, because BinaryWriter cannot write a null
            // string.
            writer.Write(key ?? string.Empty);
            writer.Write(value ?? string.Empty);
        }

        internal override void Read(BinaryReader reader)
        {
            int version = reader.ReadInt32();
            // On a version mismatch, id, key and value keep their current values.
            if (version != V) return;
            id = reader.ReadString();
            key = reader.ReadString();
            value = reader.ReadString();
        }
    }
}
