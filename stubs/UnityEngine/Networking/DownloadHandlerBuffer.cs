// Stands in for UnityEngine.Networking.DownloadHandlerBuffer: keeps the reply body in memory.
namespace UnityEngine.Networking
{
	public sealed class DownloadHandlerBuffer : DownloadHandler
	{
	}
}
