// Stands in for UnityEngine.SceneManagement.Scene: a handle to a loaded scene.
using System.Linq;

namespace UnityEngine.SceneManagement
{
	public partial struct Scene
	{
		internal readonly SceneData data;

		internal Scene(SceneData data) { this.data = data; }

		public string name { get { return data?.name; } }
		public bool isLoaded { get { return data != null && data.loaded; } }
		public bool IsValid() { return data != null; }

		/// <summary>
		/// Unity throws when the scene is not loaded; this stub returns roots anyway.
		/// </summary>
		public GameObject[] GetRootGameObjects()
		{
			var d = data;
			return Engine.objects.Where(go => !go.m_destroyed && go.transform.m_parent == null && go.m_scene == d).ToArray();
		}
	}
}
