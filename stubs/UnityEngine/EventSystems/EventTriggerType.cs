// Stands in for UnityEngine.EventSystems.EventTriggerType (the pointer events a touch raises).
namespace UnityEngine.EventSystems
{
	public enum EventTriggerType { PointerDown = 2, PointerUp = 3, PointerClick = 4 }
}
