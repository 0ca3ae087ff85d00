/*
 * Builds the app-wide settings list inside m_Content. It adds a user settings row, a language row
 * when more than one language exists, social, terms, privacy and contact links, and a debug row in
 * debug builds. Rows and dividers are tracked in m_SettingObjList; Init destroys rows from a
 * previous showing and ExecuteAfterOneFrame builds them again. Each row gets its title and click
 * callback through an argument dictionary passed to GNUIManager.LoadUIBase.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace QuavoTo
{
    public class ModalSetting : GNUIModal
    {
        [SerializeField] private Transform m_Content;

        /// <summary>
        /// Every row and divider created by LoadItems, kept so ClearObjects can destroy them.
        /// </summary>
        private List<GameObject> m_SettingObjList = new List<GameObject>();


        public override void Init()
        {
            base.Init();
            // Without this clear, reopening the modal would append a second full set of rows.
            ClearObjects();
        }

        public override void ExecuteAfterOneFrame()
        {
            base.ExecuteAfterOneFrame();
            LoadItems();
        }

        private void ClearObjects()
        {
            foreach (var item in m_SettingObjList)
            {
                Destroy(item);
            }
            // Emptying the list after the destroys keeps a later call from touching already
            // destroyed objects.
            m_SettingObjList.Clear();
        }

        private void LoadItems(bool debugOpts = false)
        {
            AddSettingItem(SingletonMonoBehaviour<MasterDataManager>.Instance.I18N("USER_SETTING_TITLE"), "Items/SettingItems/UserSettingItem", () =>
            {
                UIManager.ShowModal(ModalName.MODAL_USER_SETTING); 
            });
            
            // The language row and its divider appear only when more than one language can be
            // chosen.
            if (SingletonMonoBehaviour<MasterDataManager>.Instance.LanguageList.Count > 1)
            {
                AddLine();
                // The label is the localized SETTING_LANGUAGE text, given the user's current
                // language id.
                AddSettingItem(SingletonMonoBehaviour<MasterDataManager>.Instance.I18N("SETTING_LANGUAGE", SingletonMonoBehaviour<UserDataManager>.Instance.UserStatus.LanguageId), "Items/SettingItems/LanguageItem", () =>
                {
                    UIManager.ShowModal(ModalName.MODAL_LANGUAGE);
                });
            }

            AddLine();
            AddSettingItem("Facebook", "Items/SettingItems/FacebookItem", () =>
            {
                Application.OpenURL("https://www.facebook.com/examplestudio");
            });
            AddLine();
            AddSettingItem("Instagram", "Items/SettingItems/InstagramItem", () =>
            {
                Application.OpenURL("https://www.instagram.com/examplestudio");
            });
            AddLine();
            AddSettingItem(SingletonMonoBehaviour<MasterDataManager>.Instance.I18N("TERMS_TITLE"), "Items/SettingItems/TermsItem", () =>
            {
                Application.OpenURL("https://www.studio.example/ja/terms");
            });
            AddLine();
            AddSettingItem(SingletonMonoBehaviour<MasterDataManager>.Instance.I18N("PRIVACY_POLICY_TITLE"), "Items/SettingItems/PrivacyPolicyItem", () =>
            {
                Application.OpenURL("https://www.studio.example/en/privacy-poilicy");
            });
            AddLine();
            AddSettingItem(SingletonMonoBehaviour<MasterDataManager>.Instance.I18N("CONTACT_TITLE"), "items/SettingItems/ContactItem", () =>
            {
                // Appends the user's identifier as the user_id query value, so the opened page
                // carries which user is asking.
                var url = "https://support.publisher.example/?user_id=" + SingletonMonoBehaviour<UserDataManager>.Instance.UserStatus.identifier;
                Application.OpenURL(url);
            });
            AddLine();
            // The debug entry and its trailing divider are added only in debug builds.
            if (SingletonMonoBehaviour<DebugManager>.Instance.IsDebugBuild)
            {
                AddSettingItem("Debug Options", "Items/SettingItem", () =>
                {
                    UIManager.ShowModal(ModalName.MODAL_DEBUG);
                });
                AddLine();
            }
        }

        private void AddLine()
        {
            // Dividers are plain prefabs rather than UI bases, so only the GameObject is tracked.
            var go = PrefabManager.LoadPrefab("Items/LineItem", m_Content);
            m_SettingObjList.Add(go);
        }

        /// <summary>
        /// The default prefab path and a null callback apply when the caller passes only a title.
        /// </summary>
        private void AddSettingItem(string title, string item = "Items/SettingItem", Action cb = null)
        {
            var args = new Dictionary<string, object>();
            args["title"] = title;
            args["OnClick"] = cb;
            var go = GNUIManager.LoadUIBase(item, m_Content, args);
            m_SettingObjList.Add(go.gameObject);
        }


        private void AddSettingItemToggle(string title, ref bool toggleVar, Action cb = null)
        {
            var args = new Dictionary<string, object>();
            args["title"] = title;
            args["OnClick"] = cb;
            var go = GNUIManager.LoadUIBase("Items/SettingItemToggle", m_Content, args);
   
            m_SettingObjList.Add(go.gameObject);
        }

    }
}
