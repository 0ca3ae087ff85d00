// Stands in for Unity's prefab files: reads a view (.prefab, a plain text format) into an inactive template.
//
// Format. One line per object, indentation (spaces; a tab counts 4) gives the hierarchy, one root:
//   Name: Comp Comp ...      an object and its components (type by simple name, or full name if ambiguous);
//                            every object has a RectTransform already
//   !Name: ...               the object starts inactive
//   Name: @Path/Of/View ...  the object is a copy of another view (nested view), renamed; more components,
//                            children and member lines may follow
//   .member = value          sets a field ([SerializeField] or public) or a public property of the object above:
//   .Comp.member = value     of that component (or a base type name); without Comp, of the first component
//                            having it (or of the GameObject itself)
//       value: JSON (string, number, bool, [list], {fields}) or bare text; enums by name; Vector2/3, Color,
//       Rect as [x, y, ...]; Color also "#RRGGBB[AA]"; an object or component of the view by its path from
//       the root ("." = the root, "Panel/Title"); an asset as res:Path/In/Resources; null
//   .Comp.event += path/Comp.Method(value)
//                            a persistent listener on a UnityEvent: Method of the component Comp (or GameObject)
//                            of the object at path (no path = the root), with an optional constant argument;
//                            without one, a one-parameter method receives the event's argument
//   # comment
// Example:
//   ModalNews: Canvas ModalNews
//     .m_title = Title
//     Title: Text
//       .text = "News"
//     !Body: Image
//       .sprite = res:Custom/res/splash
//     BtnClose: Button Image
//       .onClick += ModalNews.Close
//       .onClick += Body/GameObject.SetActive(true)
//     Header: @Prefabs/Headers/ShopHeader
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine.Events;

namespace UnityEngine
{
	internal static class ViewLoader
	{
		internal static GameObject Load(string file)
		{
			Engine.templateDepth++;
			try { return Build(file, File.ReadAllLines(file)); }
			finally { Engine.templateDepth--; }
		}

		static GameObject Build(string file, string[] lines)
		{
			GameObject root = null;
			var stack = new List<KeyValuePair<int, GameObject>>();
			var members = new List<(GameObject go, string text, int line)>();
			for (int i = 0; i < lines.Length; i++)
			{
				var text = lines[i].Trim();
				if (text.Length == 0 || text[0] == '#') continue;
				Action<string> error = msg => Debug.LogError(file + ":" + (i + 1) + ": " + msg);
				if (text[0] == '.')
				{
					if (stack.Count == 0) error("member line before any object");
					else members.Add((stack[stack.Count - 1].Value, text.Substring(1), i + 1));
					continue;
				}
				int indent = lines[i].TakeWhile(char.IsWhiteSpace).Sum(c => c == '\t' ? 4 : 1);
				while (stack.Count > 0 && stack[stack.Count - 1].Key >= indent) stack.RemoveAt(stack.Count - 1);
				if (stack.Count == 0 && root != null) { error("a view has one root"); continue; }
				bool inactive = text[0] == '!';
				if (inactive) text = text.Substring(1).TrimStart();
				int colon = text.IndexOf(':');
				var name = colon < 0 ? text : text.Substring(0, colon).Trim();
				var tokens = colon < 0 ? new string[0] : text.Substring(colon + 1).Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
				GameObject go = null;
				foreach (var tok in tokens.Where(t => t[0] == '@'))
				{
					var template = Resources.Load(tok.Substring(1), typeof(GameObject)) as GameObject;
					if (template == null) error("no view " + tok.Substring(1));
					else go = Cloner.CloneTree(template, new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance));
				}
				if (go == null) go = new GameObject(name);
				go.name = name;
				foreach (var tok in tokens.Where(t => t[0] != '@'))
				{
					var type = FindType(tok);
					if (type == null || !typeof(Component).IsAssignableFrom(type)) error("no component type " + tok);
					else go.AddComponent(type);
				}
				if (inactive) go.m_active = false;
				if (stack.Count > 0)
				{
					var parent = stack[stack.Count - 1].Value.transform;
					go.transform.m_parent = parent;
					parent.m_children.Add(go.transform);
				}
				else root = go;
				stack.Add(new KeyValuePair<int, GameObject>(indent, go));
			}
			foreach (var m in members)
			{
				try { SetMember(root, m.go, m.text); }
				catch (Exception e) { Debug.LogError(file + ":" + m.line + ": " + (e.InnerException ?? e).Message); }
			}
			return root;
		}

