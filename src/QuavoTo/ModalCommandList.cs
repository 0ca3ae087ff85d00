/*
 * Lists every command of the active thread as a row and highlights the current one. Tapping a row
 * resumes play at that command. Rows are created under m_Content and tracked in m_SettingObjList,
 * so ClearObjects must run before each rebuild or rows would be duplicated. Init clears the rows,
 * the first fill happens one frame later, and Resume clears and refills.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace QuavoTo
{
    public class ModalCommandList : GNUIModal
    {
        [SerializeField]
        private Transform m_Content;

        /// <summary>
        /// Holds every row created here, so ClearObjects can destroy them all.
        /// </summary>
        private List<GameObject> m_SettingObjList = new List<GameObject>();

        private List<Command> CMDS
        {
            get
            {
                // Returns an empty list when there is no active thread or command list, so the
                // dialog shows no rows.
                return GameManager.Instance.ActiveThread != null && GameManager.Instance.ActiveThread.Commands != null ? GameManager.Instance.ActiveThread.Commands : new List<Command>();
            }
        }

        private int CCMDID
        {
            get
            {
                // Falls back to 1 when there is no active thread, so a command with Id 1 is then
                // highlighted.
                return GameManager.Instance.ActiveThread != null ? GameManager.Instance.ActiveThread.CommandId : 1;
            }
        }

        public override void Init()
        {
            base.Init();
            ClearObjects();
        }

        public override void ExecuteAfterOneFrame()
        {
            base.ExecuteAfterOneFrame();
            LoadItems();
        }


        void ClearObjects()
        {
            foreach (var item in m_SettingObjList)
            {
                Destroy(item);
            }
            m_SettingObjList.Clear();
        }

        public override void Resume()
        {
            ClearObjects();
            LoadItems();
        }

        private void LoadItems()
        {
            foreach(var cmd in CMDS)
            {
                var title = string.Empty;

                // The current command's text is wrapped in a red rich-text color tag that opens
                // here and closes after the text.
                if(CCMDID == cmd.Id)
                {
                    title += "<color=#FF1B00>";
                }

                title += cmd.ToString();
                if (CCMDID == cmd.Id)
                {
                    title += "</color>";
                }
                
                    // Each row's lambda captures its own cmd, because a C# foreach variable is
                    // fresh on each iteration, so tapping resumes at that row's Id.
                    AddSettingItem(title, () => {
                        GameManager.Instance.ResumeGame(cmd.Id);
                    }); ;
  
            }
        }

        void AddLine()
        {
            var line = PrefabManager.LoadPrefab("Items/LineItem", m_Content);
            m_SettingObjList.Add(line);
        }

        void AddSettingItem(string title, Action cb = null)
        {
            Dictionary<string, object> data = new Dictionary<string, object>();
            data["title"] = title;
            data["OnClick"] = cb;

            // The title and callback reach the row through the data dictionary, and the created
            // object is recorded for cleanup.
            var item = GNUIManager.LoadUIBase("Items/SettingItem", m_Content, data);
            m_SettingObjList.Add(item.gameObject);
        }

        void AddSettingItemToggle(string title, bool toggleVar, Action<bool> cb = null)
        {
            Dictionary<string, object> data = new Dictionary<string, object>();

            var item = GNUIManager.LoadUIBase("Items/SettingItemToggle", m_Content, data);
            var tgl = item.GetComponentInChildren<Toggle>();
            tgl.isOn = toggleVar;

            data["title"] = title;
            data["OnClick"] = new Action(() => {
                if(cb != null)
                {
                    cb(tgl.isOn);
                }
            });

            tgl.onValueChanged.AddListener((bool newVal) => {
                if (cb != null)
                {
                    cb(newVal);
                }
            });
            m_SettingObjList.Add(item.gameObject);
        }
    }
}
