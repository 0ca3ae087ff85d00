/*
 * Loads a canvas description from XML text fetched through ResourcesProvider.LoadText, following
 * include elements recursively, into canvas attributes, a list of layers and a tree of typed
 * nodes, and writes that model back out as XML or JSON. Each element becomes a Node subclass
 * chosen by its "as" attribute or its element name, and reflection then fills public fields from
 * attributes of the same name, converting the strings with the invariant culture. XmlWriteNode
 * reverses the mapping: id goes back to "name" and name to "uiname", and it leaves out defaults
 * such as visible=true, zero x or y and a layer that equals the inherited one. Nodes offer tree
 * walks, asset lists and variant collection to their callers.
 */
using System;
using System.Globalization;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using LitJson;

namespace QuavoTo
{
	public class CanvasData
	{
		public class GenericAttributes
		{
			/// <summary>
			/// CanvasData's Load, ToXml and SetAttribute read and write this dictionary directly.
			/// </summary>
			internal Dictionary<string,string> m_attributes = new Dictionary<string, string>();

			public bool Has(string a)
			{
				return m_attributes.ContainsKey(a);
			}

			public string Get(string a)
			{
				string u;
				// Only Get accepts a null key and returns null; Has, GetInt and GetFloat pass the
				// key straight to the Dictionary, which throws on null.
				if (a != null && m_attributes.TryGetValue(a, out u))
					return u;
				return null;
			}

			public int GetInt(string a, int def = 0)
			{
				int d;
				string u;
				// A missing or unparsable value gives def, so "12px" gives 0 with the default.
				if (m_attributes.TryGetValue(a, out u) && u != null && int.TryParse(u, out d))
					return d;
				return def;
			}

			public float GetFloat(string a, float def = 0f)
			{
				float d;
				string u;
				// The invariant culture makes "1.5" parse as 1.5 whatever the device locale.
				if (m_attributes.TryGetValue(a, out u) && u != null && float.TryParse(u, NumberStyles.Float, CultureInfo.InvariantCulture, out d))
					return d;
				return def;
			}
		}

		public class Layer
		{
			public string name;
			public string camera;
			public float influence = 1;
		}

		public class Modifications
		{
			/// <summary>
			/// Clear changes.
			/// </summary>
			public void Clear()
			{
				data.Clear();
			}

			/// <summary>
			/// Enumerate changes.
			/// </summary>
			public IEnumerable<KeyValuePair<string, object>> Changes()
			{
				foreach (var i in data)
					yield return i;
			}

			/// <summary>
			/// Signal for a bool.
			/// </summary>
			public void Changed(string name)
			{
				// The stored value is a bool, so the same name must not also go to ChangedFloat,
				// which casts the stored value to float.
				data[name] = true;
			}

			/// <summary>
			/// Accumulate delta floats.
			/// </summary>
			public void ChangedFloat(string name, float delta)
			{
				// Deltas below 1e-5 in size are dropped and create no entry; otherwise they add
				// up, so 0.5 then -0.2 for "x" stores 0.3, and later reaching about zero still
				// leaves the entry in place.
				if (Mathf.Abs(delta) < 0.00001f)
					return;
				object o;
				if (data.TryGetValue(name, out o))
					delta += (float)o;
				data[name] = delta;
			}

			private Dictionary<string, object> data = new Dictionary<string, object>();
		}

		public class Node
		{
			public string id;
			public string name;
			public string type;
			public string layer;
			public float x = 0;
			public float y = 0;
			public List<Node> children;

			/// <summary>
			/// Initial for all nodes.
			/// </summary>
			public bool visible = true;

			/// <summary>
			/// Scale for this node and its children.
			/// </summary>
			public float scale = 1;

			/// <summary>
			/// kind by class name
			/// </summary>
			public string kind
			{
				get
				{
					// The lowercased runtime class name gives "image", "dragonbonestags" or
					// "node", which match CreateNode's kind keys; as a property and not a field,
					// it is never seen by the reflection loops.
					return GetType().Name.ToString().ToLower();
				}
			}

			/// <summary>
			/// This node position
			/// </summary>
			/// <returns></returns>
			public Vector2 GetPos()
			{
				return new Vector2(x, y);
			}

