/*
 * Shows one line of game history in a rotated container, then resizes the item to fit the text.
 */
using UnityEngine;
using UnityEngine.UI;

namespace QuavoTo
{
	public class GameHistoryItem : GNUIComponent
	{
		[SerializeField]
		private GameObject m_Wrap;
		
		[SerializeField]
		private Text m_Text;
		
		public GameHistoryItem() : base()
		{
		}
		
		public override void Init()
		{
			base.Init();
			
			m_Text.SetText(string.Empty);
		}
		
		public override void ExecuteAfterOneFrame()
		{
			base.ExecuteAfterOneFrame();
			
			// 回転
			RectTransform wd = m_Wrap.gameObject.GetComponent<RectTransform>();
			RectTransform td = m_Text.gameObject.transform.GetComponent<RectTransform>();
			// The wrapper's height becomes the text's width and its width becomes the text's
			// height, matching the rotated layout.
			td.sizeDelta = new Vector2(wd.rect.height,wd.rect.width);

			
			if (Data != null && Data.ContainsKey("text"))
			{
				string text = (string)Data["text"];
				m_Text.SetText(text);

				// サイズ計算
				GetComponent<RectTransform>().sizeDelta = new Vector2(m_Text.preferredHeight , m_Text.rectTransform.sizeDelta.x);
				m_Text.rectTransform.sizeDelta = new Vector2(m_Text.rectTransform.sizeDelta.x, m_Text.preferredHeight);
			}
		}
	}
}
