/*
 * Builds one titled row of drama banners. One frame after setup it reads a DramaGroupData from
 * Data, shows the localized group name as the title, and spawns one child item under Content for
 * each banner entry. Each child gets an episode or drama master record, click-tracking info and
 * the thumbnail type, and its prefab is chosen by thumbnail type unless Data supplies an ItemName
 * override.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace QuavoTo
{
	// 「管理方法が不明なドラマ」で使用する
	// ドラマのタイトルと、ドラマ一覧を表示する
	public class DramaGroup : GNUIComponent
	{
		[SerializeField]
		private Text m_Title;
		
		[SerializeField]
		private Transform Content;
		
		public DramaGroup() : base()
		{
		}
		
		public override void Init()
		{
			base.Init();
			SetTitle(string.Empty);
		}
		
		public override void ExecuteAfterOneFrame()
		{
			base.ExecuteAfterOneFrame();
			
			if (Data != null && Data.ContainsKey("DramaGroupData"))
			{
				DramaGroupData data = (DramaGroupData)Data["DramaGroupData"];
				string name = MasterDataManager.Instance.I18N(data.Name);
				SetTitle(name);
				// order is the 1-based position of each banner and is passed to click tracking, so
				// the third banner reports order 3.
				int order = 1;
				foreach (Dictionary<string,int> bannerData in data.BannerList)
				{
					int eid = bannerData["episode_id"];
					int did = bannerData["drama_id"];
					int thumbnailType = bannerData["thumbnail_type_id"];
					
					IDictionary<string,object> args = new Dictionary<string,object>();
					// A positive episode_id wins, and the drama_id is then only used for tracking;
					// with 0 or less the banner falls back to the drama record.
					if(eid > 0){
						// エピソードが指定されている場合
						EpisodeMasterData epdata = MasterDataManager.Instance.GetEpisodeMasterData(eid);
						args["EpisodeMasterData"] = epdata;
					}else{
						// ドラマが指定されている場合
						DramaMasterData drama = MasterDataManager.Instance.GetDramaMasterData(did);
						args["DramaMasterData"] = drama;
					}
					args["UserClickBehavior"] = new UserClickBehavior{
						did = did,
						eid = eid,
						thtype = thumbnailType,
						group = name,
						order = order,
					};
					args["thumbnail_type_id"] = thumbnailType;
					
					
					string item = "Items/DramaGroupItem";
					// Thumbnail type 4 keeps the DramaGroupItem prefab; any other type, such as 2,
					// switches to the horizontal item.
					if(thumbnailType != 4){
						// 小さいサムネイルの場合はアイテムも変える
						item = "Items/DramaHorizontalGroupItem";
					}
					
					// ドラマ一覧から呼ばれた場合はドラマ表示用のアイテムを利用する
					if(Data.ContainsKey("ItemName")){
						item = (string)Data["ItemName"];
					}
					
					GNUIManager.LoadUIBase(item, Content, args, true);
					order++;
				}
			}
		}
		
		public void SetTitle(string title)
		{
			m_Title.text = title;
		}
	}
}
