// Stands in for UnityEngine.Networking.UnityWebRequestTexture: a GET into a DownloadHandlerTexture.
namespace UnityEngine.Networking
{
	public static class UnityWebRequestTexture
	{
		public static UnityWebRequest GetTexture(string uri)
		{
			return new UnityWebRequest(uri, "GET") { downloadHandler = new DownloadHandlerTexture() };
		}
	}
}
