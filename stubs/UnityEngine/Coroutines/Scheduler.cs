// Stands in for Unity's coroutine and Invoke scheduler, run once a frame over simulated time.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	internal static class Scheduler
	{
		sealed class Invocation { public MonoBehaviour owner; public MethodInfo method; public float due; }

		static readonly List<Coroutine> running = new List<Coroutine>();
		static readonly List<Invocation> invokes = new List<Invocation>();

		internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
		{
			var co = new Coroutine { owner = owner, routine = routine };
			co.stack.Push(routine);
			running.Add(co);
			Step(co);
			return co;
		}

		// Runs the coroutine up to its next wait; a yielded IEnumerator runs nested, to its end first.
		static void Step(Coroutine co)
		{
			var prev = co.wait;
			while (!co.done)
			{
				var top = co.stack.Peek();
				bool more;
				try { more = top.MoveNext(); }
				catch (Exception e) { Debug.LogException(e); co.done = true; return; }
				if (co.done) return;
				if (!more)
				{
					co.stack.Pop();
					if (co.stack.Count == 0) { co.done = true; return; }
					continue;
				}
				var y = top.Current;
				if (y is IEnumerator nested && !(y is CustomYieldInstruction)) { co.stack.Push(nested); continue; }
				co.wait = y;
				co.waitFrame = Time.frameCount;
				float s = Seconds(y);
				co.poll = s >= 0f && s == Seconds(prev);
				if (y is WaitForSeconds) co.due = Time.time + s;
				else if (y is WaitForSecondsRealtime r)
				{
					if (r.until < 0f) r.until = Time.realtimeSinceStartup + s;
					co.due = r.until;
				}
				return;
			}
		}

		static float Seconds(object y)
		{
			if (y is WaitForSeconds w) return w.m_Seconds;
			if (y is WaitForSecondsRealtime r) return r.m_Seconds;
			return -1f;
		}

		static bool Ready(Coroutine co)
		{
			if (co.waitFrame >= Time.frameCount) return false;
			switch (co.wait)
			{
				case WaitForSeconds _: return Time.time >= co.due - 1e-5f;
				case CustomYieldInstruction c: return !c.keepWaiting;
				case AsyncOperation a: return a.isDone;
				case Coroutine c: return c.done;
				// Any other yielded value, null included, resumes on a later frame; Unity resumes
				// WaitForEndOfFrame within the same frame.
				default: return true;
			}
		}

		internal static void RunCoroutines()
		{
			foreach (var co in running.ToArray())
			{
				if (co.done) continue;
				if (!co.owner || !co.owner.gameObject.activeInHierarchy) { co.done = true; continue; }
				bool ready;
				try { ready = Ready(co); }
				catch (Exception e) { Debug.LogException(e); co.done = true; continue; }
				if (ready) Step(co);
			}
			running.RemoveAll(c => c.done);
		}

		internal static void Stop(MonoBehaviour owner, Coroutine co, IEnumerator routine)
		{
			foreach (var c in running)
				if (c.owner == owner && ((co != null && c == co) || (routine != null && c.routine == routine))) c.done = true;
		}

		internal static void StopAll(MonoBehaviour owner)
		{
			foreach (var c in running) if (ReferenceEquals(c.owner, owner)) c.done = true;
		}

		internal static void Forget(MonoBehaviour owner)
		{
			StopAll(owner);
			invokes.RemoveAll(i => ReferenceEquals(i.owner, owner));
		}

		internal static void AddInvoke(MonoBehaviour owner, string name, float time)
		{
			var m = Engine.FindMethod(owner.GetType(), name, 0);
			if (m == null) { Debug.LogError("Trying to Invoke method: " + owner.GetType().Name + "." + name + " couldn't be called."); return; }
			invokes.Add(new Invocation { owner = owner, method = m, due = Time.time + time });
		}

		internal static void CancelInvoke(MonoBehaviour owner, string name)
		{
			invokes.RemoveAll(i => ReferenceEquals(i.owner, owner) && (name == null || i.method.Name == name));
		}

		internal static void RunInvokes()
		{
			foreach (var inv in invokes.Where(i => i.due <= Time.time + 1e-5f).ToList())
			{
				invokes.Remove(inv);
				if (!inv.owner) continue;
				try { inv.method.Invoke(inv.owner, null); }
				catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
			}
		}

		// Timed work due soon: a WaitForSeconds(Realtime) or Invoke due within the horizon. A coroutine that
		// waits again for the same time it just waited is polling (a refill or login check loop) and does not count.
		internal static bool TimedWorkDue(float horizon)
		{
			foreach (var co in running)
			{
				if (co.done || co.poll) continue;
				if (co.wait is WaitForSeconds && co.due <= Time.time + horizon) return true;
				if (co.wait is WaitForSecondsRealtime && co.due <= Time.realtimeSinceStartup + horizon) return true;
			}
			return invokes.Any(i => i.due <= Time.time + horizon);
		}

		internal static void Reset()
		{
			running.Clear();
			invokes.Clear();
		}
	}
}
