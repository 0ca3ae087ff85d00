/*
 * Base for all UI parts. Initialize stores the parameter dictionary and the close callback. Hide
 * runs OnFinal, which passes the same dictionary back to that callback, and then destroys the
 * object. MapButtonsByName wires named buttons to methods by reflection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace QuavoTo
{
	/// <summary>
	/// UI部品の共通ライフサイクル: Initialize → Open → Init → (1フレーム後) ExecuteAfterOneFrame、Hide → OnFinal → 破棄
	/// </summary>
	public class GNUIBase : MonoBehaviour
	{
		/// <summary>
		/// The same dictionary instance is handed back to the close callback, so edits made by the
		/// UI reach the caller.
		/// </summary>
		IDictionary<string, object> m_Param;
		ReadOnlyDictionary<string, object> m_Data;
		Action<IDictionary<string, object>> m_OnClose;
		bool m_Hiding;

		public ReadOnlyDictionary<string, object> Data { get { return m_Data; } }

		public void Initialize(IDictionary<string, object> param, Action<IDictionary<string, object>> cb = null)
		{
			m_Param = param;
			m_Data = param == null ? null : new ReadOnlyDictionary<string, object>(param);
			if (cb != null)
			{
				// A null cb keeps any callback that was set earlier.
				m_OnClose = cb;
			}
		}

		public void Open()
		{
			if (!gameObject.activeSelf)
			{
				gameObject.SetActive(true);
			}
		}

		public virtual void Init() { }

		public virtual void ExecuteAfterOneFrame() { }

		public virtual void Remap() { }

		public virtual void Resume() { }

		public virtual void OnFinal()
		{
			// The callback is cleared before it is called, so it runs at most once even if OnFinal
			// is entered again.
			var cb = m_OnClose;
			m_OnClose = null;
			if (cb != null)
			{
				cb(m_Param);
			}
		}

		public void Hide()
		{
			Hide(null);
		}

		public void Hide(Action onHidden)
		{
			// Further calls to Hide are ignored once hiding has started.
			if (m_Hiding)
			{
				return;
			}
			m_Hiding = true;
			OnFinal();
			if (onHidden != null)
			{
				onHidden();
			}
			// Runs after OnFinal and onHidden, so both still see the live object.
			Destroy(gameObject);
		}

		public T GetElement<T>(string name) where T : Component
		{
			return transform.Child<T>(name, true);
		}

		public List<T> GetElements<T>() where T : Component
		{
			return GetComponentsInChildren<T>(true).ToList();
		}

		/// <summary>
		/// root 以下の "Btn"+X という名前のボタンを押すと X を名前で呼ぶ
		/// </summary>
		protected void MapButtonsByName(Transform root)
		{
			foreach (var button in root.GetComponentsInChildren<Button>(true))
			{
				var btn = button;
				// Skips names that do not start with Btn, and skips a name that is exactly Btn,
				// which has nothing to call.
				if (btn.name.Left(3) != "Btn" || btn.name.Length == 3)
				{
					continue;
				}
				btn.onClick.AddListener(() =>
				{
					iTween.PunchScale(btn.gameObject, new Vector3(0.8f, 0.5f, 0f), 0.4f);
					// Calls the method named after the prefix on this component. For example,
					// BtnClose invokes Close.
					Invoke(btn.name.Substring(3), 0);
				});
			}
		}
	}
}
