/*
 * Dropdown-based language picker created at runtime by Show, which loads the language modal prefab
 * under the in-game or out-of-game modal parent and attaches this component. Init fills the
 * dropdown from the master language list and preselects the user's current language. Every child
 * button gets a punch-scale effect. When a button's name starts with Btn, it calls the method
 * named by the rest through Unity's Invoke, so Select sends the chosen language to the server and
 * Close hides the modal and runs onClose.
 */
using System;
using System.Linq;
using QuavoTo;
using UnityEngine;

namespace QuavoTo
{
public class ModalLanguageIndividual : GNUIModal
{
	System.Action onClose;
	UnityEngine.UI.Dropdown langsDropDown;
	
	public override void Init ()
	{
		base.Init ();
		LoadUI ();
	}

	void LoadUI ()
	{
		langsDropDown = GetComponentInChildren<UnityEngine.UI.Dropdown>();
		langsDropDown.options=SingletonMonoBehaviour<MasterDataManager>.Instance.LanguageList.Select(language=>new UnityEngine.UI.Dropdown.OptionData(language.Title)).ToList();
		// Option order matches LanguageList order, so the index found here is also the dropdown
		// value.
		langsDropDown.value=SingletonMonoBehaviour<MasterDataManager>.Instance.LanguageList.FindIndex(lang=>lang.LanguageId==SingletonMonoBehaviour<UserDataManager>.Instance.UserStatus.LanguageId);
		var btns = gameObject.GetComponentsInChildren<UnityEngine.UI.Button> ();
		btns.ForEach (button => {
			var _button = button;
			button.onClick.AddListener (delegate {
				iTween.PunchScale (_button.gameObject, new Vector3 (0.8f, 0.5f, 0f), 0.4f);
				// For example, a button named BtnSelect invokes Select with zero delay.
				if (_button.name.Left (3) == "Btn") {
					Invoke (_button.name.Substring (3), 0);
				}
			});
		});
	}

	void Close ()
	{
		Hide (delegate {
			if (onClose != null) {
				onClose ();
			}
		});
	}
    void RequestLanguageSelect(int languageId) {
        var loading = GlobalSceneManager.ShowLoading(true);
        SingletonMonoBehaviour<ApiManager>.Instance.RequestLanguageSelect(
            languageId,
            () => {
                if (loading != null) {
                    loading.Hide();   
                }
                GlobalSceneManager.ReloadLoginScene();
            },
            () => {
                if (loading != null) {
                    loading.Hide();
                }
            }
        );
    }
    void Select() {
        var langDataList = SingletonMonoBehaviour<MasterDataManager>.Instance.LanguageList;
        // The dropdown value doubles as an index into the same list the options were built from.
        var langData = langDataList[langsDropDown.value];
        RequestLanguageSelect(langData.LanguageId);
    }

	public static void Show (Action onClose = null)
	{
        var parent = SingletonMonoBehaviour<GameManager>.Instance.IsInGame ? SingletonMonoBehaviour<GameUIManager>.Instance.ModalWrap : SingletonMonoBehaviour<UIManager>.Instance.m_ModalObj;
        PrefabManager.LoadPrefab(ModalName.MODAL_LANGUAGE, parent, (GameObject instance) => {
            var modal = instance.AddComponent<ModalLanguageIndividual>();
            if (onClose != null) {
                modal.onClose = onClose;
            }
            if (SingletonMonoBehaviour<GameManager>.Instance.IsInGame) {
                GameUIManager.ShowModal(modal);
            } else {
                UIManager.ShowModal(modal);
            }
        });
    }
}
}
