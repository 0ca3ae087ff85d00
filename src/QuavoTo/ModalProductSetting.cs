/*
 * Builds a per-drama settings panel inside m_Content from the DramaMasterData passed in Data. It
 * adds a reset row when the prologue's beginning save exists, a delete row when the drama's asset
 * package exists, and a toggle for downloading everything first. Every row and divider is tracked
 * in m_SettingObjList so ClearObjects can destroy it before a rebuild. Init clears the list and
 * reads the stored download-first flag, ExecuteAfterOneFrame builds the rows, and Resume clears
 * and builds again. Reset and delete each wait for a confirmation message modal, and deletion ends
 * in Resume so the rows match the assets that remain.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace QuavoTo
{
    public class ModalProductSetting : GNUIModal
    {
        [SerializeField] private Transform m_Content;

        /// <summary>
        /// Every row and divider spawned by LoadItems, kept so ClearObjects can destroy them.
        /// </summary>
        private List<GameObject> m_SettingObjList = new List<GameObject>();

        /// <summary>
        /// Cached per-drama download-first setting; Init reads it and the toggle callback updates
        /// it before saving, so a rebuild by Resume shows the latest value.
        /// </summary>
        private bool downloadAssetFirstFlg;

        public override void Init()
        {
            base.Init();
            // Destroys rows left from an earlier showing so LoadItems does not append duplicates.
            ClearObjects();
            var dmd = (DramaMasterData)Data["DramaMasterData"];
            downloadAssetFirstFlg = SingletonMonoBehaviour<UserDataManager>.Instance.UserLocal.IsDownloadFirst(dmd.DramaId);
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

        public override void Resume()
        {
            ClearObjects();
            LoadItems();
        }


        private void ResetPrologueProgress()
        {
            SingletonMonoBehaviour<UIManager>.Instance.ShowMessageModal(SingletonMonoBehaviour<MasterDataManager>.Instance.I18N("EPISODE_DATA_RESET"), string.Empty, () =>
            {
                var dmd = (DramaMasterData)Data["DramaMasterData"];
                // Runs only after the user confirms; the reset request is sent only when a
                // beginning save for the prologue exists and loads as non-null, otherwise nothing
                // happens and no loader is shown.
                if (SingletonMonoBehaviour<GameManager>.Instance.ExistsSaveData(dmd.DramaId, dmd.PrologueEpisodeId, (int)SaveFlags.BEGINNING))
                {
                    UserSaveData lsd = SingletonMonoBehaviour<GameManager>.Instance.LoadSaveData(dmd.DramaId, dmd.PrologueEpisodeId, (int)SaveFlags.BEGINNING);
                    if (lsd != null)
                    {
                        var loading = GlobalSceneManager.ShowLoading(); 
                        // Both callbacks hide the loader, so it closes whichever of the two the
                        // request calls; the null checks let this go ahead when no loader was
                        // created.
                        SingletonMonoBehaviour<ApiManager>.Instance.RequestUserStoryReset(lsd, () =>
                        {
                            if (loading != null)
                            {
                                loading.Hide();
                            }
                        }, () =>
                        {
                            if (loading != null)
                            {
                                loading.Hide();
                            }
                        });
                    }
                }
            }, () =>
            {
            }, true);
        }

        private void DeleteDramaFile()
        {
            SingletonMonoBehaviour<UIManager>.Instance.ShowMessageModal(SingletonMonoBehaviour<MasterDataManager>.Instance.I18N("DRAMA_DATA_DELETE"), string.Empty, () =>
            {
                StartCoroutine(DeleteAssets());
            }, () =>
            {
            }, true);
        }

        IEnumerator DeleteAssets()
        {
            var loading = GlobalSceneManager.ShowLoading(); 
            var dmd = (DramaMasterData)Data["DramaMasterData"];
            GameManager.DeleteAssets(dmd.PackageName);

            // Keeps the loader up for half a second after the delete call before the list is
            // rebuilt.
            yield return new WaitForSeconds(0.5f);
            if (loading != null)
            {
                loading.Hide();
            }
            // Rebuilding checks ExistAssets again, so the delete row drops out once the package is
            // gone.
            Resume();
        }

        private void LoadItems()
        {
            var dmd = (DramaMasterData)Data["DramaMasterData"];
            if (SingletonMonoBehaviour<GameManager>.Instance.ExistsSaveData(dmd.DramaId, dmd.PrologueEpisodeId, (int)SaveFlags.BEGINNING))
            {
                // Dramas with more than one episode label the row as a prologue reset: 3 episodes
                // gives PROLOGUE_RESET, a single episode gives EPISODE_RESET.
                var title = dmd.EpisodeList.Count > 1 ? SingletonMonoBehaviour<MasterDataManager>.Instance.I18N("PROLOGUE_RESET") : SingletonMonoBehaviour<MasterDataManager>.Instance.I18N("EPISODE_RESET");
                AddSettingItem(title, "Items/SettingItems/ResetItem", () =>
                {
                    ResetPrologueProgress();
                });
            }
            // This divider is added even when no reset row comes before it.
            AddLine();

            if (GameManager.ExistAssets(dmd.PackageName))
            {
                AddSettingItem(SingletonMonoBehaviour<MasterDataManager>.Instance.I18N("DATA_DELETE"), "Items/SettingItems/DeleteItem", () =>
                {
                    DeleteDramaFile();
                });
                AddLine();
            }

            // Changing the toggle saves the flag to local user data at once; there is no separate
            // confirm step.
            AddSettingItemToggle(SingletonMonoBehaviour<MasterDataManager>.Instance.I18N("DOWNLOAD_ALL_FIRST"), "Items/SettingItems/DownloadAllItem", downloadAssetFirstFlg, flg =>
            {
                downloadAssetFirstFlg = flg;
                SingletonMonoBehaviour<UserDataManager>.Instance.UserLocal.SetDownloadFirstFlg(dmd.DramaId, downloadAssetFirstFlg);
                SingletonMonoBehaviour<UserDataManager>.Instance.SaveUserLocalData();
            });
        }

        private void AddLine()
        {
            var go = PrefabManager.LoadPrefab("Items/LineItem", m_Content);
            m_SettingObjList.Add(go);
        }

        private void AddSettingItem(string title, string item = "Items/SettingItem", Action cb = null)
        {
            var args = new Dictionary<string, object>();
            args["title"] = title;
            args["OnClick"] = cb;
            var go = GNUIManager.LoadUIBase(item, m_Content, args);
            m_SettingObjList.Add(go.gameObject);
        }


        private void AddSettingItemToggle(string title, string item, bool toggleVar, Action<bool> cb = null)
        {
            var args = new Dictionary<string, object>();
            var go = GNUIManager.LoadUIBase(item, m_Content, args);

            var tgl = go.GetComponentInChildren<Toggle>();
            // isOn is set before the listener is attached, so restoring the saved value does not
            // fire cb or resave the flag.
            tgl.isOn = toggleVar;

            args["title"] = title;

            // OnClick reports the toggle's state at click time rather than a value captured when
            // the row was built.
            args["OnClick"] = new Action(() =>
            {
                if (cb != null)
                {
                    cb(tgl.isOn);
                }
            });

            tgl.onValueChanged.AddListener(delegate (bool newVal) {
                if (cb != null)
                {
                    cb(newVal);
                }
            });

            m_SettingObjList.Add(go.gameObject);

        }
    }
}