			/// <summary>
			/// Set position
			/// </summary>
			/// <param name="p">new pos</param>
			public void SetPos(Vector2 p)
			{
				x = p.x;
				y = p.y;
			}

			/// <summary>
			/// Iterate all (virtual) assets this node requires
			/// </summary>
			/// <returns></returns>
			public virtual IEnumerable<string> GetAssetsList()
			{
				// A plain Node lists no assets of its own, only those of its descendants in
				// depth-first order.
				if (children != null)
					foreach (var c in children)
						foreach (var f in c.GetAssetsList())
							yield return f;
			}

			/// <summary>
			/// Travese nodes
			/// </summary>
			/// <param name="action"></param>
			public void ForEach(Action<Node> action)
			{
				// Pre-order: a node is visited before its children.
				action(this);
				if (children != null)
					foreach (var c in children)
						c.ForEach(action);
			}

			/// <summary>
			/// Travese nodes with its position and scale
			/// </summary>
			/// <param name="action"></param>
			public void ForEach(Action<Node, Vector2, float> action, Vector2 pos = default(Vector2), float scale = 1)
			{
				// The action gets the parent's origin and the scale built up before this node's
				// own scale. Example: root at (10,0) with scale 2 gets ((0,0),1); its child at
				// (5,5) gets ((10,0),2); a grandchild gets ((20,10),2).
				action(this, pos, scale);
				pos += GetPos() * scale;
				scale *= this.scale;
				if (children != null)
					foreach (var c in children)
						c.ForEach(action, pos, scale);
			}

			/// <summary>
			/// Find all Variants nodes
			/// </summary>
			public List<KeyValuePair<string, List<string>>> GetVars()
			{
				var result = new List<KeyValuePair<string, List<string>>>();
				ForEach(n => {
					// The exact type check keeps only Variants nodes, which also covers those
					// created from "parts".
					if (n.GetType() != typeof(Variants))
						return;
					if (string.IsNullOrEmpty(n.name))
						return;
					// Find returns a default pair with a null Value when the name is absent, so
					// Variants nodes that share a name merge into one list of unique child names,
					// in pre-order of first appearance.
					var vars = result.Find(e => e.Key == n.name).Value;
					if (vars == null)
					{
						vars = new List<string>();
						result.Add(new KeyValuePair<string, List<string>>(n.name, vars));
					}
					if (n.children != null)
						foreach (var c in n.children)
							if (!string.IsNullOrEmpty(c.name) && !vars.Contains(c.name))
								vars.Add(c.name);
				});
				return result;
			}

			/// <summary>
			/// Set attributes from string
			/// </summary>
			/// <param name="name">depends on class</param>
			/// <param name="value">as string</param>
			/// <returns></returns>
			public bool SetAttribute(string name, string value)
			{
				if (string.IsNullOrEmpty(name))
					return false;

				// children cannot be built from a string; kind is a property and not a field, so
				// it is rejected here as well.
				if (string.Compare(name, "children") == 0)
					return false;

				if (string.Compare(name, "kind") == 0)
					return false;

				// GetFields returns the public instance fields of the runtime type, inherited ones
				// included, and names are compared case-sensitively.
				foreach (var f in GetType().GetFields())
				{
					if (string.Compare(name, f.Name) == 0)
					{
						try
						{
							#pragma warning disable 0168
							// A bad value, such as "abc" for a float field, is logged and gives
							// false, and the field keeps its value.
							var val = Convert.ChangeType(value, f.FieldType, CultureInfo.InvariantCulture);
							f.SetValue(this, val);
						}
						catch (Exception e)
						{
							Debug.Log(e);
							return false;
						}
						return true;
					}
				}

				return false;
			}

			/// <summary>
			/// Copy only the shared information in this node.
			/// CAUTION: It does not copy name, id, x or y
			/// </summary>
			/// <param name="other"></param>
			public void CopyBaseFrom(Node other)
			{
				if (other == null)
					return;
				// Only fields declared on Node are copied (type, layer, visible, scale and
				// children), so subclass fields such as path stay as they are.
				foreach (var f in (typeof(Node)).GetFields())
				{
					if (f.Name == "id" || f.Name == "name" || f.Name == "x" || f.Name == "y")
						continue;
					object val = Convert.ChangeType(f.GetValue(other), f.FieldType);
					f.SetValue(this, val);
				}
			}
		}

