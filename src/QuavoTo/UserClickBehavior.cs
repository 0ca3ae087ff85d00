/*
 * Click analytics record that writes a version int, the id, four ints and the group string, and
 * reads them back in the same order.
 */
using System;
using System.IO;

namespace QuavoTo
{
    [Serializable]
    public class UserClickBehavior : AnalyticsDataBase
    {
        public override string type
        {
            get { return "click"; }
        }

        public int did;
        public int eid;
        public int thtype;
        public int order;
        public string group;

        private const int V = 0;

        internal override void Write(BinaryWriter writer)
        {
            writer.Write(V);
            writer.Write(id);
            writer.Write(did);
            writer.Write(eid);
            writer.Write(thtype);
            writer.Write(order);
            // group must not be null, because BinaryWriter.Write(string) throws on null.
            writer.Write(group);
        }

        internal override void Read(BinaryReader reader)
        {
            int version = reader.ReadInt32();
            // A version other than zero stops the read here: no field is read and all keep their
            // prior values.
            if (version != V) return;
            id = reader.ReadString();
            did = reader.ReadInt32();
            eid = reader.ReadInt32();
            thtype = reader.ReadInt32();
            order = reader.ReadInt32();
            group = reader.ReadString();
        }
    }
}
