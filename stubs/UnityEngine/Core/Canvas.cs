// Stands in for UnityEngine.Canvas: marks a UI root (its rect is the screen); nothing is drawn.
namespace UnityEngine
{
	public sealed partial class Canvas : Behaviour
	{
		public static void ForceUpdateCanvases() { }
	}
}
