/*
 * Decrypts manifest bytes with a key derived from a shared master key and a per-file key.
 */
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace QuavoTo
{
	/// <summary>
	/// マニフェストの復号: AES-256-CBC, PKCS7, 鍵 = SHA-256(UTF-8(マスターキー + ファイル鍵)), 先頭16バイトがIV
	/// </summary>
	public static class Crypt
	{
		public enum CRYPT_TYPE
		{
			AES_256,
		}

		/// <summary>
		/// サーバーと共有するマスターキー (設定 QUAVOTO_MASTER_KEY)
		/// </summary>
		public static string MasterKey
		{
			// Read from the environment on each access.
			get { return Environment.GetEnvironmentVariable("QUAVOTO_MASTER_KEY"); }
		}

		public static byte[] DecryptAES(byte[] data, string masterKey, string key, CRYPT_TYPE type)
		{
			// An empty master key throws instead of deriving a key.
			if (string.IsNullOrEmpty(masterKey))
			{
				throw new InvalidOperationException("QUAVOTO_MASTER_KEY is not set");
			}
			using (var aes = Aes.Create())
			{
				// SHA-256 always yields 32 bytes, the key length AES-256 needs.
				aes.Key = SHA256.HashData(Encoding.UTF8.GetBytes(masterKey + key));
				byte[] iv = data.Take(16).ToArray();
				// Decrypts everything after the IV; a wrong key usually fails the PKCS7 check and
				// throws.
				return aes.DecryptCbc(data.AsSpan(16), iv, PaddingMode.PKCS7);
			}
		}
	}
}
