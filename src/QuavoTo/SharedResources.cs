/*
 * Caches one loaded asset per path for each type T; Get loads on a miss, and ClearAll forces the
 * next Get of every path to reload.
 */
using System;
using System.Collections.Generic;

namespace QuavoTo
{
	/// <summary>
	/// パスごとに一度だけ読むアセットの共有キャッシュ (ゲームオブジェクト初期化で空にする)
	/// </summary>
	public static class SharedResources<T> where T : class
	{
		static readonly Dictionary<string, T> s_cache = new Dictionary<string, T>();

		public static T Get(string path, Func<string, T> load)
		{
			T res;
			if (path == null) return null;
			// Also reloads when the cached Unity object was destroyed, because it then compares
			// false while the reference is still non-null.
			if (!s_cache.TryGetValue(path, out res) || res == null || (res is UnityEngine.Object o && !o))
			{
				res = load(path);
				if (res != null) s_cache[path] = res;
			}
			return res;
		}

		public static void ClearAll()
		{
			s_cache.Clear();
		}
	}
}
