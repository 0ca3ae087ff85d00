using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.Networking;

namespace QuavoTo
{
	/// <summary>
	/// File downloads with retries: assets to a path, textures through a memory pool and a disk cache.
	/// Options: "retry" = attempts; any other entry (s3_encryption_key, encryption_key) is posted as a form.
	/// Every call ends in exactly one of its callbacks.
	/// </summary>
	public class DownloadManager : SingletonMonoBehaviour<DownloadManager>
	{
		private const string TEXTURE_CACHE_DIRECTORY = "tex";
		private const string RETRY_KEY = "retry";
		private const float RETRY_WAIT = 1f;

		private readonly Dictionary<string, Texture2D> cachedPool = new Dictionary<string, Texture2D>();
		private readonly List<UnityWebRequest> requests = new List<UnityWebRequest>();
		private int generation;

		public static bool IsCached(string url)
		{
			return File.Exists(ToTextureCachePath(url));
		}

		static string ToTextureCachePath(string url)
		{
			return FileUtil.CombinePath(FileIOManager.TemporaryCachePath, TEXTURE_CACHE_DIRECTORY, FileUtil.GetHashString(url));
		}

		public void DownloadAsset(string url, string savePath, Dictionary<string, object> form, Action cbSuccess = null, Action cbFailed = null)
		{
			StartCoroutine(Download(url, form, bytes =>
			{
				FileUtil.CreateDirectoryIfNotExist(savePath);
				File.WriteAllBytes(savePath, bytes);
				return true;
			}, cbSuccess, cbFailed));
		}

		public void DownloadTexture(string url, Dictionary<string, object> param, Action<Texture2D> cbSuccess, Action cbFailed = null)
		{
			Texture2D tex;
			if (cachedPool.TryGetValue(url, out tex) && tex)
			{
				cbSuccess(tex);
				return;
			}
			var path = ToTextureCachePath(url);
			if (File.Exists(path))
			{
				tex = ToTexture(File.ReadAllBytes(path));
				if (tex != null)
				{
					cachedPool[url] = tex;
					cbSuccess(tex);
					return;
				}
				FileUtil.Delete(path);
			}
			StartCoroutine(Download(url, param, bytes =>
			{
				tex = ToTexture(bytes);
				if (tex == null) return false;
				FileUtil.CreateDirectoryIfNotExist(path);
				File.WriteAllBytes(path, bytes);
				cachedPool[url] = tex;
				return true;
			}, () => cbSuccess(tex), cbFailed));
		}

		/// <summary>
		/// Aborts every download under way; each ends in its failure callback.
		/// </summary>
		public void DestroyAllDownload()
		{
			generation++;
			foreach (var www in requests.ToArray())
			{
				www.Abort();
			}
		}

		/// <summary>
		/// Forgets the textures kept in memory (the disk cache stays).
		/// </summary>
		public void ClearCachedPool()
		{
			cachedPool.Clear();
		}

		static Texture2D ToTexture(byte[] bytes)
		{
			var tex = new Texture2D(2, 2);
			return tex.LoadImage(bytes) ? tex : null;
		}

		// keep: stores the body; false (or an exception) means it is unusable.
		IEnumerator Download(string url, Dictionary<string, object> options, Func<byte[], bool> keep, Action cbSuccess, Action cbFailed)
		{
			int gen = generation;
			int attempts = options != null && options.ContainsKey(RETRY_KEY) ? Math.Max(1, Convert.ToInt32(options[RETRY_KEY])) : 1;
			for (int i = 1; ; i++)
			{
				long code;
				using (var www = CreateRequest(url, options))
				{
					requests.Add(www);
					yield return www.SendWebRequest();
					requests.Remove(www);
					code = www.responseCode;
					if (www.result == UnityWebRequest.Result.Success)
					{
						bool kept = false;
						try
						{
							kept = keep(www.downloadHandler.data);
						}
						catch (Exception e)
						{
							Debug.LogException(e);
						}
						if (kept)
						{
							if (cbSuccess != null) cbSuccess();
							yield break;
						}
					}
					Debug.LogWarningFormat("download {0} failed ({1}/{2}): {3}", url, i, attempts, www.error);
				}
				// a refusal (4xx) stays a refusal
				if (i >= attempts || gen != generation || (code >= 400 && code < 500))
				{
					break;
				}
				yield return new WaitForSecondsRealtime(RETRY_WAIT);
				if (gen != generation)
				{
					break;
				}
			}
			if (cbFailed != null) cbFailed();
		}

		static UnityWebRequest CreateRequest(string url, Dictionary<string, object> options)
		{
			WWWForm form = null;
			if (options != null)
			{
				foreach (var kv in options)
				{
					if (kv.Key == RETRY_KEY) continue;
					if (form == null) form = new WWWForm();
					form.AddField(kv.Key, Convert.ToString(kv.Value));
				}
			}
			return form == null ? UnityWebRequest.Get(url) : UnityWebRequest.Post(url, form);
		}
	}
}