		/// <summary>
		/// A basic image
		/// </summary>
		public class Image : Node
		{
			public string path;
			public float w;
			public float h;
			/// <summary>
			/// The pivot defaults to the centre of the image.
			/// </summary>
			public float px = 0.5f;
			public float py = 0.5f;
			public float r = 1;
			public float g = 1;
			public float b = 1;
			public float a = 1;

			public Color GetColor()
			{
				return new Color(r, g, b, a);
			}

			public Vector2 GetPivot()
			{
				return new Vector2(px, py);
			}

			public Vector2 GetSize()
			{
				return new Vector2(w, h);
			}

			public void SetSize(Vector2 s)
			{
				w = s.x;
				h = s.y;
			}

			public override IEnumerable<string> GetAssetsList()
			{
				// path is yielded even when it is null, before the assets of the children.
				yield return path;
				foreach (var k in base.GetAssetsList())
					yield return k;
			}
		}

		/// <summary>
		/// Width and Height come from the main file's root "w" and "h" attributes and are 0 when
		/// missing or not an integer.
		/// </summary>
		public int Width { get { return m_attributes.GetInt("w"); } }
		public int Height { get { return m_attributes.GetInt("h"); } }
		public bool HasAttribute(string a) { return m_attributes.Has(a); }
		public string Attribute(string a) { return m_attributes.Get(a); }
		public int AttributeInt(string a) { return m_attributes.GetInt(a); }
		/// <summary>
		/// Adds or overwrites the entry, and ToXml writes it out on the canvas element.
		/// </summary>
		public void SetAttribute(string a, string value) { m_attributes.m_attributes[a] = value; }

		public List<Layer> Layers = new List<Layer>();
		public List<string> Includes = new List<string>();
		private GenericAttributes m_attributes = new GenericAttributes();

		private List<Node> m_nodes = new List<Node>();
		public List<Node> Nodes { get { return m_nodes; } }

		/// <summary>
		/// Returns Node by its id or null if not found.
		/// </summary>
		/// <param name="id">Id to find</param>
		public Node GetNode(string id)
		{
			// Only top-level nodes are searched, not their children, and the first match wins.
			foreach (var node in m_nodes)
				if (node.id == id)
					return node;
			return null;
		}

		/// <summary>
		/// Iterate nodes by type
		/// </summary>
		/// <param name="type">node type to enumerate, if null take all</param>
		public IEnumerable<Node> GetNodes(string type)
		{
			// Compares node.type (the XML element name), not kind; a null type yields every
			// top-level node.
			foreach (var node in m_nodes)
				if (type == null || node.type == type)
					yield return node;
		}

		public bool Load(string fileName)
		{
			// reset data before loading.
			m_attributes.m_attributes.Clear();
			m_nodes.Clear();
			Layers.Clear();
			Includes.Clear();

			// data receives each root after the roots of its includes. Example: main includes A,
			// which includes C, and then B: data is [C, A, B, main], and after Reverse it is
			// [main, B, A, C].
			List<XmlElement> data = new List<XmlElement>();

			// The lambda is declared as null first so that it can call itself for nested includes.
			Func<string, bool> load = null;
			load = (name) =>
			{
				string xml = ResourcesProvider.LoadText(name);
				if (xml == null)
					return false;

				XmlDocument doc = new XmlDocument();
				// A null resolver keeps the parser from fetching external DTDs or entities.
				doc.XmlResolver = null;

				try
				{
					doc.LoadXml(xml);
				}
				catch (XmlException)
				{
					// Malformed XML in any file fails the whole Load.
					return false;
				}

				XmlElement root = doc.DocumentElement;
				if (root == null || root.Name != "canvas")
					return false;

				XmlNodeList includes = root.SelectNodes("include");

				foreach (XmlElement include in includes)
				{
					// The include path is relative to the directory of the including file, so
					// "canvas/main.xml" with path "parts.xml" loads "canvas/parts.xml".
					string fi = Path.GetDirectoryName(name) + '/' + include.GetAttribute("path");
					if (!load(fi))
						return false;
					// A file is listed only after its own includes have loaded; on a later failure
					// the entries added so far stay until the next Load clears them.
					Includes.Add(fi);
				}

				data.Add(root);

				return true;
			};

			if (!load(fileName) || data.Count < 1)
				return false;

			data.Reverse();

			foreach (XmlAttribute node in data[0].Attributes)
			{
				// Canvas attributes come only from the main file's root, because Reverse placed it
				// first; the attributes on included roots are ignored.
				m_attributes.m_attributes.Add(node.Name, node.Value);
			}

			foreach (XmlElement root in data)
				foreach (XmlNode node in root.ChildNodes)
				{
					// Text, whitespace and comment nodes have null Attributes and are skipped, and
					// include elements were already handled by the loader.
					if (node.Attributes == null || node.Name == "include")
						continue;

					if (node.Name == "layer")
					{
						string name = ReadXmlAttribute(node, "name");
						if (string.IsNullOrEmpty(name))
							continue;

						Layer l = new Layer();
						l.name = name;
						l.camera = ReadXmlAttribute(node, "camera");
						// TryParse sets influence to 0 when it fails, so it is set back to 1
						// afterwards.
						if (!float.TryParse(ReadXmlAttribute(node, "influence"), NumberStyles.Float, CultureInfo.InvariantCulture, out l.influence))
							l.influence = 1;
						Layers.Add(l);
						continue;
					}

					// Every other element, whatever its name, becomes a node.
					Nodes.Add(ParseNode(node));
				}

			return true;
		}

