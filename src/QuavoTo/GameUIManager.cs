/*
 * Root of the in-game UI. LoadComponents fills m_ComponentWrap with text, controls, debug, fade,
 * loading and question parts. Modals go into m_ModalWrap and are tracked by a ModalStack, whose
 * Update runs every frame to notice closed modals and bring back the ones beneath them. Static
 * ShowModal methods reach the scene's instance through Current. The coroutines OpenInputNickName
 * and OpenInputJumpCommand open input modals and wait until they close. Clear and LoadComponents
 * are called as a pair when the game UI is rebuilt.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using QuavoTo.V1;

namespace QuavoTo
{
	/// <summary>
	/// ゲーム内（GameScene）のUIのルート。ゲームの部品（テキスト、操作、ローディング、フェード、選択肢）を
	/// m_ComponentWrap に、モーダルの積み重ねを ModalWrap に持ち、プレイ中はメッセージ・ローディング・ショップを出す
	/// </summary>
	public class GameUIManager : SingletonMonoBehaviour<GameUIManager>, GlobalSceneManager.IModalInterface
	{
		const string CONTENT = "Content";
		const string HISTORY_ITEM = "GameHistoryItem";
		const string BTN_CLOSE = "BtnClose";
		const string BTN_BLOCK = "block";
		const string PAUSED = "Paused";

		[SerializeField]
		private Transform m_ComponentWrap;
		[SerializeField]
		private Transform m_ModalWrap;

		public UnityEvent OnDramaAccelerate = new UnityEvent();
		public UnityEvent OnDramaAccelerateStops = new UnityEvent();

		/// <summary>
		/// Holds the modals opened in m_ModalWrap. Clear resets it together with the children of
		/// that wrap.
		/// </summary>
		readonly ModalStack m_Modals = new ModalStack();
		GameTextUI m_GameText;
		GameUI m_GameUI;
		Transform m_DebugUI;
		QuestionUI m_Question;
		bool m_Paused;

		public GameTextUI GameText { get { return m_GameText; } }
		public LoadingUI Loading { get; private set; }
		public FadeScreenUI FadeScreen { get; private set; }
		public Transform InGameDebugUI { get { return m_DebugUI; } }
		public Transform ModalWrap { get { return m_ModalWrap; } }
		internal GameUI Controls { get { return m_GameUI; } }

		/// <summary>
		/// 一時停止中は部品の中の "Paused" を出す（次のタップで再開）
		/// </summary>
		public bool Paused
		{
			get { return m_Paused; }
			set
			{
				m_Paused = value;
				// Looks up the Paused marker on every set, so it works whether or not the loaded
				// parts contain one.
				var mark = m_ComponentWrap.Child(PAUSED, true);
				if (mark != null)
				{
					mark.gameObject.SetActive(value);
				}
			}
		}

		void Awake()
		{
			// Wraps that are not assigned in the scene are created as child objects.
			m_ComponentWrap = m_ComponentWrap ? m_ComponentWrap : AddWrap("Components");
			m_ModalWrap = m_ModalWrap ? m_ModalWrap : AddWrap("Modals");
		}

		Transform AddWrap(string name)
		{
			var go = new GameObject(name);
			go.transform.SetParent(transform, false);
			return go.transform;
		}

		void Update()
		{
			// Closed modals are only detected here, so the ones underneath reappear on the next
			// frame.
			m_Modals.Update();
			ShowDebugInfo();
		}

		/// <summary>
		/// デバッグ情報（表示中のとき）: 再生中の話・章とコマンドID
		/// </summary>
		void ShowDebugInfo()
		{
			if (!m_DebugUI || !m_DebugUI.gameObject.activeInHierarchy)
			{
				return;
			}
			var text = m_DebugUI.GetComponentInChildren<Text>();
			var thread = GameManager.Instance.ActiveThread;
			var save = GameManager.Instance.LoadedSaveData;
			// Skips the update if the debug view has no Text, or if no thread or save is loaded.
			if (text && thread && save != null)
			{
				text.text = string.Format("drama {0} episode {1} chapter {2} command {3}/{4}",
					save.DramaId, save.EpisodeId, save.ChapterId, thread.CommandId, thread.Commands.Count);
			}
		}

		public void Activate(bool active)
		{
			m_ComponentWrap.gameObject.SetActive(active);
			m_ModalWrap.gameObject.SetActive(active);
			if (active)
			{
				// Registering happens only on activation, and deactivating does not unregister.
				GlobalSceneManager.RegisterModalInterface(this);
			}
		}

		/// <summary>
		/// 部品もモーダルもすぐに外して破棄する（続けて LoadComponents で作り直す）
		/// </summary>
		public void Clear()
		{
			OnDramaAccelerate.RemoveAllListeners();
			OnDramaAccelerateStops.RemoveAllListeners();
			m_ComponentWrap.DestroyChildren();
			m_ModalWrap.DestroyChildren();
			// The stack lists are cleared along with the destroyed children, so no stale
			// references remain.
			m_Modals.Clear();
			m_Paused = false;
		}

		public void LoadComponents()
		{
			LoadComponentsEditor();
			// Loading is created last, after all the editor parts.
			Loading = Load<LoadingUI>(GAME_COMPONENT.LOADING_UI);
		}

		/// <summary>
		/// スクリプトだけのプレビュー用: ダウンロードが無いのでローディング以外
		/// </summary>
		public void LoadComponentsEditor()
		{
			TextResponder.Register();
			m_GameText = Load<GameTextUI>(ENGINE_V1_COMPONENT.GAME_TEXT_UI);
			m_GameUI = Load<GameUI>(ENGINE_V1_COMPONENT.GAME_UI);
			var debugUI = PrefabManager.LoadPrefab(ENGINE_V1_COMPONENT.IN_GAME_DEBUG_UI, m_ComponentWrap);
			m_DebugUI = debugUI != null ? debugUI.transform : null;
			if (m_DebugUI)
			{
				// Starts visible or hidden according to the debug setting.
				m_DebugUI.gameObject.SetActive(DebugManager.Instance.ShowDebugInfo);
			}
			FadeScreen = Load<FadeScreenUI>(GAME_COMPONENT.FADE_SCREEN_UI);
		}

		T Load<T>(string prefab) where T : GNUIBase
		{
			return GNUIManager.LoadUIBase<T>(prefab, m_ComponentWrap) as T;
		}

		/// <summary>
		/// 画面タップ（GameScene のタップ面のボタンにつなぐ）: テキストを進める。モーダルが開いている間は何もしない
		/// </summary>
		public void OnScreenTap()
		{
			// A tap while any modal is open is ignored.
			if (m_Modals.Top != null)
			{
				return;
			}
			if (m_GameUI)
			{
				m_GameUI.Next();
			}
			// Next はオート・早送りを止めるので、操作ボタンとトグルも戻す
			GameManager.Instance.AutoStop();
			GameManager.Instance.Next();
		}

		/// <summary>
		/// 選択肢を出す。選ぶと ChoiceCommand.Execute で選択肢の先へ進む
		/// </summary>
		public void OpenQuestion(ChoiceStartCommand choiceStart)
		{
			if (m_Question)
			{
				// A previous question view is hidden before the new one is created, so only one
				// stays on screen.
				m_Question.Hide();
			}
			m_Question = Load<QuestionUI>(ENGINE_V1_COMPONENT.QUESTION_UI);
			if (m_Question)
			{
				m_Question.Load(choiceStart);
			}
		}

		/// <summary>
		/// バックログ: これまでに読んだ台詞を1行ずつ GameHistoryItem（ビューの中の雛形）で並べる
		/// </summary>
		public void ShowStoryLog()
		{
			GameManager.Instance.AutoStop();
			var modal = ShowModal(ENGINE_V1_COMPONENT.GAME_HISTORY_UI);
			if (modal == null)
			{
				return;
			}
			var content = modal.transform.Child(CONTENT, true) ?? modal.transform;
			var template = modal.transform.Child(HISTORY_ITEM, true);
			var log = GameManager.Instance.GetHistoryLog() ?? string.Empty;
			if (template != null)
			{
				// The log is split on newlines, and empty lines produce no row. Each line is
				// passed to its row under the key text.
				foreach (var line in log.Split('\n').Where(l => l.Length > 0))
				{
					GNUIManager.LoadUIBase(template.gameObject, content, new Dictionary<string, object> { { "text", line } });
				}
			}
			foreach (var name in new[] { BTN_CLOSE, BTN_BLOCK })
			{
				var button = modal.transform.Child<Button>(name, true);
				if (button != null)
				{
					// Both the close button and the block button close the log.
					button.onClick.AddListener(modal.Hide);
				}
			}
		}

		#region Modal
		static GameUIManager Current
		{
			get
			{
				var ui = Instance;
				if (ui == null)
				{
					// Logs the error and returns null, and the ShowModal methods then do nothing.
					Debug.LogError("GameUIManager: no in-game UI in the loaded scenes");
				}
				return ui;
			}
		}

		public static GNUIBase ShowModal<T>(string name, IDictionary<string, object> param = null, Action<IDictionary<string, object>> cb = null, bool hideOtherModals = true) where T : GNUIBase
		{
			var ui = Current;
			return ui == null ? null : ui.m_Modals.Show<T>(name, ui.m_ModalWrap, param, cb, hideOtherModals);
		}

		public static GNUIBase ShowModal(string name, IDictionary<string, object> param = null, Action<IDictionary<string, object>> cb = null, bool hideOtherModals = true)
		{
			return ShowModal<GNUIBase>(name, param, cb, hideOtherModals);
		}

		/// <summary>
		/// 生成済みのモーダル（ModalWrap に置かれたもの）を表示する
		/// </summary>
		public static void ShowModal(GNUIBase modal)
		{
			var ui = Current;
			if (ui != null)
			{
				ui.m_Modals.Show(modal);
			}
		}

		public static bool IsModalActivated(Type type)
		{
			// Uses Instance directly, so a missing UI just returns false without logging.
			var ui = Instance;
			return ui != null && ui.m_Modals.Open.Any(m => type.IsInstanceOfType(m));
		}

		public void ShowMessageModal(string message, string title = "", Action cbOk = null, Action cbCancel = null, bool hideOtherModals = true)
		{
			m_Modals.ShowMessage(m_ModalWrap, message, title, cbOk, cbCancel, hideOtherModals);
		}

		/// <summary>
		/// ローディングは上に重ねるだけで他のモーダルを隠さない（UIManager と同じ）
		/// </summary>
		public GNUIBase ShowLoading(bool hideOtherModals = true)
		{
			return ShowModal<ModalLoading>(ModalName.MODAL_LOADING, null, null, false);
		}

		public void ShowShop(IDictionary<string, object> param)
		{
			ShowModal<ModalShop>(ModalName.MODAL_SHOP, param);
		}
		#endregion

		#region Input
		/// <summary>
		/// プレイヤー名の入力（NameInputUI）。空の名前は INVALID_NICKNAME で断る。
		/// allowHide が false なら閉じられず、名前が決まるまで繰り返す
		/// </summary>
		public static IEnumerator OpenInputNickName(bool allowHide)
		{
			do
			{
				GNUIBase message = null;
				var master = MasterDataManager.Instance;
				var current = GameManager.Instance.PlayerName;
				var param = new Dictionary<string, object>
				{
					{ "message", master.I18N("SETTING_NAME") },
					{ "defaultValue", string.IsNullOrEmpty(current) ? UserDataManager.Instance.UserLocal.DefaultName ?? string.Empty : current },
					{ "allowHide", allowHide },
					{ "cbOk", (Action<string>)(name =>
						{
							if (string.IsNullOrEmpty(name))
							{
								// An empty name opens a message, and the loop below also waits for
								// that message before it decides whether to ask again.
								message = Instance.m_Modals.ShowMessage(Instance.m_ModalWrap, master.I18N("INVALID_NICKNAME"), string.Empty, null, null, true);
							}
							else
							{
								UserDataManager.Instance.SetCharacterName(name);
							}
						}) },
				};
				var input = ShowModal<ModalInput>(GAME_COMPONENT.NAME_INPUT_UI, param);
				if (input == null)
				{
					yield break;
				}
				// Unity's null check turns false once a modal is destroyed, so this loop waits
				// until both are closed.
				while (input || message)
				{
					yield return null;
				}
			}
			while (!allowHide && string.IsNullOrEmpty(GameManager.Instance.PlayerName));
		}

		/// <summary>
		/// デバッグ: コマンドIDを入れ、その位置からプレイし直す（JumpCommandInputUI）
		/// </summary>
		public static IEnumerator OpenInputJumpCommand()
		{
			var thread = GameManager.Instance.ActiveThread;
			if (thread == null || thread.Commands == null)
			{
				yield break;
			}
			int count = thread.Commands.Count;
			var param = new Dictionary<string, object>
			{
				{ "message", "JUMP TO (1-" + count + ")" },
				{ "defaultValue", thread.CommandId.ToString() },
				{ "cbOk", (Action<string>)(text =>
					{
						int id;
						if (int.TryParse(text, out id))
						{
							GameManager.Instance.ResumeGame(id);
						}
					}) },
				{ "validateFunc", (Func<string, bool>)(text =>
					{
						int id;
						// With 50 commands, 0 and 51 are rejected, while 1 and 50 are accepted.
						return int.TryParse(text, out id) && id >= 1 && id <= count;
					}) },
			};
			var input = ShowModal<ModalInput>(GAME_COMPONENT.JUMP_COMMAND_INPUT_UI, param);
			while (input)
			{
				yield return null;
			}
		}
		#endregion
	}
}
