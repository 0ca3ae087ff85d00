// Stands in for UnityEngine.UI.Graphic: colour, raycast target and material of a UI element; nothing is drawn.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public abstract class Graphic : UIBehaviour
	{
		static Material s_DefaultMaterial;

		[SerializeField] protected Material m_Material;
		[SerializeField] Color m_Color = Color.white;
		[SerializeField] bool m_RaycastTarget = true;

		public virtual Color color { get { return m_Color; } set { m_Color = value; } }
		public virtual bool raycastTarget { get { return m_RaycastTarget; } set { m_RaycastTarget = value; } }
		public RectTransform rectTransform { get { return transform as RectTransform; } }

		public CanvasRenderer canvasRenderer
		{
			get
			{
				var r = GetComponent<CanvasRenderer>();
				return r != null ? r : gameObject.AddComponent<CanvasRenderer>();
			}
		}

		public virtual Material material
		{
			get
			{
				if (m_Material != null) return m_Material;
				if (s_DefaultMaterial == null) s_DefaultMaterial = new Material { name = "Default UI Material" };
				return s_DefaultMaterial;
			}
			set { m_Material = value; }
		}

		/// <summary>
		/// Unity's Graphic gives the white texture here; this stub gives null.
		/// </summary>
		public virtual Texture mainTexture { get { return null; } }

		/// <summary>
		/// The body is empty: Unity marks the graphic for a material rebuild.
		/// </summary>
		public virtual void SetMaterialDirty() { }

		public virtual void Rebuild(CanvasUpdate update)
		{
			if (update == CanvasUpdate.PreRender) OnPopulateMesh(new VertexHelper());
		}

		protected virtual void OnPopulateMesh(VertexHelper vh) { vh.Clear(); }
	}
}
