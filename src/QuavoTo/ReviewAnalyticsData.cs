/*
 * Review analytics record holding a star rating, written and read as a version int, the id string
 * and the star int.
 */
using System;
using System.IO;

namespace QuavoTo
{
    [Serializable]
    public class ReviewAnalyticsData : AnalyticsDataBase
    {
        public override string type
        {
            get { return "review"; }
        }

        public int star;

        private const int V = 0;

        internal override void Write(BinaryWriter writer)
        {
            writer.Write(V);
            writer.Write(id);
            writer.Write(star);
        }

        internal override void Read(BinaryReader reader)
        {
            int version = reader.ReadInt32();
            // On any other version it stops here, leaving id and star unchanged.
            if (version != V) return;
            id = reader.ReadString();
            star = reader.ReadInt32();
        }
    }
}
