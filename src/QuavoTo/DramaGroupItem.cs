/*
 * A clickable banner cell that loads its thumbnail from whichever master record it was given,
 * using the given thumbnail type. On tap it records the click for analytics, then opens the drama
 * page, and also the episode page when an episode record is present.
 */
using UnityEngine;

namespace QuavoTo
{
	// ドラマ一覧のアイテム
	public class DramaGroupItem : GNUIComponent
	{
		[SerializeField]
		private MaskImageDownloader MaskImage;
		
		public DramaGroupItem() : base()
		{
		}
		
		public void onClick()
		{
			if (Data != null && Data.ContainsKey("UserClickBehavior")) {
				UserClickBehavior behavior = (UserClickBehavior)Data["UserClickBehavior"];
				AnalyticsHelper.PushData(behavior);
			}

			if (Data != null && Data.ContainsKey("DramaMasterData")) {
				DramaMasterData data = (DramaMasterData)Data["DramaMasterData"];
				UIManager.OpenDramaPage(data.DramaId);
			}
			if (Data != null && Data.ContainsKey("EpisodeMasterData")) {
				EpisodeMasterData data = (EpisodeMasterData)Data["EpisodeMasterData"];
				UIManager.OpenDramaPage(data.DramaId);
				UIManager.OpenEpisodePage(data.EpisodeId);
			}
		}
		
		public override void Init()
		{
			base.Init();
		}
		
		public override void ExecuteAfterOneFrame()
		{
			base.ExecuteAfterOneFrame();
			
			// thumbnail_type_id is read unconditionally, so Data must carry it; DramaGroup always
			// sets it, and it picks which image variant GetUrl returns.
			int thtype = (int)Data["thumbnail_type_id"];

			if (Data != null && Data.ContainsKey("DramaMasterData"))
			{
				DramaMasterData data = (DramaMasterData)Data["DramaMasterData"];
                MaskImage.LoadImage(data.GetUrl(thtype));
			}
			if (Data != null && Data.ContainsKey("EpisodeMasterData"))
			{
				EpisodeMasterData data = (EpisodeMasterData)Data["EpisodeMasterData"];
                MaskImage.LoadImage(data.GetUrl(thtype));
			}
		}
	}
}
