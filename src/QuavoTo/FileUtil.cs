/*
 * Holds static path and file helpers built on System.IO, plus MD5 hashing and UTF-8 decoding that
 * strips the BOM.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace QuavoTo
{
	public static class FileUtil
	{
		public static string CombinePath(params string[] paths)
		{
			return Path.Combine(paths);
		}

		// UTF-8 の MD5 を小文字の16進で
		public static string GetHashString(string text)
		{
			return Convert.ToHexStringLower(MD5.HashData(Encoding.UTF8.GetBytes(text)));
		}

		// ファイルでもフォルダ (中身ごと) でも消す
		public static void Delete(string path)
		{
			if (Directory.Exists(path))
			{
				// Deletes recursively. If the path exists as neither a folder nor a file, nothing
				// happens.
				Directory.Delete(path, true);
			}
			else if (File.Exists(path))
			{
				File.Delete(path);
			}
		}

		public static string GetTextWithoutBOM(byte[] bytes)
		{
			// Decodes first, then removes any leading U+FEFF characters from the text.
			return Encoding.UTF8.GetString(bytes).TrimStart('\uFEFF');
		}

		// ファイルパスの親フォルダを作る
		public static void CreateDirectoryIfNotExist(string filePath)
		{
			var dir = Path.GetDirectoryName(filePath);
			// A bare file name has no directory part, so nothing is created for it.
			if (!string.IsNullOrEmpty(dir))
			{
				Directory.CreateDirectory(dir);
			}
		}

		public static string GetDirectoryPath(string path)
		{
			return Path.GetDirectoryName(path);
		}
	}
}
