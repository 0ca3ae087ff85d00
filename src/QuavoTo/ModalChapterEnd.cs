/*
 * Handles the end of a chapter using the drama, episode, chapter and slot of the save GameManager
 * has loaded. Init binds buttons to restart the chapter, continue to the next one, or open a
 * recommend link. Restart is enabled only when backup data exists for that chapter, and chapter 1
 * shows a different restart button than later chapters. Continue instead reads its drama and
 * episode from Data. ExecuteAfterOneFrame shows the shop header and OnDestroy closes it.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using LitJson;

namespace QuavoTo
{
	public class ModalChapterEnd : GNUIModal
	{
		/// <summary>
		/// Child object names that Remap searches for under this transform.
		/// </summary>
		const string BTN_END_GAME = "BtnEndGame";
		const string BTN_RESTART_CHP = "BtnRestartChapter";
		const string BTN_RESTART_CHP_T = "BtnRestartWithTicket";
		const string BTN_CONTINUE_ON = "BtnContinue";
		const string BTN_DRAMA_LINK = "BtnDramaLink";

		[SerializeField] Button BtnEndGame;
		[SerializeField] Button BtnRestartChapter;
		[SerializeField] Button BtnRestartWithTicket;
		[SerializeField] Button BtnContinueOn;
		[SerializeField] Button BtnDramaLink;

		/// <summary>
		/// Set after the first link click, so the click metric is pushed once per modal instance.
		/// </summary>
		bool isPushed = false;

		#region Lifecycle

		public override void Init()
		{
			base.Init();

			// Runs before the buttons are used, so references not set in the inspector are found
			// by name.
			this.Remap();

			int dramaId = GameManager.Instance.LoadedSaveData.DramaId;
			int episodeId = GameManager.Instance.LoadedSaveData.EpisodeId;
			int chapterId = GameManager.Instance.LoadedSaveData.ChapterId;
			int saveSlot = GameManager.Instance.LoadedSaveData.SaveSlot;

			// Without backup data for this exact chapter and slot, the restart buttons still show
			// but cannot be pressed.
			bool existsBackup = GameManager.Instance.ExistsBackupData (dramaId, episodeId, chapterId, saveSlot);

			if (!ReferenceEquals(null, BtnEndGame))
			{
				BtnEndGame.gameObject.SetActive(false);
			}

			if (BtnRestartChapter) {
				BtnRestartChapter.interactable = existsBackup;
				BtnRestartChapter.onClick.AddListener (this.RestartChapter);
				// Chapter 1 shows the plain restart button and later chapters the ticket button;
				// both call RestartChapter, which needs a ticket only after chapter 1.
				BtnRestartChapter.gameObject.SetActive (chapterId == 1 ? true : false);
			}

			if (BtnRestartWithTicket) {
				BtnRestartWithTicket.interactable = existsBackup;
				BtnRestartWithTicket.onClick.AddListener (this.RestartChapter);
				BtnRestartWithTicket.gameObject.SetActive (chapterId > 1 ? true : false);
			}

			if (BtnDramaLink)
			{
				BtnDramaLink.onClick.AddListener(JumpDramaLink);
			}

			if (BtnContinueOn)
			{
				BtnContinueOn.onClick.AddListener(OnContinue);
			}
		}

		public override void ExecuteAfterOneFrame()
		{
			base.ExecuteAfterOneFrame();
			ShopHeader.Show (this.transform);
		}
		#endregion

		#region Methods

		/// <summary>
		/// ボタンなどの変数ひも付け直し
		/// </summary>
		public override void Remap()
		{
			// A reference that is already assigned is kept and the name lookup is only a fallback;
			// BtnRestartWithTicket and BtnDramaLink are looked up every time.
			BtnEndGame = BtnEndGame ??	this.transform.Child <Button>(BTN_END_GAME, true);
			BtnRestartChapter = BtnRestartChapter ?? this.transform.Child <Button>(BTN_RESTART_CHP, true);
			BtnRestartWithTicket = this.transform.Child <Button>(BTN_RESTART_CHP_T, true);
			BtnContinueOn = BtnContinueOn ?? this.transform.Child <Button>(BTN_CONTINUE_ON, true);
			BtnDramaLink = this.transform.Child <Button>(BTN_DRAMA_LINK, true);
		}

		public void RestartChapter()
		{
			int dramaId = GameManager.Instance.LoadedSaveData.DramaId;
			int episodeId = GameManager.Instance.LoadedSaveData.EpisodeId;
			int saveSlot = GameManager.Instance.LoadedSaveData.SaveSlot;
			int chapterId = GameManager.Instance.LoadedSaveData.ChapterId;

			// Chapter 1 restarts without a ticket; later chapters need at least one, otherwise the
			// not-enough-ticket modal opens.
			if (UserDataManager.Instance.UserStatus.TicketNum > 0 || chapterId == 1)
			{
				GameUIManager.Instance.ShowMessageModal(MasterDataManager.Instance.I18N("RESTART_CONFIRM_MESSAGE"),
					string.Empty, () => {

						GNUIBase loading = GlobalSceneManager.ShowLoading(true);

						ApiManager.Instance.RequestUserStoryRestart(dramaId, episodeId, chapterId, saveSlot, () => {
							if (loading != null) {
								loading.Hide ();
							}
							this.Hide ();

							// The save is reloaded after a successful restart so StartGame begins
							// from the state it wrote, with the drama GameManager already has
							// loaded.
							UserSaveData saveData = GameManager.Instance.LoadSaveData (dramaId, episodeId, saveSlot);

							if (saveData != null) {
								GameManager.Instance.StartGame (GameManager.Instance.LoadedDramaData, saveData);
							}
						}, () => {
							if (loading != null) {
								loading.Hide ();
							}
						});
					}, () => {}, true);
			}
			else
			{
				GlobalSceneManager.ShowModal<ModalNotEnoughTicket>(ModalName.MODAL_NOT_ENOUGH_TICKET, null, null, true);
			}
		}

		public void OnContinue()
		{
			// Continuing needs a ticket and opens the chapter after the one in the default-slot
			// save: saved chapter 4 opens 5.
			if (UserDataManager.Instance.UserStatus.TicketNum > 0) {
				if (this.Data != null && this.Data.ContainsKey ("DramaMasterData") && this.Data.ContainsKey ("EpisodeMasterData")) {
					DramaMasterData dmd = (DramaMasterData)this.Data ["DramaMasterData"];
					EpisodeMasterData emd = (EpisodeMasterData)this.Data ["EpisodeMasterData"];

					if (dmd != null && emd != null) {
						int chapterId = 1;
						UserSaveData saveData = GameManager.Instance.LoadSaveData (dmd.DramaId, emd.EpisodeId, GameManager.DEFAULT_SAVE_SLOT);
						if (saveData != null) {
							chapterId = saveData.ChapterId;
						}

						chapterId++;

						GNUIBase loading = GlobalSceneManager.ShowLoading (true);

						ApiManager.Instance.RequestUserStoryOpen (emd.DramaId, emd.EpisodeId, chapterId, GameManager.DEFAULT_SAVE_SLOT, () => {
							if (loading != null) {
								loading.Hide ();
							}
							this.Hide ();

							saveData = GameManager.Instance.LoadSaveData (emd.DramaId, emd.EpisodeId, GameManager.DEFAULT_SAVE_SLOT);
							if (saveData != null) {
								GameManager.Instance.StartGame (dmd, saveData);
							}
						}, () => {
							if (loading != null) {
								loading.Hide ();
							}
						});
					}
				}
			}else{
				GlobalSceneManager.ShowModal<ModalNotEnoughTicket>(ModalName.MODAL_NOT_ENOUGH_TICKET, null, null, true);
			}
		}

		private void JumpDramaLink()
		{
			// The link opens on every click; only the metric is limited to once.
			DeviceUtil.OpenRecommendUrl();

			if (!isPushed) {
				MetricsAnalyticsData.PushData ("click", "ch_end_url");
				isPushed = true;
			}
		}

		public static void Show()
		{
			GlobalSceneManager.ShowModal<ModalChapterEnd>(ModalName.MODAL_CHAPTER_END, null, null, true);
		}

		void OnDestroy()
		{
			ShopHeader.Close ();
		}

		#endregion
	}
}