		private static string ReadXmlAttribute(XmlNode x, string name)
		{
			if (x.Attributes == null)
				return null;

			// The name lookup returns null for a missing attribute, which this method passes on as
			// a null value.
			var attr = x.Attributes[name]; // case sensitive

			return attr != null ? attr.Value : null;
		}

		/// <summary>
		/// The counter is static and Load never resets it, so generated ids ("_ID#0", "_ID#1", ...)
		/// keep rising across all instances and loads.
		/// </summary>
		private static int m_invalidIDCount = 0;

		private static Node ParseNode(XmlNode x)
		{
			// "as" chooses the class, while the element name is kept as type, so <hair as="image">
			// gives an Image whose type is "hair".
			string kind = ReadXmlAttribute(x, "as");
			if (string.IsNullOrEmpty(kind))
				kind = x.Name;

			// Non-element children such as text end here as null, and the caller drops them.
			if (x.Attributes == null)
				return null;

			Dictionary<string,string> attr = new Dictionary<string, string>();
			foreach (XmlAttribute f in x.Attributes)
			{
				attr.Add(f.Name, f.Value);
			}
			attr.Remove("as");
			// Set type to actual node name
			attr["type"] = x.Name;

			// Get/Fix ID
			string id = null;
			// The XML "name" becomes id, and the display name is "uiname" or otherwise the id:
			// <image name="face" uiname="Face"> gives id "face" and name "Face", while an element
			// with neither gets "_ID#n" for both.
			if (!attr.TryGetValue("name", out id))
				id = "_ID#" + m_invalidIDCount++;
			attr["id"] = id;

			// Get/Fix Name
			string nm = null;
			if (attr.TryGetValue("uiname", out nm))
				attr.Remove("uiname");
			else
				nm = id;
			attr["name"] = nm;

			Node node = CreateNode(kind, attr);

			// The list is created when any XML child exists, even one made only of text, so
			// children can be an empty list that is not null.
			if (x.ChildNodes.Count > 0)
				node.children = new List<Node>();

			foreach (XmlNode c in x.ChildNodes)
			{
				Node n = ParseNode(c);
				if (n != null)
					node.children.Add(n);
			}

			return node;
		}

		/// <summary>
		/// Parse node
		/// </summary>
		/// <typeparam name="T">type</typeparam>
		/// <param name="attr">attributes</param>
		/// <returns></returns>
		private static Node ParseNodeAttributes<T>(Dictionary<string, string> attr) where T : Node, new()
		{
			T node = new T();
			foreach (var f in node.GetType().GetFields())
			{
				string v;
				// Only public fields with a non-empty attribute of the same name are set, and
				// unknown attributes are ignored.
				if (!attr.TryGetValue(f.Name, out v) || string.IsNullOrEmpty(v))
					continue;

				// Unlike SetAttribute, a failed conversion here (for example x="abc") throws out
				// of Load.
				object val = Convert.ChangeType(v, f.FieldType, CultureInfo.InvariantCulture);
				f.SetValue(node, val);
			}
			return node;
		}

