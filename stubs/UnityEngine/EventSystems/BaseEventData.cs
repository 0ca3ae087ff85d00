// Stands in for UnityEngine.EventSystems.BaseEventData: what an EventTrigger callback receives.
namespace UnityEngine.EventSystems
{
	public class BaseEventData
	{
	}
}
