// Stands in for UnityEngine.ImageConversion: LoadImage takes the size of a PNG/JPEG; nothing is decoded.
namespace UnityEngine
{
	public static class ImageConversion
	{
		public static bool LoadImage(this Texture2D tex, byte[] data)
		{
			int w, h;
			if (data == null || !ImageSize.Read(data, out w, out h))
			{
				return false;
			}
			tex.m_width = w;
			tex.m_height = h;
			return true;
		}
	}
}