		public string ToJson()
		{
			// The JSON is built by joining strings in a fixed key order; Includes is not written.
			return "{ " +
					"\"attributes\": " + JsonHelper.ToJson(m_attributes.m_attributes) +
					", \"layers\": " + JsonHelper.ToJson(Layers) +
					", \"nodes\": " + JsonHelper.ToJson(m_nodes) +
					"}";
		}

		private static void XmlWriteNode(Node n, XmlWriter w, string layer)
		{
			w.WriteStartElement(n.type);
			// "as" is written only when the class differs from the element name and is not the
			// plain Node, so an Image with type "hair" becomes <hair as="image">.
			if (string.Compare(n.type, n.kind) != 0 && string.Compare(n.kind, "node") != 0)
			{
				w.WriteAttributeString("as", n.kind);
			}
			foreach (var f in n.GetType().GetFields())
			{
				if (f.Name == "type" || f.Name == "kind" || f.Name == "children" || f.Name == "editorID" || f.Name == "attributes")
					continue;

				var val = f.GetValue(n);
				if (val == null)
					continue;
				// visible=true and zero x or y are defaults, so they are left out.
				if (f.Name == "visible" && (bool)val == true)
					continue;
				if ((f.Name == "x" || f.Name == "y") && (float)val == 0)
					continue;

				string v = Convert.ToString(val, CultureInfo.InvariantCulture);
				if (string.IsNullOrEmpty(v))
					continue;
				// A layer equal to the nearest ancestor's layer is left out; top-level nodes pass
				// null, so their layer is always written.
				if (f.Name == "layer" && string.Compare(layer, v) == 0)
					continue;
				if (f.Name == "modifications") // ignore
					continue;

				// Field names are mapped back to the XML attribute names that ParseNode expects,
				// so the output loads again with the same id and name.
				if (f.Name == "name")
					w.WriteAttributeString("uiname", v);
				else if (f.Name == "id")
					w.WriteAttributeString("name", v);
				else
					w.WriteAttributeString(f.Name, v);
			}

			// Children compare their own layer against this node's layer when it has one, and
			// otherwise against the inherited layer.
			if (n.layer != null)
				layer = n.layer;

			if (n.children != null)
				foreach (Node c in n.children)
					XmlWriteNode(c, w, layer);

			w.WriteEndElement();
		}

		public string ToXml()
		{
			using (StringWriter sw = new StringWriter())
			{
				XmlWriterSettings xws = new XmlWriterSettings();
				xws.Indent = true;
				using (XmlWriter xw = XmlWriter.Create(sw, xws))
				{
					xw.WriteStartDocument();
					xw.WriteStartElement("canvas");
					foreach (var i in m_attributes.m_attributes)
					{
						xw.WriteAttributeString(i.Key, i.Value);
					}

					foreach (var i in Layers)
					{
						xw.WriteStartElement("layer");
						// Writes every non-null public field of the layer: name, camera and
						// influence.
						foreach (var f in i.GetType().GetFields())
						{
							if (f.GetValue(i) != null)
								xw.WriteAttributeString(f.Name, Convert.ToString(f.GetValue(i), CultureInfo.InvariantCulture));
						}
						xw.WriteEndElement();
					}

					foreach (var i in m_nodes)
						XmlWriteNode(i, xw, null);

					xw.WriteEndDocument();
					// Closing the writer flushes its buffered output before the StringWriter is
					// read.
					xw.Close();
				}
				return sw.ToString();
			}
		}

