/*
 * On Init, finds the current drama's master data and spawns one EpisodeSelectThumbnail item under
 * m_ThumbnailContent for each episode of normal type, handing it that episode's master data under
 * the "EpisodeMasterData" key.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace QuavoTo
{
	public class ModalEpisodeSelect : GNUIModal
	{
		[SerializeField] Transform m_ThumbnailContent = null;

		public override void Init()
		{
			base.Init();
			LoadItems();
		}

		//各サムネイル表示

		void LoadItems()
		{
			var dramaId = GameManager.Instance.CurrentDramaId;
			var dramaMasterData = MasterDataManager.Instance.GetDramaMasterData(dramaId);
			//リストを回して情報選択
			foreach (var episodeInfo in dramaMasterData.EpisodeList)
			{
				if (episodeInfo.EpisodeTypeId == EpisodeType.EPISODE_TYPE_NORMAL)
				{
					var itemParam = new Dictionary<string, object>
					{
						["EpisodeMasterData"] = episodeInfo
					};
					GNUIManager.LoadUIBase("Items/EpisodeSelectThumbnail", m_ThumbnailContent, itemParam);
				}
			}
		}
	}
}
