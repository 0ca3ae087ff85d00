// Stands in for UnityEngine.EventSystems.UIBehaviour: the base of UI components, its messages overridable.
namespace UnityEngine.EventSystems
{
	public abstract class UIBehaviour : MonoBehaviour
	{
		protected virtual void Awake() { }
		protected virtual void OnEnable() { }
		protected virtual void Start() { }
		protected virtual void OnDisable() { }
	}
}
