/*
 * Runs the app's start-up login. The screen shows a splash, fades its menu in over one second,
 * then signs in through LoginManager and the API before loading the next scene. The static
 * GeniusLogin works as a retry loop: it calls itself after each step until the user has a language
 * set, and then loads that language's text master. Language choice, language selection and text
 * loading each feed back into that loop. The class also registers as GlobalSceneManager's modal
 * interface, and the static instance lets the static login steps open its language window.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using System.Linq;

namespace QuavoTo {
  public class LoginScreen : GNUIWindow, GlobalSceneManager.IModalInterface {
    /// <summary>
    /// Set in Awake. The static login steps use it to reach the language window and skip that step
    /// when it is unset.
    /// </summary>
    public static LoginScreen instance;

    private string SPLASH_SCREEN = "Custom/res/splash";
    public GameObject m_mainOptions;

    public CanvasGroup m_mainMenuCnvGroup;

    [SerializeField]
    private Transform m_WindowWrapObj;

    private GNUIBase m_languageWindow;

    [SerializeField]
    private Transform m_modalObj;

    private GNUIBase m_modal;

    private GNUIBase m_loading;

    void Awake() {

      instance = this;
      if (m_mainMenuCnvGroup) {
        // The alpha starts at 0 so that Start can fade the menu in.
        m_mainMenuCnvGroup.alpha = 0f;
      }
      LoadSplashScreen();
      var scaler = transform.parent.GetComponent<CanvasScaler>();
      // Portrait builds match the canvas by height (1), landscape builds by width (0).
      scaler.matchWidthOrHeight = SingletonMonoBehaviour<GameManager>.Instance.individualConfig.isPortrait ? 1 : 0;
    }

    private void LoadSplashScreen() {
      var splash = PrefabManager.LoadPrefab(ENGINE_V1_COMPONENT.SPLASH_SCREEN,
      this.transform);
      // Index 0 places the splash first among its siblings, so it is drawn behind the rest of the
      // window.
      splash.transform.SetSiblingIndex(0);
      splash.GetComponent<Image>().sprite = Resources.Load<Sprite>(SPLASH_SCREEN);
    }

    /// <summary>
    ///     Start is called frame the first time
    /// </summary>
    public void Start() {

      Init();
      GlobalSceneManager.RegisterModalInterface(this);
      GNUIManager.InitBaseCoroutine(this);
      DeviceUtil.ApplySafeArea(m_modalObj);
      DeviceUtil.ApplySafeArea(m_WindowWrapObj);
      // Tweens the menu's alpha from 0 to 1 over one second.
      iTween.ValueTo(this.gameObject, 0f, 1f, (float V) => {
        m_mainMenuCnvGroup.alpha = V;
      }, 1f, null, string.Empty, 1f);

      // Login starts immediately, without waiting for a button press.
      SkipLogin();
    }

    private void LoadNextScene() {
      // A non-empty recommended drama list sends the user to the tutorial scene; otherwise the app
      // opens its first scene.
      if (MasterDataManager.Instance.RecommendDramaList.Count > 0) {
        GlobalSceneManager.LoadTutorialScene();
      } else {
        AppManager.Instance.OpenFirstScene();
      }
    }

    public void ShowLanguageWindow(Action onClose = null) {
      var langList = MasterDataManager.Instance.LanguageList;
      var onSelect = new Action<int>((idx) => {
        var selected = langList[idx];
        Debug.LogFormat("Lang selected:{0}", selected.Title);
        // Choosing the current language returns early, and onClose is not invoked. Otherwise
        // onClose runs only after the server accepts the choice, while a failure just hides the
        // loading overlay.
        if (selected == MasterDataManager.Instance.CurrentLanguage) {
          return;
        }
        var loading = GlobalSceneManager.ShowLoading();
        ApiManager.Instance.RequestLanguageSelect(selected.LanguageId,
          () => {
            loading.Hide();
            onClose?.Invoke();
          }, loading.Hide);
      });
      IDictionary<string, object> opts = new Dictionary<string, object> {
        { "message","Choose your language" },
        { "defaultValue",
          MasterDataManager.Instance.CurrentLanguage?.Title ?? langList.First().Title
        },
        { "onSelect",onSelect },
        { "options", langList.Select((l)=>l.Title).ToList()},
        { "allowHide", false }
      };
      GNUIManager
      .LoadUIBase<ModalList>(ModalName.MODAL_LIST, m_WindowWrapObj, opts);
    }

    public void HideLanguageWindow() {
      if (m_languageWindow != null) {
        m_languageWindow.Hide();
      }
    }
    public void ShowMessageModal(string message,
        string title = "",
        Action cbOk = null,
        Action cbCancel = null,
        bool hideOtherModals = true) {
      IDictionary<string, object> opts = new Dictionary<string, object> {
        { "cbOk", cbOk },
        { "message",message }
      };
      GNUIManager
      .LoadUIBase<ModalMessage>(ModalName.MODAL_MESSAGE, m_WindowWrapObj, opts);
    }

    public void ShowShop(IDictionary<string, object> param) { }

    public GNUIBase ShowLoading(bool hideOtherModals = true) {
      // The main options are hidden while the loading overlay is shown.
      if (m_mainOptions) {
        m_mainOptions.SetActive(false);
      }
      IDictionary<string, object> param = new Dictionary<string, object>();
      m_loading = GNUIManager.LoadUIBase(ModalName.MODAL_LOADING,
        m_modalObj, null, false);
      GNUIManager.InitialiseUI(m_loading, param);
      return m_loading;
    }
    public void HideLoading(Action onHide = null) {
      // With no loading window the callback still runs at once, so callers can chain on it either
      // way.
      if (m_loading) {
        m_loading.Hide(onHide);
      } else {
        onHide?.Invoke();
      }
    }

    /// <summary>
    /// The login state loop. With no user status, or a LanguageId above 0, it logs in: success with
    /// a language moves on to text loading, success with LanguageId 0 loops again, and failure sets
    /// LanguageId to 0 and loops again. Otherwise it deletes all save data and fetches the language
    /// list. A single language is selected automatically, several languages open the picker whose
    /// close restarts the loop, and a failed fetch loops again.
    /// </summary>
    private static void GeniusLogin(Action OnFinish) {
      // prevent login flow from Title to Tut if Api fails
      if (SingletonMonoBehaviour<UserDataManager>.Instance.UserStatus == null
      || (SingletonMonoBehaviour<UserDataManager>.Instance.UserStatus != null
      && SingletonMonoBehaviour<UserDataManager>.Instance.UserStatus.LanguageId > 0)
    ) {
        SingletonMonoBehaviour<ApiManager>.Instance.RequestLogin(() => {
          Debug.Log("ApiManager.RequestLogin success!");
          if (SingletonMonoBehaviour<UserDataManager>.Instance.UserStatus.LanguageId == 0) {
            Debug.Log("ApiManager.RequestLogin LanguageId==0");
            GeniusLogin(OnFinish);
          } else {
            Debug.Log("ApiManager.RequestLogin LanguageId!=0");
            RequestI18nMaster(OnFinish);
          }
        }, () => {
          SingletonMonoBehaviour<UserDataManager>.Instance.UserStatus.LanguageId = 0;
          Debug.Log("ApiManager.Instance.RequestLogin.Fail");
          GeniusLogin(OnFinish);
        });
      } else {
        GameManager.DeleteAllSaveData();
        SingletonMonoBehaviour<ApiManager>.Instance.RequestLanguageList(() => {
          if (SingletonMonoBehaviour<MasterDataManager>.Instance.LanguageList.Count == 1) {
            var first = SingletonMonoBehaviour<MasterDataManager>.Instance.LanguageList[0].LanguageId;
            RequestLanguageSelect(first, OnFinish);
          } else if (instance) {
            instance.ShowLanguageWindow(() => {
              GeniusLogin(OnFinish);
            });
          }
        }, () => {
          GeniusLogin(OnFinish);
        });
      }
    }

    /// <summary>
    /// LanguageId it itself doesnt need to have Main Language.
    /// Also its mandatory most of api
    /// </summary>
    /// <param name="languageId"></param>
    /// <param name="OnFinish"></param>
    private static void RequestLanguageSelect(int languageId, Action OnFinish) {
      // Retries the same language on every failure and hides the overlay before each retry.
      // Success hides the picker and re-enters GeniusLogin.
      var loading = GlobalSceneManager.ShowLoading();

      ApiManager.Instance.RequestLanguageSelect(languageId, () => {
        if (loading != null) loading.Hide();
        if (instance) instance.HideLanguageWindow();
        GeniusLogin(OnFinish);
      }, () => {
        if (loading != null) loading.Hide();
        RequestLanguageSelect(languageId, OnFinish);
      });
    }

    /// <summary>
    /// Request multiLanguage master data
    /// </summary>
    /// <param name="OnFinish"></param>
    private static void RequestI18nMaster(Action OnFinish = null) {
      // Uses the locally stored text for the user's language when LoadLocalI18n succeeds.
      // Otherwise it downloads the text and retries after each failure until the download
      // succeeds.
      if (!SingletonMonoBehaviour<MasterDataManager>.Instance.LoadLocalI18n(
        SingletonMonoBehaviour<UserDataManager>.Instance.UserStatus.LanguageId)) {
        SingletonMonoBehaviour<ApiManager>.Instance.RequestI18nMaster(
            SingletonMonoBehaviour<UserDataManager>.Instance.UserStatus.LanguageId,
            () => {
              OnFinish?.Invoke();
            }, () => {
              RequestI18nMaster(OnFinish);//Retry if fail;
            });
      } else {
        OnFinish?.Invoke();
      }
    }

    public void FacebookLogin(Action<bool> OnFinish) {
      LoginManager.FacebookLogin(OnFinish);
    }

    public void BTN_FBLogin() {
    }

    public void BTN_SkipLogin() {
      SkipLogin();
    }

    /// <summary>
    /// Appへのログイン
    /// </summary>
    private void SkipLogin() {
      if (m_mainOptions) {
        m_mainOptions.SetActive(false);
      }
      // The GGPS login type is fixed here. Once LoginManager reports completion, the GeniusLogin
      // loop runs, and only after it finishes does the next scene load.
      var key = LoginManager.LoginType.GGPS;
      SingletonMonoBehaviour<LoginManager>.Instance.Login(key, () => {
        GeniusLogin(() => {
          LoadNextScene();
        });
      });
    }
  }
}
