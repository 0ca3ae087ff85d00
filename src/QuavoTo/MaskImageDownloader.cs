using UnityEngine;
using UnityEngine.UI;

namespace QuavoTo
{
	/// <summary>
	/// Shows a downloaded image in the RawImage under its mask (the first one in its children);
	/// the latest LoadImage wins.
	/// </summary>
	public class MaskImageDownloader : MonoBehaviour
	{
		private string m_url;

		public void LoadImage(string url)
		{
			m_url = url;
			SingletonMonoBehaviour<DownloadManager>.Instance.DownloadTexture(url, null, tex =>
			{
				if (this == null || m_url != url)
				{
					return;
				}
				var image = GetComponentInChildren<RawImage>(true);
				if (image != null)
				{
					image.texture = tex;
				}
			});
		}
	}
}
