// Stand-in only (no Unity counterpart): drives frames for the player and the tests.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public static partial class Host
	{
		const float FrameTime = 1f / 60f;
		// Idle means: no web request in flight, nothing posted or loading, no WaitForSeconds/Invoke/Destroy due
		// within HorizonSeconds (polling loops excepted), and this held for QuietSeconds of frames in a row,
		// so that one-frame hand-offs, fades and short tweens finish before the screen is read.
		const float HorizonSeconds = 3f, QuietSeconds = 1f, MaxWorkWaitSeconds = 10f;

		static readonly object gate = new object();
		static readonly Queue<Action> posted = new Queue<Action>();
		static int inFlight, workEvents, waitedOutAt = -1;

		static TextWriter output;

		// Where device stand-ins report (URLs opened, clipboard, ...); Console.Out unless set.
		public static TextWriter Output { get { return output ?? Console.Out; } set { output = value; } }

		public static void BeginWork() { lock (gate) { inFlight++; workEvents++; } }
		public static void EndWork() { lock (gate) { inFlight--; workEvents++; Monitor.PulseAll(gate); } }

		// Runs an action on the frame thread at the start of the next frame (for callbacks of background work).
		internal static void Post(Action action) { lock (gate) { posted.Enqueue(action); Monitor.PulseAll(gate); } }

		public static void Reset()
		{
			Engine.Reset();
			Scheduler.Reset();
			SceneManager.Reset();
			Resources.Reset();
			PlayerPrefs.Reset();
			Input.Reset();
			Screen.Reset();
			Application.Reset();
			Time.Reset();
			lock (gate) posted.Clear();
		}

		public static void Frame()
		{
			WaitForWork();
			Time.Advance(FrameTime);
			Input.BeginFrame();
			while (true)
			{
				Action a;
				lock (gate) { if (posted.Count == 0) break; a = posted.Dequeue(); }
				try { a(); } catch (Exception e) { Debug.LogException(e); }
			}
			SceneManager.ProcessPending();
			Engine.RunFrame();
			Input.EndFrame();
		}

		// Waits for work in flight (up to 10 s); once that cap was hit, frames only keep pace with real time
		// until the work ends, so simulated time does not outrun the network.
		static void WaitForWork()
		{
			lock (gate)
			{
				if (inFlight <= 0 || posted.Count > 0) return;
				int cap = workEvents == waitedOutAt ? (int)(FrameTime * 1000) : (int)(MaxWorkWaitSeconds * 1000);
				var clock = Stopwatch.StartNew();
				while (inFlight > 0 && posted.Count == 0)
				{
					int left = cap - (int)clock.ElapsedMilliseconds;
					if (left <= 0) { waitedOutAt = workEvents; return; }
					Monitor.Wait(gate, left);
				}
			}
		}

		static bool Idle()
		{
			lock (gate) if (inFlight > 0 || posted.Count > 0) return false;
			return !SceneManager.HasPending() && !Scheduler.TimedWorkDue(HorizonSeconds) && !Engine.DestroyDueWithin(HorizonSeconds);
		}

		public static bool RunUntilIdle(float maxSeconds = 120f)
		{
			float end = Time.realtimeSinceStartup + maxSeconds, quietSince = -1f;
			while (Time.realtimeSinceStartup < end)
			{
				Frame();
				if (!Idle()) quietSince = -1f;
				else if (quietSince < 0f) quietSince = Time.realtimeSinceStartup;
				else if (Time.realtimeSinceStartup - quietSince >= QuietSeconds - 1e-4f) return true;
			}
			return false;
		}

		public static void Wait(float seconds)
		{
			float end = Time.realtimeSinceStartup + seconds;
			while (Time.realtimeSinceStartup < end - 1e-4f) Frame();
		}
	}
}
