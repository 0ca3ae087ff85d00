/*
 * Prompt with a shop header attached: its main button opens the shop on the ruby tab, and the
 * backdrop hides it. Init relinks missing widgets, clears the title, wires the buttons and shows
 * the header, which OnDestroy closes again. A title from Data fills in after the first frame.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using QuavoTo;

namespace QuavoTo
{
public class ModalNotEnoughRuby : GNUIModal{
	const string TITLE = "TxtTitle";
	const string BTN_GET_MORE = "BtnGetMore";
	const string BTN_CANCEL = "block";

	[SerializeField] Text m_Title;
	[SerializeField] Button BtnGetMore;
	[SerializeField] Button BtnCancel;


    public override void Init(){
        base.Init();
		Remap();

		m_Title.text = string.Empty;

		if (BtnGetMore) {
			BtnGetMore.onClick.AddListener (OpenShop);
		}
		if (BtnCancel) {
			BtnCancel.onClick.AddListener (Hide);
		}
        ShopHeader.Show(this.transform);
    }

	public override void Remap ()
	{
		// The ?? keeps references set in the editor and searches children by name only when one is
		// missing.
		m_Title = m_Title ?? transform.Child<Text>(TITLE, true);
		BtnGetMore = BtnGetMore 	?? transform.Child<Button> (BTN_GET_MORE, true);
		BtnCancel = BtnCancel 		?? transform.Child<Button> (BTN_CANCEL, true);
	}

	public override void ExecuteAfterOneFrame ()
	{
		base.ExecuteAfterOneFrame ();

		if (Data != null && Data.ContainsKey ("title") && m_Title != null) {
			m_Title.text = (string)Data ["title"];
		}
	}

	public void OpenShop() {
		IDictionary<string, object> param = new Dictionary<string, object> ();
		param.Add ("tab", "ruby");

        GlobalSceneManager.ShowShop(param:param, showHeader: true);
	}

    void OnDestroy() {
        ShopHeader.Close();
    }
}
}
