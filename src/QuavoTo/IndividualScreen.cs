/*
 * Runs a standalone game's menu screen. Awake trims the resolution list to what the monitor can
 * show. Init loads the menu prefab, plays an intro movie once per run, and then switches to the
 * main menu with looping BGM. Update polls input every frame so that a key press can skip the
 * movie or leave the title screen. Remap binds the prefab's widgets after loading, and the private
 * handlers then act on the data managers, the screen history and the scene flow to start, reset,
 * configure or quit the game.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using UnityEngine.Video;

namespace QuavoTo
{
    public class IndividualScreen : DynamicUIBase
    {

        /// <summary>
        /// 設定シーン関連
        /// </summary>
        private const string MAIN_MENU_SCREEN = "MainMenu";
        private const string TITLE_SCREEN = "Title";

        public enum ShopType
        {
            Ruby,
            Ticket,
        }

        /// <summary>
        /// 文字のサイズを指定するための
        /// </summary>
        public enum TextSize
        {
            Normal,
            Big,
        }

        /// <summary>
        /// Static, so the value survives this screen being rebuilt. Once the intro has ended or
        /// been skipped, later Init calls go straight to the main menu.
        /// </summary>
        private static bool introPlayed = false;

        /// <summary>
        /// Read from GameManager on each access rather than cached, so Init, LoadMenuPrefab and
        /// Play all see the current standalone config.
        /// </summary>
        public StandaloneConfigAsset config
        {
            get
            {
                return GameManager.Instance.individualConfig;
            }
        }

        #region 入力関連のビューを制御

        Camera UICamera;
        public InputField NickNameInput;
        public InputField FirstNameInput;
        public InputField LastNameInput;
        #endregion

        private VideoPlayer videoPlayer;

        /// <summary>
        /// Set in PlayVideo and kept so that InputHandler can run the same end-of-movie cleanup
        /// when the user skips.
        /// </summary>
        private VideoPlayer.EventHandler onIntroMovEnds;

        Dropdown LangsDropDown;

        Dropdown ResolutionsDropDown;

        /// <summary>
        /// Candidate windowed resolutions in ascending order. Awake removes the entries larger than
        /// the monitor. The resolution dropdown indexes this same list, so its order is the
        /// dropdown's option order.
        /// </summary>
        public List<Vector2> ScreenResolutions = new List<Vector2>
    {
        new Vector2(1024,576),
        new Vector2(1152,648),
        new Vector2(1280,720),
        new Vector2(1366,768),
        new Vector2(1600,900),
        new Vector2(1920,1080),
        new Vector2(2560,1440),
        new Vector2(3840,2160),
    };
        public void Awake()
        {
            var maxSize = new Vector2(Screen.currentResolution.width, Screen.currentResolution.height);
            // Iterates a copy made by ToList, so removing items from ScreenResolutions inside the
            // loop does not change the sequence being enumerated. On a 1920x1080 monitor,
            // 2560x1440 and 3840x2160 fail the check and are removed, which leaves six entries.
            ScreenResolutions.ToList<Vector2>().ForEachWithIndex((R, idx) =>
            {
                if (R.x > maxSize.x || R.y > maxSize.y)
                {
                    ScreenResolutions.Remove(R);
                }
            });

            // The first remaining entry is the smallest size. It is the fallback used when the
            // current window is larger than the monitor.
            var S = ScreenResolutions.FirstOrDefault();
            if (Screen.width > maxSize.x || Screen.height > maxSize.y)
            {
                Screen.SetResolution(Convert.ToInt32(S.x), Convert.ToInt32(S.y), false);
            }

            // -1 is Unity's SleepTimeout.NeverSleep value, which keeps the display awake during
            // menus and movies.
            Screen.sleepTimeout = -1;
        }

        public override void Init()
        {
            base.Init();
            Screen.orientation = config.isPortrait ? ScreenOrientation.Portrait : ScreenOrientation.LandscapeLeft;
            UICamera = UIManager.Instance.UICamera;
            UICamera.backgroundColor = Color.black;
            LoadMenuPrefab();
            // The shared end of the intro: it marks the intro as played, shows the main menu (and
            // with it the shop header) and starts the BGM. It runs either from the movie's end
            // handler or directly when no movie is due.
            Action OnFinish = () =>
            {
                introPlayed = true;
                ScreenChange(MAIN_MENU_SCREEN);
                PlayBGM();
            };

            transform.Child("TextSizeSetting").Child<Text>("context").text = MasterDataManager.Instance.I18N("TEXT_SIZE_EXAMPLE");
            // The movie plays only on the first Init of the run, and only when the config names
            // one. Otherwise the menu appears at once.
            if (!introPlayed && !string.IsNullOrEmpty(StandaloneConfigAsset.introMovie))
            {
                PlayVideo(StandaloneConfigAsset.introMovie, OnFinish);
            }
            else
            {
                OnFinish();
            }
        }

        /// <summary>
        /// 設定シーンでBGMを鳴らす
        /// </summary>
        public void PlayBGM()
        {
            // With no BGM configured, both playing and toggling return early, so the toggle has no
            // track to act on.
            if (string.IsNullOrEmpty(StandaloneConfigAsset.bgmMenu))
            {
                return;
            }
            var audio = Resources.Load(StandaloneConfigAsset.bgmMenu) as AudioClip;
            // Registered under the key MainMenuBGM, which is the same key ToggleBgm uses to change
            // the volume.
            AudioManager.Play(audio, "MainMenuBGM", AudioManager.PlayMode.REPEAT, AudioGroup.GroupType.BGM, 0f);
        }

        private void ToggleBgm(bool isOn)
        {
            if (string.IsNullOrEmpty(StandaloneConfigAsset.bgmMenu))
            {
                return;
            }
            var volume = AudioManager.GetVolume("MainMenuBGM", AudioGroup.GroupType.BGM);
            // Switches the MainMenuBGM entry between volume 1 and 0 instead of stopping playback.
            AudioManager.SetVolume("MainMenuBGM",
                                AudioGroup.GroupType.BGM,
                                isOn ? 1 : 0);
        }

        private void InputHandler()
        {

            // The branch order matters: a key press during the movie only skips the movie, and a
            // press on the title screen only advances to the main menu. Stopping the player and
            // then invoking the handler runs the same cleanup as a natural end: the player
            // component is destroyed and OnFinish runs.
            if (videoPlayer && videoPlayer.isPlaying && Input.anyKeyDown)
            {
                videoPlayer.Stop();
                onIntroMovEnds(videoPlayer);
            }
            else if (ActualScreen && ActualScreen.transform.name == TITLE_SCREEN && Input.anyKeyDown)
            {
                ScreenChange(MAIN_MENU_SCREEN);
            }
            else if (Input.GetKeyDown(KeyCode.H))
            {

                // Pressing H writes every language's id and title to the log as one
                // comma-separated line, in the form "id title,id title".
                Debug.Log(string.Join(",", MasterDataManager.Instance.LanguageList.Select(d => d.LanguageId + " " + d.Title).ToArray()));
            }
        }




        #region メニュー
        public void LoadMenuPrefab()
        {
            // The loaded prefab becomes the root that Remap searches, so Remap has to follow the
            // load before any widget is used.
            Prefab = PrefabManager.LoadPrefab(ENGINE_V1_COMPONENT.INDIVIDUAL_MAIN_MENU, this.transform).transform;
            Remap();
            SetOrientation(config.isPortrait);
        }

        public override void ScreenChange(string ScreenName)
        {
            base.ScreenChange(ScreenName);
            // The shop header is shown only on the main menu; every other screen closes it.
            if (ScreenName == MAIN_MENU_SCREEN)
            {
                ShopHeader.Show(this.transform);
            }
            else
            {
                ShopHeader.Close();
            }
        }

        public override void Remap()
        {
            base.Remap();
            NickNameInput = TextInputs.Find(t =>
            {

                return t.transform.name == "InpNickName";
            });

            // The true argument includes inactive children in the search, so the dropdown is found
            // even while its panel is hidden.
            LangsDropDown = GetComponentsInChildren<Dropdown>(true)
                       .Where(e => e.transform.name == "CMBLangList").FirstOrDefault();

            if (LangsDropDown)
            {
                LangsDropDown.options = MasterDataManager.Instance.LanguageList.Select(language =>
                {
                    return new Dropdown.OptionData(language.Title);
                }).ToList();

                // The options follow LanguageList order, so the index of the user's LanguageId in
                // that list is the option to select. FindIndex returns -1 when no entry matches.
                LangsDropDown.value = MasterDataManager.Instance.LanguageList.FindIndex((LanguageMasterData lang) =>
                {
                    return lang.LanguageId == UserDataManager.Instance.UserStatus.LanguageId;
                });
            }

            ResolutionsDropDown = GetComponentsInChildren<Dropdown>(true)
                                  .Where(e => e.transform.name == "CMBScreenResolutions").FirstOrDefault();
            if (ResolutionsDropDown)
            {
                ResolutionsDropDown.options = ScreenResolutions.Select(SR =>
                {
                    return new Dropdown.OptionData(SR.x + " x " + SR.y);
                }).ToList();
                // Matches on width only. With a window 1280 pixels wide, index 2 (1280 x 720) is
                // selected; a width that is not in the list gives -1.
                ResolutionsDropDown.value = ScreenResolutions.FindIndex((SR) =>
                {
                    return SR.x == Screen.width;
                });
            }
            Button TglContinueGame = GetElement<Button>("BtnContinueGame");
            Toggle TglBgm = GetElement<Toggle>("TglBgm");
            if (TglBgm)
            {
                // The toggle shows its background image when off and its check mark when on,
                // swapping the two on every change.
                TglBgm.onValueChanged.AddListener(a =>
                {
                    ToggleBgm(TglBgm.isOn);
                    TglBgm.GetBackground().enabled = !TglBgm.isOn;
                    TglBgm.GetCheckMark().enabled = TglBgm.isOn;
                });
            }

            var context = transform.Child<Text>("context");
            if (context)
            {
                // Applies the text-size choice shared through GameTextUI, so the sample text
                // matches what TextBig or TextNormal last set.
                context.fontSize = GameTextUI.useBigFont ? GameTextUI.bigFontSize : GameTextUI.smallFontSize;
            }
        }

        public void OnOpenShop(IndividualScreen.ShopType type)
        {
            // The tab name is the lowercase enum name, so ShopType.Ticket opens the "ticket" tab.
            IDictionary<string, object> param = new Dictionary<string, object>
        {
            { "tab", type.ToString().ToLower() },
        };
            GlobalSceneManager.ShowShop(param, false);
        }

        private void AddRuby()
        {
            OnOpenShop(ShopType.Ruby);
        }

        private void AddTicket()
        {
            OnOpenShop(ShopType.Ticket);
        }
        #endregion
        /// <summary>
        /// プレイヤー名を設定
        /// </summary>
        private void SetPlayerName(string newName)
        {
            // An empty argument falls back to the nickname field's text, and a non-empty argument
            // is stored as given. With an empty argument and no field, nothing is stored.
            if (string.IsNullOrEmpty(newName) && NickNameInput)
            {
                UserDataManager.Instance.SetCharacterName(NickNameInput.text);
            }
            else
            {
                if (!string.IsNullOrEmpty(newName))
                {
                    UserDataManager.Instance.SetCharacterName(newName);
                }
            }
        }
        private void Back()
        {
            // Returns only when a previous screen exists and differs from the current one, so a
            // call with no distinct previous screen does nothing.
            if (LastScreen && LastScreen != ActualScreen)
            {
                ScreenChange(LastScreen.transform.name);
            }
        }
        private void PlayVideo(string videoPath, Action OnFinish = null)
        {
            // The player is attached to the UI camera's object, which suits CameraNearPlane
            // rendering. The end handler destroys it again.
            videoPlayer = UICamera.gameObject.AddComponent<VideoPlayer>();
            videoPlayer.clip = (VideoClip)Resources.Load(videoPath, typeof(VideoClip));

            // A missing clip skips straight to the finish callback, so the menu still appears.
            if (videoPlayer.clip == null)
            {
                OnFinish();
                return;
            }

            videoPlayer.renderMode = VideoRenderMode.CameraNearPlane;
            videoPlayer.aspectRatio = VideoAspectRatio.FitInside;
            videoPlayer.audioOutputMode = VideoAudioOutputMode.AudioSource;
            AudioManager.setVideoAudioSource(videoPlayer);

            // Start playback. This means the VideoPlayer may have to prepare (reserve
            // resources, pre-load a few frames, etc.). To better control the delays
            // associated with this preparation one can use videoPlayer.Prepare() along with
            // its prepareCompleted event.
            videoPlayer.playOnAwake = true;

            if (OnFinish != null)
            {
                // The handler removes the player and then calls OnFinish. It is wired to
                // loopPointReached, which fires when the clip reaches its end.
                onIntroMovEnds = (VideoPlayer p) =>
                {
                    GameObject.Destroy(videoPlayer);
                    OnFinish();
                };
                videoPlayer.loopPointReached += onIntroMovEnds;
            }

            // The camera object is deactivated and then reactivated one second later. With
            // playOnAwake set, that reactivation is what starts playback.
            UICamera.gameObject.SetActive(false);
            StartCoroutine(Delay(() =>
            {
                videoPlayer.gameObject.SetActive(true);
            }, 1f));
        }

        private void SetOrientation(bool isPortrait = true)
        {
            Debug.Log("SetOrientation:" + isPortrait);
            if (PortraitCont != null)
            {
                PortraitCont.gameObject.SetActive(isPortrait);
            }
            if (LandscapeCont != null)
            {
                LandscapeCont.gameObject.SetActive(!isPortrait);
            }

        }
        private void Play()
        {
            // Without a config the game cannot start, so this throws instead of fading.
            if (config != null)
            {
                Action loadGameStart = () =>
                {
                    ScreenFade(MAIN_MENU_SCREEN, false, () =>
                    {
                        // The drama is chosen by the app's package name. Play starts at the first
                        // episode of its EpisodeList in the default save slot.
                        DramaMasterData drama = MasterDataManager.Instance.GetDramaMasterData(DeviceUtil.GetPackageName());
                        GameManager.Instance.RequestGameStart(drama.DramaId, drama.EpisodeList.First().EpisodeId, GameManager.DEFAULT_SAVE_SLOT);
                    });
                };
                loadGameStart();
            }
            else
            {
                throw new Exception("Config file not found");
            }

        }
        private void ResetEpisode(int episodeId)
        {
            // Asks for confirmation first, and cancelling does nothing. On confirm, an existing
            // save for the episode is reset on the server behind a loading overlay before Play
            // runs; with no save, Play runs immediately.
            UIManager.Instance.ShowMessageModal(MasterDataManager.Instance.I18N("EPISODE_DATA_RESET"), string.Empty, () =>
            {
                DramaMasterData drama = MasterDataManager.Instance.GetDramaMasterData(DeviceUtil.GetPackageName());
                EpisodeMasterData ep = MasterDataManager.Instance.GetEpisodeMasterData(episodeId);
                Debug.LogFormat("emd.EpisodeId:{0}", ep);
                if (GameManager.Instance.ExistsSaveData(drama.DramaId, ep.EpisodeId, GameManager.DEFAULT_SAVE_SLOT))
                {

                    UserSaveData save = GameManager.Instance.LoadSaveData(drama.DramaId, ep.EpisodeId, GameManager.DEFAULT_SAVE_SLOT);
                    if (save != null)
                    {
                        GNUIBase loading = GlobalSceneManager.ShowLoading();
                        ApiManager.Instance.RequestUserStoryReset(save,
                        () =>
                        {
                            if (loading != null)
                            {
                                loading.Hide();
                                Play();
                            }
                        },
                        () =>
                        {
                            // On a failed reset the overlay is hidden and the game is not started,
                            // which leaves the user on the menu.
                            if (loading != null) loading.Hide();
                        });
                    }
                }
                else
                {
                    Play();
                }
            },
            () =>
            {
                //キャンセル
            },
            true);
        }

        private void NewGame()
        {
            DramaMasterData drama = MasterDataManager.Instance.GetDramaMasterData(DeviceUtil.GetPackageName());
            // A new game is a reset of the first episode of the package's drama, followed by Play.
            ResetEpisode(drama.EpisodeList.First().EpisodeId);
        }
        private void ContinueGame()
        {
            AppManager.Instance.StartLastEpisode();
        }

        private void SetResolution()
        {
            var size = ScreenResolutions[ResolutionsDropDown.value];
            Screen.SetResolution(Convert.ToInt32(size.x), Convert.ToInt32(size.y), false);
        }

        private void SaveSettings()
        {
            // The order is: store the name, apply the resolution chosen in the dropdown, then
            // return to the previous screen.
            SetPlayerName(NickNameInput.text);
            SetResolution();
            Back();
        }
        private void SavePlayerName()
        {
            SetPlayerName(NickNameInput.text);
        }

        private void TextBig()
        {
            // The flag is global, so Remap reapplies the same size to the sample text when the
            // menu is rebuilt.
            GameTextUI.useBigFont = true;
            transform.Child<Text>("context").fontSize = GameTextUI.bigFontSize;
        }

        private void TextNormal()
        {
            GameTextUI.useBigFont = false;
            transform.Child<Text>("context").fontSize = GameTextUI.smallFontSize;
        }

        public void OpenUrl(string url)
        {
            Application.OpenURL(url);
        }

        private void Language()
        {
            ModalLanguageIndividual.Show();
        }

        public void UserSettings()
        {
            UIManager.OpenInputNickName(true);
        }

        private void Exit()
        {
            // Fades the current screen out first. Only in the fade callback is the screen hidden
            // and the application quit.
            ScreenFade(ActualScreen.transform.name, false, () =>
            {
                ActualScreen.gameObject.SetActive(false);
                Application.Quit();
            });
        }

        void Update()
        {
            // Polled every frame because skipping and advancing from the title rely on
            // Input.anyKeyDown, which is true only in the frame a key goes down.
            InputHandler();
        }
    }
}
