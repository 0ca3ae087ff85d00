/*
 * Saves and loads whole binary files. The caller supplies the serialization as a delegate, or
 * supplies an IBinaryIOItem that provides its own path and Read/Write. Both directions go through
 * an in-memory buffer, so the file is only touched in a single WriteAllBytes or ReadAllBytes call.
 */
using System;
using System.IO;
using UnityEngine;

namespace QuavoTo
{
	/// <summary>
	/// バイナリファイルの読み書き (枠なし: BinaryWriter の中身そのまま)
	/// </summary>
	public class FileIOManager : SingletonMonoBehaviour<FileIOManager>
	{
		public static string PersistentDataPath { get { return Application.persistentDataPath; } }
		public static string TemporaryCachePath { get { return Application.temporaryCachePath; } }

		public static int ToMagicID(char a, char b, char c, char d)
		{
			// Packs the four characters little-endian: a in the lowest byte and d in the highest.
			return a | (b << 8) | (c << 16) | (d << 24);
		}

		public bool Exists(string path)
		{
			return File.Exists(path);
		}

		public void Delete(string path)
		{
			FileUtil.Delete(path);
		}

		// 書き終えてからファイルに出すので、途中で失敗しても前のファイルは残る
		public bool WriteBinary(string path, Action<BinaryWriter> write)
		{
			try
			{
				var stream = new MemoryStream();
				using (var writer = new BinaryWriter(stream))
				{
					write(writer);
				}
				// The parent folder is created first, so writing to a new subfolder does not
				// throw.
				FileUtil.CreateDirectoryIfNotExist(path);
				File.WriteAllBytes(path, stream.ToArray());
				return true;
			}
			catch (Exception e)
			{
				// Errors are logged and reported as false, so callers only check the bool.
				Debug.LogException(e);
				return false;
			}
		}

		// ファイルが無い、または読み込み中の例外 (マジック・バージョン違いなど) なら false
		public bool ReadBinary(string path, Action<BinaryReader> read)
		{
			try
			{
				if (!File.Exists(path))
				{
					return false;
				}
				// The whole file is loaded into memory, and the reader works on that buffer.
				using (var reader = new BinaryReader(new MemoryStream(File.ReadAllBytes(path))))
				{
					read(reader);
				}
				return true;
			}
			catch (Exception)
			{
				return false;
			}
		}

		public bool WriteBinary(IBinaryIOItem item)
		{
			return WriteBinary(item.Path, item.Write);
		}

		public bool ReadBinary(IBinaryIOItem item)
		{
			return ReadBinary(item.Path, item.Read);
		}
	}
}
