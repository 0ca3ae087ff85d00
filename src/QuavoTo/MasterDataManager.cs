/*
 * Holds master data decoded from MessagePack server responses: drama groups, recommendations,
 * dramas with their episodes, local products, languages and translation tables. It answers lookups
 * and translations from that data. The Response methods clear or fill the in-memory collections.
 * Translation tables are also written to a per-language cache file and can be reloaded from it;
 * LoadLocalI18n accepts a cached table only when its version matches the language list. Collection
 * getters create empty collections on demand, so reads never see null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MsgPack;
using UnityEngine;

namespace QuavoTo
{
	public class MasterDataManager : SingletonMonoBehaviour<MasterDataManager>
	{
		private const string MASTER_DATA_DIRECTORY = "ms";
		private const string MASTER_LANGUAGE_DIRECTORY = "lang";
		public static string ToI18nMasterPath(int languageId)
		{
			// For example, language 3 maps to the file ms/lang/3 under the temporary cache path.
			var path = FileUtil.CombinePath(FileIOManager.TemporaryCachePath, MASTER_DATA_DIRECTORY, MASTER_LANGUAGE_DIRECTORY, languageId.ToString());
			return path;
		}

		private List<DramaGroupData> topDramaList { get; set; }
		public List<DramaGroupData> TopDramaList
		{
			get
			{
				// The getter stores the empty list it creates, so items added through the returned
				// list are kept; assigning null just resets to empty on the next read.
				var recommendList = topDramaList ?? new List<DramaGroupData>();
				topDramaList = recommendList;
				return recommendList;
			}
			set { topDramaList = value; }
		}

		private List<RecommendDramaData> recommendDramaList { get; set; }
		public List<RecommendDramaData> RecommendDramaList
		{
			get
			{
				var recommendList = recommendDramaList ?? new List<RecommendDramaData>();
				recommendDramaList = recommendList;
				return recommendList;
			}
			set { recommendDramaList = value; }
		}

		public DramaResourceResponse DramaResourceResponseData { get; set; }

		public ShopProductResponse ShopProductResponseData { get; set; }

		public DramaSearchResponse DramaSearchResponseData { get; set; }

		private IDictionary<int, LocalProductMasterData> localProducts { get; set; }
		public IDictionary<int, LocalProductMasterData> LocalProducts
		{
			get
			{
				var llist = localProducts ?? new Dictionary<int, LocalProductMasterData>();
				localProducts = llist;
				return llist;
			}
			set { localProducts = value; }
		}

		private IDictionary<int, EpisodeMasterData> episodeList { get; set; }
		private IDictionary<int, EpisodeMasterData> EpisodeList
		{
			get
			{
				var elist = episodeList ?? new Dictionary<int, EpisodeMasterData>();
				episodeList = elist;
				return elist;
			}
			set { episodeList = value; }
		}

		private IDictionary<int, DramaMasterData> dramaList { get; set; }
		private IDictionary<int, DramaMasterData> DramaList
		{
			get
			{
				var dlist = dramaList ?? new Dictionary<int, DramaMasterData>();
				dramaList = dlist;
				return dlist;
			}
			set { dramaList = value; }
		}

		private List<LanguageMasterData> languageList { get; set; }
		public List<LanguageMasterData> LanguageList
		{
			get
			{
				var llist = languageList ?? new List<LanguageMasterData>();
				languageList = llist;
				return llist;
			}
			set { languageList = value; }
		}

		private Dictionary<int, I18nMaster> i18nList { get; set; }
		public Dictionary<int, I18nMaster> I18nList
		{
			get
			{
				var ilist = i18nList ?? new Dictionary<int, I18nMaster>();
				i18nList = ilist;
				return ilist;
			}
			set { i18nList = value; }
		}

		public LanguageMasterData CurrentLanguage
		{
			get
			{
				// Requires UserStatus to be set; returns null when the user's language is not in
				// LanguageList.
				return GetLanguageMasterData(SingletonMonoBehaviour<UserDataManager>.Instance.UserStatus.LanguageId);
			}
		}

		new public void Awake()
		{
			if (this != SingletonMonoBehaviour<MasterDataManager>.Instance)
			{
				Destroy(this);
				return;
			}
			ShopProductResponseData = null;
			DramaSearchResponseData = null;
		}

		public LocalProductMasterData GetLocalProduct(int episodeId, string key)
		{
			// Linear scan where the first product matching both episode and key wins; keys compare
			// exactly and are case-sensitive.
			return LocalProducts.Values.Where(P =>
			{
				return P.EpisodeId == episodeId
				&& string.Equals(key, P.Key);
			}).FirstOrDefault();
		}

		public bool IsPurchasedProduct(int episodeId, string key)
		{
			var LP = GetLocalProduct(episodeId, key);
			if (LP != null)
			{
				// A product counts as purchased when its count is above zero; an unknown product
				// counts as not purchased.
				return SingletonMonoBehaviour<UserDataManager>.Instance.GetLocalProductNum(LP) > 0;
			}
			return false;
		}

		public void SetEpisodeMasterData(EpisodeMasterData emd)
		{
			EpisodeList[emd.EpisodeId] = emd;
		}

		public EpisodeMasterData GetEpisodeMasterData(int episodeId)
		{
			if (EpisodeList.ContainsKey(episodeId))
			{
				return EpisodeList[episodeId];
			}
			return null;
		}

		public void SetDramaMasterData(DramaMasterData dmd)
		{
			// Storing a drama also indexes each of its episodes, overwriting earlier entries with
			// the same ids.
			DramaList[dmd.DramaId] = dmd;
			foreach (var emd in dmd.EpisodeList)
			{
				SetEpisodeMasterData(emd);
			}
		}

		public DramaMasterData GetDramaMasterData(string packageName)
		{
			// Linear search by package name; with duplicate package names, the match returned
			// depends on dictionary order.
			return DramaList.Values.FirstOrDefault(item => string.Equals(item.PackageName, packageName));
		}

		public DramaMasterData GetDramaMasterData(int dramaId)
		{
			if (DramaList.ContainsKey(dramaId))
			{
				return DramaList[dramaId];
			}
			return null;
		}

		public bool LoadLocalI18n(int languageId)
		{
			// Returns true only when the cached file loads, the language is known and both version
			// strings are equal; a loaded but outdated table stays in I18nList even when false is
			// returned.
			if (LoadI18nMaster(languageId))
			{
				var luim = GetI18nMaster(languageId);
				var lm = GetLanguageMasterData(languageId);
				if (lm == null)
				{
					return false;
				}
				if (String.Equals(lm.Version, luim.Version))
				{
					return true;
				}
			}
			return false;
		}

		LanguageMasterData GetLanguageMasterData(int languageId)
		{
			foreach (var lm in LanguageList)
			{
				if (lm.LanguageId == languageId)
				{
					return lm;
				}
			}
			return null;
		}

		public void ResponseRecommendDramaList(MessagePackObject obj)
		{
			// Cleared first, so a payload that is not a dictionary or lacks drama_list leaves the
			// list empty.
			SingletonMonoBehaviour<MasterDataManager>.Instance.RecommendDramaList.Clear();
			if (obj.IsDictionary)
			{
				MessagePackObjectDictionary elements = obj.AsDictionary();
				foreach (KeyValuePair<MessagePackObject, MessagePackObject> item in elements)
				{
					string k = item.Key.AsString();
					MessagePackObject v = item.Value;
					if (string.Equals("drama_list", k))
					{
						foreach (MessagePackObject obj2 in v.AsList())
						{
							RecommendDramaData rddt = RecommendDramaData.Unpack(obj2);
							SingletonMonoBehaviour<MasterDataManager>.Instance.RecommendDramaList.Add(rddt);
						}
					}
                }
            }
		}

		public void PutTopToQuavoTo(int dramaId)
		{
			foreach (var group in TopDramaList)
			{
				// In each group with this name, a banner already present for the drama is moved to
				// the front, so drama ids 5,7,9 with 9 become 9,5,7; otherwise a new banner with
				// episode 0 is inserted first, so 5,7,9 with 3 become 3,5,7,9.
				if (string.Equals(group.Name, "QUAVOTO_TITLE"))
				{
					var oldIndex = group.BannerList.FindIndex(x => x["drama_id"] == dramaId);
					if (oldIndex >= 0)
					{
						var data = group.BannerList[oldIndex];
						group.BannerList.RemoveAt(oldIndex);
						group.BannerList.Insert(0, data);
					}
					else
					{
						var data = new Dictionary<string, int>();
						data["drama_id"] = dramaId;
                        data["episode_id"] = 0;
                        data["thumbnail_type_id"] = 4;
                        group.BannerList.Insert(0, data);
					}
				}
			}
		}

		public void ResponseDramaList(MessagePackObject obj)
		{
			// Only the group list is cleared; drama masters from dmd_list are merged into
			// DramaList and EpisodeList by id, so entries absent from this response remain.
			SingletonMonoBehaviour<MasterDataManager>.Instance.TopDramaList.Clear();
			MessagePackObjectDictionary elements = obj.AsDictionary();
			foreach (KeyValuePair<MessagePackObject, MessagePackObject> item in elements)
			{
				string k = item.Key.AsString();
				MessagePackObject v = item.Value;
				if (string.Equals("drama_group", k))
				{
					foreach (MessagePackObject obj2 in v.AsList())
					{
						DramaGroupData gddt = DramaGroupData.Unpack(obj2);
						SingletonMonoBehaviour<MasterDataManager>.Instance.TopDramaList.Add(gddt);
					}
				}
				else if (string.Equals("dmd_list", k))
				{
					foreach (MessagePackObject obj2 in v.AsList())
					{
						DramaMasterData dm = DramaMasterData.Unpack(obj2);
						SingletonMonoBehaviour<MasterDataManager>.Instance.SetDramaMasterData(dm);
					}
				}
			}
		}

		public void ResponseLanguageList(MessagePackObject value)
		{
			// Cleared and refilled in place, so code holding the list returned by LanguageList
			// sees the new content.
			LanguageList.Clear();
			foreach (MessagePackObject obj in value.AsList())
			{
				var unObj = LanguageMasterData.Unpack(obj);
				LanguageList.Add(unObj);
			}
		}

		public void ResponseI18NList(MessagePackObject value)
		{
			var elements = value.AsDictionary();
			// All three keys, language_id, version and i18n, must be present; otherwise nothing is
			// cached or saved.
			if (elements.ContainsKey("language_id"))
			{
				var languageId = elements["language_id"].AsInt32();
				if (elements.ContainsKey("version"))
				{
					var version = elements["version"].AsString();
					var imaster = new I18nMaster() { Version = version, LanguageId = languageId };
					if (elements.ContainsKey("i18n"))
					{
						var objs = elements["i18n"];
						foreach (MessagePackObject obj in objs.AsList())
						{
							var unObj = I18nMasterData.Unpack(obj);
							// A repeated key keeps its last entry.
							imaster.I18nDict[unObj.I18nKey] = unObj;
						}

                        // The table is written to its cache file before it replaces the in-memory
                        // copy for that language.
                        SaveI18nMaster(imaster);
						I18nList[languageId] = imaster;
					}
				}
			}
		}

		private I18nMaster GetI18nMaster(int languageId)
		{
			if (I18nList.ContainsKey(languageId))
			{
				return I18nList[languageId];
			}
			return null;
		}

		public bool LoadI18nMaster(int languageId)
		{
			var path = ToI18nMasterPath(languageId);
			var imaster = new I18nMaster();
			// ReadBinary hands the file content to I18nMaster.Read; only a successful read
			// replaces the in-memory table.
			if (FileIOManager.Instance.Exists(path) && FileIOManager.Instance.ReadBinary(path, imaster.Read))
			{
				I18nList[languageId] = imaster;
				return true;
			}

			return false;
		}

		void SaveI18nMaster(I18nMaster master)
		{
			FileIOManager.Instance.WriteBinary(ToI18nMasterPath(master.LanguageId), master.Write);
		}

		public bool ExistI18NKey(string key)
		{
			// With no user status, or no table for the user's language, the key is reported as
			// missing.
			if (SingletonMonoBehaviour<UserDataManager>.Instance.UserStatus != null)
			{
				int languageId = SingletonMonoBehaviour<UserDataManager>.Instance.UserStatus.LanguageId;
				if (I18nList.ContainsKey(languageId))
				{
					var imaster = I18nList[languageId];
					if (imaster.I18nDict.ContainsKey(key))
					{
						return true;
					}
				}
			}
			return false;
		}

		public string I18N(string key)
		{
			if (SingletonMonoBehaviour<UserDataManager>.Instance.UserStatus != null)
			{
				int languageId = SingletonMonoBehaviour<UserDataManager>.Instance.UserStatus.LanguageId;
				return I18N(key, languageId);
			}
			// With no user status, the key itself is returned.
			return key;
		}

		public string I18N(string key, int languageId)
		{
			if (I18nList.ContainsKey(languageId))
			{
				var imaster = I18nList[languageId];
				if (imaster.I18nDict.ContainsKey(key))
				{
					return imaster.I18nDict[key].I18nValue;
				}
			}
			// A missing table or key returns the key unchanged, so I18N("CHOOSE_LANGUAGE") yields
			// "CHOOSE_LANGUAGE" when no table is loaded.
			return key;
		}
	}
}
