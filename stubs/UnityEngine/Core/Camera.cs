// Stands in for UnityEngine.Camera: stored settings only, nothing is rendered.
namespace UnityEngine
{
	public partial class Camera : Behaviour
	{
		[field: SerializeField] public float depth { get; set; }
		[field: SerializeField] public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
		[field: SerializeField] public Color backgroundColor { get; set; } = new Color(0.19f, 0.3f, 0.47f, 0f);
		[field: SerializeField] public int cullingMask { get; set; } = -1;
	}
}
