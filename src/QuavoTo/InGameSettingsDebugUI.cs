/*
 * Builds a debug settings modal whose list of entries is rebuilt in code each time it opens or
 * resumes. Init stops auto-play, looks up the content container and close button by child name,
 * empties the container and wires the close button to Hide. The entries are added one frame later
 * in ExecuteAfterOneFrame, and Resume clears and re-adds them. Show routes through the in-game or
 * the out-of-game UI manager depending on whether a game is running.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace QuavoTo
{
    public class InGameSettingsDebugUI : GNUIModal
    {
        private const string CONTENT = "Content";
        private const string BTN_CLOSE = "BtnClose";

        [SerializeField]
        private Transform m_Content = null;
        [SerializeField]
        private Button m_BtnClose = null;

        /// <summary>
        /// Returns only the direct children of the content container, including inactive ones.
        /// GetComponentsInChildren also returns the container itself and deeper descendants, and
        /// the parent check filters those out.
        /// </summary>
        List<Transform> ItemObjList
        {
            get
            {
                return m_Content.GetComponentsInChildren<Transform>(true).Where(c => c.transform.parent == m_Content).ToList();
            }
        }

        // Use this for initialization
        public override void Init()
        {
            base.Init();
            // Auto-play is stopped as soon as the modal initializes.
            SingletonMonoBehaviour<GameManager>.Instance.AutoStop();
            // Must run before ClearObjects and the listener setup, because both dereference the
            // fields that Remap reassigns.
            Remap();
            // Init only empties the container. The entries are added later, in
            // ExecuteAfterOneFrame.
            ClearObjects();
            m_BtnClose.onClick.AddListener(() =>
            {
                Hide();
            });
        }

        private void Remap()
        {
            // These are lookups by child name, so renaming "Content" or "BtnClose" in the prefab
            // breaks them.
            m_Content = transform.Child(CONTENT);
            m_BtnClose = transform.Child<Button>(BTN_CLOSE);
        }

        public override void ExecuteAfterOneFrame()
        {
            base.ExecuteAfterOneFrame();
            LoadItems();
        }

        void ClearObjects()
        {
            m_Content.DestroyChildren();
        }

        public override void Resume()
        {
            // Clearing first keeps a resumed modal from listing each entry twice.
            ClearObjects();
            LoadItems();
        }

        void LoadItems()
        {
            AddSettingItem("JUMP TO", () =>
                {
                    StartCoroutine(
                        GameUIManager.OpenInputJumpCommand()
                    );
                }
            );
            AddLine();
            // The toggle starts from DebugManager's current flag. A change writes that flag and
            // also shows or hides the in-game debug overlay.
            AddSettingItemToggle("SHOW DEBUG INFO", SingletonMonoBehaviour<DebugManager>.Instance.ShowDebugInfo, (newVal) =>
            {
                SingletonMonoBehaviour<DebugManager>.Instance.ShowDebugInfo = newVal;
                SingletonMonoBehaviour<GameUIManager>.Instance.InGameDebugUI.gameObject.SetActive(newVal);
            });
            AddLine();
            AddSettingItem("AUTO", () =>
            {
                SingletonMonoBehaviour<GameManager>.Instance.Auto();
                Hide();
            });
            AddLine();
            AddSettingItem("CHAPTER CHANGE", () =>
            {
                GameUIManager.ShowModal(ModalName.MODAL_CHAPTER_LIST, null);
            });
            AddLine();
            AddSettingItem("MORE OPTIONS", () =>
            {
                GameUIManager.ShowModal<ModalDebug>(ModalName.MODAL_DEBUG, null);
            });
        }

        void AddLine()
        {
            // Each separator is appended as the next child of the container, so the order of calls
            // in LoadItems decides the layout order.
            PrefabManager.LoadPrefab("Items/LineItem", m_Content);
        }

        void AddSettingItem(string title, System.Action cb = null)
        {
            // The item receives its label and click action through this dictionary, under the keys
            // "title" and "OnClick".
            var data = new Dictionary<string, object>();
            data["title"] = title;
            data["OnClick"] = cb;
            GNUIManager.LoadUIBase("Items/SettingItem", m_Content, data);
        }

        void AddSettingItemToggle(string title, bool toggleVar, System.Action<bool> cb = null)
        {
            var data = new Dictionary<string, object>();
            // Unlike AddSettingItem, the item is loaded with an empty dictionary that is filled
            // only afterwards. This is because the click wrapper needs the Toggle found inside the
            // created item.
            var item = GNUIManager.LoadUIBase("Items/SettingItemToggle", m_Content, data);
            var tgl = item.GetComponentInChildren<Toggle>();
            // isOn is set before the onValueChanged listener is attached, so the initial value
            // does not invoke cb.
            tgl.isOn = toggleVar;

            data["title"] = title;
            // The click wrapper reads the toggle's current state. The value-changed listener below
            // passes the new value to the same cb.
            data["OnClick"] = new System.Action(() =>
            {
                if(cb != null)
                {
                    cb(tgl.isOn);
                }
            });
            tgl.onValueChanged.AddListener((newVal) =>
            {
                    if (cb != null)
                    {
                        cb(newVal);
                    }
            });
        }

        public static void Show()
        {
            if (SingletonMonoBehaviour<GameManager>.Instance.IsInGame)
            {
                GameUIManager.ShowModal<InGameSettingsDebugUI>(ENGINE_V1_COMPONENT.IN_GAME_SETTINGS_DEBUG_UI, null);
            }
            else
            {
                UIManager.ShowModal<InGameSettingsDebugUI>(ENGINE_V1_COMPONENT.IN_GAME_SETTINGS_DEBUG_UI, null);
            }
        }
    }

}
