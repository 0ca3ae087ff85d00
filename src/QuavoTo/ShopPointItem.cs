/*
 * An empty MonoBehaviour: Start and Update have no bodies, so the component does nothing.
 */
using UnityEngine;

namespace QuavoTo {
    public class ShopPointItem : MonoBehaviour {
        //----------------
        // life cycle
        //----------------
        void Start () {
            
        }
        
        void Update () {
            
        }
    }
}
