/*
 * A settings list row that shows a title and runs a click action, both taken from its Data once a
 * frame has passed.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

namespace QuavoTo {
    public class SettingItem : GNUIComponent {
        [SerializeField]
        Text m_Title;

        Action m_OnClick;
        //----------------
        // life cycle
        //----------------
        public void onClick(){
            if(m_OnClick != null){
                m_OnClick();
            }
        }

        public override void Init(){
            base.Init();
            SetTitle(string.Empty);
        }

        public override void ExecuteAfterOneFrame(){
            base.ExecuteAfterOneFrame();

            // The action is cleared first and restored only when Data holds both OnClick and
            // title. A row missing either entry does nothing on click and keeps its empty title.
            m_OnClick = null;
            if(Data != null){
                if(Data.ContainsKey(DataKeys.OnClick) && Data.ContainsKey(DataKeys.title)){
                    m_OnClick = (Action)Data[DataKeys.OnClick];
                    string title = (string)Data[DataKeys.title];
                    SetTitle(title);
                }
            }
        }

        /// <summary>
        /// Sets the title.
        /// </summary>
        /// <param name="title">Title.</param>
        public void SetTitle(string title){
            if(m_Title){
                m_Title.text = title;
            }
        }
    }
}
