// Stands in for UnityEngine.CanvasRenderer: stored state, nothing is drawn.
namespace UnityEngine
{
	public sealed partial class CanvasRenderer : Component
	{
		[field: SerializeField] public bool cull { get; set; }
	}
}
