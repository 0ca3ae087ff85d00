// Stands in for UnityEngine.UI.CanvasScaler: stored scaling settings (the canvas is the screen, unscaled).
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class CanvasScaler : UIBehaviour
	{
		[field: SerializeField] public float matchWidthOrHeight { get; set; }
	}
}
