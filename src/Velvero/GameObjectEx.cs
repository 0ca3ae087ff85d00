/*
 * Adds an extension method that sets a GameObject's layer and, unless told otherwise, the layer of
 * every descendant.
 */
using UnityEngine;

namespace Velvero
{
	public static class GameObjectEx
    {
        public static void setLayer(this GameObject self, int layer, bool includeChildren = true)
        {
            self.layer = layer;
            
            if(includeChildren)
            {
                // Passing true includes inactive children; the array also holds self's own
                // transform.
                var transforms = self.transform.GetComponentsInChildren<Transform>(true);
                for(int i = 0; i < transforms.Length; i++)
                {
                    transforms[i].gameObject.layer = layer;
                }
            }
        }
    }
}
