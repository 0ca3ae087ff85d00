// Stands in for UnityEngine.Networking.UnityWebRequestAsyncOperation: what SendWebRequest returns; a coroutine may yield it.
namespace UnityEngine.Networking
{
	public class UnityWebRequestAsyncOperation : AsyncOperation
	{
		public UnityWebRequest webRequest { get; private set; }

		internal UnityWebRequestAsyncOperation(UnityWebRequest request) { webRequest = request; }
	}
}
