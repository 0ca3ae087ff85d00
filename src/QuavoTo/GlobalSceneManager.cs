/*
 * Tracks one current scene name and switches scenes by unloading the previous scene and loading
 * the next one additively. Callbacks are queued per scene, so repeated requests made during a load
 * share that load. LoadScene records the new name at once, waits a frame, unloads the old scene
 * and starts LoadSceneRoutine. That routine makes the loaded scene active and, a frame later, runs
 * the queued callback and notifies each registered GlobalSceneResponder. Modal and shop requests
 * are forwarded to the IModalInterface registered last and are dropped while none is registered.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace QuavoTo
{
    /// <summary>
    /// 全てのシーンを管理するクラス
    /// </summary>
    public class GlobalSceneManager : SingletonMonoBehaviour<GlobalSceneManager>
    {
        public enum HidingModalsOverride
        {
            DISABLED, TRUE, FALSE
        }

        public interface IModalInterface
        {
            void ShowMessageModal(string message, string title = "", Action cbOk = null, Action cbCancel = null, bool hideOtherModals = true);
            void ShowShop(IDictionary<string, object> param);
            GNUIBase ShowLoading(bool hideOtherModals = true);
        }

        /// <summary>
        /// Created on first registration and null until then, which every reader checks.
        /// </summary>
        private static List<GlobalSceneResponder> m_responders;

        private string m_currentScene;
        /// <summary>
        /// Maps a scene being loaded to its pending callback, which may be null; an entry exists
        /// from the moment LoadScene commits to a load until the completion callback removes it.
        /// </summary>
        private static Dictionary<string, Action> m_loadingScenes = new Dictionary<string, Action>();

        private static IModalInterface modalInterface = null;

        public static HidingModalsOverride overrideBackHidingModals = HidingModalsOverride.DISABLED;

        private static List<string> m_scenesInBuild;

        public static void RegisterResponder(GlobalSceneResponder responder)
        {
            if (m_responders == null)
            {
                m_responders = new List<GlobalSceneResponder>();
            }

            // Registering the same responder twice is ignored, so it is notified once per load.
            if (!m_responders.Contains(responder))
            {
                m_responders.Add(responder);
            }
        }

        public static void UnregisterResponder(GlobalSceneResponder responder)
        {
            if (m_responders != null)
            {
                m_responders.Remove(responder);
            }
        }

        new public void Awake()
        {
            // A second GlobalSceneManager destroys only this component, leaving Instance as the
            // one manager.
            if (this != SingletonMonoBehaviour<GlobalSceneManager>.Instance)
            {
                Destroy(this);
                return;
            }
        }

		new public void Start()
		{
			if (HasLoginScene())
			{
				LoadScene("LoginScene");
			}
		}


        public bool IsMainScene()
        {
            return IsCurrentScene("MainScene") || IsCurrentScene("TabletMainScene") || IsCurrentScene("IPhoneXScene");
        }

        public bool IsCurrentScene(string name)
        {
            return string.Equals(name, m_currentScene);
        }

        public static void ReloadLoginScene()
        {
            // When LoginScene is not current, a normal LoadScene replaces whatever scene is
            // current.
            if (string.IsNullOrEmpty(SingletonMonoBehaviour<GlobalSceneManager>.Instance.m_currentScene) || !SingletonMonoBehaviour<GlobalSceneManager>.Instance.m_currentScene.Equals("LoginScene"))
            {
                LoadScene("LoginScene");
            }
            else
            {
                // When LoginScene is already current, LoadScene would just return, so it is
                // unloaded and m_currentScene cleared first; the load then starts as if from an
                // empty state and skips a second unload.
                ExecuteOnNextFrame(() =>
                {
                    UnloadScene("LoginScene");
                    SingletonMonoBehaviour<GlobalSceneManager>.Instance.m_currentScene = null;
                    LoadScene("LoginScene");
                });
            }
        }

        public static void LoadMainScene(Action executeOnLoad = null)
        {
            GameManager.FixPortrait();

            LoadScene("MainScene", executeOnLoad);
        }

        public static bool IsTablet()
        {
            // Comparing the long side to the short side makes orientation irrelevant: 2048x1536
            // gives 1.33 and counts as a tablet, while 1920x1080 gives 1.78 and does not.
            float width = Mathf.Max(Screen.width, Screen.height);
            float height = Mathf.Min(Screen.width, Screen.height);

            if(width / height < 1.46)
            {
                return true;
            }
            return false;
        }

        public static void LoadGameScene(Action executeOnLoad = null)
        {
            LoadScene("GameScene", executeOnLoad);
        }

        public static void LoadTutorialScene(Action executeOnLoad = null)
        {
            LoadScene("TutorialScene", executeOnLoad);
        }

        public static void LoadIndividualScene(Action executeOnLoad = null)
        {
            LoadScene("IndividualScene", executeOnLoad);
        }

        public static bool HasLoginScene()
        {
            return IsSceneExists("LoginScene");
        }

        private static bool IsSceneExists(string scene)
        {
            // Scenes not included in the build report false here, so LoadScene treats them as
            // absent instead of trying to load them.
            return Application.CanStreamedLevelBeLoaded(scene);
        }

        static IEnumerator OnNextFrame(Action f)
        {
            yield return null;
            f();
        }
        static void ExecuteOnNextFrame(Action f)
        {
            SingletonMonoBehaviour<GlobalSceneManager>.Instance.StartCoroutine(OnNextFrame(f));
        }

        private static IEnumerator LoadSceneRoutine(string name, Action executeOnLoad)
        {
            // Additive mode leaves already loaded scenes in place; removing the previous one is
            // done separately in LoadScene.
            AsyncOperation async = SceneManager.LoadSceneAsync(name, LoadSceneMode.Additive);//UnityEngine.SceneManagement
            while (!async.isDone)
            {
                yield return null;
            }

            Scene nextScene = SceneManager.GetSceneByName(name);
            if (nextScene.IsValid())
            {
                // Making the new scene active means GameObjects created afterwards are placed in
                // it and its lighting settings are used.
                SceneManager.SetActiveScene(nextScene);
            }

            if (executeOnLoad != null)
            {
                // The callback runs one frame after loading completes, giving the new scene's
                // objects a frame to start up first.
                ExecuteOnNextFrame(executeOnLoad);
            }
        }

        private static void LoadScene(string scene, Action executeOnLoad = null)
        {
            Action prevLoading;
            // A request for a scene already loading does not start a second load; its callback is
            // chained after the earlier one, so callbacks A then B both run, in that order, when
            // the load finishes.
            if (m_loadingScenes.TryGetValue(scene, out prevLoading))
            {
                if (executeOnLoad != null)
                {
                    m_loadingScenes[scene] = prevLoading == null ? executeOnLoad : () => { prevLoading(); executeOnLoad(); };
                }
                return;
            }

            // Requesting the scene that is already current runs the callback immediately without
            // reloading.
            if (!string.IsNullOrEmpty(SingletonMonoBehaviour<GlobalSceneManager>.Instance.m_currentScene) &&
                SingletonMonoBehaviour<GlobalSceneManager>.Instance.m_currentScene.Equals(scene))
            {
                if (executeOnLoad != null)
                {
                    executeOnLoad();
                }
                return;
            }

            // A scene missing from the build still runs the callback immediately, and
            // m_currentScene stays unchanged.
            if (!IsSceneExists(scene))
            {
                if (executeOnLoad != null)
                {
                    executeOnLoad();
                }
                return;
            }

            // m_currentScene switches before the load begins, so IsCurrentScene already reports
            // the target scene while it is still loading.
            string sceneToUnload = SingletonMonoBehaviour<GlobalSceneManager>.Instance.m_currentScene;
            SingletonMonoBehaviour<GlobalSceneManager>.Instance.m_currentScene = scene;
            m_loadingScenes.Add(scene, executeOnLoad);
            // Unloading happens a frame later, so a caller running inside the old scene returns
            // before that scene is removed.
            ExecuteOnNextFrame(() =>
            {
                if (!string.IsNullOrEmpty(sceneToUnload))
                {
                    UnloadScene(sceneToUnload);
                }

                SingletonMonoBehaviour<GlobalSceneManager>.Instance.StartCoroutine(LoadSceneRoutine(scene, () =>
                {
                    Action callback;
                    // The callback is read at completion rather than when the load was queued, so
                    // callbacks chained during the load are included.
                    if (m_loadingScenes.TryGetValue(scene, out callback))
                    {
                        if (callback != null)
                        {
                            callback();
                        }
                        m_loadingScenes.Remove(scene);
                    }

                    if (m_responders != null)
                    {
                        // Each responder receives the scene name after that scene's own callback
                        // has run.
                        foreach (var responder in m_responders)
                        {
                            responder.OnSceneLoaded(scene);
                        }
                    }
                }));
            });
        }

        private static void UnloadScene(string scene)
        {
            SceneManager.UnloadScene(scene);
            // Frees assets that are no longer referenced once the old scene's objects are gone.
            Resources.UnloadUnusedAssets();
        }

        public static void ShowMessageModal(string message, string title = "", Action cbOk = null, Action cbCancel = null, bool hideOtherModals = true)
        {
            // Until RegisterModalInterface is called, message, loading and shop requests do
            // nothing, and ShowLoading returns null.
            if (modalInterface == null)
            {
                return;
            }
            modalInterface.ShowMessageModal(message, title, cbOk, cbCancel, hideOtherModals);
        }

        public static GNUIBase ShowLoading(bool hideOtherModals = true)
        {
            if (modalInterface == null)
            {
                return null;
            }
            return modalInterface.ShowLoading(hideOtherModals);
        }

        public static void ShowShop(IDictionary<string, object> param, bool showHeader = false)
        {
            if (modalInterface == null)
            {
                return;
            }
            // param is modified in place and must not be null; a standard Dictionary throws if it
            // already holds the showHeader key.
            param.Add("showHeader", showHeader);
            modalInterface.ShowShop(param);
        }

        public static GNUIBase ShowModal<T>(string name, IDictionary<string, object> param = null, Action<IDictionary<string, object>> callback = null, bool hideOtherModals = true) where T : GNUIBase
        {
            // In-game modals go through GameUIManager and all others through UIManager, with the
            // same arguments.
            if (SingletonMonoBehaviour<GameManager>.Instance.IsInGame)
            {
                return GameUIManager.ShowModal<T>(name, param, callback, hideOtherModals);
            }
            return UIManager.ShowModal<T>(name, param, callback, hideOtherModals);
        }

        public static void ShowChangeLanguage(Action onChanged = null)
        {
            var langList = SingletonMonoBehaviour<MasterDataManager>.Instance.LanguageList;
            var title = SingletonMonoBehaviour<MasterDataManager>.Instance.I18N("CHOOSE_LANGUAGE");
            var list = langList.Select(l => l.Title).ToList();
            var initial = string.Empty;
            // The current language's title is preselected; when the user's language is not in the
            // list, the first language is used instead.
            var selected = SingletonMonoBehaviour<MasterDataManager>.Instance.CurrentLanguage?.Title ?? langList.First().Title;
            ModalList.Show(title, list, initial, selected, (idx) =>
            {
                var selLang = langList[idx];
                Debug.LogFormat("Lang selected:{0}", selLang.Title);
                // Picking the language already active returns with no save or server call.
                if (selLang == SingletonMonoBehaviour<MasterDataManager>.Instance.CurrentLanguage)
                {
                    return;
                }
                var loading = GlobalSceneManager.ShowLoading();
                // Progress is saved before the language change is sent, and local save data is
                // deleted only after the server accepts it; each failure path just hides the
                // loading modal.
                SingletonMonoBehaviour<GameManager>.Instance.RequestSaveData(() =>
                {
                    SingletonMonoBehaviour<ApiManager>.Instance.RequestLanguageSelect(selLang.LanguageId, () =>
                    {
                        SingletonMonoBehaviour<GameManager>.Instance.SetOutGameFlg();
                        GameManager.DeleteAllSaveData();
                        loading.Hide();
                        if (onChanged != null)
                        {
                            onChanged();
                        }
                        else
                        {
                            // Without a caller-supplied callback, the login scene is reloaded so
                            // the whole flow restarts from login.
                            GlobalSceneManager.ReloadLoginScene();
                        }
                    }, loading.Hide);
                },
                    () =>
                    {
                        loading.Hide();
                    }
                    );
            }, true);
        }

        public static void RegisterModalInterface(IModalInterface iface)
        {
            // Only one interface is held; a later registration replaces the earlier one.
            GlobalSceneManager.modalInterface = iface;
        }
    }
}
