/*
 * Fade resets the threshold to 0; Update raises it by deltaTime / time each frame until it reaches
 * 1.
 */
using System;
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
	/// <summary>
	/// カメラのルール画像によるトランジション: しきい値を time 秒で 0 から 1 に進め、終わったら onDone
	/// </summary>
	public class RuleFader : MonoBehaviour
	{
		[SerializeField]
		private Texture m_RuleTexture;

		[SerializeField]
		private float m_Threshold = 1f;

		private float m_Time;
		private Action m_OnDone;

		public void Fade(Texture ruleTex, float time, Action onDone)
		{
			m_RuleTexture = ruleTex;
			m_Time = time;
			m_Threshold = 0f;
			m_OnDone = onDone;
			// A zero or negative time finishes at once, which also keeps Update from dividing by
			// it.
			if (time <= 0f) Finish();
		}

		private void Update()
		{
			if (m_OnDone == null) return;
			m_Threshold = Mathf.Min(1f, m_Threshold + Time.deltaTime / m_Time);
			if (m_Threshold >= 1f) Finish();
		}

		private void Finish()
		{
			m_Threshold = 1f;
			Action cb = m_OnDone;
			// Cleared before the call, so a Fade started inside onDone keeps its own callback.
			m_OnDone = null;
			if (cb != null) cb();
		}
	}
}
