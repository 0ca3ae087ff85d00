// Stands in for UnityEngine.CanvasRenderer.SetMesh: keeps the mesh it is given.
namespace UnityEngine
{
	public sealed partial class CanvasRenderer
	{
		Mesh m_mesh;

		public void SetMesh(Mesh mesh) { m_mesh = mesh; }
	}
}
