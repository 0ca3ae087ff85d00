/*
 * Shows a read-ahead modal for an episode passed in through Data under the keys "DramaMasterData"
 * and "EpisodeMasterData". Init fills the labels from the default-slot save and picks a thumbnail.
 * Update refreshes a cooldown countdown every frame. The button handlers either restart the
 * current chapter or open the next one through ApiManager. Each handler reads the save data again
 * when clicked, so it acts on whatever chapter the default slot holds at that moment.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;

namespace QuavoTo
{
	public class ModalAheadRead : GNUIModal
	{
		[SerializeField] Text m_CoolDownTime;
		[SerializeField] Text m_title;
		[SerializeField] Text m_schedule;
		[SerializeField] private Text m_read_ahead_title;
		[SerializeField] private Text m_read_ahead_description;
		[SerializeField] private Text m_ruby;
		[SerializeField] private RawImageDownloader thumbnail;
		[SerializeField] private Text m_restart_chapter;

		public override void Init()
		{
			base.Init();

			this.Open();

			// Both keys must be present; if either is missing, the modal still opens but no label
			// or thumbnail is filled.
			if (this.Data != null && this.Data.ContainsKey("DramaMasterData") && this.Data.ContainsKey("EpisodeMasterData"))
			{
				DramaMasterData dmd = (DramaMasterData)this.Data["DramaMasterData"];
				EpisodeMasterData emd = (EpisodeMasterData)this.Data["EpisodeMasterData"];

				if (null != emd)
				{
					// Chapter 1 is assumed when the default slot has no save, so a fresh episode
					// shows "restart chapter 1" and offers chapter 2 ahead.
					int chapterId = 1;
					UserSaveData saveData = GameManager.Instance.LoadSaveData(dmd.DramaId, emd.EpisodeId, GameManager.DEFAULT_SAVE_SLOT);
					if (saveData != null)
					{
						chapterId = saveData.ChapterId;
					}
					m_restart_chapter.SetText (string.Format (MasterDataManager.Instance.I18N ("RESTART_CURRENT_CHAPTER"), chapterId.ToString ()));

					// Daily and weekly episodes get a localized schedule text; every other type
					// clears the label.
					if (emd.EpisodeTypeId == EpisodeType.EPISODE_TYPE_DAILY) {
						m_schedule.SetText (MasterDataManager.Instance.I18N ("DAILY_TEXT"));
					} else if (emd.EpisodeTypeId == EpisodeType.EPISODE_TYPE_WEEKLY) {
						m_schedule.SetText (MasterDataManager.Instance.I18N ("WEEKLY_TEXT"));
					} else {
						m_schedule.SetText (String.Empty);
					}

					// The offer is always for the chapter after the saved one: saved chapter 3
					// puts 4 in both title and description.
					int nextChapterId = chapterId + 1;
					// Shows the story's ruby cost, the same value OnStartEpisode compares with the
					// user's ruby balance.
					m_ruby.SetText (UserDataManager.Instance.UserStoryStatus.ruby.ToString());
					m_read_ahead_title.SetText (string.Format (MasterDataManager.Instance.I18N ("READ_AHEAD_TITLE"), nextChapterId));
					m_read_ahead_description.SetText (string.Format (MasterDataManager.Instance.I18N ("READ_AHEAD_DESCRIPTION"), nextChapterId));

					// The prologue episode uses the drama's title and artwork; any other episode
					// uses its own.
					if (dmd.PrologueEpisodeId == emd.EpisodeId)
					{
						m_title.SetText(dmd.title);

						string url = dmd.GetUrl (DramaMasterData.Size.B640x360);
						// A cached large image is loaded directly; otherwise the small one loads
						// first and its callback then loads the large one, so a picture appears
						// before the full size arrives.
						if (DownloadManager.IsCached (url)) {
							thumbnail.LoadImage (url);
						} else {
							url = dmd.GetUrl (DramaMasterData.Size.B480x270);
							thumbnail.LoadImage (url, () => {
								url = dmd.GetUrl (DramaMasterData.Size.B640x360);
								thumbnail.LoadImage (url);
							});
						}
					}
					else
					{
						m_title.SetText(emd.title);

						// Same cached-or-small-then-large sequence, using the episode's 320x180
						// and 160x090 sizes.
						string url = emd.GetUrl (EpisodeMasterData.Size.B320x180);
						if (DownloadManager.IsCached (url)) {
							thumbnail.LoadImage (url);
						} else {
							url = emd.GetUrl (EpisodeMasterData.Size.B160x090);
							thumbnail.LoadImage (url, () => {
								url = emd.GetUrl (EpisodeMasterData.Size.B320x180);
								thumbnail.LoadImage (url);
							});
						}
					}
				}
			}
		}

		#region SHARE

		/// <summary>
		/// Shares a fixed landing link through the Facebook SDK with empty title and description;
		/// ShareCallback only logs the result.
		/// </summary>
		public void OnShareFacebook()
		{
			Facebook.Unity.FB.ShareLink(
				(new Uri("http://promo.example/landing.html")),
				string.Empty,
				string.Empty,
				null,
				ShareCallback);
		}

		void ShareCallback (Facebook.Unity.IShareResult result) {
			// A cancelled share and an error are handled alike and logged; a returned post id is
			// logged with the raw result.
			if (result.Cancelled || !String.IsNullOrEmpty(result.Error)) {
				Debug.Log("ShareLink Error: "+result.Error);
			} else if (!String.IsNullOrEmpty(result.PostId)) {
				Debug.Log (result.PostId);
				Debug.Log(result.RawResult);
			} else {
				Debug.Log ("ShareLink success!");
				Debug.Log(result.RawResult);
			}
		}

		#endregion

		/// <summary>
		/// Restart needs at least one ticket, except on chapter 1; the request runs only after the
		/// confirmation is accepted, and the cancel action does nothing.
		/// </summary>
		public void OnRestartEpisode()
		{
			if (this.Data != null && this.Data.ContainsKey("DramaMasterData") && this.Data.ContainsKey("EpisodeMasterData"))
			{
				DramaMasterData dmd = (DramaMasterData)this.Data["DramaMasterData"];
				EpisodeMasterData emd = (EpisodeMasterData)this.Data["EpisodeMasterData"];

				if (dmd != null && emd != null)
				{
					int chapterId = 1;
					UserSaveData saveData = GameManager.Instance.LoadSaveData(dmd.DramaId, emd.EpisodeId, GameManager.DEFAULT_SAVE_SLOT);
					if (saveData != null)
					{
						chapterId = saveData.ChapterId;
					}

					if (UserDataManager.Instance.UserStatus.TicketNum > 0 || chapterId == 1)
					{
						GlobalSceneManager.ShowMessageModal(MasterDataManager.Instance.I18N("RESTART_CONFIRM_MESSAGE"),
							string.Empty, () =>
							{
								GNUIBase loading = GlobalSceneManager.ShowLoading(true);
								// On success the modal hides and the save is reloaded, so
								// StartGame uses the state written by the restart; on failure only
								// the loading indicator is hidden.
								ApiManager.Instance.RequestUserStoryRestart(dmd.DramaId, emd.EpisodeId, chapterId, GameManager.DEFAULT_SAVE_SLOT, () =>
								{
									if (loading != null)
									{
										loading.Hide();
									}
									this.Hide();
									saveData = GameManager.Instance.LoadSaveData(emd.DramaId, emd.EpisodeId, GameManager.DEFAULT_SAVE_SLOT);
									if (saveData != null)
									{
										GameManager.Instance.StartGame(dmd, saveData);
									}
								}, () => {
									if (loading != null)
									{
										loading.Hide();
									}
								});

							}, () =>
							{
							}, true);
					}
					else
					{
						GlobalSceneManager.ShowModal<ModalNotEnoughTicket>(ModalName.MODAL_NOT_ENOUGH_TICKET, null, null, true);
					}
				}
			}
		}

		void Update()
		{
			this.Refresh();
		}

		public void Refresh()
		{
			double now = TimeUtil.SecondsSinceEpoch;
			// Seconds left until nextTimestamp, clamped at 0 so a past timestamp shows 00:00:00.
			// For example, 90061 seconds is over a day and prints 01:01:01:01, while 3661 prints
			// 01:01:01.
			int second = Math.Max((int)(UserDataManager.Instance.UserStoryStatus.nextTimestamp - (long)now), 0);

			if (second > 0)
			{

				TimeSpan t = TimeSpan.FromSeconds(second);

				if (t.Days > 0 )
				{
					m_CoolDownTime.text = string.Format("{0:D2}:{1:D2}:{2:D2}:{3:D2}",
						t.Days,
						t.Hours,
						t.Minutes,
						t.Seconds);
				}
				else 
				{
					m_CoolDownTime.text = string.Format("{0:D2}:{1:D2}:{2:D2}",
						t.Hours,
						t.Minutes,
						t.Seconds);
				}


			}
			else
			{
				m_CoolDownTime.text = string.Format("{0:D2}:{1:D2}:{2:D2}",
					0,
					0,
					0);;

			}
		}

		public void OnStartEpisode()
		{
			if (this.Data != null && this.Data.ContainsKey("DramaMasterData") && this.Data.ContainsKey("EpisodeMasterData"))
			{
				DramaMasterData dmd = (DramaMasterData)this.Data["DramaMasterData"];
				EpisodeMasterData emd = (EpisodeMasterData)this.Data["EpisodeMasterData"];

				// Needs both a ticket and a ruby balance of at least the story's cost. With a
				// ticket but too little ruby, the not-enough-ruby modal opens with its own title;
				// without a ticket, the ticket modal opens whatever the ruby.
				if (UserDataManager.Instance.UserStatus.Ruby >= UserDataManager.Instance.UserStoryStatus.ruby && UserDataManager.Instance.UserStatus.TicketNum > 0) {
					if (dmd != null && emd != null) {
						int chapterId = 1;
						UserSaveData saveData = GameManager.Instance.LoadSaveData (dmd.DramaId, emd.EpisodeId, GameManager.DEFAULT_SAVE_SLOT);
						if (saveData != null) {
							chapterId = saveData.ChapterId;
						}

						// Requests the chapter after the saved one: saved chapter 2 opens chapter
						// 3.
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
				}else if (UserDataManager.Instance.UserStatus.TicketNum > 0) {
					IDictionary<string, object> set = new Dictionary<string, object> ();
					set.Add ("title", MasterDataManager.Instance.I18N ("NOT_ENOUGH_RUBY_EPISODE_START"));
					GlobalSceneManager.ShowModal<ModalNotEnoughRuby>(ModalName.MODAL_NOT_ENOUGH_RUBY, set, null, true);
				} else {
					GlobalSceneManager.ShowModal<ModalNotEnoughTicket>(ModalName.MODAL_NOT_ENOUGH_TICKET, null, null, true);
				}
			}
		}
	}
}
