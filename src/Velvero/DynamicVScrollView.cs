/*
 * Vertical form of DynamicScrollView. Positions and sizes use the y axis and heights, and the item
 * size comes from the prototype's height. The base class sees the negated anchored y, and the
 * setter negates back.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Velvero
{
    [AddComponentMenu("UI/Dynamic V Scroll View")]
    public class DynamicVScrollView : DynamicScrollView
    {
        protected override float contentAnchoredPosition { get { return -_contentRect.anchoredPosition.y; } set { _contentRect.anchoredPosition = new Vector2(_contentRect.anchoredPosition.x, -value); } }
        protected override float contentSize { get { return _contentRect.rect.height; } }
        protected override float viewportSize { get { return _viewportRect.rect.height; } }
        
        protected override void Awake()
        {
            base.Awake();
            this._direction  = Direction.Vertical;
            this._itemSize   = this.itemPrototype.rect.height;
        }
    }
}
