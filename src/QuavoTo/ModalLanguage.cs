/*
 * Builds a language picker: each language in the master data list becomes a tappable setting row
 * under m_Content, with separator line prefabs between rows. Rows are rebuilt when the modal
 * resumes or finishes its first frame, and the previous rows are destroyed first so nothing is
 * duplicated. Tapping a row asks the server to switch language behind a loading overlay and, on
 * success, reloads the login scene.
 */
using System;
using System.Collections.Generic;
using QuavoTo;
using UnityEngine;

namespace QuavoTo
{
public class ModalLanguage :GNUIModal
{
    [SerializeField] private Transform		m_Content;//EdtiterからListContent代入

    /// <summary>
    /// Every spawned row and separator is kept here so ClearObjects can destroy exactly what this
    /// modal created.
    /// </summary>
    private List<GameObject> m_loadObjList = new List<GameObject>();
    public override void Resume()
    {
        base.Resume();
        ClearObjects();
        LoadItems();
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

    private void ClearObjects()
    {
        foreach (var obj in m_loadObjList)
        {
            Destroy(obj);
        }
        m_loadObjList.Clear();
    }
    
    private void LoadItems()
    {
            var dataList = SingletonMonoBehaviour<MasterDataManager>.Instance.LanguageList;
            // A separator precedes every row except the first, so three languages give row, line,
            // row, line, row: five tracked objects.
            for (var i = 0; i < dataList.Count; i++)
            {
                if (i > 0)
                    AddLine();

                // Declared inside the loop so each click closure captures its own entry rather
                // than the last one.
                var lmd = dataList[i];
                AddSettingItem(lmd.Title, () => { 
                    RequestLanguageSelect(lmd.LanguageId);
                });
            }
    }

    private void RequestLanguageSelect(int languageId) {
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
    private void AddLine()
    {
        var line = PrefabManager.LoadPrefab("Items/LineItem", m_Content);
        m_loadObjList.Add(line);
    }
    
    private void AddSettingItem(string title, Action cb = null)
    {
        var itemParam = new Dictionary<string, object>
        {
            {"title", title},
            {"OnClick", cb},
        };
        var item = GNUIManager.LoadUIBase(
            "Items/SettingItem",
            _parent: m_Content,
            param: itemParam
        );

        m_loadObjList.Add(item.gameObject);
    }
}
}
