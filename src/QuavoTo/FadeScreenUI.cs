/*
 * Covers the whole screen with a black overlay whose opacity is driven over time. FadeTask sets
 * the start values and the duration, and Update interpolates opacity every frame while the
 * coroutine waits. The final value is then forced once the wait ends.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace QuavoTo
{
	/// <summary>
	/// 全画面のフェード。OUT は画面を色で覆い、IN は覆いを消す（消えたら非表示）
	/// </summary>
	public class FadeScreenUI : GNUIGameComponent
	{
		public enum FADE_TYPE
		{
			IN,
			OUT,
		}

		public enum FADE_COLOR
		{
			BLACK,
		}

		[SerializeField]
		private Image m_Image;

		/// <summary>
		/// Opacity at the start of the fade: OUT goes from 0 to 1, and IN goes from 1 to 0.
		/// </summary>
		float m_From;
		float m_Start;
		float m_Seconds;

		public override void Init()
		{
			base.Init();
			// The overlay stays inactive until a fade runs, so Update does nothing until then.
			gameObject.SetActive(false);
		}

		/// <summary>
		/// 色の覆いを seconds 秒で変える（時間待ちの間、Update が不透明度を進める）
		/// </summary>
		public IEnumerator FadeTask(FADE_TYPE type, float seconds, FADE_COLOR color)
		{
			if (!m_Image)
			{
				m_Image = GetComponentInChildren<Image>(true) ?? gameObject.AddComponent<Image>();
			}
			m_From = type == FADE_TYPE.OUT ? 0f : 1f;
			m_Start = Time.time;
			m_Seconds = seconds;
			// The object must be active before the wait, or Update would not run and the opacity
			// would not animate.
			gameObject.SetActive(true);
			SetAlpha(m_From);
			if (seconds > 0f)
			{
				yield return new WaitForSeconds(seconds);
			}
			// Stops if the component was destroyed while the coroutine was waiting.
			if (!this)
			{
				yield break;
			}
			SetAlpha(1f - m_From);
			if (type == FADE_TYPE.IN)
			{
				gameObject.SetActive(false);
			}
		}

		void Update()
		{
			if (m_Seconds > 0f)
			{
				// Mathf.Lerp clamps t to the range 0 to 1, so after the duration the value holds
				// at the end opacity. For example, OUT over 2 seconds with 1 second elapsed gives
				// 0.5.
				SetAlpha(Mathf.Lerp(m_From, 1f - m_From, (Time.time - m_Start) / m_Seconds));
			}
		}

		void SetAlpha(float alpha)
		{
			Color c = Color.black;
			c.a = alpha;
			m_Image.color = c;
		}
	}
}