		public static Node CreateNode(string kind, Dictionary<string, string> attributes = null)
		{
			// An empty kind falls back to "node" and gives a plain Node.
			if (string.IsNullOrEmpty(kind))
				kind = "node";

			if (attributes == null)
				attributes = new Dictionary<string, string>();

			string type;
			// The caller's dictionary is changed here; ParseNode always fills in "type", so kind
			// never replaces the element name.
			if (!attributes.TryGetValue("type", out type) || string.IsNullOrEmpty(type))
				attributes.Add("type", kind);

			switch (kind)
			{
				case "image":
					return ParseNodeAttributes<Image>(attributes);
				case "text":
					return ParseNodeAttributes<Text>(attributes);
				case "dragonbones":
					return ParseNodeAttributes<DragonBones>(attributes);
				case "dragonbonestags":
					return ParseNodeAttributes<DragonBonesTags>(attributes);
				case "animation":
					return ParseNodeAttributes<Animation>(attributes);
				case "breath":
					return ParseNodeAttributes<Breath>(attributes);
				case "scroll":
					return ParseNodeAttributes<Scroll>(attributes);
				case "sequence":
					return ParseNodeAttributes<Sequence>(attributes);
				case "anchor":
					return ParseNodeAttributes<Anchor>(attributes);
				case "cameraalpha":
					return ParseNodeAttributes<CameraAlpha>(attributes);
				case "variants":
					return ParseNodeAttributes<Variants>(attributes);
				case "parts":
					// "parts" is another name for a Variants node, so its kind property still
					// reports "variants".
					attributes["kind"] = "variants";
					return ParseNodeAttributes<Variants>(attributes);
				default:
					return ParseNodeAttributes<Node>(attributes);
			}
		}

		/// <summary>
		/// Animation Node
		/// </summary>
		public class Animation : Node
		{
			public string path;

			public override IEnumerable<string> GetAssetsList()
			{
				yield return path;
				foreach (var k in base.GetAssetsList())
					yield return k;
			}
		}

		public class Scroll : Node
		{
			public float speedx;
			public float speedy;
			public float perspx;
			public float perspy;
			public float scalex = 1;
			public float scaley = 1;
		}

		public class Variants : Node
		{
			/// <summary>
			/// The @ allows the keyword as a field name, so an XML attribute default="..." fills
			/// it.
			/// </summary>
			public string @default;
		}

		public class Sequence : Node
		{
			public bool loop;
			public string times;
		}

		public class Breath : Node
		{
			public string heightmap;
			public float weightRX;
			public float weightRY;
			public float weightGX;
			public float weightGY;
			public float weightBX;
			public float weightBY;
			public float weightAX;
			public float weightAY;
			public float speedR = 1;
			public float speedG = 1;
			public float speedB = 1;
			public float speedA = 1;

			public override IEnumerable<string> GetAssetsList()
			{
				yield return heightmap;
				foreach (var k in base.GetAssetsList())
					yield return k;
			}
		}

		public class DragonBones : Node
		{
			public string path;
			public string armature;
			public string animation;
			public string slotTags;
			public override IEnumerable<string> GetAssetsList()
			{
				yield  return path;

				// The atlas path comes from the skeleton path, "chara/body_ske.json" giving
				// "chara/body_tex.json"; because the suffix must start after index 0, a path of
				// just "_ske.json" yields no atlas.
				int suffixPos = path != null ? path.LastIndexOf("_ske.json") : -1;
				if (suffixPos > 0)
				{
					string atlasPath = path.Substring(0, suffixPos) + "_tex.json";
					yield return atlasPath;

					// Listing assets reads the atlas file through ResourcesProvider, and its
					// imagePath is resolved against the atlas file's directory.
					var atlasText = ResourcesProvider.LoadText(atlasPath);
					if (atlasText != null)
					{
						JsonData textureAtlasData = JsonHelper.FromJson(atlasText);
						if (textureAtlasData != null)
						{
							// Without an imagePath key, only the skeleton and atlas paths are
							// yielded.
							var atlasImagePath = textureAtlasData.ContainsKey("imagePath") ? textureAtlasData["imagePath"] : null;
							if (atlasImagePath != null)
									yield return Path.Combine(Path.GetDirectoryName(atlasPath), atlasImagePath.ToString());
						}
					}
				}
			}
		}

		public class DragonBonesTags : Node
		{
			public string target;
			public string tags;
		}

		public class CameraAlpha : Node
		{
			public float scaleFrom;
			public float scaleAlphaFrom;
			public float scaleTo;
			public float scaleAlphaTo;
		}

		public class Text : Node
		{
			public string text;
			/// <summary>
			/// Text size defaults to 24 when the XML gives none.
			/// </summary>
			public int size = 24;
			public float r = 1;
			public float g = 1;
			public float b = 1;
			public float a = 1;

			public Color GetColor()
			{
				return new Color(r, g, b, a);
			}
		}

		public class Anchor : Node
		{
		}

		public class Include : Node
		{
		}
	}
}
