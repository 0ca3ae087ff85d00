// Stands in for the standard assets' UnityStandardAssets.ImageEffects.SepiaTone camera effect; nothing is drawn.
namespace UnityStandardAssets.ImageEffects
{
	public class SepiaTone : ImageEffectBase
	{
	}
}
