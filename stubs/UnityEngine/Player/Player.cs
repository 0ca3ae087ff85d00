// Stand-in only (no Unity counterpart): the phone's screen and touch. Reads commands, one a line, runs frames until
// the game is idle and prints what the screen shows; tests call the same commands as methods.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using TMPro;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace UnityEngine
{
	public static class Player
	{
		const string Usage = "commands: tap [name], type <name> <text>, pick <name> <index>, slide <name> <value>, key <KeyCode>, wait <seconds>, screen, quit";

		// Device stand-ins report on Host.Output, which points at output meanwhile. Errors in a command print "! ...".
		public static void Run(TextReader input, TextWriter output)
		{
			var previous = Host.Output;
			Host.Output = output;
			try
			{
				Host.RunUntilIdle();
				output.WriteLine(Screen());
				string line;
				while (!Application.quitRequested && (line = input.ReadLine()) != null)
				{
					line = line.Trim();
					if (line.Length == 0 || line[0] == '#') continue;
					output.WriteLine("> " + line);
					if (line == "quit") break;
					try { Do(line); }
					catch (Exception e) when (e is ArgumentException || e is FormatException || e is OverflowException)
					{
						output.WriteLine("! " + e.Message);
						continue;
					}
					output.WriteLine(Screen());
				}
			}
			finally { Host.Output = previous; }
		}

		static void Do(string line)
		{
			int space = line.IndexOf(' ');
			var command = space < 0 ? line : line.Substring(0, space);
			var rest = space < 0 ? "" : line.Substring(space + 1).Trim();
			var last = rest.LastIndexOf(' ');
			var name = last < 0 ? rest : rest.Substring(0, last).Trim();
			var number = rest.Substring(last + 1);
			switch (command)
			{
				case "tap": Tap(rest); break;
				case "type":
					var quoted = rest.StartsWith("\"") ? rest.IndexOf('"', 1) : -1;
					var end = quoted > 0 ? quoted + 1 : rest.IndexOf(' ') < 0 ? rest.Length : rest.IndexOf(' ');
					Type(rest.Substring(0, end).Trim('"'), rest.Substring(end).Trim());
					break;
				case "pick": Pick(name, int.Parse(number, CultureInfo.InvariantCulture)); break;
				case "slide": Slide(name, float.Parse(number, CultureInfo.InvariantCulture)); break;
				case "key":
					if (!Enum.TryParse(rest, true, out KeyCode key)) throw new ArgumentException("no key " + rest);
					Key(key);
					break;
				case "wait":
					Host.Wait(float.Parse(rest, CultureInfo.InvariantCulture));
					Host.RunUntilIdle();
					break;
				case "screen": Host.RunUntilIdle(); break;
				default: throw new ArgumentException(Usage);
			}
		}

		// A touch lasts one frame: Input reports the pointer down at the object's centre. A bare tap touches the
		// screen's centre and hits the top-most (last in hierarchy order) active raycast-target Graphic whose rect
		// covers the whole screen (e.g. a stretched "tap to go on" button), if any. The click then goes, as in
		// Unity, from the object hit up through its parents to the first one taking pointer events.
		public static void Tap(string target = null)
		{
			if (string.IsNullOrEmpty(target))
			{
				Input.SimulateMouseDown(new Vector2(UnityEngine.Screen.width / 2f, UnityEngine.Screen.height / 2f));
				var hit = All().Where(go => go.activeInHierarchy).SelectMany(go => go.GetComponents<Graphic>())
					.LastOrDefault(g => g.isActiveAndEnabled && g.raycastTarget && Raycastable(g.transform) && FullScreen(ScreenRect(g.transform)));
				if (hit != null) Click(hit.gameObject, false);
			}
			else
			{
				var go = Require(target);
				Click(go, true);
				var r = ScreenRect(go.transform);
				Input.SimulateMouseDown(new Vector2(r.x + r.width / 2f, r.y + r.height / 2f));
			}
			Host.RunUntilIdle();
		}

		// On the first object (from go up) with a Selectable or an EventTrigger: EventTrigger entries get PointerDown,
		// PointerUp, PointerClick; an interactable Button raises onClick and an interactable Toggle flips.
		static void Click(GameObject go, bool strict)
		{
			for (var t = go.transform; t != null; t = t.parent)
			{
				var handlers = t.GetComponents<Behaviour>().Where(b => b.isActiveAndEnabled && (b is Selectable || b is EventTrigger)).ToList();
				if (handlers.Count == 0) continue;
				var live = handlers.Where(h => !(h is Selectable s) || s.IsInteractable()).ToList();
				if (live.Count == 0 || !Raycastable(t))
				{
					if (strict) throw new ArgumentException(PathOf(t) + (live.Count == 0 ? " is not interactable" : " lets touches through (CanvasGroup)"));
					return;
				}
				var data = new BaseEventData();
				foreach (var id in new[] { EventTriggerType.PointerDown, EventTriggerType.PointerUp, EventTriggerType.PointerClick })
					foreach (var h in live)
						Guard(() =>
						{
							if (h is EventTrigger trigger) trigger.Execute(id, data);
							else if (id != EventTriggerType.PointerClick) return;
							else if (h is Button button) button.onClick.Invoke();
							else if (h is Toggle toggle) toggle.isOn = !toggle.isOn;
						});
				return;
			}
			if (strict) throw new ArgumentException("nothing to tap at " + PathOf(go.transform));
		}

		public static void Type(string name, string text)
		{
			var field = Control<InputField>(name);
			Guard(() => field.text = text);
			Host.RunUntilIdle();
		}

		public static void Pick(string name, int index)
		{
			var dropdown = Control<Dropdown>(name);
			Guard(() => dropdown.value = index);
			Host.RunUntilIdle();
		}

		public static void Slide(string name, float value)
		{
			if (Require(name).GetComponentInChildren<Slider>() != null)
			{
				var slider = Control<Slider>(name);
				Guard(() => slider.value = value);
			}
			else
			{
				var scrollbar = Control<Scrollbar>(name);
				Guard(() => scrollbar.value = value);
			}
			Host.RunUntilIdle();
		}

		public static void Key(KeyCode key)
		{
			Input.SimulateKeyDown(key);
			Host.RunUntilIdle();
		}

		// Errors in the game's handlers are logged and the game goes on, as Unity's event system does.
		static void Guard(Action action)
		{
			try { action(); }
			catch (Exception e) { Debug.LogException(e); }
		}

		static T Control<T>(string name) where T : Selectable
		{
			var go = Require(name);
			var control = go.GetComponentInChildren<T>();
			if (control == null) throw new ArgumentException("no " + typeof(T).Name + " at " + PathOf(go.transform));
			if (!control.IsInteractable() || !Raycastable(control.transform)) throw new ArgumentException(PathOf(control.transform) + " is not interactable");
			return control;
		}

		static GameObject Require(string name)
		{
			var go = Find(name);
			if (go == null) throw new ArgumentException("no object " + name);
			if (!go.activeInHierarchy) throw new ArgumentException(PathOf(go.transform) + " is not active");
			return go;
		}

		// By exact path from a scene root ("Canvas/Menu/BtnStart"), else by path suffix (so a bare name too);
		// among several, the last active one in hierarchy order (the top-most), else the last inactive one;
		// "name#N" takes the Nth of them (from 1, in hierarchy order) instead of the last.
		public static GameObject Find(string name)
		{
			int nth = 0, hash = name.LastIndexOf('#');
			if (hash > 0 && int.TryParse(name.Substring(hash + 1), out nth)) name = name.Substring(0, hash);
			var all = All().ToList();
			var paths = all.Select(go => PathOf(go.transform)).ToList();
			var tiers = new Func<int, bool>[] { i => paths[i] == name, i => paths[i].EndsWith("/" + name, StringComparison.Ordinal) };
			foreach (var activeOnly in new[] { true, false })
				foreach (var tier in tiers)
				{
					var hit = Enumerable.Range(0, all.Count).Where(i => tier(i) && (!activeOnly || all[i].activeInHierarchy)).ToList();
					if (hit.Count > 0) return nth <= 0 ? all[hit.Last()] : nth <= hit.Count ? all[hit[nth - 1]] : null;
				}
			return null;
		}

		// One line per active, visible object that shows something: its path, then its texts and controls.
		public static string Screen()
		{
			var sb = new StringBuilder();
			var shown = new HashSet<Graphic>();
			foreach (var go in All())
			{
				if (!go.activeInHierarchy || !Visible(go.transform)) continue;
				var parts = new List<string>();
				foreach (var c in go.GetComponents<Behaviour>())
				{
					if (!c.isActiveAndEnabled || (c is Graphic g && shown.Contains(g))) continue;
					var off = c is Selectable s && !s.IsInteractable() ? " (off)" : "";
					switch (c)
					{
						case Text t when !string.IsNullOrEmpty(t.text): parts.Add(Quote(t.text)); break;
						case TMP_Text t when !string.IsNullOrEmpty(t.text): parts.Add(Quote(t.text)); break;
						case Button _: parts.Add("[button" + off + "]"); break;
						case Toggle t: parts.Add((t.isOn ? "[x" : "[ ") + off + "]"); break;
						case InputField f:
							parts.Add("[input " + Quote(f.text) + off + "]");
							shown.Add(f.textComponent);
							break;
						case Dropdown d:
							var option = d.value >= 0 && d.value < d.options.Count ? d.options[d.value].text ?? "" : "";
							parts.Add("[dropdown " + d.value + " " + Quote(option) + off + " of " + string.Join(" ", d.options.Select(o => Quote(o.text ?? ""))) + "]");
							shown.Add(d.captionText);
							break;
						case Slider sl: parts.Add("[slider " + sl.value.ToString("0.###", CultureInfo.InvariantCulture) + off + "]"); break;
						case Image i when i.overrideSprite != null: parts.Add("[image " + i.overrideSprite.name + "]"); break;
						case RawImage r when r.texture != null: parts.Add("[image " + r.texture.name + "]"); break;
					}
				}
				if (parts.Count > 0) sb.Append(PathOf(go.transform)).Append(": ").AppendLine(string.Join(" ", parts));
			}
			return sb.ToString();
		}

		static string Quote(string s) { return "\"" + s.Replace("\\", "\\\\").Replace("\"", "\\\"").Replace("\r", "").Replace("\n", "\\n") + "\""; }

		// Every object of the loaded scenes, scene by scene, each root before its children.
		static IEnumerable<GameObject> All()
		{
			for (int i = 0; i < SceneManager.sceneCount; i++)
				foreach (var root in SceneManager.GetSceneAt(i).GetRootGameObjects())
					foreach (var go in Tree(root.transform)) yield return go;
		}

		static IEnumerable<GameObject> Tree(Transform t)
		{
			yield return t.gameObject;
			foreach (Transform child in t)
				foreach (var go in Tree(child)) yield return go;
		}

		static string PathOf(Transform t) { return t.parent == null ? t.name : PathOf(t.parent) + "/" + t.name; }

		static IEnumerable<CanvasGroup> Groups(Transform t)
		{
			for (; t != null; t = t.parent)
				foreach (var g in t.GetComponents<CanvasGroup>())
					if (g.enabled) yield return g;
		}

		static bool Raycastable(Transform t) { return Groups(t).All(g => g.blocksRaycasts); }
		static bool Visible(Transform t) { return Groups(t).All(g => g.alpha > 0.001f); }

		// Screen pixels, origin bottom left like Input.mousePosition: each rect placed by its anchors, pivot and
		// anchoredPosition in its parent's; a root (a canvas) is the screen. Scale and rotation are not applied.
		static Rect ScreenRect(Transform t)
		{
			var area = t.parent == null ? new Rect(0f, 0f, UnityEngine.Screen.width, UnityEngine.Screen.height) : ScreenRect(t.parent);
			var rt = t as RectTransform;
			if (rt == null || t.parent == null) return area;
			var size = rt.rect.size;
			float px = area.x + area.width * Mathf.Lerp(rt.anchorMin.x, rt.anchorMax.x, rt.pivot.x) + rt.anchoredPosition.x;
			float py = area.y + area.height * Mathf.Lerp(rt.anchorMin.y, rt.anchorMax.y, rt.pivot.y) + rt.anchoredPosition.y;
			return new Rect(px - rt.pivot.x * size.x, py - rt.pivot.y * size.y, size.x, size.y);
		}

		static bool FullScreen(Rect r)
		{
			return r.x <= 0.5f && r.y <= 0.5f && r.x + r.width >= UnityEngine.Screen.width - 0.5f && r.y + r.height >= UnityEngine.Screen.height - 0.5f;
		}
	}
}
