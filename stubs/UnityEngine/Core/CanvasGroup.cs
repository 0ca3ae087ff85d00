// Stands in for UnityEngine.CanvasGroup: stored alpha and interaction flags.
namespace UnityEngine
{
	public sealed partial class CanvasGroup : Behaviour
	{
		[field: SerializeField] public float alpha { get; set; } = 1f;
		[field: SerializeField] public bool interactable { get; set; } = true;
		[field: SerializeField] public bool blocksRaycasts { get; set; } = true;
	}
}
