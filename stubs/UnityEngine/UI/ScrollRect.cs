// Stands in for UnityEngine.UI.ScrollRect: a scroll position in [0, 1] kept with its scrollbars; onValueChanged when it moves.
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class ScrollRect : UIBehaviour
	{
		[SerializeField] RectTransform m_Content;
		[SerializeField] Scrollbar m_HorizontalScrollbar;
		[SerializeField] Scrollbar m_VerticalScrollbar;
		[SerializeField] UnityEvent<Vector2> m_OnValueChanged = new UnityEvent<Vector2>();
		Vector2 m_Position = new Vector2(0f, 1f);

		public RectTransform content { get { return m_Content; } set { m_Content = value; } }
		public Scrollbar horizontalScrollbar { get { return m_HorizontalScrollbar; } set { m_HorizontalScrollbar = value; } }
		public Scrollbar verticalScrollbar { get { return m_VerticalScrollbar; } set { m_VerticalScrollbar = value; } }
		public UnityEvent<Vector2> onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }

		/// <summary>
		/// Unity derives this from where the content sits in the viewport and moves the content
		/// when it is set; this stub only stores the value and never moves the content.
		/// </summary>
		public Vector2 normalizedPosition
		{
			get { return m_Position; }
			set
			{
				var v = new Vector2(Mathf.Clamp01(value.x), Mathf.Clamp01(value.y));
				if (v.x == m_Position.x && v.y == m_Position.y) return;
				m_Position = v;
				if (m_HorizontalScrollbar != null) m_HorizontalScrollbar.value = v.x;
				if (m_VerticalScrollbar != null) m_VerticalScrollbar.value = v.y;
				if (!gameObject.limbo) m_OnValueChanged.Invoke(v);
			}
		}

		void SetX(float x) { normalizedPosition = new Vector2(x, m_Position.y); }
		void SetY(float y) { normalizedPosition = new Vector2(m_Position.x, y); }

		protected override void OnEnable()
		{
			if (m_HorizontalScrollbar != null) m_HorizontalScrollbar.onValueChanged.AddListener(SetX);
			if (m_VerticalScrollbar != null) m_VerticalScrollbar.onValueChanged.AddListener(SetY);
		}

		protected override void OnDisable()
		{
			if (m_HorizontalScrollbar != null) m_HorizontalScrollbar.onValueChanged.RemoveListener(SetX);
			if (m_VerticalScrollbar != null) m_VerticalScrollbar.onValueChanged.RemoveListener(SetY);
		}
	}
}
