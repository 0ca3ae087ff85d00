// Stands in for the standard assets' UnityStandardAssets.ImageEffects.Grayscale camera effect; nothing is drawn.
namespace UnityStandardAssets.ImageEffects
{
	public class Grayscale : ImageEffectBase
	{
	}
}
