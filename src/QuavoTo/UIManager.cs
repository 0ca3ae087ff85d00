/*
 * Keeps two stacks: m_Windows holds the open pages with the last one shown, and m_Modals holds the
 * modals over them. Start adopts windows already placed in the scene or opens the tutorial or main
 * page. Opening a page hides the pages below it and stores a refill action that rebuilds its
 * Content; ResumeActiveWindow reruns that action when the page is on top again. Update polls the
 * modal stack, drops destroyed pages and maps Escape to OnBackKey.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace QuavoTo
{
	/// <summary>
	/// ゲーム外（MainScene / TutorialScene / IndividualScene）のUIのルート。
	/// ウィンドウ（ページ）の積み重ねとモーダルの積み重ねを持ち、メッセージ・ローディング・ショップを出す
	/// </summary>
	public class UIManager : SingletonMonoBehaviour<UIManager>, GlobalSceneManager.IModalInterface
	{
		const string ITEM_DRAMA_GROUP = "Items/DramaGroup";
		const string ITEM_TUTORIAL_THUMBNAIL = "Items/TutorialThumbnailItem";
		const string ITEM_PRODUCT_DETAIL = "Items/ProductDetailItem";
		const string ITEM_EPISODE = "Items/EpisodeItem";
		const string ITEM_EPISODE_DETAIL = "Items/EpisodeDetailItem";
		const string CONTENT = "Content";
		const string BTN_BACK = "BtnBack";
		const string BTN_SETTING = "BtnSetting";
		const string TUTORIAL_SCENE = "TutorialScene";

		[SerializeField]
		private Camera m_UICamera;
		public Transform m_CanvasObj;
		[SerializeField]
		private Transform m_WindowObj;
		public Transform m_ModalObj;

		/// <summary>
		/// Pages in open order; destroyed entries linger until purged, so lookups filter with
		/// Unity's null check (w =&gt; w).
		/// </summary>
		readonly List<GNUIBase> m_Windows = new List<GNUIBase>();
		readonly ModalStack m_Modals = new ModalStack();
		/// <summary>
		/// ページの中身を作り直す処理（再表示のたびに呼ぶ）
		/// </summary>
		readonly Dictionary<GNUIBase, Action> m_Refill = new Dictionary<GNUIBase, Action>();

		public Camera UICamera { get { return m_UICamera; } }

		void Start()
		{
			// A duplicate UIManager destroys its whole GameObject before registering anything.
			if (Instance != this)
			{
				Destroy(gameObject);
				return;
			}
			GlobalSceneManager.RegisterModalInterface(this);
			// Each unassigned parent falls back: the canvas to this transform, and the window and
			// modal layers to the canvas.
			m_CanvasObj = m_CanvasObj ?? transform;
			m_WindowObj = m_WindowObj ?? m_CanvasObj;
			m_ModalObj = m_ModalObj ?? m_CanvasObj;

			// シーンに置かれたウィンドウ（IndividualScreen など）はここで初期化する
			var placed = m_WindowObj.GetComponentsInChildren<GNUIWindow>(true);
			// Placed windows become the stack and no page is opened; otherwise the scene name
			// picks the tutorial or main page.
			if (placed.Length > 0)
			{
				foreach (var window in placed)
				{
					GNUIManager.InitialiseUI(window);
					m_Windows.Add(window);
				}
			}
			else if (gameObject.scene.name == TUTORIAL_SCENE)
			{
				OpenTutorialPage();
			}
			else
			{
				OpenMainPage();
				// The login bonus is announced only on this main-page path.
				UserDataManager.Instance.AnnounceLoginBonus();
			}
		}

		void Update()
		{
			if (m_Modals.Update())
			{
				ResumeActiveWindow();
			}
			// The top page is read before the purge: with pages [Main, Drama], if Drama was
			// destroyed since the last frame, Main is resumed, but only while no modal is open.
			var topWindow = m_Windows.LastOrDefault();
			m_Windows.RemoveAll(w => !w);
			if (!ReferenceEquals(topWindow, null) && !topWindow && m_Modals.Top == null)
			{
				ResumeActiveWindow();
			}

			if (Input.GetKeyDown(KeyCode.Escape))
			{
				OnBackKey();
			}
		}

		/// <summary>
		/// 戻るキー: 一番上のモーダルを閉じる（ショップなどが止めていなければ）。モーダルがなければ前のページへ
		/// </summary>
		void OnBackKey()
		{
			var modal = m_Modals.Top;
			if (modal != null)
			{
				// Any override value other than FALSE lets Back hide the modal.
				if (GlobalSceneManager.overrideBackHidingModals != GlobalSceneManager.HidingModalsOverride.FALSE)
				{
					modal.Hide();
				}
			}
			else if (m_Windows.Count(w => w) > 1)
			{
				// Reached only with two or more live pages, so Back never closes the bottom page.
				m_Windows.Last(w => w).Hide();
			}
		}

		public void Activate(bool active)
		{
			gameObject.SetActive(active);
			if (m_CanvasObj != null)
			{
				m_CanvasObj.gameObject.SetActive(active);
			}
		}

		/// <summary>
		/// 一番上のページを再表示し、中身を作り直す
		/// </summary>
		public void ResumeActiveWindow()
		{
			// Purging first makes LastOrDefault return a live page, or null when none remain.
			m_Windows.RemoveAll(w => !w);
			var window = m_Windows.LastOrDefault();
			if (window == null)
			{
				return;
			}
			// Undoes the SetShown(false) that was applied when another page was opened above this
			// one.
			ModalStack.SetShown(window, true);
			window.Resume();
			Action refill;
			// Pages without a refill entry, such as scene-placed ones, are only resumed.
			if (m_Refill.TryGetValue(window, out refill))
			{
				refill();
			}
		}

		#region Modal
		/// <summary>
		/// Logs an error and returns null when no instance exists; the static methods that use it
		/// then show nothing.
		/// </summary>
		static UIManager Current
		{
			get
			{
				var ui = Instance;
				if (ui == null)
				{
					Debug.LogError("UIManager: no out-of-game UI in the loaded scenes");
				}
				return ui;
			}
		}

		public static GNUIBase ShowModal<T>(string prefab, IDictionary<string, object> param = null, Action<IDictionary<string, object>> cb = null, bool hideOtherModals = true) where T : GNUIBase
		{
			var ui = Current;
			return ui == null ? null : ui.m_Modals.Show<T>(prefab, ui.m_ModalObj, param, cb, hideOtherModals);
		}

		public static GNUIBase ShowModal(string prefab, IDictionary<string, object> param = null, Action<IDictionary<string, object>> cb = null, bool hideOtherModals = true)
		{
			return ShowModal<GNUIModal>(prefab, param, cb, hideOtherModals);
		}

		/// <summary>
		/// 生成済みのモーダル（モーダル層に置かれたもの）を表示する
		/// </summary>
		public static void ShowModal(GNUIBase modal)
		{
			var ui = Current;
			if (ui != null)
			{
				ui.m_Modals.Show(modal);
			}
		}

		public void ShowMessageModal(string message, string title = "", Action cbOk = null, Action cbCancel = null, bool hideOtherModals = true)
		{
			m_Modals.ShowMessage(m_ModalObj, message, title, cbOk, cbCancel, hideOtherModals);
		}

		/// <summary>
		/// ローディングは上に重ねるだけで他のモーダルを隠さない
		/// </summary>
		public GNUIBase ShowLoading(bool hideOtherModals = true)
		{
			return ShowModal<ModalLoading>(ModalName.MODAL_LOADING, null, null, false);
		}

		public void ShowShop(IDictionary<string, object> param)
		{
			ShowModal<ModalShop>(ModalName.MODAL_SHOP, param);
		}

		public static void ShowInputModal(string message, Action<string> cbOk, Func<string, bool> validate)
		{
			var param = new Dictionary<string, object>
			{
				{ "message", message },
				{ "cbOk", cbOk },
				{ "validateFunc", validate },
			};
			ShowModal<ModalInput>(ModalName.MODAL_INPUT, param);
		}

		/// <summary>
		/// プレイヤー名の入力。空の名前は INVALID_NICKNAME で断る
		/// </summary>
		public static void OpenInputNickName(bool allowHide)
		{
			var master = MasterDataManager.Instance;
			var param = new Dictionary<string, object>
			{
				{ "message", master.I18N("SETTING_NAME") },
				{ "defaultValue", UserDataManager.Instance.UserLocal.DefaultName ?? string.Empty },
				{ "cbOk", (Action<string>)(name =>
					{
						// Only a non-empty name reaches SetCharacterName; the same test is given
						// to the modal as validateFunc.
						if (string.IsNullOrEmpty(name))
						{
							Instance.ShowMessageModal(master.I18N("INVALID_NICKNAME"), string.Empty);
						}
						else
						{
							UserDataManager.Instance.SetCharacterName(name);
						}
					}) },
				{ "validateFunc", (Func<string, bool>)(name => !string.IsNullOrEmpty(name)) },
				{ "allowHide", allowHide },
			};
			ShowModal<ModalInput>(ModalName.MODAL_INPUT, param);
		}
		#endregion

		#region Window
		/// <summary>
		/// ページを開いて積む。"Content" に中身を作り、"BtnBack" で閉じ（下にページがあるとき）、"BtnSetting" で settingModal を開く
		/// </summary>
		GNUIBase OpenPage(string prefab, IDictionary<string, object> param, string settingModal, Action<Transform> fill)
		{
			// A failed load returns null before the stack or any listener changes.
			var page = GNUIManager.LoadUIBase<GNUIWindow>(prefab, m_WindowObj, param);
			if (page == null)
			{
				return null;
			}
			// Every live page is hidden before the new one is pushed.
			m_Windows.Where(w => w).ToList().ForEach(w => ModalStack.SetShown(w, false));
			m_Windows.Add(page);
			var back = page.transform.Child<Button>(BTN_BACK, true);
			if (back != null)
			{
				back.onClick.AddListener(() =>
				{
					// The count is taken at click time, so the back button does nothing while this
					// is the only live page.
					if (m_Windows.Count(w => w) > 1)
					{
						page.Hide();
					}
				});
			}
			var setting = page.transform.Child<Button>(BTN_SETTING, true);
			if (setting != null && settingModal != null)
			{
				// The setting modal gets the page's own param, e.g. the drama data on a drama
				// page; when settingModal is null, as on the tutorial page, the button is left
				// unwired.
				setting.onClick.AddListener(() => ShowModal(settingModal, param));
			}
			m_Refill[page] = () =>
			{
				var content = page.transform.Child(CONTENT, true);
				if (content == null)
				{
					Debug.LogErrorFormat("UIManager: {0} has no {1}", prefab, CONTENT);
					return;
				}
				// Old children are destroyed before fill runs, so a refill does not add duplicate
				// items.
				content.DestroyChildren();
				fill(content);
				// Moves the shared header onto this page on every refill, so it sits on whichever
				// page was refilled last.
				ShopHeader.Show(page.transform);
			};
			m_Refill[page]();
			return page;
		}

		/// <summary>
		/// トップページ: ドラマグループごとの行
		/// </summary>
		void OpenMainPage()
		{
			OpenPage(WindowName.MAIN_PAGE, null, ModalName.MODAL_SETTING, content =>
			{
				foreach (var group in MasterDataManager.Instance.TopDramaList)
				{
					GNUIManager.LoadUIBase<DramaGroup>(ITEM_DRAMA_GROUP, content, new Dictionary<string, object> { { "DramaGroupData", group } });
				}
			});
		}

		/// <summary>
		/// チュートリアル: おすすめドラマの一覧
		/// </summary>
		void OpenTutorialPage()
		{
			OpenPage(WindowName.TUTORIAL_PAGE, null, null, content =>
			{
				// Numbers the thumbnails from 1 in list order: three recommendations get orders 1,
				// 2 and 3.
				int order = 1;
				foreach (var recommend in MasterDataManager.Instance.RecommendDramaList)
				{
					var param = new Dictionary<string, object>
					{
						{ DataKeys.DramaMasterData, MasterDataManager.Instance.GetDramaMasterData(recommend.DramaId) },
						{ DataKeys.title, recommend.Title },
						{ DataKeys.UserClickBehavior, new UserClickBehavior { did = recommend.DramaId, group = TUTORIAL_SCENE, order = order++ } },
					};
					GNUIManager.LoadUIBase<TutorialThumbnailItem>(ITEM_TUTORIAL_THUMBNAIL, content, param);
				}
			});
		}

		/// <summary>
		/// ドラマのページ: 作品の詳細（プロローグ開始）とエピソード一覧
		/// </summary>
		public static void OpenDramaPage(int dramaId)
		{
			var ui = Current;
			var dmd = MasterDataManager.Instance.GetDramaMasterData(dramaId);
			// Nothing opens when the UI or the drama data is missing.
			if (ui == null || dmd == null)
			{
				return;
			}
			var param = new Dictionary<string, object> { { DataKeys.DramaMasterData, dmd } };
			ui.OpenPage(WindowName.DRAMA_PAGE, param, ModalName.MODAL_PRODUCT_SETTING, content =>
			{
				// Each item gets its own copy of param, so edits it makes do not reach the page's
				// param or its setting modal.
				GNUIManager.LoadUIBase<ProductDetailItem>(ITEM_PRODUCT_DETAIL, content, new Dictionary<string, object>(param));
				// Prologue episodes are left out of the episode rows.
				foreach (var emd in dmd.EpisodeList.Where(e => e.EpisodeTypeId != EpisodeType.EPISODE_TYPE_PROLOGUE))
				{
					var item = new Dictionary<string, object> { { DataKeys.DramaMasterData, dmd }, { "EpisodeMasterData", emd } };
					GNUIManager.LoadUIBase<EpisodeItem>(ITEM_EPISODE, content, item);
				}
			});
		}

		/// <summary>
		/// エピソードのページ: 詳細と開始/再開
		/// </summary>
		public static void OpenEpisodePage(int episodeId)
		{
			var ui = Current;
			var emd = MasterDataManager.Instance.GetEpisodeMasterData(episodeId);
			// A missing episode skips the drama lookup, and either missing record stops the page
			// from opening.
			var dmd = emd == null ? null : MasterDataManager.Instance.GetDramaMasterData(emd.DramaId);
			if (ui == null || dmd == null)
			{
				return;
			}
			var param = new Dictionary<string, object> { { DataKeys.DramaMasterData, dmd }, { "EpisodeMasterData", emd } };
			ui.OpenPage(WindowName.EPISODE_PAGE, param, ModalName.MODAL_EPISODE_SETTING, content =>
			{
				GNUIManager.LoadUIBase<EpisodeDetailItem>(ITEM_EPISODE_DETAIL, content, new Dictionary<string, object>(param));
			});
		}
		#endregion
	}
}
