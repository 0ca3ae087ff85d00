/*
 * Horizontal form of DynamicScrollView. It maps the base class's scroll position and sizes onto
 * the x axis and the widths of content and viewport, and takes the item size from the prototype's
 * width.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Velvero
{
    [AddComponentMenu("UI/Dynamic H Scroll View")]
    public class DynamicHScrollView : DynamicScrollView
    {
        /// <summary>
        /// The x position is used as is, not negated as in the vertical views.
        /// </summary>
        protected override float contentAnchoredPosition { get { return _contentRect.anchoredPosition.x; } set { _contentRect.anchoredPosition = new Vector2(value, _contentRect.anchoredPosition.y); } }
        protected override float contentSize { get { return _contentRect.rect.width; } }
        protected override float viewportSize { get { return _viewportRect.rect.width; } }
        
        protected override void Awake()
        {
            base.Awake();
            this._direction = Direction.Horizontal;
            this._itemSize = this.itemPrototype.rect.width;
        }
    }
}
