/*
 * Displays an episode's title, description and 160x090 thumbnail inside a drama view, and opens
 * that episode's page when clicked.
 */
using UnityEngine;
using UnityEngine.UI;

namespace QuavoTo
{
	public class EpisodeItem : GNUIComponent
	{
		[SerializeField]
		private Text m_Title;
		[SerializeField]
		private Text m_Description;
		
		[SerializeField]
		private RawImageDownloader ThumbnailImage;
		
		// ドラマ表示でのアイテム
		
		public void OnClick()
		{
			// OnClick reads EpisodeMasterData without a check, so that key must be in Data.
			EpisodeMasterData pd = (EpisodeMasterData)Data["EpisodeMasterData"];
			UIManager.OpenEpisodePage(pd.EpisodeId);
		}
		
		public override void Init()
		{
			base.Init();
			m_Title.SetText(string.Empty);
			m_Description.SetText(string.Empty);
		}
		
		public override void ExecuteAfterOneFrame()
		{
			base.ExecuteAfterOneFrame();
			// Nothing is shown unless both records are in Data, although only the episode record
			// is used for display.
			if(Data != null &&Data.ContainsKey("DramaMasterData") && Data.ContainsKey("EpisodeMasterData"))
			{
				DramaMasterData dmd = (DramaMasterData)Data["DramaMasterData"];
				EpisodeMasterData emd = (EpisodeMasterData)Data["EpisodeMasterData"];
				
				SetEpisodeMasterData(emd);
			}
		}
		
		public void SetEpisodeMasterData(EpisodeMasterData semd)
		{
			// 記事の情報を反映
			m_Title.SetText(semd.title);
			m_Description.SetText(semd.description);
			
			ThumbnailImage.LoadImage(semd.GetUrl(EpisodeMasterData.Size.B160x090));
		}
	}
}
