// Stands in for Unity's native object lifecycle: live objects, messages by name, activation, destruction, frames.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	internal static class Engine
	{
		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		internal static int templateDepth, deferDepth;
		internal static bool deferring { get { return deferDepth > 0; } }

		static readonly List<KeyValuePair<Object, float>> destroyQueue = new List<KeyValuePair<Object, float>>();
		static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

		internal static void Register(GameObject go)
		{
			go.m_scene = SceneManager.SceneForNewObject();
			objects.Add(go);
		}

		internal static Component CreateComponent(GameObject go, Type type)
		{
			var c = (Component)Activator.CreateInstance(type, true);
			c.m_gameObject = go;
			go.components.Add(c);
			if (!go.limbo && c is MonoBehaviour mb) behaviours.Add(mb);
			return c;
		}

		// Awake once the object is active, then OnEnable/OnDisable to match "active and enabled".
		internal static void Activate(Component c)
		{
			if (!(c is Behaviour b) || b.m_destroyed || b.m_gameObject.limbo) return;
			var go = b.m_gameObject;
			if (go.activeInHierarchy && !b.awoken)
			{
				b.awoken = true;
				Send(b, "Awake");
			}
			bool want = go.activeInHierarchy && b.m_enabled && !b.m_destroyed;
			if (want && !b.onEnabled) { b.onEnabled = true; Send(b, "OnEnable"); }
			else if (!want && b.onEnabled) { b.onEnabled = false; Send(b, "OnDisable"); }
			if (!go.activeInHierarchy && b is MonoBehaviour mb) Scheduler.StopAll(mb);
		}

		internal static void Sync(GameObject go)
		{
			if (go.limbo || deferring) return;
			foreach (var c in go.components.ToArray()) Activate(c);
			foreach (var child in go.transform.m_children.ToArray()) Sync(child.gameObject);
		}

		internal static MethodInfo FindMethod(Type type, string name, int paramCount = -1)
		{
			for (var t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
				foreach (var m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					int n = m.GetParameters().Length;
					if (m.Name == name && !m.IsGenericMethodDefinition && (paramCount < 0 ? n <= 1 : n == paramCount)) return m;
				}
			return null;
		}

		internal static void Send(Behaviour b, string message)
		{
			var key = (b.GetType(), message);
			if (!methods.TryGetValue(key, out var m)) methods[key] = m = FindMethod(b.GetType(), message, 0);
			if (m == null) return;
			try
			{
				var r = m.Invoke(b, null);
				// Any message method returning an IEnumerator is started as a coroutine, Awake,
				// OnEnable and Update included; Unity does this only for Start and some event
				// messages.
				if (r is IEnumerator e && b is MonoBehaviour mb) mb.StartCoroutine(e);
			}
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
		}

		internal static void QueueDestroy(Object obj, float t)
		{
			destroyQueue.Add(new KeyValuePair<Object, float>(obj, Time.time + t));
		}

		internal static bool IsQueued(Object obj)
		{
			foreach (var kv in destroyQueue) if (ReferenceEquals(kv.Key, obj)) return true;
			return false;
		}

		internal static bool DestroyDueWithin(float horizon)
		{
			return destroyQueue.Any(kv => kv.Value <= Time.time + horizon);
		}

		internal static void ProcessDestroys()
		{
			var due = destroyQueue.Where(kv => kv.Value <= Time.time + 1e-5f).ToList();
			destroyQueue.RemoveAll(kv => kv.Value <= Time.time + 1e-5f);
			foreach (var kv in due) DestroyNow(kv.Key);
			objects.RemoveAll(o => o.m_destroyed);
			behaviours.RemoveAll(b => b.m_destroyed);
		}

		internal static void DestroyNow(Object obj)
		{
			if (obj.m_destroyed) return;
			if (obj is GameObject go)
			{
				if (go.dying) return;
				go.dying = true;
				Sync(go);
				CallOnDestroy(go);
				var p = go.transform.m_parent;
				if (p != null) p.m_children.Remove(go.transform);
				MarkDestroyed(go);
			}
			else if (obj is Transform) Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
			else if (obj is Component c)
			{
				if (c is Behaviour b)
				{
					if (b.onEnabled) { b.onEnabled = false; Send(b, "OnDisable"); }
					if (b.awoken) Send(b, "OnDestroy");
				}
				if (c is MonoBehaviour mb) Scheduler.Forget(mb);
				c.m_gameObject.components.Remove(c);
				c.m_destroyed = true;
			}
			else obj.m_destroyed = true;
		}

		static void CallOnDestroy(GameObject go)
		{
			foreach (var c in go.components.ToArray())
				if (c is Behaviour b && b.awoken && !b.m_destroyed) Send(b, "OnDestroy");
			foreach (var child in go.transform.m_children.ToArray()) CallOnDestroy(child.gameObject);
		}

		static void MarkDestroyed(GameObject go)
		{
			go.m_destroyed = true;
			foreach (var c in go.components)
			{
				c.m_destroyed = true;
				if (c is MonoBehaviour mb) Scheduler.Forget(mb);
			}
			foreach (var child in go.transform.m_children) MarkDestroyed(child.gameObject);
		}

		static void Each(string message, Func<MonoBehaviour, bool> when)
		{
			foreach (var b in behaviours.ToArray())
				if (!b.m_destroyed && b.onEnabled && when(b)) Send(b, message);
		}

		internal static void RunFrame()
		{
			for (int pass = 0; pass < 100; pass++)
			{
				var pending = behaviours.Where(b => !b.started && !b.m_destroyed && b.onEnabled).ToList();
				if (pending.Count == 0) break;
				foreach (var b in pending)
				{
					if (b.started || b.m_destroyed || !b.onEnabled) continue;
					b.started = true;
					if (!IsQueued(b) && !IsQueued(b.m_gameObject)) Send(b, "Start");
				}
			}
			// RunFrame sends no FixedUpdate, unlike Unity, which sends it on each fixed time step.
			Each("Update", b => b.started);
			Scheduler.RunCoroutines();
			Scheduler.RunInvokes();
			Each("LateUpdate", b => b.started);
			ProcessDestroys();
		}

		internal static void Reset()
		{
			destroyQueue.Clear();
			foreach (var go in objects.ToArray())
				if (!go.m_destroyed && go.transform.m_parent == null) DestroyNow(go);
			objects.Clear();
			behaviours.Clear();
			templateDepth = deferDepth = 0;
		}
	}
}
