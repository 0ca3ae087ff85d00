// Stands in for UnityEngine.Mesh: geometry handed to a CanvasRenderer; nothing is drawn.
namespace UnityEngine
{
	public sealed class Mesh : Object
	{
	}
}
