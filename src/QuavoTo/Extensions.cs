/*
 * Extension helpers for Unity transforms, UI toggles, strings and sequences. Child searches the
 * descendants depth-first and returns the first match; the generic form also requires the matching
 * object to carry the component type.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace QuavoTo
{
	public static class Extensions
	{
		/// <summary>
		/// 子孫から名前で探す（includeInactive が false なら非アクティブな枝は見ない）
		/// </summary>
		public static Transform Child(this Transform t, string name, bool includeInactive = false)
		{
			return Search(t, name, includeInactive, null);
		}

		public static T Child<T>(this Transform t, string name, bool includeInactive = false) where T : Component
		{
			var found = Search(t, name, includeInactive, typeof(T));
			return found == null ? null : found.GetComponent<T>();
		}

		static Transform Search(Transform t, string name, bool includeInactive, Type type)
		{
			foreach (Transform c in t)
			{
				// An inactive child is skipped together with its whole subtree.
				if (!includeInactive && !c.gameObject.activeSelf)
				{
					continue;
				}
				if (c.name == name && (type == null || c.GetComponent(type) != null))
				{
					return c;
				}
				// A child's subtree is searched before later siblings, so a deep match under an
				// earlier child wins over a shallow later one.
				var found = Search(c, name, includeInactive, type);
				if (found != null)
				{
					return found;
				}
			}
			return null;
		}

		public static T Find<T>(this Transform t, string name) where T : Component
		{
			// Transform.Find follows a path from direct children; it is not a recursive search.
			var c = t.Find(name);
			return c == null ? null : c.GetComponent<T>();
		}

		public static T AddChildGameObjectComponent<T>(this Transform t, string name) where T : Component
		{
			var go = new GameObject(name);
			// Passing false keeps the local position, rotation and scale.
			go.transform.SetParent(t, false);
			return go.AddComponent<T>();
		}

		/// <summary>
		/// 子をすぐに切り離してから破棄する（直後の childCount は 0）
		/// </summary>
		public static void DestroyChildren(this Transform t)
		{
			foreach (Transform c in t)
			{
				c.SetParent(null, false);
				UnityEngine.Object.Destroy(c.gameObject);
			}
		}

		public static T GetComponentCache<T>(this GameObject go, ref T cache) where T : Component
		{
			// A destroyed cached component also compares equal to null, so it is fetched again.
			if (cache == null)
			{
				cache = go.GetComponent<T>();
			}
			return cache;
		}

		public static void SetText(this Text text, string value)
		{
			text.text = value;
		}

		public static IEnumerable<Toggle> GetToggles(this ToggleGroup group)
		{
			// Scans the whole root hierarchy, inactive toggles included, and keeps those in this
			// group.
			return group.transform.root.GetComponentsInChildren<Toggle>(true).Where(t => t.group == group);
		}

		public static Graphic GetBackground(this Toggle toggle)
		{
			return toggle.targetGraphic;
		}

		public static Graphic GetCheckMark(this Toggle toggle)
		{
			return toggle.graphic;
		}

		public static string NumFormat(this int value)
		{
			// Grouped with commas regardless of culture: 1234567 gives "1,234,567".
			return value.ToString("#,0", CultureInfo.InvariantCulture);
		}

		public static string Left(this string s, int length)
		{
			// Null or short strings come back unchanged.
			return s == null || s.Length <= length ? s : s.Substring(0, length);
		}

		public static string FirstCharToUpper(this string s)
		{
			// Culture-independent: "abc" gives "Abc".
			return string.IsNullOrEmpty(s) ? s : char.ToUpperInvariant(s[0]) + s.Substring(1);
		}

		public static void ForEach<T>(this IEnumerable<T> items, Action<T> action)
		{
			foreach (var item in items)
			{
				action(item);
			}
		}

		public static void ForEachWithIndex<T>(this IEnumerable<T> items, Action<T, int> action)
		{
			int i = 0;
			foreach (var item in items)
			{
				// The index starts at 0 and rises by one per item.
				action(item, i++);
			}
		}
	}
}
