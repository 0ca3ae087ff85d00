/*
 * A thumbnail for one episode that resumes play from its save when clicked. It loads image type 6
 * for the episode. On click it reads the default-slot save, asks the server to start the episode
 * at the saved chapter and slot, and after success passes the reloaded save and the drama record
 * to GameManager.
 */
using UnityEngine;

namespace QuavoTo
{
	public class EpisodeSelectThumbnail : GNUIComponent
	{
		[SerializeField]
		private MaskImageDownloader MaskImage;
		
		public override void Init()
		{
			base.Init();
		}
		
		public override void ExecuteAfterOneFrame()
		{
			base.ExecuteAfterOneFrame();
			
			int thtype = 6;
			if (Data != null && Data.ContainsKey("EpisodeMasterData")) {
				EpisodeMasterData data = (EpisodeMasterData)Data["EpisodeMasterData"];
				MaskImage.LoadImage(data.GetUrl(thtype));
			}
		}
		
		public void OnClick()
		{
			EpisodeMasterData emd = (EpisodeMasterData)Data["EpisodeMasterData"];
			DramaMasterData dmd = MasterDataManager.Instance.GetDramaMasterData(emd.DramaId);
			UserSaveData savedata = GameManager.Instance.LoadSaveData(emd.DramaId,emd.EpisodeId,GameManager.DEFAULT_SAVE_SLOT);
			
			// With no save, play starts at chapter 1 in the default slot.
			int chapter = 1;
			int slot = GameManager.DEFAULT_SAVE_SLOT;
			if(savedata != null){
				chapter = savedata.ChapterId;
				slot = savedata.SaveSlot;
			}
			
			// ローディング表示
			GNUIBase loading = GlobalSceneManager.ShowLoading(true);
			
			// 章情報取得
			ApiManager.Instance.RequestEpisodeStart(emd.DramaId,emd.EpisodeId,chapter, slot,
				()=>{
					// ローディング非表示
					if(loading != null) loading.Hide();
					// 章情報の取得に成功
					savedata = GameManager.Instance.LoadSaveData(emd.DramaId,emd.EpisodeId,slot);
					// The save is reloaded from the slot used in the request, so the game receives
					// the save as it stands after the request succeeds.
					GameManager.Instance.StartGame(dmd,savedata);
				},
				()=>{
					// ローディング非表示
					if(loading != null) loading.Hide();
				}
			);
		}
	}
}
