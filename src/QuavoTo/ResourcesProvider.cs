/*
 * Forwards asset loads to whichever IResourceProvider is set in provider, returning null when none
 * is set; textures go through SharedResources, so repeated paths reuse the cached instance.
 */
using UnityEngine;

namespace QuavoTo
{
	/// <summary>
	/// 現在のプロバイダーでドラマのアセットを読む窓口
	/// </summary>
	public static class ResourcesProvider
	{
		public static IResourceProvider provider { get; set; }

		public static string LoadText(string path)
		{
			return provider != null ? provider.LoadText(path) : null;
		}

		/// <summary>
		/// テクスチャは SharedResources に共有される
		/// </summary>
		public static Texture2D LoadTexture(string path)
		{
			return provider != null ? SharedResources<Texture2D>.Get(path, provider.LoadTexture) : null;
		}
	}
}
