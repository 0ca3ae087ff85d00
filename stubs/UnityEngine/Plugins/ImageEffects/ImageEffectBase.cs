// Stands in for the standard assets' UnityStandardAssets.ImageEffects.ImageEffectBase: a camera effect that is on or off; nothing is drawn.
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
	public class ImageEffectBase : MonoBehaviour
	{
	}
}
