// Stands in for UnityEngine.UI.Button: raises onClick when the player taps it while interactable.
using UnityEngine.Events;

namespace UnityEngine.UI
{
	public class Button : Selectable
	{
		[SerializeField] UnityEvent m_OnClick = new UnityEvent();

		public UnityEvent onClick { get { return m_OnClick; } set { m_OnClick = value; } }
	}
}
