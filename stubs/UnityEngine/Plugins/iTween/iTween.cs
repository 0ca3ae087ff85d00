// Stands in for the iTween tweening plug-in: tweens run (linear) over simulated time, each by an iTween component on its target.
// "onupdate"/"oncomplete" given as a method name go by message to "...target" (or the tweened object); given as a delegate are invoked.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

public class iTween : MonoBehaviour
{
	static readonly List<iTween> live = new List<iTween>();
	static readonly System.Random shake = new System.Random(1);

	string kind, tweenName;
	float delay, time, elapsed;
	Hashtable args;
	Func<Action<float>> begin;
	Action<float> step;
	bool over;

	public static Hashtable Hash(params object[] args)
	{
		var h = new Hashtable();
		for (int i = 0; i + 1 < args.Length; i += 2) h[args[i]] = args[i + 1];
		return h;
	}

	public static void ValueTo(GameObject target, Hashtable args)
	{
		float from = Convert.ToSingle(args["from"]), to = Convert.ToSingle(args["to"]);
		Launch(target, "value", args, self => t => self.Call("onupdate", t >= 1f ? to : from + (to - from) * t));
	}

	// The project's own overload: (target, from, to, onUpdate, time, onComplete, name, delay).
	public static void ValueTo(GameObject target, float from, float to, Action<float> onUpdate, float time, Action onComplete, string name, float delay)
	{
		ValueTo(target, Hash("from", from, "to", to, "onupdate", onUpdate, "time", time, "oncomplete", onComplete, "name", name, "delay", delay));
	}

	public static void ScaleTo(GameObject target, Hashtable args)
	{
		var to = (Vector3)args["scale"];
		Launch(target, "scale", args, self =>
		{
			var tr = self.transform;
			var from = tr.localScale;
			return t => tr.localScale = Lerp(from, to, t);
		});
	}

	public static void ScaleFrom(GameObject target, Hashtable args)
	{
		var tr = target.transform;
		var to = tr.localScale;
		var from = (Vector3)args["scale"];
		tr.localScale = from;
		Launch(target, "scale", args, self => t => tr.localScale = Lerp(from, to, t));
	}

	// Wobbles the scale by amount, dying out; the wobble is added to (and at the end taken from) whatever scale the object has.
	public static void PunchScale(GameObject target, Vector3 amount, float time)
	{
		Launch(target, "punchscale", Hash("time", time), self =>
		{
			var tr = self.transform;
			var applied = Vector3.zero;
			return t =>
			{
				var off = t >= 1f ? Vector3.zero : amount * ((float)Math.Sin(t * Math.PI * 4) * (1f - t));
				tr.localScale = tr.localScale - applied + off;
				applied = off;
			};
		});
	}

	// Shakes the local position within amount, dying out; the shake is added to (and at the end taken from) the position.
	public static void ShakePosition(GameObject target, Vector3 amount, float time)
	{
		Launch(target, "shakeposition", Hash("time", time), self =>
		{
			var tr = self.transform;
			var applied = Vector3.zero;
			return t =>
			{
				float k = 1f - t;
				var off = new Vector3(amount.x * Jitter(k), amount.y * Jitter(k), amount.z * Jitter(k));
				tr.localPosition = tr.localPosition - applied + off;
				applied = off;
			};
		});
	}

	public static void StopByName(string name)
	{
		foreach (var tw in live.ToArray())
			if (tw && tw.tweenName == name) tw.Stop();
	}

	static Vector3 Lerp(Vector3 from, Vector3 to, float t) { return t >= 1f ? to : from + (to - from) * t; }

	static float Jitter(float k) { return k <= 0f ? 0f : (float)(shake.NextDouble() * 2 - 1) * k; }

	// A new scale tween takes over from a running one; a punch or shake already running on the target goes on alone.
	static void Launch(GameObject target, string kind, Hashtable args, Func<iTween, Action<float>> begin)
	{
		live.RemoveAll(tw => !tw);
		foreach (var tw in live.ToArray())
		{
			if (tw.gameObject != target || tw.kind != kind || tw.over) continue;
			if (kind == "punchscale" || kind == "shakeposition") return;
			if (kind == "scale") tw.Stop();
		}
		var self = target.AddComponent<iTween>();
		self.kind = kind;
		self.args = args;
		self.tweenName = args["name"] as string;
		self.time = args.ContainsKey("time") ? Convert.ToSingle(args["time"]) : 1f;
		self.delay = args.ContainsKey("delay") ? Convert.ToSingle(args["delay"]) : 0f;
		self.begin = () => begin(self);
		live.Add(self);
		// A pending Invoke keeps the frame driver from calling the game idle before the tween ends.
		self.Invoke(nameof(Due), self.delay + self.time);
	}

	void Due() { }

	void Update()
	{
		if (over) return;
		if (begin == null) { Destroy(this); return; } // a copy made by Instantiate carries no tween
		elapsed += Time.deltaTime;
		if (elapsed < delay) return;
		if (step == null) step = begin();
		float t = time <= 0f ? 1f : Mathf.Clamp01((elapsed - delay) / time);
		step(t);
		if (t < 1f) return;
		Stop();
		Call("oncomplete", null);
	}

	void Stop()
	{
		over = true;
		live.Remove(this);
		Destroy(this);
	}

	void Call(string key, object value)
	{
		var cb = args[key];
		try
		{
			if (cb is Delegate d) d.DynamicInvoke(Args(d.Method.GetParameters(), value));
			else if (cb is string method && method.Length > 0)
			{
				var receiver = args[key + "target"] as GameObject ?? gameObject;
				foreach (var c in receiver.GetComponents<MonoBehaviour>())
				{
					var m = c ? Engine.FindMethod(c.GetType(), method) : null;
					if (m != null) m.Invoke(c, Args(m.GetParameters(), value));
				}
			}
		}
		catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
	}

	static object[] Args(ParameterInfo[] ps, object value)
	{
		if (ps.Length == 0) return null;
		var type = ps[0].ParameterType;
		return new[] { value is IConvertible && type.IsPrimitive ? Convert.ChangeType(value, type) : value };
	}
}
