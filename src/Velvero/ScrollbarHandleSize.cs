/*
 * Keeps the handle size of a ScrollRect's scrollbars between minSize and maxSize by clamping it
 * each time the scroll position changes. Awake caches the ScrollRect on the same object, and
 * OnEnable and OnDisable add and remove the listener, so the clamp runs only while this component
 * is enabled.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace Velvero
{
    [DisallowMultipleComponent]
    [RequireComponent(typeof(UnityEngine.UI.ScrollRect))]
    public class ScrollbarHandleSize : UIBehaviour
    {
        private ScrollRect scrollRect;
        
        /// <summary>
        /// Scrollbar size is a 0 to 1 fraction of the track, so the defaults allow 10% to 100%.
        /// </summary>
        public float maxSize = 1;
        public float minSize = 0.1f;
        
        // Awake
        protected override void Awake()
        {
            base.Awake();
            this.scrollRect = GetComponent<UnityEngine.UI.ScrollRect>();
        }
        // OnEnable
        protected override void OnEnable()
        {
            this.scrollRect.onValueChanged.AddListener(this.onValueChanged);
        }
        // OnDisable
        protected override void OnDisable()
        {
            this.scrollRect.onValueChanged.RemoveListener(this.onValueChanged);
        }
        // onValueChanged
        public void onValueChanged(Vector2 value)
        {
            var scrollbarHorizontal = scrollRect.horizontalScrollbar;
            if (scrollbarHorizontal != null)
            {
                if (scrollbarHorizontal.size > maxSize) scrollbarHorizontal.size = maxSize;
                else if (scrollbarHorizontal.size < minSize) scrollbarHorizontal.size = minSize;
            }
            
            var scrollbarVertical = scrollRect.verticalScrollbar;
            if (scrollbarVertical != null)
            {
                if (scrollbarVertical.size > maxSize) scrollbarVertical.size = maxSize;
                else if (scrollbarVertical.size < minSize) scrollbarVertical.size = minSize;
            }
        }
    }
}
