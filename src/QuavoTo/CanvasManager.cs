/*
 * Builds a Unity UI hierarchy from the loaded canvas data and applies the requested show and
 * variant state, fading visibility changes over time. Load keeps new data only after it parses;
 * ApplyLoad builds the "Stage" root on first use and then applies the pending request. Animate,
 * called each frame, steps the fades; HitTest reads the hit rectangles collected while building.
 * All state is static, so one canvas exists at a time, and the expected order is Load, then
 * optionally Force and Request, then ApplyLoad.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace QuavoTo
{
	/// <summary>
	/// 章のキャンバス (CanvasData) を読み、シーンのオブジェクトを作って状態 (表示・差分) を反映する。
	/// キャンバスは原点が中央・y上向きで、画面に収まる倍率で画面中央に置く。オブジェクトはルート "Stage"
	/// (Canvas) の下、レイヤーごとのルート (CameraManager のカメラのレイヤー番号) の子に作る。
	/// </summary>
	public static class CanvasManager
	{
		/// <summary>
		/// Seconds for a full 0↔1 fade: each Animate step moves alpha by deltaTime / 0.25, about
		/// 0.067 per frame at 60 fps, so roughly 15 frames.
		/// </summary>
		const float FADE_TIME = 0.25f;

		/// <summary>
		/// Screen-pixel rectangle of one image, with the top-level node name it reports and the
		/// object whose active state gates it.
		/// </summary>
		class HitArea
		{
			public string name;
			public GameObject go;
			public Rect rect;
		}

		static CanvasData s_data;
		static GameObject s_root;
		static float s_scale;
		/// <summary>
		/// Every node, children included, mapped to its object; Create fills it and Apply looks
		/// variant children up here.
		/// </summary>
		static readonly Dictionary<CanvasData.Node, GameObject> s_objects = new Dictionary<CanvasData.Node, GameObject>();
		/// <summary>
		/// Sorted by layer index, then by creation order within a layer, so later entries are drawn
		/// in front.
		/// </summary>
		static List<HitArea> s_hitAreas = new List<HitArea>();
		/// <summary>
		/// Group to target alpha; an entry exists only while that fade is running.
		/// </summary>
		static readonly Dictionary<CanvasGroup, float> s_fades = new Dictionary<CanvasGroup, float>();
		/// <summary>
		/// Last requested state; null means every node uses the canvas defaults.
		/// </summary>
		static CanvasState s_request;
		/// <summary>
		/// Set by Force; makes only the next ApplyLoad skip fades.
		/// </summary>
		static bool s_instant;

		/// <summary>
		/// Data loads into a fresh instance first, so a failed load leaves the previous data and
		/// objects untouched.
		/// </summary>
		public static bool Load(string canvasPath)
		{
			var data = new CanvasData();
			if (string.IsNullOrEmpty(canvasPath) || !data.Load(canvasPath))
			{
				Debug.LogWarningFormat("CanvasManager: cannot load canvas {0}", canvasPath);
				return false;
			}
			Clear();
			s_data = data;
			return true;
		}

		/// <summary>
		/// 要求された状態をシーンに反映する (まだ作っていなければ作る)
		/// </summary>
		public static void ApplyLoad()
		{
			if (s_data == null) return;
			// A freshly built stage appears at once rather than fading in.
			bool instant = s_instant || !s_root;
			if (!s_root) Build();
			Apply(s_request ?? new CanvasState(), instant);
			s_instant = false;
		}

		public static void FinishAnimations()
		{
			// Iterates a copy because EndFade removes entries from the dictionary.
			foreach (var fade in s_fades.ToList())
			{
				EndFade(fade.Key, fade.Value);
			}
			s_fades.Clear();
		}

		/// <summary>
		/// choice(objects) の判定: Input.mousePosition (画面ピクセル, 左下原点) を含む表示中の画像のうち最前面
		/// (後のレイヤー・後のノード) のもののトップレベルノード名、無ければ null。プレイヤーの "tap 名前" は
		/// そのオブジェクトの矩形の中央に触れる (トップレベルノードは EventTrigger で触れられる)
		/// </summary>
		public static string HitTest()
		{
			Vector2 p = Input.mousePosition;
			// Walks backwards so the front-most area wins; edges are inclusive, and areas inactive
			// through any parent or variant never match.
			for (int i = s_hitAreas.Count - 1; i >= 0; i--)
			{
				HitArea area = s_hitAreas[i];
				Rect r = area.rect;
				if (area.go && area.go.activeInHierarchy && p.x >= r.x && p.y >= r.y && p.x <= r.x + r.width && p.y <= r.y + r.height)
				{
					return area.name;
				}
			}
			return null;
		}

		internal static bool IsAnimating
		{
			get { return s_fades.Count > 0; }
		}

		/// <summary>
		/// 読み込み直後 (再生前) の反映はフェードなしにする
		/// </summary>
		internal static void Force(bool playing)
		{
			// Passing false makes the next ApplyLoad instant.
			s_instant = !playing;
		}

		internal static void Request(CanvasState state)
		{
			// Only stores the state; nothing changes on screen until ApplyLoad.
			s_request = state;
		}

		/// <summary>
		/// 作ったオブジェクトと要求を捨てる (キャンバスのデータは残す)
		/// </summary>
		internal static void Clear()
		{
			DestroyObjects();
			s_request = null;
		}

		static void DestroyObjects()
		{
			// Destroy is deferred to the end of the frame, but clearing the field at once makes
			// the next ApplyLoad rebuild.
			if (s_root) UnityEngine.Object.Destroy(s_root);
			s_root = null;
			s_objects.Clear();
			s_hitAreas.Clear();
			s_fades.Clear();
		}

		internal static void Animate(float deltaTime)
		{
			foreach (var fade in s_fades.ToList())
			{
				CanvasGroup group = fade.Key;
				// A destroyed group is dropped from the fades.
				if (!group) { s_fades.Remove(group); continue; }
				float step = deltaTime / FADE_TIME;
				// Moves toward the target and clamps so it never overshoots: alpha 0.9 with step
				// 0.2 and target 1 gives exactly 1, which ends the fade.
				group.alpha = fade.Value > group.alpha ? Mathf.Min(fade.Value, group.alpha + step) : Mathf.Max(fade.Value, group.alpha - step);
				if (group.alpha == fade.Value) EndFade(group, fade.Value);
			}
		}

		static void EndFade(CanvasGroup group, float alpha)
		{
			s_fades.Remove(group);
			if (!group) return;
			group.alpha = alpha;
			// Deactivating at zero also takes the object out of HitTest.
			if (alpha == 0) group.gameObject.SetActive(false);
		}

		static void Apply(CanvasState state, bool instant)
		{
			foreach (var node in s_data.Nodes)
			{
				GameObject go;
				// Nodes without a live object are skipped.
				if (!s_objects.TryGetValue(node, out go) || !go) continue;

				var variants = node as CanvasData.Variants;
				if (variants != null && node.children != null && node.children.Count > 0)
				{
					string name;
					if (!state.variant.TryGetValue(node.id, out name)) name = variants.@default;
					// The state's choice, else the default, is matched against child id or name;
					// an unknown name falls back to the first child. Variant switching is instant,
					// not faded.
					var pick = node.children.Find(c => c.id == name || c.name == name) ?? node.children[0];
					foreach (var c in node.children)
					{
						s_objects[c].SetActive(c == pick);
					}
				}

				// 差分ノード (キャラクター) は @Name show まで出さない
				bool show;
				// Without an explicit entry the canvas flag decides.
				if (!state.visible.TryGetValue(node.id, out show)) show = node.visible && variants == null;
				SetShown(go, show, instant);
			}
		}

		static void SetShown(GameObject go, bool show, bool instant)
		{
			var group = go.GetComponent<CanvasGroup>();
			float target = show ? 1 : 0, now;
			// The current target is a running fade's target, else 1 or 0 from the active state.
			if (!s_fades.TryGetValue(group, out now)) now = go.activeSelf ? 1 : 0;
			if (instant)
			{
				// An instant change cancels any running fade before setting the final active
				// state.
				EndFade(group, target);
				go.SetActive(show);
				return;
			}
			// Already shown, hidden or heading there.
			if (now == target) return;
			if (show && !go.activeSelf)
			{
				// A hidden object is activated fully transparent so the fade-in is visible; hiding
				// keeps it active until EndFade reaches 0.
				group.alpha = 0;
				go.SetActive(true);
			}
			// Overwriting reverses a running fade from its current alpha.
			s_fades[group] = target;
		}

		static void Build()
		{
			DestroyObjects();
			s_root = new GameObject("Stage");
			s_root.AddComponent<Canvas>();

			// A non-positive canvas size falls back to the screen size, which gives a scale of 1.
			float w = s_data.Width > 0 ? s_data.Width : Screen.width, h = s_data.Height > 0 ? s_data.Height : Screen.height;
			// Fit factor: a 1080x1920 canvas on a 1920x1080 screen gives min(1.78, 0.5625) =
			// 0.5625.
			s_scale = Mathf.Min(Screen.width / w, Screen.height / h);
			Vector2 center = new Vector2(Screen.width, Screen.height) * 0.5f;

			var layers = new List<string>();
			// Declared layers are created first, so each layer's child index under the root equals
			// its index in the list.
			foreach (var layer in s_data.Layers)
			{
				CreateLayer(layer.name, layer.camera, layers);
			}
			var hits = new List<KeyValuePair<int, HitArea>>();
			foreach (var node in s_data.Nodes)
			{
				string layer = node.layer ?? string.Empty;
				// A layer not declared is created on demand; a null layer becomes the empty name.
				if (!layers.Contains(layer)) CreateLayer(layer, null, layers);
				int index = layers.IndexOf(layer);
				// The top-level node name is passed down so hits from descendants report it.
				GameObject go = Create(node, s_root.transform.GetChild(index), center, 1, node.name, index, hits);
				// Only top-level objects get a CanvasGroup and EventTrigger, so fades and touches
				// work per top-level node.
				go.AddComponent<CanvasGroup>();
				go.AddComponent<EventTrigger>();
			}
			// OrderBy is stable, so objects within a layer keep depth-first creation order.
			s_hitAreas = hits.OrderBy(e => e.Key).Select(e => e.Value).ToList();
		}

		static void CreateLayer(string name, string camera, List<string> layers)
		{
			var go = new GameObject(string.IsNullOrEmpty(name) ? "default" : name);
			var rt = (RectTransform)go.transform;
			rt.SetParent(s_root.transform, false);
			rt.anchorMin = Vector2.zero;
			rt.anchorMax = Vector2.one;
			rt.sizeDelta = Vector2.zero;
			CameraManager.CAMERA_TYPE type;
			// The camera name is parsed case-insensitively; otherwise the layer object keeps its
			// default Unity layer.
			if (camera != null && Enum.TryParse(camera, true, out type) && CameraManager.Instance != null)
			{
				go.layer = CameraManager.Instance.GetCameraLayer(type);
			}
			layers.Add(name);
		}

		/// <summary>
		/// ノードのオブジェクト: 親のピボットに錨を置き、位置・大きさは画面ピクセル。point は親のピボットの画面座標
		/// </summary>
		static GameObject Create(CanvasData.Node node, Transform parent, Vector2 point, float scale, string top, int layer,
			List<KeyValuePair<int, HitArea>> hits)
		{
			var go = new GameObject(node.name);
			var rt = (RectTransform)go.transform;
			rt.SetParent(parent, false);
			// Inheriting the Unity layer keeps the whole branch in the layer's camera.
			go.layer = parent.gameObject.layer;
			s_objects[node] = go;

			// Anchoring at the parent's pivot makes anchoredPosition an offset from that pivot.
			rt.anchorMin = rt.anchorMax = ((RectTransform)parent).pivot;
			rt.anchoredPosition = node.GetPos() * scale * s_scale;
			rt.sizeDelta = Vector2.zero;
			// The point becomes this object's pivot on screen, which its children use.
			point += rt.anchoredPosition;
			// The node's own scale affects its size and its children, not its own position: under
			// scale 2, a child of scale 0.5 moves ×2 and sizes ×1.
			scale *= node.scale;

			var image = node as CanvasData.Image;
			if (image != null)
			{
				Texture2D tex = ResourcesProvider.LoadTexture(image.path);
				Vector2 size = image.GetSize();
				// A zero size falls back to the image's stored size.
				if (size == Vector2.zero) size = ResourceMeta.GetImageSize(image.path);
				rt.pivot = image.GetPivot();
				rt.sizeDelta = size * scale * s_scale;
				var graphic = go.AddComponent<Image>();
				// Without a texture the Image shows its plain color.
				if (tex != null) graphic.sprite = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), image.GetPivot());
				graphic.color = image.GetColor();
				graphic.raycastTarget = false;
				// Bottom-left corner is the pivot point minus the pivot fraction of the size:
				// 200x100 with pivot (0.5, 0) at (500, 300) gives (400, 300).
				var min = point - new Vector2(rt.sizeDelta.x * rt.pivot.x, rt.sizeDelta.y * rt.pivot.y);
				hits.Add(new KeyValuePair<int, HitArea>(layer, new HitArea { name = top, go = go, rect = new Rect(min.x, min.y, rt.sizeDelta.x, rt.sizeDelta.y) }));
			}
			var text = node as CanvasData.Text;
			if (text != null)
			{
				var label = go.AddComponent<Text>();
				label.text = text.text;
				label.fontSize = Mathf.RoundToInt(text.size * scale * s_scale);
				label.color = text.GetColor();
				label.raycastTarget = false;
			}

			if (node.children != null)
			{
				foreach (var c in node.children)
				{
					Create(c, rt, point, scale, top, layer, hits);
				}
			}
			// Apply later overrides this for top-level nodes and variant children.
			go.SetActive(node.visible);
			return go;
		}
	}
}