		static void SetMember(GameObject root, GameObject go, string text)
		{
			int eq = text.IndexOf('=');
			if (eq < 0) throw new FormatException("expected '=' or '+='");
			bool add = eq > 0 && text[eq - 1] == '+';
			var lhs = text.Substring(0, add ? eq - 1 : eq).Trim();
			var rhs = text.Substring(eq + 1).Trim();
			var owners = new List<object>(go.components) { go };
			int dot = lhs.IndexOf('.');
			if (dot > 0)
			{
				var typeName = lhs.Substring(0, dot);
				var owner = go.components.FirstOrDefault(c => Named(c.GetType(), typeName));
				if (owner != null) { owners = new List<object> { owner }; lhs = lhs.Substring(dot + 1); }
			}
			foreach (var o in owners)
			{
				var f = Cloner.SerializedFields(o.GetType()).FirstOrDefault(x => x.Name == lhs);
				var p = f == null ? o.GetType().GetProperty(lhs, BindingFlags.Instance | BindingFlags.Public) : null;
				if (f == null && p == null) continue;
				Func<string, Type, object> resolve = (path, t) => Resolve(root, path, t);
				if (add)
				{
					var ev = (f != null ? f.GetValue(o) : p.GetValue(o)) as UnityEventBase;
					if (ev == null) throw new FormatException(lhs + " is not a UnityEvent");
					ev.AddPersistentListener(Listener(root, rhs, resolve));
				}
				else if (f != null) f.SetValue(o, ValueReader.Read(rhs, f.FieldType, resolve));
				else p.SetValue(o, ValueReader.Read(rhs, p.PropertyType, resolve));
				return;
			}
			throw new FormatException("no member " + lhs + " on " + go.name);
		}

		static bool Named(Type t, string name)
		{
			for (; t != null; t = t.BaseType) if (t.Name == name || t.FullName == name) return true;
			return false;
		}

		static PersistentCall Listener(GameObject root, string text, Func<string, Type, object> resolve)
		{
			string arg = null;
			int open = text.IndexOf('(');
			if (open >= 0)
			{
				arg = text.Substring(open + 1, text.LastIndexOf(')') - open - 1);
				text = text.Substring(0, open).Trim();
			}
			int slash = text.LastIndexOf('/');
			var go = Find(root, slash < 0 ? "." : text.Substring(0, slash));
			var cm = text.Substring(slash + 1);
			int dot = cm.LastIndexOf('.');
			if (go == null || dot < 0) throw new FormatException("bad listener target " + text);
			var typeName = cm.Substring(0, dot);
			Object target = typeName == "GameObject" ? go : (Object)go.components.FirstOrDefault(c => Named(c.GetType(), typeName));
			if (target == null) throw new FormatException("no component " + typeName + " for listener " + text);
			var name = cm.Substring(dot + 1);
			var method = arg != null ? Engine.FindMethod(target.GetType(), name, 1) : Engine.FindMethod(target.GetType(), name, 0) ?? Engine.FindMethod(target.GetType(), name, 1);
			if (method == null) throw new FormatException("no method " + name + " on " + typeName);
			var call = new PersistentCall { target = target, method = method, constant = arg != null };
			if (arg != null) call.argument = ValueReader.Read(arg, method.GetParameters()[0].ParameterType, resolve);
			return call;
		}

		static GameObject Find(GameObject root, string path)
		{
			if (path == "." || path == "") return root;
			return root.transform.Find(path.StartsWith("./") ? path.Substring(2) : path)?.gameObject;
		}

		static object Resolve(GameObject root, string path, Type type)
		{
			if (path.StartsWith("res:")) return Resources.Load(path.Substring(4), type);
			var go = Find(root, path);
			if (go == null) throw new FormatException("no object " + path + " in the view");
			if (type.IsInstanceOfType(go)) return go;
			var c = go.GetComponent(type);
			if (c == null) throw new FormatException(path + " has no " + type.Name);
			return c;
		}

		static readonly Dictionary<string, Type> types = new Dictionary<string, Type>();
		static bool referencesLoaded;

		internal static Type FindType(string name)
		{
			if (types.TryGetValue(name, out var found)) return found;
			for (int attempt = 0; attempt < 2; attempt++)
			{
				var all = AppDomain.CurrentDomain.GetAssemblies().SelectMany(Types).ToList();
				var exact = all.FirstOrDefault(t => t.FullName == name);
				var matches = exact != null ? new List<Type> { exact } : all.Where(t => t.Name == name).Distinct().ToList();
				if (matches.Count > 1) matches = matches.Where(t => typeof(Object).IsAssignableFrom(t)).ToList();
				if (matches.Count > 1)
				{
					Debug.LogError("Type name " + name + " is ambiguous: " + string.Join(", ", matches.Select(t => t.FullName)));
					return null;
				}
				if (matches.Count == 1) return types[name] = matches[0];
				if (referencesLoaded) break;
				referencesLoaded = true;
				foreach (var asm in AppDomain.CurrentDomain.GetAssemblies().ToList())
					foreach (var r in asm.GetReferencedAssemblies())
						try { Assembly.Load(r); } catch (Exception) { }
			}
			return null;
		}

		static IEnumerable<Type> Types(Assembly asm)
		{
			try { return asm.GetTypes(); }
			catch (ReflectionTypeLoadException e) { return e.Types.Where(t => t != null); }
		}
	}
}
