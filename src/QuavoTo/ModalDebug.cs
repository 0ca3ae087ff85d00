/*
 * A developer tools dialog with a list of buttons and one toggle. They switch server, clear cached
 * files, open a web view, reset data through debug API calls, and grant Ruby or tickets. Show
 * chooses the in-game or out-of-game UI manager to open it. Init clears old rows and the rows are
 * built one frame later. Each network action shows a loading overlay and hides it on both success
 * and failure. Grants first ask for a number through an input dialog whose validator accepts only
 * positive integers.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;
using TextAsset = UnityEngine.TextAsset;
using LitJson;
using UTJ.MiniJSON;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using QuavoTo;

namespace QuavoTo
{
    public class ModalDebug : GNUIModal
    {
        [SerializeField]
        private Transform m_Content;
        /// <summary>
        /// debug画面を開く
        /// </summary>
        public static void Show()
        {
            // Both branches open the same component. Only the manager differs, chosen by whether a
            // game is running.
            if (GameManager.Instance.IsInGame)
            {
                GameUIManager.ShowModal<ModalDebug>(ENGINE_V1_COMPONENT.IN_GAME_SETTINGS_DEBUG_UI);
            }
            else
            {
                UIManager.ShowModal<ModalDebug>(ENGINE_V1_COMPONENT.IN_GAME_SETTINGS_DEBUG_UI);
            }
        }

        //-------------------------------------------------------------------------------------------------
        // member
        //-------------------------------------------------------------------------------------------------

        /// <summary>
        /// 配置した設定アイテム一覧
        /// </summary>
        private List<GameObject> m_SettingObjList = new List<GameObject>();


        //-------------------------------------------------------------------------------------------------
        // lifecycle event
        //-------------------------------------------------------------------------------------------------
        /// <summary>
        /// 初期化
        /// </summary>
        public override void Init()
        {
            base.Init();

            // Removes rows left from an earlier fill before LoadItems runs one frame later.
            ClearObjects();
        }

        public override void ExecuteAfterOneFrame()
        {
            base.ExecuteAfterOneFrame();

            LoadItems();
        }


        Texture2D texture;

        void ClearObjects()
        {
            foreach (var item in m_SettingObjList)
            {
                Destroy(item);
            }
            m_SettingObjList.Clear();

        }

        IEnumerator DeleteCache()
        {
            // Shows the overlay, deletes the temporary cache path, then waits half a second before
            // hiding the overlay.
            var loading = GlobalSceneManager.ShowLoading(true);
            FileUtil.Delete(FileIOManager.TemporaryCachePath);
            yield return new WaitForSeconds(0.5f);
            if(loading != null)
            {
                loading.Hide();
            }
        }

        void LoadItems()
        {
            // Switching server saves the flag, reloads the local and status data, and then reloads
            // the login scene so play continues from a fresh login.
            AddSettingItemToggle("use Dev Server: ", UserDataManager.Instance.UseDev, (bool newVal) => {
                UserDataManager.Instance.UseDev = newVal;
                UserDataManager.Instance.SaveUserLocalData();
                UserDataManager.Instance.LoadUserLocalData();
                UserDataManager.Instance.LoadUserStatusData();
                GlobalSceneManager.ReloadLoginScene();
            });
            AddLine();


            AddSettingItem("Delete Cache Files", () => {
                // Runs as a coroutine so the half-second wait does not block the frame.
                StartCoroutine(DeleteCache());
            });
            AddLine();

            AddSettingItem("Open Web View", () => {
                ModalNews.Show();
            });
            AddLine();

            // On success the login scene reloads. On failure only the overlay is hidden.
            AddSettingItem("Init Flag", () => {
                var loading = GlobalSceneManager.ShowLoading(true);
                ApiManager.Instance.RequestDebugInit(() => {
                    if (loading != null)
                    {
                        loading.Hide();
                    }
                    GlobalSceneManager.ReloadLoginScene();
                },
                () => {
                    if (loading != null)
                    {
                        loading.Hide();
                    }
                });
            });
            AddLine();


            // Unlike Init Flag, success here reloads no scene.
            AddSettingItem("Init Assets", () => {
                var loading = GlobalSceneManager.ShowLoading(true);
                ApiManager.Instance.RequestDebugAssetInit(
                () => {
                    if (loading != null)
                    {
                        loading.Hide();
                    }
                },
                () => {
                    if (loading != null)
                    {
                        loading.Hide();
                    }
                });
            });

            // Accepts only text that parses to an int above zero: "50" passes, while "0", "-3" and
            // "abc" fail.
            Func<string, bool> validate = (string value) => {
                int result;
                if (int.TryParse(value, out result))
                {
                    return result > 0;
                }
                return false;
            };


            AddLine();
            Action<string> cbRubyOK = (string value) =>
            {
                int num;
                // Parses again because it receives the raw string. It differs from the ticket
                // callback only in the first argument, 4 here and 7 there.
                if (int.TryParse(value, out num))
                {
                    var loading = GlobalSceneManager.ShowLoading(true);
                    ApiManager.Instance.RequestDebugAssetGrant(4, num,
                    () =>
                    {
                        if (loading != null)
                        {
                            loading.Hide();
                        }
                    },
                    () =>
                    {
                        if (loading != null)
                        {
                            loading.Hide();
                        }
                    });
                }
            };
            AddSettingItem("Ruby付与", () => {
                // In a game, the generic input modal gets the callback and validator under "cbOk"
                // and "validateFunc". Outside a game, the input helper takes a prompt, the
                // callback and the validator directly.
                if (GameManager.Instance.IsInGame)
                {
                    var data = new Dictionary<string, object>();
                    data.Add("cbOk", cbRubyOK);
                    data.Add("validateFunc", validate);
                    GameUIManager.ShowModal<ModalInput>(ModalName.MODAL_INPUT, data);
                }
                else
                {
                    UIManager.ShowInputModal("付与するRuby数", cbRubyOK, validate);
                }
            });
            AddLine();

             // Same flow as the Ruby grant, with 7 as the first argument.
             Action<string> cbTicketOK = (string value) =>
            {
                int num;
                if (int.TryParse(value, out num))
                {
                    var loading = GlobalSceneManager.ShowLoading(true);
                    ApiManager.Instance.RequestDebugAssetGrant(7, num,
                    () =>
                    {
                        if (loading != null)
                        {
                            loading.Hide();
                        }
                    },
                    () =>
                    {
                        if (loading != null)
                        {
                            loading.Hide();
                        }
                    });
                }
            };
            AddSettingItem("Ticket付与", () => {
                if (GameManager.Instance.IsInGame)
                {
                    var data = new Dictionary<string,object>();
                    data.Add("cbOk", cbTicketOK);
                    data.Add("validateFunc", validate);
                    GameUIManager.ShowModal<ModalInput>(ModalName.MODAL_INPUT, data);
                }
                else
                {
                    UIManager.ShowInputModal("付与するTicket数", cbTicketOK, validate);
                }
            });

            
        }


        void AddLine()
        {
            // Adds a separator prefab under m_Content and tracks it so ClearObjects removes it
            // too.
            var line = PrefabManager.LoadPrefab("Items/LineItem", m_Content);
            m_SettingObjList.Add(line);
        }

        void AddSettingItem(string title, Action cb = null)
        {
            // Passes the title and click callback to the SettingItem row through its data
            // dictionary.
            Dictionary<string, object> data = new Dictionary<string, object>();
            data["title"] = title;
            data["OnClick"] = cb;

            var item = GNUIManager.LoadUIBase("Items/SettingItem", m_Content, data);
            m_SettingObjList.Add(item.gameObject);
        }

        void AddSettingItemToggle(string title, bool toggleVar, Action<bool> cb = null)
        {
            Dictionary<string, object> data = new Dictionary<string, object>();

            var item = GNUIManager.LoadUIBase("Items/SettingItemToggle", m_Content, data);
            var tgl = item.GetComponentInChildren<Toggle>();
            // The starting value is set before the listener is added, so this assignment does not
            // fire the callback.
            tgl.isOn = toggleVar;

            data["title"] = title;
            // The OnClick entry reports the toggle's current state, while onValueChanged passes
            // each new value as it changes.
            data["OnClick"] = new Action(() => {
                if (cb != null)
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
