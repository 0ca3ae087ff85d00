/*
 * In-game common menu modal whose button list is rebuilt in place for each view. Remap finds the
 * template buttons by name, moves them out of the option containers and hides them. Clear can then
 * destroy every container child while the templates survive for AddButton and AddLowerIcon to
 * clone. Each view loader records in prevView the view Back should return to, then clears and
 * rebuilds; LoadMainOptions is the root and leaves Back inert. When the modal is destroyed, the
 * "menu" ad is requested if the ad manager exists.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace QuavoTo
{
    public class ModalGameCommonMenu : GNUIModal
    {
        Transform ContentOpts;
        Transform LowerContOpts;

        Button OptBtn;
        Button OptBtnIco;
        Button LowerOptBtn;

        System.Action actualView = null;
        /// <summary>
        /// The view that Back rebuilds. It is null on the main view, where Back does nothing.
        /// </summary>
        System.Action prevView = null;

        /// <summary>
        /// Finds a template by name, reparents it to the given transform and deactivates it. It
        /// throws when the child is missing, so a renamed prefab child fails at Init. The
        /// reparenting matters because Clear destroys everything inside the containers.
        /// </summary>
        T ItemTemplate<T>(string childName, Transform parent) where T : Component
        {
            T button = transform.Child<T>(childName);

            if (button)
            {
                button.transform.parent = parent;
                button.gameObject.SetActive(false);
            }
            else
            {
                throw new System.Exception("Child not found: " + childName);
            }

            return button;
        }

        // Initialize.
        public override void Init()
        {
            base.Init();
            // Auto-play stops when the menu opens.
            SingletonMonoBehaviour<GameManager>.Instance.AutoStop();
            Remap();
            LoadMainOptions();
        }

        void Remap()
        {
            transform.Child<Button>("BtnHide").onClick.AddListener( Hide );
            transform.Child<Button>("block").onClick.AddListener( Hide );
            ContentOpts = transform.Child("Options");
            // Templates are parked beside the containers, not inside them, so Clear leaves them
            // intact.
            OptBtn = ItemTemplate<Button>("OptBtn", ContentOpts.transform.parent);
            OptBtnIco = ItemTemplate<Button>("OptBtnIco", ContentOpts.transform.parent);
            LowerContOpts = transform.Child("LowerOpts");
            LowerOptBtn = ItemTemplate<Button>("OptIco", LowerContOpts.transform.parent);
        }

        private void OnDestroy()
        {
            // Guarded by IsInstantiated, so nothing happens when the ad manager has not been
            // created. The completion callback is empty.
            if(SingletonMonoBehaviour<AdManager>.IsInstantiated()) { 
                SingletonMonoBehaviour<AdManager>.Instance.ShowAdData("menu", () =>
                {
                    // ここはコールバック
                });
            }
        }

        public static void Show()
        {
            GlobalSceneManager.ShowModal<ModalGameCommonMenu>(ModalName.MODAL_GAME_COMMON_MENU);
        }

        void Clear()
        {
            ContentOpts.DestroyChildren();
            LowerContOpts.DestroyChildren();
        }
        void LoadUserOptions()
        {
            // Back from this submenu returns to the main view. The ID button's empty action makes
            // it display-only.
            prevView = LoadMainOptions;
            Clear();
            AddButton($"ID : {SingletonMonoBehaviour<UserDataManager>.Instance.UserStatus.identifier}", () =>
            {

            });
            AddButton(SingletonMonoBehaviour<MasterDataManager>.Instance.I18N("BUTTON_USER_NAME"), OpenChangeName);
            AddButton(SingletonMonoBehaviour<MasterDataManager>.Instance.I18N("BUTTON_LANGUAGE"), () =>
            {
                GlobalSceneManager.ShowChangeLanguage();        // 言語選択画面
            });

            AddButton(SingletonMonoBehaviour<MasterDataManager>.Instance.I18N("BUTTON_BACK"), Back);

        }


        void LoadMainOptions()
        {
            // This is the root view, so prevView is null and a Back button would do nothing here.
            prevView = null;
            Clear();
            
            // The trailing true hides the menu before the confirmation shows. On confirm, the
            // handler loads the default-slot save of the current drama and episode. If the save
            // exists, it sends that save with a reset request behind a loading screen. Success
            // hides the loading screen and restarts the episode; an error only hides it. If there
            // is no save, nothing is sent.
            AddButton(SingletonMonoBehaviour<MasterDataManager>.Instance.I18N("BUTTON_RESET_EPISODE"), "restartIco",() =>
            {
                GlobalSceneManager.ShowMessageModal(SingletonMonoBehaviour<MasterDataManager>.Instance.I18N("EPISODE_DATA_RESET"), string.Empty, () =>
                {
                    DramaMasterData dmd = SingletonMonoBehaviour<GameManager>.Instance.LoadedDramaData;
                    // emd is dereferenced below without a null check, so the loaded episode id
                    // must exist in master data.
                    EpisodeMasterData emd = SingletonMonoBehaviour<MasterDataManager>.Instance.GetEpisodeMasterData(SingletonMonoBehaviour<GameManager>.Instance.LoadedSaveData.EpisodeId);

                    Debug.LogFormat("emd.EpisodeId:{0}", emd);

                    // ローカル: userSaveData 読み込み
                    if (SingletonMonoBehaviour<GameManager>.Instance.ExistsSaveData(dmd.DramaId, emd.EpisodeId, GameManager.DEFAULT_SAVE_SLOT)) // 言語は1固定
                    {
                        UserSaveData userSaveData = SingletonMonoBehaviour<GameManager>.Instance.LoadSaveData(dmd.DramaId, emd.EpisodeId, GameManager.DEFAULT_SAVE_SLOT);
                        if(userSaveData != null) { 
                            // リセット用に退避した情報をサーバーに送信
                            GNUIBase gNUILoading = GlobalSceneManager.ShowLoading();
                            SingletonMonoBehaviour<ApiManager>.Instance.RequestUserStoryReset(userSaveData, () =>
                            {
                                // プレイヤーのエピソードの.juロードをやり直し
                                if(gNUILoading != null)
                                {
                                    gNUILoading.Hide();
                                }
                                SingletonMonoBehaviour<GameManager>.Instance.RequestGameStart(dmd.DramaId, emd.EpisodeId, GameManager.DEFAULT_SAVE_SLOT); // 言語は1固定
                            }, () =>
                            {
                                // リクエストがエラーだった時のコールバック
                                if (gNUILoading != null)
                                {
                                    gNUILoading.Hide();
                                }
                            });
                        }
                    }
                }, () =>
                {
                    // Do Nothing
                }, true);
            }, true);
            AddButton(SingletonMonoBehaviour<MasterDataManager>.Instance.I18N("BUTTON_SHOP"), "shopIco", OnOpenShop);
            AddButton(SingletonMonoBehaviour<MasterDataManager>.Instance.I18N("BUTTON_USER_SETTING"), "userSettings", LoadUserOptions);
            AddButton(SingletonMonoBehaviour<MasterDataManager>.Instance.I18N("BUTTON_GAME_SETTING"), "gameSettingsIco", InGameSettingsModal.Show);
            // closeAfter hides the menu first, then auto-play starts.
            AddButton(SingletonMonoBehaviour<MasterDataManager>.Instance.I18N("BUTTON_AUTO_PLAY"), "autoPlayIco", () =>
            {
                SingletonMonoBehaviour<GameManager>.Instance.AutoNormal();
            },true);

            AddButton(SingletonMonoBehaviour<MasterDataManager>.Instance.I18N("BUTTON_BACKLOG"), "backlogIco", () =>
            {
                SingletonMonoBehaviour<GameUIManager>.Instance.ShowStoryLog();
            });
            AddButton(SingletonMonoBehaviour<MasterDataManager>.Instance.I18N("DRAMA_LIST_LINK"), "recommendIco", () =>
            {
                MetricsAnalyticsData.PushData("click", "gl_url");

                DeviceUtil.OpenRecommendUrl();
            });
            // This entry appears only in debug builds.
            if (SingletonMonoBehaviour<DebugManager>.Instance.IsDebugBuild)
            {
                AddButton("Debug Options", InGameSettingsDebugUI.Show);
            }


            AddLowerIcon("fbIco", () =>
            {
                MetricsAnalyticsData.PushData("click", "fb");

                DeviceUtil.OpenFacebookUrl();
            });

            // The VK icon is added only for Russian users. The lower row order is Facebook, VK,
            // Twitter, Instagram.
            if (SingletonMonoBehaviour<UserDataManager>.Instance.UserStatus.LanguageId == (int)LANGUAGE.RU)
            {
                //ロシア語のみ
                AddLowerIcon("vkIco", () =>
                {
                    MetricsAnalyticsData.PushData("click", "vk");

                    DeviceUtil.OpenVkUrl();
                });
            }

            AddLowerIcon("twitIco", () =>
            {
                MetricsAnalyticsData.PushData("click", "twitter");

                DeviceUtil.OpenTwitterUrl();
            });

            AddLowerIcon("InstIco", () =>
            {
                MetricsAnalyticsData.PushData("click", "instagram");

                DeviceUtil.OpenInstagramUrl();
            });
        }

        void LoadUserInfo()
        {
            // A read-only status view. Its buttons have null actions, which AddButton skips, and
            // Back returns to the user options.
            prevView = LoadUserOptions;
            Clear();
            AddButton(string.Format("Points: {0}", SingletonMonoBehaviour<UserDataManager>.Instance.UserStatus.Point), null);
            AddButton(string.Format("Tickets: {0}", SingletonMonoBehaviour<UserDataManager>.Instance.UserStatus.TicketNum), null);
            AddButton(string.Format("Rubies: {0}", SingletonMonoBehaviour<UserDataManager>.Instance.UserStatus.Ruby), null);
            AddButton(string.Format("Language ID: {0}", SingletonMonoBehaviour<UserDataManager>.Instance.UserStatus.LanguageId), null);
            // The DateTime is rebuilt from the timestamp's Ticks and converted to local time. "hh"
            // in the format is the 12-hour clock.
            AddButton(string.Format("Next ticket\n{0:hh:mm:ss}", new System.DateTime(SingletonMonoBehaviour<UserDataManager>.Instance.UserStatus.nextTicketTimeStamp.Ticks).ToLocalTime()), null);
            AddButton(string.Format("EMail\n{0}", SingletonMonoBehaviour<UserDataManager>.Instance.UserStatus.email), null);
            AddButton(string.Format("Identifier\n{0}", SingletonMonoBehaviour<UserDataManager>.Instance.UserStatus.identifier), null);

            AddButton("Back", Back);

        }

        void Back()
        {
            if (prevView != null)
            {
                prevView();
            }
        }

        /// <summary>
        /// Clones the plain template into the options container. The label is written to whichever
        /// of the "TextPro" and "Text" children exist. Thai shows the legacy Text and every other
        /// language shows TextMeshPro. The "Text" child is dereferenced unchecked, so the template
        /// must have it. A click hides the menu first when closeAfter is set, then runs onPush if
        /// it is not null.
        /// </summary>
        Button AddButton(string label, System.Action onPush = null, bool closeAfter = false)
        {
            Button btn;
            btn = MonoBehaviour.Instantiate(OptBtn, Vector2.zero, default(Quaternion), ContentOpts).GetComponent<Button>();

            TextMeshProUGUI proMesh = btn.transform.Child<TextMeshProUGUI>("TextPro");
            if (proMesh == null)
            {
            }
            else
            {
                proMesh.SetText(label);
            }
            Text txtMesh = btn.transform.Child<Text>("Text");
            if(txtMesh == null)
            {
            }
            else
            {
                txtMesh.SetText(label);
            }

            bool showPro = SingletonMonoBehaviour<UserDataManager>.Instance.UserStatus.LanguageId != (int)LANGUAGE.TH;
            if (proMesh != null)
            {
                proMesh.gameObject.SetActive( showPro );
            }
            btn.transform.Child<Text>("Text").gameObject.SetActive( !showPro );

            btn.onClick.AddListener(() =>
            {
                if (closeAfter) { Hide(); }
                if (onPush != null) { onPush(); }
            });
            btn.gameObject.SetActive(true);

            return btn;
        }

        /// <summary>
        /// Icon variant of AddButton. onPush is invoked without a null check, so it is required.
        /// The icon name is matched against PrefabManager.ResourcesList and loaded from Resources
        /// by its path. An unknown name leaves the template's sprite unchanged.
        /// </summary>
        Button AddButton(string label, string iconName, System.Action onPush, bool closeAfter = false)
        {
            Button btn;
            btn = MonoBehaviour.Instantiate(OptBtnIco, Vector2.zero, default(Quaternion), ContentOpts).GetComponent<Button>();

            TextMeshProUGUI proMesh = btn.transform.Child<TextMeshProUGUI>("TextPro");
            if (proMesh == null)
            {
            }
            else
            {
                proMesh.SetText(label);
            }
            Text txtMesh = btn.transform.Child<Text>("Text");
            if(txtMesh == null)
            {
            }
            else
            {
                txtMesh.SetText(label);
            }
            bool showPro = SingletonMonoBehaviour<UserDataManager>.Instance.UserStatus.LanguageId != (int)LANGUAGE.TH;
            if (proMesh != null)
            {
                proMesh.gameObject.SetActive( showPro );
            }
            btn.transform.Child<Text>("Text").gameObject.SetActive( !showPro );

            btn.onClick.AddListener(() =>
            {
                if (closeAfter) { Hide(); }
                onPush();

            });
            btn.gameObject.SetActive(true);

            PrefabManager.ResFile s = PrefabManager.ResourcesList.Find(r => r.fileName == iconName);
            if (s != null)
            {
                Image img = btn.transform.Child<Image>("Icon");
                img.sprite = Resources.Load<Sprite>(s.filePath);
            }
            else
            {

            }
            btn.gameObject.SetActive(true);

            return btn;
        }

        /// <summary>
        /// Adds a label-less icon button to the lower row. The sprite goes on the button's own
        /// Image, and onPush is required.
        /// </summary>
        Button AddLowerIcon(string iconName, System.Action onPush, bool closeAfter = false)
        {
            Button btn;

            btn = MonoBehaviour.Instantiate(LowerOptBtn, Vector2.zero, default(Quaternion), LowerContOpts).GetComponent<Button>();
            btn.onClick.AddListener(() =>
            {
                if (closeAfter) { Hide(); }
                onPush();
            });

            PrefabManager.ResFile s = PrefabManager.ResourcesList.Find(r => r.fileName == iconName);

            if (s != null)
            {
                Image img = btn.GetComponent<Image>();
                img.sprite = Resources.Load<Sprite>(s.filePath);
            }
            else
            {
            }

            btn.gameObject.SetActive(true);

            return btn;

        }

        public void OnOpenShop()
        {
            var data = new System.Collections.Generic.Dictionary<string, object>();
            // The shop opens on the "ruby" tab.
            data.Add("tab", "ruby");     // 石のパネルを開いた状態で最初は表示ー>shop.csにある文字列
            GlobalSceneManager.ShowShop( data, true);
        }

        public void OpenRecommend()
        {
            var recs = new System.Collections.Generic.List<ModalDramaRecommend.Row>();
            ModalDramaRecommend.Show().Load(recs);
        }

        /// <summary>
        /// The input is prefilled with the current nickname. A non-empty result is saved. Null or
        /// empty shows the INVALID_NICKNAME message, while whitespace-only names pass the check.
        /// </summary>
        public void OpenChangeName()
        {
            ModalInput.Show(SingletonMonoBehaviour<MasterDataManager>.Instance.I18N("SETTING_NAME"), string.Empty, SingletonMonoBehaviour<GameManager>.Instance.LoadedDramaSaveData.NickName, (newName) =>
            {
                if (!string.IsNullOrEmpty(newName))
                {
                    SingletonMonoBehaviour<UserDataManager>.Instance.SetCharacterName(newName);
                }
                else
                {
                    GlobalSceneManager.ShowMessageModal( SingletonMonoBehaviour<MasterDataManager>.Instance.I18N("INVALID_NICKNAME"), string.Empty, null, null, true );
                }
            }, false);
        }
    }
}
