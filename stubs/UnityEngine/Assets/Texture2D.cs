// Stands in for UnityEngine.Texture2D: size only, nothing drawn.
namespace UnityEngine
{
	public partial class Texture2D : Texture
	{
		public Texture2D(int width, int height) { m_width = width; m_height = height; }
	}
}
