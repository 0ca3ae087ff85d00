/*
 * Shows an episode's title, description, thumbnail and progress, with a start or resume button.
 * The record arrives through Data one frame after Init. SetEpisodeMasterData fills the text and
 * image, then calls UpdateUserStatus, which checks the default save slot to choose the button
 * label and the chapter shown. StartEpisode asks GameManager to start the episode in that slot.
 */
using UnityEngine;
using UnityEngine.UI;

namespace QuavoTo
{
	// エピソードの詳細表示アイテム
	public class EpisodeDetailItem : GNUIComponent
	{
		[SerializeField]
		private Text m_Title;
		[SerializeField]
		private Text m_Description;
		[SerializeField]
		private Text m_Progress;
		
		[SerializeField]
		private RawImageDownloader ThumbnailImage;
		
		[SerializeField]
		private Button StartButton;
		
		[SerializeField]
		private Text RubiesCounter;
		
		public EpisodeDetailItem() : base()
		{
		}
		
		public override void Init()
		{
			base.Init();
			m_Title.SetText(string.Empty);
			m_Description.SetText(string.Empty);
			
			RubiesCounter.transform.parent.gameObject.SetActive(false);
		}
		
		public override void ExecuteAfterOneFrame()
		{
			base.ExecuteAfterOneFrame();
			
			if (Data != null && Data.ContainsKey("EpisodeMasterData"))
			{
				EpisodeMasterData data = (EpisodeMasterData)Data["EpisodeMasterData"];
				SetEpisodeMasterData(data);
			}
		}
		
		public void SetEpisodeMasterData(EpisodeMasterData emd)
		{
			m_Title.SetText(emd.title);
			m_Description.SetText(emd.description);

			string url = emd.GetUrl(EpisodeMasterData.Size.B320x180);
			// A cached 320x180 image loads directly; otherwise the 160x090 image loads first, and
			// its completion callback then requests the 320x180 one, so a small image appears
			// while the larger one downloads.
			if(DownloadManager.IsCached(url)){
                ThumbnailImage.LoadImage(url);
			}else{
				// キャッシュされてないときは277のほうを利用する
				url = emd.GetUrl(EpisodeMasterData.Size.B160x090);
                ThumbnailImage.LoadImage(url, () =>
                {
                    // ダウンロードされたらあらためて720を読みに行く
                    url = emd.GetUrl(EpisodeMasterData.Size.B320x180);
                    ThumbnailImage.LoadImage(url);
                });
			}

			UpdateUserStatus();
		}
		
		/// <summary>
		/// Reads both EpisodeMasterData and DramaMasterData from Data, so both keys must be
		/// present. Without a save, progress shows chapter 1. With a save it shows the saved
		/// ChapterId; for example, chapter 3 of a ChapterNum of 8 fills arguments 0 and 1 of the
		/// localized EPISODE_PROGRESS string.
		/// </summary>
		public void UpdateUserStatus()
		{
			EpisodeMasterData emd = (EpisodeMasterData)Data["EpisodeMasterData"];
			DramaMasterData dmd = (DramaMasterData)Data["DramaMasterData"];
			int chapter = 1;
			if (GameManager.Instance.ExistsSaveData(dmd.DramaId,emd.EpisodeId,GameManager.DEFAULT_SAVE_SLOT))
			{
				// 途中データがあったら
				// 章IDを探す
				UserSaveData savedata = GameManager.Instance.LoadSaveData(dmd.DramaId,emd.EpisodeId,GameManager.DEFAULT_SAVE_SLOT);
				
				// ゲーム画面を閉じたあと、エピソードメニュー画面からもう一回ゲーム画面を開いたとき、このエピソードの続きから再開出来ない対策
				if(GameManager.Instance.IsInGame && GameManager.Instance.LoadedSaveData.EpisodeId == emd.EpisodeId){
					// ゲーム中に、ゲームを終了してストーリーメニューに戻り、もう一回ゲームに入りなおすときはstop
					GameManager.Instance.SetOutGameFlg();
					// もし章IDが違うなら再読込をかける
					if(savedata != null && GameManager.Instance.LoadedSaveData.ChapterId != savedata.ChapterId){
						// Re-requesting the start makes re-entry use the saved chapter rather than
						// the one still loaded in memory.
						StartEpisode();	
					}
				}

				StartButton.GetComponentInChildren<Text>().text = MasterDataManager.Instance.I18N("BUTTON_RESUME");
				if(savedata != null){
					chapter = savedata.ChapterId;
				}
				
			}else{
				// 途中データがなかったら
				StartButton.GetComponentInChildren<Text>().text = MasterDataManager.Instance.I18N("BUTTON_START");
			}
			
			string progress = MasterDataManager.Instance.I18N("EPISODE_PROGRESS");
			m_Progress.text = string.Format(progress, chapter, emd.ChapterNum);
		}
		public void StartEpisode()
		{
			EpisodeMasterData emd = (EpisodeMasterData)Data["EpisodeMasterData"];
			GameManager.Instance.RequestGameStart(emd.DramaId,emd.EpisodeId,GameManager.DEFAULT_SAVE_SLOT);
		}
		
		public void OnBtnStartEpisode()
		{
			StartEpisode();
		}
	}
}
