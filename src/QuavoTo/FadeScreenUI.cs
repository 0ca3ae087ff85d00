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

		public override void Init()
		{
			base.Init();
			gameObject.SetActive(false);
		}

		public IEnumerator FadeTask(FADE_TYPE type, float seconds, FADE_COLOR color)
		{
			if (!m_Image)
			{
				m_Image = GetComponentInChildren<Image>(true) ?? gameObject.AddComponent<Image>();
			}
			gameObject.SetActive(true);
			Color c = Color.black;
			float from = type == FADE_TYPE.OUT ? 0f : 1f;
			for (float t = 0f; t < seconds; t += Time.deltaTime)
			{
				if (!m_Image)
				{
					yield break;
				}
				c.a = Mathf.Lerp(from, 1f - from, t / seconds);
				m_Image.color = c;
				yield return null;
			}
			c.a = 1f - from;
			m_Image.color = c;
			if (type == FADE_TYPE.IN)
			{
				gameObject.SetActive(false);
			}
		}
	}
}
