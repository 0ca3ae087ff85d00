// Stands in for UnityEngine.UI.VertexHelper: the geometry a Graphic fills; nothing is drawn, so it stays empty.
namespace UnityEngine.UI
{
	public class VertexHelper
	{
		public void Clear() { }
	}
}
