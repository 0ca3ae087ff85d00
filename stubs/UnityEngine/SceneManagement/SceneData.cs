// Stand-in internal: one loaded scene (its roots are the live root objects that point at it).
namespace UnityEngine.SceneManagement
{
	internal sealed class SceneData
	{
		internal string name;
		internal bool loaded;
	}
}
