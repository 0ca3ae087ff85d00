/*
 * Builds the settings modal's list of entries, spawning each one into m_Content and tracking it in
 * m_SettingObjList so the whole list can be destroyed and rebuilt. Opening the modal stops
 * auto-play and clears old entries, and the list is filled one frame later. Resume clears the list
 * and refills it the same way. Every build gets the rename entry. Debug builds also get entries
 * for auto-play, chapter change, jump and a debug-info toggle, each followed by a separator line.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace QuavoTo {
public class GameSettingUI :GNUIModal {
    [SerializeField]
    private Transform m_Content;
    /// <summary>
    /// Holds every spawned entry and separator. ClearObjects destroys only what is listed here, so
    /// anything else under m_Content survives a rebuild.
    /// </summary>
    private List<GameObject> m_SettingObjList = new List<GameObject>();

    public override void Init() {
        base.Init();
        // LoadItems only appends, so clearing here and in Resume keeps a reopened modal from
        // showing entries twice.
        ClearObjects();
        SingletonMonoBehaviour<GameManager>.Instance.AutoStop();
    }

    public override void ExecuteAfterOneFrame() {
        base.ExecuteAfterOneFrame();
        LoadItems();
    }

    void ClearObjects() {
        foreach(var setting in m_SettingObjList) {
            UnityEngine.Object.Destroy(setting);
        }
        m_SettingObjList.Clear();
    }

    public override void Resume() {
        ClearObjects();
        LoadItems();
    }

    public void OpenNameSetting() {
        StartCoroutine(GameUIManager.OpenInputNickName(true));
    }

    void LoadItems() {
        AddSettingItem(SingletonMonoBehaviour<MasterDataManager>.Instance.I18N("SETTING_NAME"), "Items/SettingItems/RenameItem", () => {
            OpenNameSetting();
        });
        AddLine();
        if(SingletonMonoBehaviour<DebugManager>.Instance.IsDebugBuild) {
            AddSettingItem("AUTO", "Items/SettingItem", () => {
                SingletonMonoBehaviour<GameManager>.Instance.Auto();
                Hide();
            });
            AddLine();
            AddSettingItem("CHAPTER CHANGE", "Items/SettingItem", () => {
                GameUIManager.ShowModal(ModalName.MODAL_CHAPTER_LIST);
            });
            AddLine();
            AddSettingItem("JUMP TO", "Items/SettingItem", () => {
                StartCoroutine(GameUIManager.OpenInputJumpCommand());
            });
            AddLine();
            AddSettingItemToggle("SHOW DEBUG INFO", SingletonMonoBehaviour<DebugManager>.Instance.ShowDebugInfo, "Items/SettingItemToggle", (bool newVal) => {
                SingletonMonoBehaviour<DebugManager>.Instance.ShowDebugInfo = newVal;
                SingletonMonoBehaviour<GameUIManager>.Instance.InGameDebugUI.gameObject.SetActive(newVal);
            });
            AddLine();
        }
    }

    void AddLine() {
        var line = PrefabManager.LoadPrefab("Items/LineItem", m_Content);
        m_SettingObjList.Add(line);
    }

    void AddSettingItem(string title, string item = "Items/SettingItem", System.Action cb = null) {
        var initData = new Dictionary<string, object>();
        initData["title"] = title;
        initData["OnClick"] = cb;
        var ui = GNUIManager.LoadUIBase(item, m_Content, initData);
        m_SettingObjList.Add(ui.gameObject);
    }

    /// <summary>
    /// toggleVar only sets the starting state. It is applied before the listener is attached, so
    /// showing the entry does not call cb. Afterwards cb receives the toggle's new value from
    /// onValueChanged, and the row's OnClick passes the toggle's current isOn.
    /// </summary>
    void AddSettingItemToggle(string title, bool toggleVar, string item = "Items/SettingItemToggle", System.Action<bool> cb = null) {
        var initData = new Dictionary<string, object>();
        var ui = GNUIManager.LoadUIBase(item, m_Content, initData);
        var tgl = ui.GetComponentInChildren<Toggle>();
        tgl.isOn = toggleVar;
        initData["title"] = title;
        initData["OnClick"] = (System.Action)(() => {
            if(cb != null) {
                cb(tgl.isOn);
            }
        });
        tgl.onValueChanged.AddListener((bool newVal) => {
            if(cb != null) {
                cb(newVal);
            }
        });
        m_SettingObjList.Add(ui.gameObject);
    }

}
}
