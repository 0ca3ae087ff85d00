using UnityEngine;

namespace QuavoTo
{
	/// <summary>
	/// ドラマのアセットを論理パスで読み出す (見つからなければ null)
	/// </summary>
	public interface IResourceProvider
	{
		string LoadText(string path);
		Texture2D LoadTexture(string path);
	}
}
