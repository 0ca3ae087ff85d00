/*
 * End-of-game modal offering a restart of the whole episode, a restart from a backed-up chapter,
 * and a link to a recommended drama. Init binds the buttons and enables the chapter restart and
 * the link only when a backup exists for the loaded save's drama, episode, chapter and slot. The
 * chapter restart needs a ticket unless the save is at chapter 1. Both restart paths confirm
 * through a message modal and call the API behind a loading overlay, then start the game again on
 * success.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace QuavoTo
{
	public class ModalGameEnd : GNUIModal
	{
		private const string BTN_RESTART_ALL = "BtnRestartAll";
		private const string BTN_RESTART_CHP = "BtnRestartChapter";
		private const string BTN_DRAMA_LINK = "BtnDramaLink";

		[SerializeField] private Button BtnRestartAll;
		[SerializeField] private Button BtnRestartChapter;
		[SerializeField] private Button BtnDramaLink;

		bool isPushed;	//インプレッション側で1回だけのインプレッションになっているので、それに合わせてクリックも1回にしておく

		public override void Init()
		{
			base.Init();
			// Serialized references win when they are set, with a lookup by name as the fallback;
			// BtnDramaLink is always looked up by name, replacing any serialized reference.
			BtnRestartAll		= BtnRestartAll		??	transform.Child<Button>(BTN_RESTART_ALL, true);
			BtnRestartChapter	= BtnRestartChapter	??	transform.Child<Button>(BTN_RESTART_CHP, true);
			BtnDramaLink		= transform.Child<Button>(BTN_DRAMA_LINK, true);

			var dramaId = GameManager.Instance.LoadedSaveData.DramaId;
			var episodeId = GameManager.Instance.LoadedSaveData.EpisodeId;
			var chapterId = GameManager.Instance.LoadedSaveData.ChapterId;
			var saveSlot = GameManager.Instance.LoadedSaveData.SaveSlot;
			// One backup check gates both the chapter-restart button and the drama-link button.
			var backupDataFlg = GameManager.Instance.ExistsBackupData(dramaId, episodeId, chapterId, saveSlot);

			if (BtnRestartChapter)
			{
				BtnRestartChapter.interactable = backupDataFlg;
				BtnRestartChapter.onClick.AddListener(RestartChapter);
			}

			if (BtnDramaLink)
			{
				BtnDramaLink.interactable = backupDataFlg;
				BtnDramaLink.onClick.AddListener(JumpDramaLink);
			}

			if (BtnRestartAll)
				BtnRestartAll.onClick.AddListener(RestartEpisode);
		}
		/// <summary>
		/// 現在のセーブデータのチャプターと、バックアップのあるところまでやり直しをするやつ
		/// DramaIdとEpisodeIdは現状を反映、ChapterId＆SaveSlotはバックアップされているもので
		/// ChapterId1の場合は、やりなおしアイテムは不要、ChapterIdが1より大きい場合のみ、やりなおしアイテムが必要
		/// </summary>
		public void RestartChapter()
		{
			var dramaId = GameManager.Instance.LoadedSaveData.DramaId;
			var episodeId = GameManager.Instance.LoadedSaveData.EpisodeId;
			var saveSlot = GameManager.Instance.LoadedSaveData.SaveSlot;

			var chpId = GameManager.Instance.LoadedSaveData.ChapterId;

			//チケットがある場合、もしくは、ChapterId1の場合
			if (UserDataManager.Instance.UserStatus.TicketNum > 0 || chpId == 1) {
				GameUIManager.Instance.ShowMessageModal(
					MasterDataManager.Instance.I18N("RESTART_CONFIRM_MESSAGE"),
					string.Empty,
					() => {
						GNUIBase loading = GlobalSceneManager.ShowLoading(true);
						// On success it hides the overlay and this modal, reloads the save for the
						// same drama, episode and slot, and starts the game with it if one exists;
						// on failure it only hides the overlay.
						ApiManager.Instance.RequestUserStoryRestart(dramaId, episodeId, chpId, saveSlot, () =>
						{
							if (loading != null)
							{
								loading.Hide();
							}

							Hide();

							var userSaveData = GameManager.Instance.LoadSaveData(dramaId, episodeId, saveSlot);
							// もし、セーブデータがあれば
							if(userSaveData != null) {
								GameManager.Instance.StartGame(GameManager.Instance.LoadedDramaData, userSaveData);
							}
						}, () => {
							if (loading != null) {
								loading.Hide();
							}
						});
					},
					() => {
						//キャンセル時
					}
				);
			}
			//それ以外の場合
			else
			{
				GlobalSceneManager.ShowModal<ModalNotEnoughTicket>(ModalName.MODAL_NOT_ENOUGH_TICKET);
			}
		}

		/// <summary>
		/// EpisodeIdを1からやり直しアイテムを使って、最初からやり直す処理
		/// </summary>
		private void RestartEpisode()
		{
			GlobalSceneManager.ShowMessageModal(
				MasterDataManager.Instance.I18N("EPISODE_DATA_RESET"),
				string.Empty,
				() =>
				{
					//遊んでいるドラマのdmd
					var dramaMasterData = GameManager.Instance.LoadedDramaData;
					// Takes the first entry of the drama's EpisodeList; First() throws if that
					// list is empty.
					var episodeId = dramaMasterData.EpisodeList.First().EpisodeId;
					var episodeMasterData = MasterDataManager.Instance.GetEpisodeMasterData(episodeId);

					Debug.LogFormat("emd.EpisodeId:{0}", episodeMasterData);
					// If the first episode has no default-slot save, confirming does nothing.
					if (GameManager.Instance.ExistsSaveData(dramaMasterData.DramaId, episodeMasterData.EpisodeId, GameManager.DEFAULT_SAVE_SLOT))
					{
						//存在していれば呼ぶ
						var userSaveData = GameManager.Instance.LoadSaveData(dramaMasterData.DramaId, episodeMasterData.EpisodeId, GameManager.DEFAULT_SAVE_SLOT);
						if (userSaveData != null)
						{
							GNUIBase loading = GlobalSceneManager.ShowLoading(true);
							ApiManager.Instance.RequestUserStoryReset(userSaveData, () =>
							{
								if (loading != null)
								{
									loading.Hide();
								}

								// Drama master data is fetched again after the reset, and the game
								// is started at its first episode in the default slot.
								dramaMasterData = MasterDataManager.Instance.GetDramaMasterData(dramaMasterData.DramaId);
								GameManager.Instance.RequestGameStart(dramaMasterData.DramaId, dramaMasterData.EpisodeList.First().EpisodeId, GameManager.DEFAULT_SAVE_SLOT);
							}, () =>
							{
								if (loading != null)
								{
									loading.Hide();
								}
							});
						}
					}
				},
				() =>
				{
					//キャンセル時
				});
		}

		private void JumpDramaLink()
		{
			// The URL opens on every click; only the analytics push is limited by isPushed.
			DeviceUtil.OpenRecommendUrl();

			if (!isPushed)
			{
				MetricsAnalyticsData.PushData("click", "dr_end_url");
				isPushed = true;
			}
		}




		/// <summary>
		/// Routes through GameUIManager while in game and through UIManager otherwise, using the
		/// same modal name.
		/// </summary>
		public static ModalGameEnd Show()
		{
			if (GameManager.Instance.IsInGame)
				return GameUIManager.ShowModal<ModalGameEnd>(ModalName.MODAL_GAME_END).GetComponent<ModalGameEnd>();
			else
				return UIManager.ShowModal<ModalGameEnd>(ModalName.MODAL_GAME_END).GetComponent<ModalGameEnd>();
		}
	}
}
