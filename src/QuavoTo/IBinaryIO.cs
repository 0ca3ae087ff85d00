/*
 * Binary save contracts; since BinaryReader reads fields in sequence, each read must consume them
 * in exactly its matching write's order.
 */
using System.IO;

namespace QuavoTo
{
    public interface IBinaryIO
    {
        string SaveKey { get; }

        void OnWrite(BinaryWriter writer);

        void OnRead(BinaryReader reader);
    }

    public interface IBinaryIOItem
    {
        string Path { get; set; }
        void Write(BinaryWriter writer);
        void Read(BinaryReader reader);
    }
}
