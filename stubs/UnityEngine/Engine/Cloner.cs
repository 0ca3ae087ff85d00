// Stands in for Unity's Instantiate: deep copy of a hierarchy, serialized fields copied, references inside remapped.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine.Events;

namespace UnityEngine
{
	internal static class Cloner
	{
		internal static Object Instantiate(Object original, Transform parent, bool worldPositionStays, bool place = false, Vector3 position = default(Vector3), Quaternion rotation = default(Quaternion))
		{
			if (!original) throw new ArgumentException("The Object you want to instantiate is null.");
			var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			var srcGo = original as GameObject ?? (original as Component)?.gameObject;
			if (srcGo == null)
			{
				var copy = (Object)Activator.CreateInstance(original.GetType(), true);
				CopyFields(original, copy, map);
				copy.name = original.name + "(Clone)";
				return copy;
			}
			var root = CloneTree(srcGo, map);
			root.name = srcGo.name + "(Clone)";
			var t = root.transform;
			// The worldPositionStays argument is never read, and each node, the root too, keeps
			// the source's local position, rotation and scale; Unity places a clone at the
			// original's world position unless a parent is given with worldPositionStays false.
			if (parent != null)
			{
				t.m_parent = parent;
				parent.m_children.Add(t);
			}
			if (place)
			{
				t.position = position;
				// The rotation argument becomes the local rotation, while Unity treats it as a
				// world rotation, so the two differ under a rotated parent.
				t.localRotation = rotation;
			}
			Engine.Sync(root);
			return map[original];
		}

		// Copies the tree without waking anything; used by Instantiate and by views reusing another view.
		internal static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map)
		{
			var pairs = new List<KeyValuePair<Component, Component>>();
			var root = CloneNode(src, map, pairs);
			foreach (var p in pairs)
			{
				CopyFields(p.Key, p.Value, map);
				if (p.Key is Behaviour b) ((Behaviour)p.Value).m_enabled = b.m_enabled;
			}
			return root;
		}

		static GameObject CloneNode(GameObject src, Dictionary<Object, Object> map, List<KeyValuePair<Component, Component>> pairs)
		{
			var go = new GameObject(src.name) { m_active = src.m_active, layer = src.layer };
			map[src] = go;
			map[src.transform] = go.transform;
			go.transform.CopyFrom(src.transform);
			foreach (var c in src.components)
			{
				if (c is Transform || c.m_destroyed) continue;
				var copy = Engine.CreateComponent(go, c.GetType());
				map[c] = copy;
				pairs.Add(new KeyValuePair<Component, Component>(c, copy));
			}
			foreach (var child in src.transform.m_children)
			{
				var ct = CloneNode(child.gameObject, map, pairs).transform;
				ct.m_parent = go.transform;
				go.transform.m_children.Add(ct);
			}
			return go;
		}

		static readonly Dictionary<Type, List<FieldInfo>> fieldCache = new Dictionary<Type, List<FieldInfo>>();

		// The fields Unity would serialize: public or [SerializeField], not static/readonly/[NonSerialized], of a serializable type.
		internal static List<FieldInfo> SerializedFields(Type type)
		{
			if (fieldCache.TryGetValue(type, out var list)) return list;
			list = new List<FieldInfo>();
			for (var t = type; t != null && t != typeof(object) && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Object); t = t.BaseType)
				foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (!f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false) && (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && Serializable(f.FieldType))
						list.Add(f);
			return fieldCache[type] = list;
		}

		static bool Serializable(Type t)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || typeof(UnityEventBase).IsAssignableFrom(t)) return true;
			if (t.IsArray) return t.GetArrayRank() == 1 && Serializable(t.GetElementType());
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Serializable(t.GetGenericArguments()[0]);
			if (typeof(Delegate).IsAssignableFrom(t) || t.IsInterface || t.IsAbstract || (t.Namespace ?? "").StartsWith("System")) return false;
			return t.IsDefined(typeof(SerializableAttribute), false);
		}

		internal static void CopyFields(object src, object dst, Dictionary<Object, Object> map)
		{
			foreach (var f in SerializedFields(src.GetType()))
				f.SetValue(dst, CopyValue(f.GetValue(src), map));
		}

		static object CopyValue(object v, Dictionary<Object, Object> map)
		{
			if (v == null) return null;
			if (v is Object o) return map.TryGetValue(o, out var m) ? m : o;
			if (v is UnityEventBase e) return e.CloneRemapped(map);
			var t = v.GetType();
			if (t.IsValueType || v is string) return v;
			if (v is Array a)
			{
				var na = Array.CreateInstance(t.GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) na.SetValue(CopyValue(a.GetValue(i), map), i);
				return na;
			}
			if (v is IList list)
			{
				var nl = (IList)Activator.CreateInstance(t);
				foreach (var item in list) nl.Add(CopyValue(item, map));
				return nl;
			}
			object copy;
			try { copy = Activator.CreateInstance(t, true); }
			catch (MissingMethodException) { copy = RuntimeHelpers.GetUninitializedObject(t); }
			CopyFields(v, copy, map);
			return copy;
		}
	}
}
