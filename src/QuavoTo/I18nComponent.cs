/*
 * When the view starts, it replaces every child Text, including inactive ones, whose content is an
 * existing I18N key with the text for the current language.
 */
using UnityEngine;
using UnityEngine.UI;

namespace QuavoTo
{
	/// <summary>
	/// 画面のテキストのうち I18N キーが書かれているものを、現在の言語の文言に置き換える
	/// </summary>
	public class I18nComponent : MonoBehaviour
	{
		void Start()
		{
			var master = MasterDataManager.Instance;
			if (master == null)
			{
				return;
			}
			foreach (var text in GetComponentsInChildren<Text>(true))
			{
				if (!string.IsNullOrEmpty(text.text) && master.ExistI18NKey(text.text))
				{
					text.text = master.I18N(text.text);
				}
			}
		}
	}
}
