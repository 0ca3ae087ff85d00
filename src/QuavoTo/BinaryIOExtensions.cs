/*
 * Writes each block into a separate memory stream so its length is known before it is written, and
 * reads each block back through its own reader.
 */
using System;
using System.IO;

namespace QuavoTo
{
	/// <summary>
	/// 長さ (int) 付きの塊で書く・読む。読む側が塊を読み残しても次の塊から続けられる
	/// </summary>
	public static class BinaryIOExtensions
	{
		public static void WriteBuffer(this BinaryWriter writer, Action<BinaryWriter> write)
		{
			var stream = new MemoryStream();
			using (var w = new BinaryWriter(stream))
			{
				write(w);
			}
			var bytes = stream.ToArray();
			writer.Write(bytes.Length);
			writer.Write(bytes);
		}

		public static void ReadBuffer(this BinaryReader reader, Action<BinaryReader> read)
		{
			var length = reader.ReadInt32();
			var bytes = reader.ReadBytes(length);
			// A short read means the stream ended in the middle of a block.
			if (bytes.Length != length)
			{
				throw new EndOfStreamException();
			}
			using (var r = new BinaryReader(new MemoryStream(bytes)))
			{
				read(r);
			}
		}
	}
}
