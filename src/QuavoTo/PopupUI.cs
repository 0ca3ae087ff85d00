/*
 * General message and confirmation popup. Init copies an optional "message" from Data into both
 * layouts' text, then the caller picks a layout with ConfigureConfirm or ConfigureMessage. The
 * callbacks run at OnFinal. OnOk clears the cancel callback and OnCancel clears the ok callback,
 * so only the chosen one fires.
 */
using UnityEngine;
using UnityEngine.UI;

namespace QuavoTo
{
    /// <summary>
    /// 汎用メッセージ／確認パネル
    /// </summary>
    public class PopupUI : GNUIModal
    {
        [SerializeField]
        Text m_message = null;

        [SerializeField]
        Text m_confirmMessage = null;

        [SerializeField]
        GameObject ConfirmWrap;
        [SerializeField]
        GameObject MessageWrap;

        protected System.Action m_okCB;
        protected System.Action m_cancelCB;

        public override void Init()
        {
            base.Init();
            // Data may be null or lack "message", leaving the prefab text. A non-string value
            // makes the cast throw.
            if (Data != null && Data.ContainsKey("message"))
            {
                string message = (string)Data["message"];
                SetMessage(message);
            }
        }

        public void ConfigureConfirm(System.Action okCB = null)
        {
            // The confirm layout carries only an ok callback, so any earlier cancel callback is
            // dropped.
            m_okCB = okCB;
            m_cancelCB = null;
            ConfirmWrap.SetActive(true);
            MessageWrap.SetActive(false);
        }

        public void ConfigureMessage(System.Action okCB = null, System.Action cancelCB = null)
        {
            m_okCB = okCB;
            m_cancelCB = cancelCB;
            ConfirmWrap.SetActive(false);
            MessageWrap.SetActive(true);
        }

        void SetMessage(string message)
        {
            // Both texts get the message, so whichever layout is active shows it.
            m_message.text = message;
            m_confirmMessage.text = message;
        }

        // Update is called once per frame
        void Update()
        {

        }


        /// <summary>
        /// If the popup finishes without OnOk or OnCancel, both stored callbacks run, ok first.
        /// Both run before the base teardown.
        /// </summary>
        public override void OnFinal()
        {
            if (m_okCB != null)
            {
                m_okCB();
            }
            if (m_cancelCB != null)
            {
                m_cancelCB();
            }
            base.OnFinal();
        }

        public void OnOk()
        {
            m_cancelCB = null;
            Hide();

        }
        public void OnCancel()
        {
            m_okCB = null;
            Hide();
        }

    }
}
