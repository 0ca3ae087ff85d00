// Stands in for UnityEngine.Networking.UnityWebRequestAsyncOperation: what SendWebRequest returns; a coroutine may yield it.
namespace UnityEngine.Networking
{
	public class UnityWebRequestAsyncOperation : AsyncOperation
	{
		internal UnityWebRequestAsyncOperation() { }
	}
}
