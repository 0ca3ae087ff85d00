/*
 * Virtualized list: it keeps only as many copies of itemPrototype as the viewport can show (plus one),
 * places them at index * item size inside the content, and when the scroll position moves past an item
 * it hands the copies the new indices through IDynamicScrollViewItem.onUpdateItem. The ScrollRect's
 * position moves the content. The subclasses map the scroll position and the sizes onto one axis. windowResizeEvent is raised when the screen size
 * changes.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace Velvero
{
	public abstract class DynamicScrollView : UIBehaviour
	{
		public enum Direction
		{
			Vertical,
			Horizontal,
		}

		public RectTransform itemPrototype;
		public int totalItemCount;
		/// <summary>
		/// Characters on one line of text items. When the view leaves it at 0, Awake works it out from
		/// the prototype's width and font size (a character taken as half the font size wide).
		/// </summary>
		public int charsByLine;
		public OnWindowResize windowResizeEvent;

		protected Direction _direction;
		protected float _itemSize;
		protected RectTransform _contentRect;
		protected RectTransform _viewportRect;

		protected abstract float contentAnchoredPosition { get; set; }
		protected abstract float contentSize { get; }
		protected abstract float viewportSize { get; }

		readonly List<RectTransform> _items = new List<RectTransform>();
		int _firstIndex = -1;
		Vector2 _screenSize;

		protected override void Awake()
		{
			base.Awake();
			var scrollRect = GetComponent<ScrollRect>();
			_contentRect = scrollRect != null && scrollRect.content != null ? scrollRect.content : (RectTransform)transform;
			_viewportRect = _contentRect != transform && _contentRect.parent is RectTransform ? (RectTransform)_contentRect.parent : (RectTransform)transform;
			if (scrollRect != null)
			{
				scrollRect.onValueChanged.AddListener(OnScroll);
			}
			_screenSize = new Vector2(Screen.width, Screen.height);
			var text = itemPrototype != null ? itemPrototype.GetComponentInChildren<Text>(true) : null;
			if (charsByLine <= 0 && text != null && text.fontSize > 0)
			{
				charsByLine = Mathf.Max(1, Mathf.FloorToInt(itemPrototype.rect.width / (text.fontSize * 0.5f)));
			}
		}

		public void Load()
		{
			itemPrototype.gameObject.SetActive(false);
			var size = _contentRect.sizeDelta;
			_contentRect.sizeDelta = _direction == Direction.Vertical ? new Vector2(size.x, totalItemCount * _itemSize) : new Vector2(totalItemCount * _itemSize, size.y);
			int visible = _itemSize > 0f ? Mathf.Min(totalItemCount, (int)System.Math.Ceiling(viewportSize / _itemSize) + 1) : totalItemCount;
			while (_items.Count < visible)
			{
				var item = Instantiate(itemPrototype.gameObject, _contentRect, false);
				_items.Add((RectTransform)item.transform);
			}
			contentAnchoredPosition = 0f;
			_firstIndex = -1;
			Refresh();
		}

		/// <summary>
		/// Scroll position (0..1, vertical 1 = top) -> content position
		/// </summary>
		void OnScroll(Vector2 normalized)
		{
			float range = Mathf.Max(0f, contentSize - viewportSize);
			contentAnchoredPosition = -(_direction == Direction.Vertical ? 1f - normalized.y : normalized.x) * range;
		}

		void Refresh()
		{
			float offset = Mathf.Clamp(-contentAnchoredPosition, 0f, Mathf.Max(0f, contentSize - viewportSize));
			int first = _itemSize > 0f ? Mathf.Min(Mathf.FloorToInt(offset / _itemSize), Mathf.Max(0, totalItemCount - _items.Count)) : 0;
			if (first == _firstIndex)
			{
				return;
			}
			_firstIndex = first;
			for (int k = 0; k < _items.Count; k++)
			{
				int index = first + k;
				var item = _items[k];
				item.gameObject.SetActive(index < totalItemCount);
				if (index >= totalItemCount)
				{
					continue;
				}
				float pos = index * _itemSize;
				var p = item.anchoredPosition;
				item.anchoredPosition = _direction == Direction.Vertical ? new Vector2(p.x, -pos) : new Vector2(pos, p.y);
				foreach (var handler in item.GetComponents<IDynamicScrollViewItem>())
				{
					handler.onUpdateItem(index, this);
				}
			}
		}

		void Update()
		{
			if (_items.Count > 0)
			{
				Refresh();
			}
			var screenSize = new Vector2(Screen.width, Screen.height);
			if (screenSize != _screenSize)
			{
				_screenSize = screenSize;
				if (windowResizeEvent != null)
				{
					windowResizeEvent();
				}
			}
		}
	}
}
