// Stands in for UnityEngine.Networking.DownloadHandlerTexture: a blank Texture2D with the PNG/JPEG size of the reply.
namespace UnityEngine.Networking
{
	public sealed class DownloadHandlerTexture : DownloadHandler
	{
		Texture2D m_texture;

		public DownloadHandlerTexture() { }
		public DownloadHandlerTexture(bool readable) { }

		public Texture2D texture { get { return m_texture; } }

		internal override void Receive(byte[] body, bool success)
		{
			base.Receive(body, success);
			ImageSize.Read(body, out var w, out var h);
			m_texture = new Texture2D(w, h);
		}

		public static Texture2D GetContent(UnityWebRequest www)
		{
			return (www.downloadHandler as DownloadHandlerTexture)?.texture;
		}
	}
}
