// Stands in for UnityEngine.GameObject: components, activation, messages.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public sealed partial class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool m_active = true;
		internal bool limbo;
		internal SceneData m_scene;
		internal bool dying;

		public GameObject() : this("New Game Object") { }

		public GameObject(string name)
		{
			this.name = name;
			limbo = Engine.templateDepth > 0;
			// Every object starts with a RectTransform as its transform, even outside UI; Unity
			// gives a plain GameObject a Transform and only a UI object a RectTransform.
			var t = new RectTransform();
			t.m_gameObject = this;
			components.Add(t);
			if (!limbo) Engine.Register(this);
		}

		public Transform transform { get { return (Transform)components[0]; } }
		public GameObject gameObject { get { return this; } }
		public int layer { get; set; }
		public bool activeSelf { get { return m_active; } }

		public bool activeInHierarchy
		{
			get
			{
				if (!m_active || limbo || m_destroyed || dying) return false;
				var p = transform.m_parent;
				return p == null || p.gameObject.activeInHierarchy;
			}
		}

		public Scene scene { get { return new Scene(transform.root.gameObject.m_scene); } }

		public void SetActive(bool value)
		{
			if (m_active == value) return;
			m_active = value;
			Engine.Sync(this);
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		public Component AddComponent(Type type)
		{
			if (typeof(Transform).IsAssignableFrom(type)) return transform;
			foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
				foreach (var rt in new[] { req.m_Type0, req.m_Type1 })
					if (rt != null && GetComponent(rt) == null) AddComponent(rt);
			var c = Engine.CreateComponent(this, type);
			if (activeInHierarchy && !Engine.deferring) Engine.Activate(c);
			return c;
		}

		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }

		public Component GetComponent(Type type)
		{
			foreach (var c in components)
				if (type.IsInstanceOfType(c) && !c.m_destroyed) return c;
			return null;
		}

		public T[] GetComponents<T>() { return components.Where(c => c is T && !c.m_destroyed).Cast<T>().ToArray(); }

		public T GetComponentInChildren<T>(bool includeInactive = false) { return GetComponentsInChildren<T>(includeInactive).FirstOrDefault(); }

		public T[] GetComponentsInChildren<T>(bool includeInactive = false)
		{
			var list = new List<T>();
			Collect(this, includeInactive, list);
			return list.ToArray();
		}

		static void Collect<T>(GameObject go, bool includeInactive, List<T> list)
		{
			if (!includeInactive && !go.activeInHierarchy) return;
			foreach (var c in go.components)
				if (c is T t && !c.m_destroyed) list.Add(t);
			foreach (var child in go.transform.m_children.ToArray())
				Collect(child.gameObject, includeInactive, list);
		}

		public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }

		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			bool received = false;
			foreach (var c in components.OfType<MonoBehaviour>().ToArray())
			{
				var m = Engine.FindMethod(c.GetType(), methodName);
				if (m == null) continue;
				received = true;
				var args = m.GetParameters().Length == 0 ? null : new[] { value };
				try { m.Invoke(c, args); }
				catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
			}
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}
	}
}
