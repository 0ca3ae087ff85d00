/*
 * Tracks open modals in the order they were opened. A modal opened with hideOtherModals hides
 * everything below it and is recorded in m_Hiding. Update runs every frame: once the top modal has
 * been destroyed, it reveals modals from the new top down to and including the nearest one in
 * m_Hiding, then resumes the new top.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace QuavoTo
{
	/// <summary>
	/// UIManager と GameUIManager のモーダルの積み重ね: hideOtherModals で開いたものは下を隠し、閉じると戻す
	/// </summary>
	internal class ModalStack
	{
		readonly List<GNUIBase> m_Modals = new List<GNUIBase>();
		// 下を隠して開いたもの（閉じたとき、ここまでを再表示する）
		readonly List<GNUIBase> m_Hiding = new List<GNUIBase>();

		/// <summary>
		/// Destroyed modals are filtered out by Unity's null check.
		/// </summary>
		public IEnumerable<GNUIBase> Open { get { return m_Modals.Where(m => m); } }
		public GNUIBase Top { get { return Open.LastOrDefault(); } }

		// 隠す（非アクティブにはしない: 隠れたもののコルーチンやコールバックは動き続ける）
		public static void SetShown(GNUIBase ui, bool shown)
		{
			// A CanvasGroup is added on first use if the modal lacks one.
			var group = ui.GetComponent<CanvasGroup>() ?? ui.gameObject.AddComponent<CanvasGroup>();
			group.alpha = shown ? 1f : 0f;
			group.interactable = shown;
			group.blocksRaycasts = shown;
		}

		public GNUIBase Show<T>(string prefab, Transform wrap, IDictionary<string, object> param, Action<IDictionary<string, object>> cb, bool hideOtherModals) where T : GNUIBase
		{
			// Created without initializing; Show initializes it after it is on the stack.
			var modal = GNUIManager.LoadUIBase<T>(prefab, wrap, null, false);
			if (modal != null)
			{
				Show(modal, param, cb, hideOtherModals);
			}
			return modal;
		}

		/// <summary>
		/// ModalMessage: message, title, OK (cbOk) and cancel (cbCancel)
		/// </summary>
		public GNUIBase ShowMessage(Transform wrap, string message, string title, Action cbOk, Action cbCancel, bool hideOtherModals)
		{
			var param = new Dictionary<string, object>
			{
				{ "message", message },
				{ "title", title },
				{ "cbOk", cbOk },
				{ "cbCancel", cbCancel },
			};
			return Show<ModalMessage>(ModalName.MODAL_MESSAGE, wrap, param, null, hideOtherModals);
		}

		public void Show(GNUIBase modal, IDictionary<string, object> param = null, Action<IDictionary<string, object>> cb = null, bool hideOtherModals = true)
		{
			if (hideOtherModals)
			{
				// Hides only the modals that are open now; the new modal is not on the list yet.
				Open.ToList().ForEach(m => SetShown(m, false));
				m_Hiding.Add(modal);
			}
			m_Modals.Add(modal);
			GNUIManager.InitialiseUI(modal, param, cb);
		}

		// 毎フレーム: 一番上が閉じていたら隠したものを戻して次を再開する。最後の一つが閉じたら true
		public bool Update()
		{
			// The top is taken before pruning, so a destroyed top can still be detected.
			var top = m_Modals.LastOrDefault();
			m_Modals.RemoveAll(m => !m);
			m_Hiding.RemoveAll(m => !m);
			// Nothing to do when the stack was empty or the top is still alive.
			if (ReferenceEquals(top, null) || top)
			{
				return false;
			}
			// For example, with A opened with hiding, then B without, then C with hiding closed: B
			// is shown, then A is shown and the loop stops.
			for (int i = m_Modals.Count - 1; i >= 0; i--)
			{
				SetShown(m_Modals[i], true);
				if (m_Hiding.Contains(m_Modals[i]))
				{
					break;
				}
			}
			if (m_Modals.Count == 0)
			{
				return true;
			}
			// The modal that is now on top gets Resume.
			m_Modals[m_Modals.Count - 1].Resume();
			return false;
		}

		public void Clear()
		{
			m_Modals.Clear();
			m_Hiding.Clear();
		}
	}
}
