// Stands in for UnityEngine.RuntimePlatform.
namespace UnityEngine
{
	public enum RuntimePlatform { OSXPlayer = 1, IPhonePlayer = 8, Android = 11 }
}
