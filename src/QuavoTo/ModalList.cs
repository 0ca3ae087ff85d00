/*
 * Dropdown selection modal driven by a parameter dictionary. ExecuteAfterOneFrame relinks its
 * child widgets by name, copies the title, message, options and default choice from Data, and
 * stores the onSelect callback. Select reports the chosen index through that callback and then
 * hides the modal. Callers either pass the dictionary directly or use the string overload, which
 * fills every key the setup reads.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using System.Linq;

namespace QuavoTo
{
    public class ModalList : GNUIModal
    {
        const string BTN_BLOCK = "block";

        [SerializeField]
        Text title;
        [SerializeField]
        Text message;
        [SerializeField]
        Dropdown dropdownField;

        System.Action<int> onSelect;

        public override void ExecuteAfterOneFrame()
        {
            base.ExecuteAfterOneFrame();
            Remap();
            if (Data != null) {
                title?.SetText(Data.GetValueOrDefault("title")?.ToString());
                message.SetText(Data.GetValueOrDefault("message")?.ToString());
                onSelect = (System.Action<int>)Data.GetValueOrDefault("onSelect");
                // The bool casts here and in OnCancel require an allowHide entry, and options must
                // be a List<string>; the string overload of Show always supplies both.
                transform.Child<Button>("BtnHide", true)?.gameObject.SetActive((bool)Data.GetValueOrDefault("allowHide"));

                dropdownField.options=((List<string>)Data.GetValueOrDefault("options")).Select(i=>new Dropdown.OptionData(i)).ToList();
                var defaultValue = Data.GetValueOrDefault("defaultValue")?.ToString();
                // The default is matched by option text, so options A, B, C with defaultValue B
                // select index 1.
                dropdownField.value=dropdownField.options.FindIndex(option=>option.text==defaultValue);
            }

            // Tapping the backdrop block closes the modal only when allowHide is true.
            transform.Child<Button>(BTN_BLOCK, true)?.onClick.AddListener(OnCancel);

            // An empty title, such as the string overload's default, hides the title object.
            title?.gameObject.SetActive(!string.IsNullOrEmpty(title.text));
        }

        public void OnCancel()
        {
            if ((bool)Data["allowHide"])
            {
                Hide();
            }
        }

        /// <summary>
        /// Child lookups by name replace any serialized references, so the prefab's child names
        /// must match these.
        /// </summary>
        public void Remap() {
            GenericBtnsMap();
            title = transform.Child<Text>("m_title", true);
            message = transform.Child<Text>("m_message", true);
            dropdownField = transform.Child<Dropdown>("m_dropdown", true);
        }

        public void Select()
        {
            onSelect?.Invoke(dropdownField.value);

            Hide();
        }

        public static void Show(IDictionary<string, object> paramList = null, System.Action<IDictionary<string, object>> callback = null)
        {
            if (SingletonMonoBehaviour<GameManager>.Instance.IsInGame)
            {
                GameUIManager.ShowModal<ModalList>(ModalName.MODAL_LIST, paramList, callback, false);
            }
            else
            {
                UIManager.ShowModal<ModalList>(ModalName.MODAL_LIST, paramList, callback, false);
            }
        }

        public static void Show(string message, List<string> options, string title = "", string defaultValue = "", System.Action<int> onSelect = null, bool allowHide = true)
        {
            Dictionary<string, object> param = new Dictionary<string, object>();
            param.Add("title", title);
            param.Add("message", message);
            param.Add("defaultValue", defaultValue);
            param.Add("onSelect", onSelect);
            param.Add("options", options);
            param.Add("allowHide", allowHide);
            Show(param);
        }
    }
}
