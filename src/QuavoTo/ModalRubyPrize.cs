/*
 * Shows a one-button message modal whose text, optional title and OK callback are read from Data
 * one frame after opening. OnOK runs that callback first and then hides the modal.
 */
using UnityEngine;
using UnityEngine.UI;

namespace QuavoTo
{
    public class ModalRubyPrize : GNUIModal
    {
        [SerializeField] private Text m_Message;
        [SerializeField] private Text m_Title;

        private System.Action cbOk;

        private void Awake()
        {
        }

        public override void Init()
        {
            base.Init();
            m_Message.text = string.Empty;
        }

        public override void ExecuteAfterOneFrame()
        {
            base.ExecuteAfterOneFrame();
            // Both cbOk and message must be present or nothing is applied, leaving the blank text
            // set by Init; title is optional.
            if (Data != null && Data.ContainsKey("cbOk") && Data.ContainsKey("message"))
            {
                if (m_Message != null)
                {
                    m_Message.text = (string)Data["message"];
                }
                if (m_Title != null && Data.ContainsKey("title"))
                {
                    m_Title.text = (string)Data["title"];
                }
                cbOk = (System.Action)Data["cbOk"];
            }
        }

        /// <summary>
        /// With no callback supplied, OK just hides the modal.
        /// </summary>
        public void OnOK()
        {
            if (cbOk != null)
            {
                cbOk();
            }
            Hide();
        }
    }
}
