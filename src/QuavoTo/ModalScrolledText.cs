/*
 * Shows a long text in a dynamic vertical scroll view with a close button. Show opens the modal
 * through the in-game or the regular UI manager, depending on IsInGame, and stores the text. One
 * frame later, Remap finds the child objects by name and attaches any missing components. LoadUI
 * then loads the text, wires closing to the button and to the resize event, and resets the
 * scrollbar.
 */
using UnityEngine;
using UnityEngine.UI;

#pragma warning disable 649
namespace QuavoTo
{
    public class ModalScrolledText : GNUIModal
    {
        private const string SCROLL_VIEW = "ScrollView";
        private const string BTN_CLOSE = "BtnClose";
        private const string PROTOTYPE_ITEM = "Prototype Item";
        private const string ITEM_LINE = "Title";

        private DynamicVScrollText dynamicScrollView;
        private Button btnClose;
        private DynamicScrollTextItem prototypeItem;
        private string textContent = string.Empty;

        public override void ExecuteAfterOneFrame()
        {
            base.ExecuteAfterOneFrame();
            Remap();
            LoadUI();
        }

        public override void Remap()
        {
            btnClose = transform.Child<Button>(BTN_CLOSE, true);
            // The prototype row gets a fresh DynamicScrollTextItem whose line points at its Title
            // text child.
            prototypeItem = transform.Child(PROTOTYPE_ITEM, true).gameObject.AddComponent<DynamicScrollTextItem>();
            prototypeItem.line = prototypeItem.transform.Child<Text>(ITEM_LINE, true);

            GameObject sv = transform.Child(SCROLL_VIEW, true).gameObject;
            // Reuses a scroll component already on the object and keeps an assigned item
            // prototype, falling back to the Prototype Item child.
            dynamicScrollView = sv.GetComponent<DynamicVScrollText>() ?? sv.AddComponent<DynamicVScrollText>();
            dynamicScrollView.itemPrototype = dynamicScrollView.itemPrototype ?? prototypeItem.GetComponent<RectTransform>();

            if (!sv.GetComponent<Velvero.ScrollbarHandleSize>())
                sv.AddComponent<Velvero.ScrollbarHandleSize>();

            sv.SetActive(true);
        }

        private void LoadUI()
        {
            dynamicScrollView.Load(textContent);
            dynamicScrollView.windowResizeEvent = Close;

            btnClose.onClick.AddListener(Close);
            // The layout is rebuilt before and after moving the scrollbar, so the value applies to
            // the loaded text's size and the result is laid out at once.
            Canvas.ForceUpdateCanvases();
            dynamicScrollView.GetComponentInChildren<Scrollbar>().value = 0f;
            Canvas.ForceUpdateCanvases();
        }

        private void onBtnClick(Button btn)
        {
            // Names starting with Btn dispatch to the method named by the rest; for example,
            // BtnClose invokes Close with no delay.
            iTween.PunchScale(btn.gameObject, new Vector3(0.8f, 0.5f), 0.4f);

            // Invoke
            if (btn.name.Left(3) == "Btn")
                Invoke(btn.name.Substring(3), 0);
        }

        private void Close()
        {
            Hide();
        }

        #region Public 
        public static void Show(string text)
        {
            var md = (SingletonMonoBehaviour<GameManager>.Instance.IsInGame ?
                GameUIManager.ShowModal<ModalScrolledText>(ModalName.MODAL_SCROLLED_TEXT) :
                UIManager.ShowModal<ModalScrolledText>(ModalName.MODAL_SCROLLED_TEXT)).GetComponent<ModalScrolledText>();

            // The text is read only by LoadUI from ExecuteAfterOneFrame, so it is assigned after
            // ShowModal returns.
            md.textContent = text;
        }
        #endregion
    }
}
