// Stands in for UnityEngine.RectTransform: stored anchors, pivot, size; rect read back from them.
namespace UnityEngine
{
	public sealed partial class RectTransform : Transform
	{
		public Vector2 anchoredPosition { get; set; }
		public Vector2 sizeDelta { get; set; } = new Vector2(100f, 100f);
		public Vector2 anchorMin { get; set; } = new Vector2(0.5f, 0.5f);
		public Vector2 anchorMax { get; set; } = new Vector2(0.5f, 0.5f);
		public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);

		public Rect rect
		{
			get
			{
				Vector2 size;
				var prt = m_parent as RectTransform;
				// A root with a Canvas takes the whole screen size here; in Unity only
				// screen-space canvases follow the screen, divided by their scale factor.
				if (prt == null && m_gameObject != null && m_gameObject.GetComponent(typeof(Canvas)) != null)
					size = new Vector2(Screen.width, Screen.height);
				else
				{
					var ps = prt != null ? prt.rect.size : new Vector2(Screen.width, Screen.height);
					size = sizeDelta + new Vector2((anchorMax.x - anchorMin.x) * ps.x, (anchorMax.y - anchorMin.y) * ps.y);
				}
				return new Rect(-pivot.x * size.x, -pivot.y * size.y, size.x, size.y);
			}
		}

		public Vector2 offsetMin
		{
			get { return anchoredPosition - new Vector2(sizeDelta.x * pivot.x, sizeDelta.y * pivot.y); }
			set
			{
				var d = value - offsetMin;
				sizeDelta -= d;
				anchoredPosition += new Vector2(d.x * (1f - pivot.x), d.y * (1f - pivot.y));
			}
		}

		public Vector2 offsetMax
		{
			get { return anchoredPosition + new Vector2(sizeDelta.x * (1f - pivot.x), sizeDelta.y * (1f - pivot.y)); }
			set
			{
				var d = value - offsetMax;
				sizeDelta += d;
				anchoredPosition += new Vector2(d.x * pivot.x, d.y * pivot.y);
			}
		}

		internal override void CopyFrom(Transform src)
		{
			base.CopyFrom(src);
			if (!(src is RectTransform r)) return;
			anchoredPosition = r.anchoredPosition;
			sizeDelta = r.sizeDelta;
			anchorMin = r.anchorMin;
			anchorMax = r.anchorMax;
			pivot = r.pivot;
		}
	}
}
