// Stands in for UnityEngine.Texture: a blank image of a given size.
namespace UnityEngine
{
	public partial class Texture : Object
	{
		internal int m_width, m_height;
		public virtual int width { get { return m_width; } set { m_width = value; } }
		public virtual int height { get { return m_height; } set { m_height = value; } }
	}
}
