/*
 * A modal whose only work, one frame after opening, is to move itself under the UI manager's
 * canvas at the canvas origin and at unit scale.
 */
using UnityEngine;
using UnityEngine.UI;
using LitJson;

namespace QuavoTo{ 
public class ModalTicketPrize : GNUIModal 
{  
    public override void Init()
    {
        base.Init();
    }
    public override void ExecuteAfterOneFrame()
    {
        base.ExecuteAfterOneFrame();  
        transform.parent = SingletonMonoBehaviour<UIManager>.Instance.m_CanvasObj.transform;
        transform.localScale = Vector3.one;
        transform.localPosition = Vector3.zero;
    }
}
}
