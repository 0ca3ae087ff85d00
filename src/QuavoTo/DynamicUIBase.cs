/*
 * Drives a data-built menu window. Remap finds the portrait and landscape containers and the input
 * fields, and wires the buttons. ScreenChange activates the direct child of the visible container
 * named screenName and deactivates its siblings, recording the previous screen. ScreenFade runs a
 * CanvasGroup alpha coroutine on a named screen and calls back when done.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace QuavoTo
{
	/// <summary>
	/// データで組まれるメニュー: Prefab の子の「画面」を名前で切り替え、"Btn"+X のボタンは X を名前で呼ぶ
	/// </summary>
	public class DynamicUIBase : GNUIWindow
	{
		const float FADE_TIME = 0.3f;

		public Transform Prefab { get; set; }
		public List<InputField> TextInputs = new List<InputField>();
		public GameObject ActualScreen;
		public GameObject LastScreen;
		public Transform PortraitCont;
		public Transform LandscapeCont;

		/// <summary>
		/// Falls back to this object when Prefab is unset.
		/// </summary>
		Transform Root { get { return Prefab != null ? Prefab : transform; } }

		/// <summary>
		/// 画面の置き場: 表示中の縦/横コンテナ、なければ Prefab 直下
		/// </summary>
		Transform ScreensRoot
		{
			get
			{
				// Portrait is checked first, by activeSelf only.
				if (PortraitCont != null && PortraitCont.gameObject.activeSelf)
				{
					return PortraitCont;
				}
				if (LandscapeCont != null && LandscapeCont.gameObject.activeSelf)
				{
					return LandscapeCont;
				}
				return Root;
			}
		}

		public override void Remap()
		{
			base.Remap();
			// Searches include inactive branches, so a hidden container is still found.
			PortraitCont = Root.Child("PortraitCont", true);
			LandscapeCont = Root.Child("LandscapeCont", true);
			TextInputs = Root.GetComponentsInChildren<InputField>(true).ToList();
			MapButtonsByName(Root);
		}

		public virtual void ScreenChange(string screenName)
		{
			GameObject next = null;
			foreach (Transform screen in ScreensRoot)
			{
				// Only direct children of the container are toggled.
				bool match = screen.name == screenName;
				screen.gameObject.SetActive(match);
				if (match)
				{
					next = screen.gameObject;
				}
			}
			// With no match every screen is now inactive and ActualScreen keeps its old value.
			if (next == null)
			{
				Debug.LogErrorFormat("DynamicUIBase: no screen {0}", screenName);
				return;
			}
			// LastScreen changes only on a real switch, so reselecting the same screen keeps the
			// history.
			if (ActualScreen != next)
			{
				LastScreen = ActualScreen;
				ActualScreen = next;
			}
		}

		/// <summary>
		/// 画面をフェードイン（表示して 0→1）またはフェードアウト（1→0）し、終わったら onDone
		/// </summary>
		public void ScreenFade(string screenName, bool fadeIn, Action onDone)
		{
			// Searches all descendants, not only direct children.
			var screen = ScreensRoot.Child(screenName, true);
			if (screen == null)
			{
				// A missing screen still calls onDone, so callers continue.
				if (onDone != null)
				{
					onDone();
				}
				return;
			}
			if (fadeIn)
			{
				screen.gameObject.SetActive(true);
			}
			var group = screen.GetComponent<CanvasGroup>() ?? screen.gameObject.AddComponent<CanvasGroup>();
			// A fade-out leaves the screen active at alpha 0.
			StartCoroutine(Fade(group, fadeIn ? 0f : 1f, fadeIn ? 1f : 0f, onDone));
		}

		IEnumerator Fade(CanvasGroup group, float from, float to, Action onDone)
		{
			// Uses scaled time; the final alpha is then set exactly.
			for (float t = 0f; t < FADE_TIME; t += Time.deltaTime)
			{
				group.alpha = Mathf.Lerp(from, to, t / FADE_TIME);
				yield return null;
			}
			group.alpha = to;
			if (onDone != null)
			{
				onDone();
			}
		}

		public IEnumerator Delay(Action a, float seconds)
		{
			yield return new WaitForSeconds(seconds);
			a();
		}
	}
}
