/*
 * Instantiates UI prefabs or existing objects under a parent transform, finds or adds their
 * GNUIBase component and can run a fixed start-up sequence on it. Every LoadUIBase overload
 * funnels into InitialiseUI. InitialiseUI makes sure an I18nComponent exists, then calls
 * Initialize, Open and Init in that order. It then defers ExecuteAfterOneFrame by one frame with a
 * coroutine on the GNUIManager singleton, so that singleton must exist before any UI is
 * initialised.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace QuavoTo
{
	public class GNUIManager : SingletonMonoBehaviour<GNUIManager>
	{
		public static GNUIBase LoadUIBase(string name, Transform _parent, IDictionary<string, object> param = null, bool initialize = true)
		{
			// ui is only assigned inside the LoadPrefab callback, so the returned value stays null
			// unless that callback has run before LoadPrefab returns.
			GNUIBase ui = null;
			PrefabManager.LoadPrefab(name, _parent, (GameObject instance) =>
			{
				ui = instance.GetComponent<GNUIBase>();
				if (initialize)
				{
					InitialiseUI(ui, param);
				}
			});
			return ui;
		}

		public static GNUIBase LoadUIBase<T>(string name, Transform _parent, IDictionary<string, object> param = null, bool initialize = true) where T : GNUIBase
		{
			GNUIBase ui = null;
			if (_parent != null)
			{
				PrefabManager.LoadPrefab(name, _parent, (GameObject instance) =>
				{
					var u = instance.GetComponent<T>();
					if (u == null)
					{
						// Adding T when the prefab lacks it lets a prefab without that component
						// still be driven as typed UI.
						u = instance.AddComponent<T>();
					}

					ui = u;
					if (initialize)
					{
						InitialiseUI(ui, param);
					}
				});
			}
			else
			{
				Debug.LogError("Error: GNUIBase.LoadUIBase - parent cant be null");
			}
			return ui;
		}

		public static GNUIBase LoadUIBase(GameObject obj, Transform _parent, IDictionary<string, object> param = null, bool initialize = true)
		{
			GameObject instance = UnityEngine.Object.Instantiate(obj);
			instance.transform.SetParent(_parent, false);
			var ui = instance.GetComponent<GNUIBase>();
			if (initialize)
			{
				InitialiseUI(ui, param);
			}
			return ui;
		}

		public static GNUIBase LoadUIBase(GNUIBase instance, Transform _parent, IDictionary<string, object> param = null, bool initialize = true)
		{
			// Assigning transform.parent keeps the world position, whereas the GameObject overload
			// uses SetParent with worldPositionStays false to keep the local layout.
			instance.transform.parent = _parent;
			var ui = instance.GetComponent<GNUIBase>();
			if (initialize)
			{
				InitialiseUI(ui, param);
			}
			return ui;
		}

		public static void InitialiseUI(GNUIBase ui, IDictionary<string, object> param = null, Action<IDictionary<string, object>> cb = null)
		{
            var i18Nc = ui.gameObject.GetComponent<I18nComponent>();
			if (i18Nc == null) i18Nc = ui.gameObject.AddComponent<I18nComponent>();
			ui.Initialize(param, cb);
			ui.Open();
			ui.Init();
			
			InitBaseCoroutine(ui);
		}

		public static void InitBaseCoroutine(GNUIBase ui)
		{
			SingletonMonoBehaviour<GNUIManager>.Instance.StartCoroutine(InitGNUIBase(ui));
		}

		private static IEnumerator InitGNUIBase(GNUIBase ui)
		{
			yield return null;
			ui.ExecuteAfterOneFrame();
		}
	}
}
