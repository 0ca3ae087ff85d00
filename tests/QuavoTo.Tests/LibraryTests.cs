/*
 * Exercises library code in this process, with no game screen involved. Most facts start from
 * Host.Reset; the camera fact instead boots the preview scene so CameraManager.Instance exists.
 * Each fact builds its own input: canvas XML files, GameObjects, meshes. It then advances time
 * through Host.Frame, Host.Wait or Host.RunUntilIdle, or moves scrollbars through Player. Global
 * state shared with other facts includes CultureInfo.CurrentCulture, ResourcesProvider.provider
 * and Screen.orientation. The culture is switched only around the Load and ToXml calls, then set
 * back.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using QuavoTo;
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;
using Velvero;
using static QuavoTo.CameraManager;
using Xunit;

// J22 library calls no screen makes, each on input made for it, in-process on a reset stand-in.
public class LibraryTests
{
	// A canvas with an include, layers, every node form the editor writes; read, queried, edited, written back
	// (on a system whose locale writes decimals with a comma).
	[Fact]
	public void CanvasDataReadsIncludesAndRoundTripsThroughXml()
	{
		Host.Reset();
		// The current culture is kept so it can be restored. de-DE writes 0.5 as "0,5", so any
		// parse or format tied to the current culture would break the 10.5 and 0.5 values below.
		CultureInfo culture = CultureInfo.CurrentCulture, comma = new CultureInfo("de-DE");
		var dir = Path.Combine(Path.GetTempPath(), "QuavoTo.Tests.Canvas");
		// The fixed temp folder is deleted and recreated so files from an earlier run cannot add
		// includes or assets.
		if (Directory.Exists(dir)) Directory.Delete(dir, true);
		Directory.CreateDirectory(dir);
		// A provider is installed only when none is set yet. It is needed because the dragonbones
		// node below uses an absolute path.
		ResourcesProvider.provider = ResourcesProvider.provider ?? new GameResProvider(); // the game's provider reads rooted paths as they are
		// Included file: its layer and its image are listed after main.xml's own layers and nodes,
		// as the orders checked below show.
		File.WriteAllText(Path.Combine(dir, "base.xml"), "<canvas w=\"1\"><layer name=\"bg\" camera=\"background\"/><image name=\"cafe\" layer=\"bg\" path=\"bg.png\"/></canvas>");
		File.WriteAllText(Path.Combine(dir, "cat_tex.json"), "{\"imagePath\": \"cat_tex.png\"}");
		var main = Path.Combine(dir, "main.xml");
		File.WriteAllText(main, "<canvas w=\"720\" h=\"1280\" title=\"Cafe\"><include path=\"base.xml\"/>"
			+ "<layer name=\"chara\" camera=\"character\" influence=\"0.5\"/><layer name=\"ui\"/>"
			+ "<parts name=\"Mina\" uiname=\"Mina Lee\" layer=\"chara\" default=\"normal\" x=\"10.5\" y=\"-20\" scale=\"0.9\">"
			+ "<image name=\"normal\" path=\"mina_n.png\" w=\"600\" h=\"1400\" py=\"0\"/><image name=\"smile\" path=\"mina_s.png\"/></parts>"
			+ "<dragonbones name=\"cat\" layer=\"chara\" path=\"" + Path.Combine(dir, "cat_ske.json") + "\" armature=\"Cat\"/>"
			+ "<text name=\"sign\" layer=\"ui\" text=\"OPEN\" size=\"30\" visible=\"false\"/><anchor layer=\"ui\"/></canvas>");

		var data = new CanvasData();
		// A missing file makes Load return false instead of throwing.
		Assert.False(data.Load(Path.Combine(dir, "none.xml")));
		CultureInfo.CurrentCulture = comma;
		Assert.True(data.Load(main));
		CultureInfo.CurrentCulture = culture;
		// An attribute that is absent ("h2") makes HasAttribute return false.
		Assert.Equal((720, 1280, "Cafe", false), (data.Width, data.Height, data.Attribute("title"), data.HasAttribute("h2")));
		Assert.Equal(new[] { Path.Combine(dir, "base.xml") }, data.Includes);
		// A layer without a camera reads as an empty camera with influence 1. The 0.5 here was
		// parsed while de-DE was current.
		Assert.Equal(new[] { "chara:character:0.5", "ui::1", "bg:background:1" }, data.Layers.Select(l => l.name + ":" + l.camera + ":" + l.influence));
		var ids = data.Nodes.Select(n => n.id + ":" + n.type + ":" + n.kind).ToList();
		// The anchor has no name, so it gets a generated "_ID#" id. That id is mapped to "anchor"
		// because its number is not fixed. A parts element is of kind variants.
		Assert.Equal(new[] { "Mina:parts:variants", "cat:dragonbones:dragonbones", "sign:text:text", "anchor", "cafe:image:image" },
			ids.Select(s => s.StartsWith("_ID#") ? "anchor" : s));

		var mina = (CanvasData.Variants)data.GetNode("Mina");
		Assert.Equal(("Mina Lee", "normal", 10.5f, -20f, 0.9f, "chara"), (mina.name, mina.@default, mina.x, mina.y, mina.scale, mina.layer));
		var normal = (CanvasData.Image)mina.children[0];
		// Omitted px defaults to 0.5; the explicit py="0" is kept.
		Assert.Equal((600f, 1400f, 0.5f, 0f), (normal.w, normal.h, normal.px, normal.py));
		Assert.Null(data.GetNode("Mina Lee"));
		// GetNodes lists top-level nodes only: the two images inside Mina are not counted. A null
		// type gives all five top-level nodes.
		Assert.Equal(new[] { "cafe" }, data.GetNodes("image").Select(n => n.id));
		Assert.Equal(5, data.GetNodes(null).Count());
		Assert.False(((CanvasData.Text)data.GetNode("sign")).visible);
		Assert.Equal(30, ((CanvasData.Text)data.GetNode("sign")).size);
		Assert.Equal(new[] { "mina_n.png", "mina_s.png" }, mina.GetAssetsList());
		Assert.Equal(new[] { Path.Combine(dir, "cat_ske.json"), Path.Combine(dir, "cat_tex.json"), Path.Combine(dir, "cat_tex.png") }, data.GetNode("cat").GetAssetsList());
		// GetVars gives one entry per variants node, keyed by its uiname and listing its
		// children's names.
		var vars = Assert.Single(mina.GetVars());
		Assert.Equal("Mina Lee: normal smile", vars.Key + ": " + string.Join(" ", vars.Value));

		// SetAttribute returns true for settable fields whose value parses. It returns false for
		// children, kind, unknown names and "wide" for a number, and leaves w at 600 in that last
		// case.
		Assert.True(normal.SetAttribute("x", "-3"));
		Assert.True(normal.SetAttribute("path", "mina_n2.png"));
		Assert.False(normal.SetAttribute("children", ""));
		Assert.False(normal.SetAttribute("kind", "text"));
		Assert.False(normal.SetAttribute("nope", "1"));
		Assert.False(normal.SetAttribute("w", "wide"));
		Assert.Equal((-3f, "mina_n2.png", 600f), (normal.x, normal.path, normal.w));
		var copy = new CanvasData.Image { id = "copy", name = "Copy", x = 1, y = 2 };
		// CopyBaseFrom takes layer, scale and type from Mina, but the copy keeps its own id, name,
		// x and y.
		copy.CopyBaseFrom(mina);
		Assert.Equal(("copy", "Copy", 1f, 2f, "chara", 0.9f, "parts"), (copy.id, copy.name, copy.x, copy.y, copy.layer, copy.scale, copy.type));

		// The JSON form keeps attributes under "attributes" and node order under "nodes", so
		// nodes[0] is Mina.
		var json = JsonHelper.FromJson(data.ToJson());
		Assert.Equal(("Cafe", "Mina", "normal"), (json["attributes"]["title"].ToString(), json["nodes"][0]["id"].ToString(), json["nodes"][0]["default"].ToString()));

		// Written back (includes merged in, a layer without camera) and read again: the same canvas.
		var saved = Path.Combine(dir, "saved.xml");
		// Written while de-DE is current: the reload must still read 720, 0.5 and 10.5.
		CultureInfo.CurrentCulture = comma;
		File.WriteAllText(saved, data.ToXml());
		var back = new CanvasData();
		Assert.True(back.Load(saved));
		CultureInfo.CurrentCulture = culture;
		// The reloaded canvas has no includes, because base.xml's layer and image were written
		// inline.
		Assert.Empty(back.Includes);
		Assert.Equal((720, "Cafe"), (back.Width, back.Attribute("title")));
		Assert.Equal(data.Layers.Select(l => l.name + ":" + l.camera + ":" + l.influence), back.Layers.Select(l => l.name + ":" + l.camera + ":" + l.influence));
		Assert.Equal(ids, back.Nodes.Select(n => n.id + ":" + n.type + ":" + n.kind));
		Assert.Equal(data.ToJson(), back.ToJson());
	}

	// The boot scene's camera rig: four cameras, each with gray and sepia effects and a rule fader, all off at start.
	[Fact]
	public void CameraManagerSwitchesEffectsFadesAndShakes()
	{
		EditorPreviewTests.Boot();
		var cm = CameraManager.Instance;
		var types = new[] { CAMERA_TYPE.BACKGROUND, CAMERA_TYPE.CHARACTER, CAMERA_TYPE.FOREGROUND, CAMERA_TYPE.OVERALL };
		Assert.Equal(new[] { "BackgroundCamera", "CharacterCamera", "ForegroundCamera", "OverallCamera" }, types.Select(t => cm.GetCamera(t).name));
		// Builds one token per camera, one character per ImageEffectBase: the type name's first
		// letter when enabled, '-' when not. Gray on background only gives "G- -- -- --".
		Func<string> effects = () => string.Join(" ", types.Select(t => cm.GetCamera(t).GetComponents<ImageEffectBase>().Select(e => e.enabled ? e.GetType().Name[0] : '-'))
			.Select(e => string.Concat(e)));
		Assert.Equal("-- -- -- --", effects());
		cm.EffectOn(CAMERA_TYPE.BACKGROUND, EFFECT_TYPE.GRAY);
		cm.EffectOn(CAMERA_TYPE.CHARACTER, EFFECT_TYPE.SEPIA);
		Assert.Equal("G- -S -- --", effects());
		// SEPIA on the background turns its gray off ("-S"). Passing false on the character adds
		// gray beside its sepia ("GS").
		cm.EffectOn(CAMERA_TYPE.BACKGROUND, EFFECT_TYPE.SEPIA);
		cm.EffectOn(CAMERA_TYPE.CHARACTER, EFFECT_TYPE.GRAY, false);
		Assert.Equal("-S GS -- --", effects());
		// NORMAL clears the background's effects, and AllEffectOff clears both of the character's,
		// leaving only the overall gray.
		cm.EffectOn(CAMERA_TYPE.BACKGROUND, EFFECT_TYPE.NORMAL);
		cm.EffectOn(CAMERA_TYPE.OVERALL, EFFECT_TYPE.GRAY);
		cm.AllEffectOff(CAMERA_TYPE.CHARACTER);
		Assert.Equal("-- -- -- G-", effects());

		// One digit per camera, in the order of types.
		Func<string> enabled = () => string.Concat(types.Select(t => cm.GetCamera(t).enabled ? "1" : "0"));
		// OVERALL mode leaves only the overall camera on. INDIVIDUAL turns the other three on, so
		// switching the character off gives "1010".
		cm.SwitchCameraMode(CAMERA_MODE.OVERALL);
		Assert.Equal("0001", enabled());
		cm.SwitchCameraMode(CAMERA_MODE.INDIVIDUAL);
		cm.CameraOff(CAMERA_TYPE.CHARACTER);
		Assert.Equal("1010", enabled());
		cm.CameraOn(CAMERA_TYPE.CHARACTER);
		Assert.Equal("1110", enabled());

		// ClearCam (run by Awake): one black clear camera under all others, drawing nothing
		cm.ClearCam();
		// Awake already ran ClearCam, so calling it again must not add a second Camera component.
		var clear = Assert.Single(cm.GetComponents<Camera>());
		Assert.Equal((-100f, CameraClearFlags.SolidColor, Color.black, 0), (clear.depth, clear.clearFlags, clear.backgroundColor, clear.cullingMask));

		// the rule fader runs for its time, then is switched off a frame later
		var fader = cm.GetCamera(CAMERA_TYPE.FOREGROUND).GetComponent<RuleFader>();
		// 0.5 s fade: still on at 0.45 s, off by 0.55 s.
		cm.RuleFade(CAMERA_TYPE.FOREGROUND, new Texture2D(4, 4), 0.5f);
		Assert.True(fader.enabled);
		Host.Wait(0.45f);
		Assert.True(fader.enabled);
		Host.Wait(0.1f);
		Assert.False(fader.enabled);

		// a vertical quake shakes the background camera up and down only, and puts it back
		var bg = cm.GetCamera(CAMERA_TYPE.BACKGROUND).transform;
		// The y offset is checked to stay within 2, and the camera must be back at zero 0.5 s
		// after the sampled frames.
		cm.Quake(0.3f, QUAKE_TYPE.PORTRAIT, 2f);
		float maxX = 0, maxY = 0;
		// Samples 12 frames and keeps the largest absolute offset on each axis.
		for (int i = 0; i < 12; i++)
		{
			Host.Frame();
			maxX = Mathf.Max(maxX, Mathf.Abs(bg.localPosition.x));
			maxY = Mathf.Max(maxY, Mathf.Abs(bg.localPosition.y));
		}
		Assert.True(maxX == 0 && maxY > 0 && maxY <= 2, maxX + " " + maxY);
		Host.Wait(0.5f);
		Assert.Equal(Vector3.zero, bg.localPosition);
	}

	// A row of the virtual lists below: shows the index it is handed.
	public class RowItem : MonoBehaviour, IDynamicScrollViewItem
	{
		/// <summary>
		/// Uses the Text that List adds beside this component on the row prototype.
		/// </summary>
		public void onUpdateItem(int index, DynamicScrollView scrollView) { GetComponent<Text>().text = "Row " + index; }
	}

	static RectTransform Child(Transform parent, string name)
	{
		var rt = (RectTransform)new GameObject(name).transform;
		// worldPositionStays false keeps the local layout values set by the caller.
		rt.SetParent(parent, false);
		return rt;
	}

	// A list as a view would hold it: ScrollRect (with its scrollbar "Bar") > Viewport (stretched) > Content > Row prototype.
	static T List<T>(Transform canvas, string name, bool vertical, Vector2 size, Vector2 row, int count) where T : DynamicScrollView
	{
		var rt = Child(canvas, name);
		// Kept inactive until itemPrototype and totalItemCount are set, then activated and loaded.
		rt.gameObject.SetActive(false);
		rt.sizeDelta = size;
		var viewport = Child(rt, "Viewport");
		viewport.anchorMin = Vector2.zero;
		viewport.anchorMax = Vector2.one;
		viewport.sizeDelta = Vector2.zero;
		var content = Child(viewport, "Content");
		// Vertical content is anchored to the top and stretches in width; horizontal content is
		// anchored to the left and stretches in height.
		content.anchorMin = vertical ? new Vector2(0, 1) : Vector2.zero;
		content.anchorMax = vertical ? Vector2.one : new Vector2(0, 1);
		content.sizeDelta = Vector2.zero;
		var proto = Child(content, "Row");
		proto.sizeDelta = row;
		proto.gameObject.AddComponent<Text>();
		proto.gameObject.AddComponent<RowItem>();
		var bar = Child(rt, "Bar").gameObject.AddComponent<Scrollbar>();
		var scroll = rt.gameObject.AddComponent<ScrollRect>();
		scroll.content = content;
		// The bar goes to the scrolling axis, so Player.Slide("V/Bar") or ("H/Bar") moves that
		// list.
		if (vertical) scroll.verticalScrollbar = bar; else scroll.horizontalScrollbar = bar;
		var view = rt.gameObject.AddComponent<T>();
		view.itemPrototype = proto;
		view.totalItemCount = count;
		rt.gameObject.SetActive(true);
		view.Load();
		return view;
	}

	static string Rows(string list)
	{
		// Keeps the screen lines of that list's row copies and strips the quotes and the "Row "
		// prefix, so a line showing "Row 3" becomes "3".
		return string.Join(",", Player.Screen().Split('\n').Where(l => l.StartsWith("Lists/" + list + "/Viewport/Content/Row(Clone): "))
			.Select(l => l.Substring(l.IndexOf('"')).Trim('"', ' ', '\r').Replace("Row ", "")));
	}

	// 50 rows of 100 in a 500 high list (6 copies), 10 columns of 200 in a 400 wide one (3 copies): the copies are
	// placed at their index and renumbered as the bars move; a screen turn raises the resize event once.
	[Fact]
	public void ScrollViewsRecycleRowsAsTheBarMoves()
	{
		Host.Reset();
		var canvas = new GameObject("Lists");
		canvas.AddComponent<Canvas>();
		// 500 / 100 = 5 visible rows, plus one, gives 6 copies. The horizontal list gets 400 / 200
		// = 2 plus one, giving 3 copies.
		var v = List<DynamicVScrollView>(canvas.transform, "V", true, new Vector2(400, 500), new Vector2(400, 100), 50);
		var h = List<DynamicHScrollView>(canvas.transform, "H", false, new Vector2(400, 300), new Vector2(200, 300), 10);
		Host.RunUntilIdle();
		Assert.Equal(("0,1,2,3,4,5", "0,1,2"), (Rows("V"), Rows("H")));
		// The content spans every item: 50 × 100 = 5000 high and 10 × 200 = 2000 wide.
		Assert.Equal(new Vector2(400, 5000), v.transform.Find("Viewport/Content").GetComponent<RectTransform>().rect.size);
		Assert.Equal(new Vector2(2000, 300), h.transform.Find("Viewport/Content").GetComponent<RectTransform>().rect.size);

		Player.Slide("V/Bar", 0.5f);
		Player.Slide("H/Bar", 0.5f);
		// At 0.5 the vertical offset is (5000 − 500) / 2 = 2250, giving first row 22. The
		// horizontal offset is (2000 − 400) / 2 = 800, giving first column 4.
		Assert.Equal(("22,23,24,25,26,27", "4,5,6"), (Rows("V"), Rows("H")));
		var rows = v.transform.Find("Viewport/Content").GetComponentsInChildren<RowItem>().Select(r => r.GetComponent<RectTransform>());
		// Each copy sits at −index × 100 from the top, whatever copy it is.
		Assert.Equal(new[] { -2200f, -2300f, -2400f, -2500f, -2600f, -2700f }, rows.Select(r => r.anchoredPosition.y));
		Assert.Equal(new[] { 800f, 1000f, 1200f }, h.transform.Find("Viewport/Content").GetComponentsInChildren<RowItem>().Select(r => r.GetComponent<RectTransform>().anchoredPosition.x));
		Player.Slide("V/Bar", 0f);
		Player.Slide("H/Bar", 1f);
		// Vertical 0 is the bottom: 4500 / 100 = 45, capped at 50 − 6 = 44. Horizontal 1 is the
		// end: 1600 / 200 = 8, capped at 10 − 3 = 7.
		Assert.Equal(("44,45,46,47,48,49", "7,8,9"), (Rows("V"), Rows("H")));
		Player.Slide("V/Bar", 1f);
		Assert.Equal("0,1,2,3,4,5", Rows("V"));

		int resized = 0;
		v.windowResizeEvent = () => resized++;
		// A frame runs before the turn so only the orientation change can raise the event; the two
		// frames after it must raise it just once.
		Host.Frame();
		Screen.orientation = ScreenOrientation.LandscapeLeft;
		Host.Frame();
		Host.Frame();
		Assert.Equal(1, resized);
	}

	// What the renderer was handed (the stand-in keeps it; Unity's CanvasRenderer has no getter).
	static Mesh Drawn(Graphic g)
	{
		// Reads the private m_mesh field of the CanvasRenderer by reflection.
		return (Mesh)typeof(CanvasRenderer).GetField("m_mesh", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(g.canvasRenderer);
	}

	// The DragonBones display draws the mesh built elsewhere: handed over on a pre-render rebuild unless culled, and
	// every frame; with its own texture, else its material's.
	[Fact]
	public void UguiDisplayDrawsTheSharedMeshWithItsTexture()
	{
		Host.Reset();
		var display = new GameObject("armature").AddComponent<DragonBones.UnityUGUIDisplay>();
		var atlas = new Texture2D(2, 2);
		display.material = new Material { mainTexture = atlas };
		// mainTexture falls back to the material's texture whenever the display's own texture is
		// null.
		Assert.Same(atlas, display.mainTexture);
		var skin = new Texture2D(4, 4);
		display.texture = skin;
		Assert.Same(skin, display.mainTexture);
		display.texture = null;
		Assert.Same(atlas, display.mainTexture);

		var mesh = new Mesh();
		display.sharedMesh = mesh;
		display.canvasRenderer.cull = true;
		display.Rebuild(CanvasUpdate.PreRender);
		// A culled renderer gets no mesh, even on a PreRender rebuild.
		Assert.Null(Drawn(display));
		display.canvasRenderer.cull = false;
		display.Rebuild(CanvasUpdate.Layout);
		// A Layout rebuild hands nothing over; only PreRender does.
		Assert.Null(Drawn(display));
		display.Rebuild(CanvasUpdate.PreRender);
		Assert.Same(mesh, Drawn(display));
		var next = new Mesh();
		display.sharedMesh = next;
		Host.Frame();
		// A new sharedMesh reaches the renderer on a plain frame, with no explicit Rebuild.
		Assert.Same(next, Drawn(display));
	}

	[Fact]
	public void SetLayerReachesInactiveChildren()
	{
		Host.Reset();
		var root = new GameObject("root");
		var child = Child(root.transform, "child");
		var inner = Child(child, "inner");
		inner.gameObject.SetActive(false);
		// setLayer walks into inactive children. With false as the second argument it sets only
		// the root, leaving the children at 5.
		root.setLayer(5);
		Assert.Equal(new[] { 5, 5, 5 }, new[] { root.layer, child.gameObject.layer, inner.gameObject.layer });
		root.setLayer(8, false);
		Assert.Equal(new[] { 8, 5, 5 }, new[] { root.layer, child.gameObject.layer, inner.gameObject.layer });
	}
}
