/*
 * Gets an image's pixel size by loading it through SharedResources with the provider given to
 * SetProvider, so it shares the Texture2D cache that ResourcesProvider.LoadTexture uses.
 */
using UnityEngine;

namespace QuavoTo
{
	/// <summary>
	/// アセットのメタ情報 (画像のピクセルサイズ) を同じプロバイダーから引く
	/// </summary>
	public static class ResourceMeta
	{
		static IResourceProvider s_provider;

		public static void SetProvider(IResourceProvider provider)
		{
			s_provider = provider;
		}

		/// <summary>
		/// 画像のサイズ、読めなければ (0,0)
		/// </summary>
		public static Vector2 GetImageSize(string path)
		{
			Texture2D tex = s_provider != null ? SharedResources<Texture2D>.Get(path, s_provider.LoadTexture) : null;
			return tex != null ? new Vector2(tex.width, tex.height) : Vector2.zero;
		}
	}
}
