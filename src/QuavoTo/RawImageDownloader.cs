using System;
using UnityEngine;
using UnityEngine.UI;

namespace QuavoTo
{
	/// <summary>
	/// Shows a downloaded image in the RawImage of its object; the latest LoadImage wins.
	/// </summary>
	[RequireComponent(typeof(RawImage))]
	public class RawImageDownloader : MonoBehaviour
	{
		private string m_url;

		public void LoadImage(string url, Action onLoaded = null)
		{
			m_url = url;
			SingletonMonoBehaviour<DownloadManager>.Instance.DownloadTexture(url, null, tex =>
			{
				if (this == null || m_url != url)
				{
					return;
				}
				GetComponent<RawImage>().texture = tex;
				if (onLoaded != null)
				{
					onLoaded();
				}
			});
		}
	}
}
