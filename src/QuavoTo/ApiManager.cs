/*
 * The game server's API (the contract is the comment atop stubs/GameServer/Api.cs):
 * POST NetworkDefine.GetApiURL(), header "Authorization: Bearer <NetworkManager token>",
 * body the MessagePack array [code, params...] (params in the IApiManager method's order; records
 * go as their Unpack reads them: saves and exchange products as maps, shop and local products as
 * positional arrays). A 200 reply is a MessagePack map {code: payload, ...}: every code in it is
 * handed to its handler (Dispatch), then cbSuccess runs. An HTTP or network error, or a reply that
 * does not unpack, calls cbFailed instead.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using MsgPack;
using MsgPack.Serialization;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.Purchasing;

namespace QuavoTo
{
	/// <summary>
	/// Each request runs as a coroutine on this component, so its replies are handled only while
	/// the component stays alive.
	/// </summary>
	public class ApiManager : SingletonMonoBehaviour<ApiManager>, IApiManager
	{
		/// <summary>
		/// Duplicate copies remove themselves, leaving the singleton Instance as the only live API
		/// component.
		/// </summary>
		public void Awake()
		{
			if (this != SingletonMonoBehaviour<ApiManager>.Instance)
			{
				Destroy(this);
			}
		}

		#region typed requests
		/// <summary>
		/// Dispatch merges the returned manifests into that drama's ManifestList, skipping serials
		/// already present.
		/// </summary>
		public void RequestArchivedManifest(int drama_id, int serial, Action cbSuccess = null, Action cbFailed = null)
		{
			Request(cbSuccess, cbFailed, ApiDefine.DR_ARCHIVED_MANIFEST, drama_id, serial);
		}

		/// <summary>
		/// The debug endpoints send only a code and their arguments, and whatever the reply carries
		/// is handled by Dispatch.
		/// </summary>
		public void RequestDebugAssetGrant(int assetId, int assetNum, Action cbSuccess = null, Action cbFailed = null)
		{
			Request(cbSuccess, cbFailed, ApiDefine.DB_ASSET_GRANT, assetId, assetNum);
		}

		public void RequestDebugAssetInit(Action cbSuccess = null, Action cbFailed = null)
		{
			Request(cbSuccess, cbFailed, ApiDefine.DB_ASSET_INIT);
		}

		public void RequestDebugInit(Action cbSuccess = null, Action cbFailed = null)
		{
			Request(cbSuccess, cbFailed, ApiDefine.DB_INIT);
		}

		/// <summary>
		/// hashList is packed as one nested string array parameter; a null list throws here, before
		/// anything is posted.
		/// </summary>
		public void RequestDramaResource(int dramaId, string packageName, List<string> hashList, Action cbSuccess = null, Action cbFailed = null)
		{
			Request(cbSuccess, cbFailed, ApiDefine.DR_RESOURCE, dramaId, packageName,
				new MessagePackObject(hashList.Select(h => (MessagePackObject)h).ToList()));
		}

		public void RequestDramaSearch(string keyword, Action cbSuccess = null, Action cbFailed = null)
		{
			Request(cbSuccess, cbFailed, ApiDefine.DR_SEARCH, keyword);
		}

		/// <summary>
		/// The shop product is sent as a positional array, in the order laid out by
		/// Pack(ShopProductMasterData).
		/// </summary>
		public void RequestDummyPurchase(ShopProductMasterData data, Action cbSuccess = null, Action cbFailed = null)
		{
			Request(cbSuccess, cbFailed, ApiDefine.SH_DUMMY_PURCHASE, Pack(data));
		}

		/// <summary>
		/// Takes the same parameters as RequestEpisodeStart but sends the debug chapter-jump code.
		/// </summary>
		public void RequestDummyUserStoryOpen(int dramaId, int episodeId, int chapterId, int saveSlot, Action cbSuccess = null, Action cbFailed = null)
		{
			Request(cbSuccess, cbFailed, ApiDefine.US_DEBUG_CHAPTER_JUMP, dramaId, episodeId, chapterId, saveSlot);
		}

		/// <summary>
		/// A reply holding US_EPISODE_DATA makes Dispatch hand the whole reply map to
		/// GameManager.ResponseSaveData.
		/// </summary>
		public void RequestEpisodeStart(int dramaId, int episodeId, int chapterId, int saveSlot, Action cbSuccess = null, Action cbFailed = null)
		{
			Request(cbSuccess, cbFailed, ApiDefine.US_EPISODE_DATA, dramaId, episodeId, chapterId, saveSlot);
		}

		public void RequestExchangeAsset(ExchangeProductMasterData data, Action cbSuccess = null, Action cbFailed = null)
		{
			Request(cbSuccess, cbFailed, ApiDefine.SH_EXCHANGE_ASSET, Pack(data));
		}

		public void RequestI18nMaster(int languageId, Action cbSuccess = null, Action cbFailed = null)
		{
			Request(cbSuccess, cbFailed, ApiDefine.MS_I18N, languageId);
		}

		/// <summary>
		/// The MS_LANGUAGES payload of the reply goes to MasterDataManager.ResponseLanguageList.
		/// </summary>
		public void RequestLanguageList(Action cbSuccess = null, Action cbFailed = null)
		{
			Request(cbSuccess, cbFailed, ApiDefine.MS_LANGUAGES);
		}

		public void RequestLanguageSelect(int language_id, Action cbSuccess = null, Action cbFailed = null)
		{
			Request(cbSuccess, cbFailed, ApiDefine.US_LANGUAGE_SELECT, language_id);
		}

		/// <summary>
		/// Dispatch adds or overwrites the returned products in MasterDataManager.LocalProducts by
		/// ID, and entries missing from the reply are kept.
		/// </summary>
		public void RequestLocalProductList(int TypeID, int UserID, int DramaID, int EpisodeID, int ChapterID,
											Action cbSuccess = null, Action cbFailed = null)
		{
			Request(cbSuccess, cbFailed, ApiDefine.LD_PRODUCT_LIST, TypeID, UserID, DramaID, EpisodeID, ChapterID);
		}

		/// <summary>
		/// The LD_PURCHASE list in the reply replaces the user's owned local products as a whole.
		/// </summary>
		public void RequestLocalPurchase(LocalProductMasterData product, int productNum = 1, Action cbSuccess = null, Action cbFailed = null)
		{
			Request(cbSuccess, cbFailed, ApiDefine.LD_PURCHASE, Pack(product), productNum);
		}

		/// <summary>
		/// The CM_LOGIN payload feeds both the login bonus and the recommended drama list.
		/// </summary>
		public void RequestLogin(Action cbSuccess = null, Action cbFailed = null)
		{
			Request(cbSuccess, cbFailed, ApiDefine.CM_LOGIN);
		}

		public void RequestProductPage(int drama_id, Action cbSuccess = null, Action cbFailed = null)
		{
			Request(cbSuccess, cbFailed, ApiDefine.DR_DETAIL, drama_id);
		}

		public void RequestPurchase(Product product, Action cbSuccess = null, Action cbFailed = null)
		{
			// The server checks the receipt; only then is the store's pending purchase confirmed.
			var code = Application.platform == RuntimePlatform.IPhonePlayer ? ApiDefine.SH_PURCHASE_IOS : ApiDefine.SH_PURCHASE_ANDROID;
			var transactionId = product.transactionID;
			// CompleteReceipt runs before cbSuccess; on failure it is not called, and only
			// cbFailed runs.
			Request(() =>
			{
				SingletonMonoBehaviour<PurchaseManager>.Instance.CompleteReceipt(transactionId);
				if (cbSuccess != null) cbSuccess();
			}, cbFailed, code, product.definition.storeSpecificId, transactionId);
		}

		/// <summary>
		/// Either record may be null and is then sent as Nil, which keeps both parameter slots in
		/// order.
		/// </summary>
		public void RequestSaveUserData(UserSaveData saveData, UserDramaSaveData dramaSaveData, Action cbSuccess = null, Action cbFailed = null)
		{
			Request(cbSuccess, cbFailed, ApiDefine.US_EPISODE_DATA_SAVE,
				saveData == null ? MessagePackObject.Nil : Pack(saveData),
				dramaSaveData == null ? MessagePackObject.Nil : Pack(dramaSaveData));
		}

		/// <summary>
		/// A SH_PRODUCT_LIST reply rebuilds the shop data from the whole reply map and then starts
		/// purchase initialization.
		/// </summary>
		public void RequestShopProduct(Action cbSuccess = null, Action cbFailed = null)
		{
			Request(cbSuccess, cbFailed, ApiDefine.SH_PRODUCT_LIST);
		}

		/// <summary>
		/// The URL is read inside read, so any exception from reading it is caught in Post and
		/// reported through cbFailed instead of cbSuccess.
		/// </summary>
		public void RequestStoreUrl(Action<string> cbSuccess = null, Action cbFailed = null)
		{
			Send(new MessagePackObject[] { ApiDefine.CM_STORE_URL }, reply =>
			{
				var url = reply[ApiDefine.CM_STORE_URL].AsString();
				return () => { if (cbSuccess != null) cbSuccess(url); };
			}, error => { if (cbFailed != null) cbFailed(); });
		}

		/// <summary>
		/// AnnounceEpisodeBonus runs after cbSuccess, once Dispatch has already passed the
		/// US_STORY_END payload to ResponseEpisodeBonus.
		/// </summary>
		public void RequestStoryEnd(UserSaveData saveData, Action cbSuccess = null, Action cbFailed = null)
		{
			// the chapter bonus (ModalRubyPrize) goes over what cbSuccess shows and gives it back when closed
			Request(() => { if (cbSuccess != null) cbSuccess(); SingletonMonoBehaviour<UserDataManager>.Instance.AnnounceEpisodeBonus(); },
				cbFailed, ApiDefine.US_STORY_END, Pack(saveData));
		}

		/// <summary>
		/// remoteRegist defaults to true and is sent as a boolean third parameter.
		/// </summary>
		public void RequestSubscribeEvent(string eventKey, string userToken, bool remoteRegist = true, Action cbSuccess = null, Action cbFailed = null)
		{
			Request(cbSuccess, cbFailed, ApiDefine.RN_SUBSCRIBE, eventKey, userToken, remoteRegist);
		}

		/// <summary>
		/// request.data is copied key by key into a nested map, and a null data becomes an empty
		/// map. All fields travel as one map parameter.
		/// </summary>
		public void RequestSurvey(SurveyRequest request, Action cbSuccess = null, Action cbFailed = null)
		{
			var data = new MessagePackObjectDictionary();
			if (request.data != null)
			{
				foreach (var kv in request.data) data[kv.Key] = kv.Value;
			}
			Request(cbSuccess, cbFailed, ApiDefine.AN_SURVEY, Map("data", new MessagePackObject(data), "drama_id", request.drama_id,
				"episode_id", request.episode_id, "chapter_id", request.chapter_id, "desc", request.desc));
		}

		public void RequestTicketRefill(Action cbSuccess = null, Action cbFailed = null)
		{
			Request(cbSuccess, cbFailed, ApiDefine.US_TICKET_REFILL);
		}

		/// <summary>
		/// Unlike most requests, this failure callback gets the error text: the response body for
		/// HTTP 400 and above, otherwise the transport error or the exception message.
		/// </summary>
		public void RequestUpdateEmail(string email, Action cbSuccess = null, Action<string> cbFailed = null)
		{
			Send(new MessagePackObject[] { ApiDefine.US_UPDATE_EMAIL, email }, reply => cbSuccess, error => { if (cbFailed != null) cbFailed(error); });
		}

		/// <summary>
		/// Sent as a single map parameter with five keys.
		/// </summary>
		public void RequestUserChoice(UserChoiceRequest request, Action cbSuccess = null, Action cbFailed = null)
		{
			Request(cbSuccess, cbFailed, ApiDefine.AN_CHOICE, Map("drama_id", request.drama_id, "episode_id", request.episode_id,
				"chapter_id", request.chapter_id, "command_id", request.command_id, "key", request.key));
		}

		public void RequestUserStatus(Action cbSuccess = null, Action cbFailed = null)
		{
			Request(cbSuccess, cbFailed, ApiDefine.US_STATUS);
		}

		public void RequestUserStoryOpen(int dramaId, int episodeId, int chapterId, int saveSlot, Action cbSuccess = null, Action cbFailed = null)
		{
			Request(cbSuccess, cbFailed, ApiDefine.US_STORY_OPEN, dramaId, episodeId, chapterId, saveSlot);
		}

		public void RequestUserStoryReset(UserSaveData saveData, Action cbSuccess = null, Action cbFailed = null)
		{
			Request(cbSuccess, cbFailed, ApiDefine.US_EPISODE_DATA_RESET, Pack(saveData));
		}

		public void RequestUserStoryRestart(int dramaId, int episodeId, int chapterId, int saveSlot, Action cbSuccess = null, Action cbFailed = null)
		{
			Request(cbSuccess, cbFailed, ApiDefine.US_STORY_RESTART, dramaId, episodeId, chapterId, saveSlot);
		}

		/// <summary>
		/// The enum is sent as its integer value.
		/// </summary>
		public void UpdateTimeStamp(TimeStampType timeStampType, Action cbSuccess = null, Action cbFailed = null)
		{
			Request(cbSuccess, cbFailed, ApiDefine.US_TIME_STAMP, (int)timeStampType);
		}
		#endregion

		#region transport
		/// <summary>
		/// Entry point for raw requests such as analytics. The caller builds the whole array, and
		/// cbSuccess receives the entire reply map wrapped as one object. Extra headers are set
		/// after Authorization, so one of the same name replaces it.
		/// </summary>
		public void SendRequest(IList<MessagePackObject> request, Action<MessagePackObject> cbSuccess = null, Action cbFailed = null, Dictionary<string, string> headers = null)
		{
			Send(request, reply => () => { if (cbSuccess != null) cbSuccess(new MessagePackObject(reply)); },
				error => { if (cbFailed != null) cbFailed(); }, headers);
		}

		/// <summary>
		/// cbSuccess is returned as it is, and Post swaps a null for an empty action, so a missing
		/// callback still counts as success.
		/// </summary>
		void Request(Action cbSuccess, Action cbFailed, params MessagePackObject[] request)
		{
			Send(request, reply => cbSuccess, error => { if (cbFailed != null) cbFailed(); });
		}

		// read: runs on the dispatched reply and returns the success callback; an exception there is a failure.
		void Send(IList<MessagePackObject> request, Func<MessagePackObjectDictionary, Action> read, Action<string> cbFailed, Dictionary<string, string> headers = null)
		{
			// Each call starts its own coroutine, so several requests can be in flight and may
			// finish in any order.
			StartCoroutine(Post(request, read, cbFailed, headers));
		}

		/// <summary>
		/// Packs and posts the request. On HTTP success it unpacks the reply, runs Dispatch and
		/// then read. done stays null on every failure path, and that is what selects cbFailed.
		/// </summary>
		IEnumerator Post(IList<MessagePackObject> request, Func<MessagePackObjectDictionary, Action> read, Action<string> cbFailed, Dictionary<string, string> headers)
		{
			var body = MessagePackSerializer.Get<MessagePackObject>().PackSingleObject(new MessagePackObject(request.ToList()));
			using (var www = new UnityWebRequest(NetworkDefine.GetApiURL(), "POST"))
			{
				www.uploadHandler = new UploadHandlerRaw(body) { contentType = "application/x-msgpack" };
				www.downloadHandler = new DownloadHandlerBuffer();
				// The token is read when the post starts; an empty token still sends "Bearer "
				// with nothing after it.
				www.SetRequestHeader("Authorization", "Bearer " + SingletonMonoBehaviour<NetworkManager>.Instance.Token);
				if (headers != null)
				{
					foreach (var h in headers) www.SetRequestHeader(h.Key, h.Value);
				}
				yield return www.SendWebRequest();

				Action done = null;
				string error = null;
				if (www.result != UnityWebRequest.Result.Success)
				{
					// For HTTP 400 and above the server's response body becomes the error text,
					// and otherwise Unity's error string is used.
					error = www.responseCode >= 400 ? www.downloadHandler.text : www.error;
				}
				else
				{
					try
					{
						// A body that is not a MessagePack map throws here and is handled in the
						// catch.
						var reply = Unpacking.UnpackObject(www.downloadHandler.data).Value.AsDictionary();
						// Dispatch runs before read, so callbacks see the managers already
						// updated. If a handler throws, the request is reported as failed, and
						// handlers that already ran keep their changes.
						Dispatch(reply);
						// A null callback from read becomes an empty action, so the success branch
						// is still taken.
						done = read(reply) ?? (() => { });
					}
					catch (Exception e)
					{
						Debug.LogException(e);
						error = e.Message;
					}
				}
				if (done == null)
				{
					Debug.LogWarningFormat("API {0} failed: {1}", request[0].ToString(), error);
					// cbFailed is never null here, because every caller in this class passes a
					// lambda that null-checks the user callback.
					cbFailed(error);
				}
				else
				{
					done();
				}
			}
		}

		// Hands every payload of a reply to the code that keeps it.
		void Dispatch(MessagePackObjectDictionary reply)
		{
			// Each handler is keyed by an ApiDefine code. A single reply may carry several codes,
			// and every matching handler runs in the order written here.
			var master = SingletonMonoBehaviour<MasterDataManager>.Instance;
			var user = SingletonMonoBehaviour<UserDataManager>.Instance;
			MessagePackObject v;
			if (reply.TryGetValue(ApiDefine.MS_LANGUAGES, out v)) master.ResponseLanguageList(v);
			if (reply.TryGetValue(ApiDefine.MS_I18N, out v)) master.ResponseI18NList(v);
			if (reply.TryGetValue(ApiDefine.CM_LOGIN, out v))
			{
				user.ResponseLoginBonus(v);
				master.ResponseRecommendDramaList(v);
			}
			if (reply.TryGetValue(ApiDefine.DR_LIST, out v)) master.ResponseDramaList(v);
			if (reply.TryGetValue(ApiDefine.DR_DETAIL, out v)) master.SetDramaMasterData(DramaMasterData.Unpack(v));
			if (reply.TryGetValue(ApiDefine.DR_ARCHIVED_MANIFEST, out v))
			{
				// Manifests for dramas not yet in master data are dropped. For a known drama, a
				// manifest is added only if its serial is new, so repeated requests add no
				// duplicates.
				foreach (var m in ManifestData.Unpack(v))
				{
					var dmd = master.GetDramaMasterData(m.drama_id);
					if (dmd == null) continue;
					if (dmd.ManifestList == null) dmd.ManifestList = new List<ManifestData>();
					if (!dmd.ManifestList.Any(x => x.serial == m.serial)) dmd.ManifestList.Add(m);
				}
			}
			if (reply.TryGetValue(ApiDefine.DR_RESOURCE, out v)) master.DramaResourceResponseData = DramaResourceResponse.Unpack(v);
			if (reply.TryGetValue(ApiDefine.DR_SEARCH, out v)) master.DramaSearchResponseData = DramaSearchResponse.Unpack(v);
			if (reply.TryGetValue(ApiDefine.CM_AD_URL, out v)) user.ResponseAdURL(v);
			if (reply.TryGetValue(ApiDefine.LD_PRODUCT_LIST, out v))
			{
				// a filtered list (by type, drama, episode, chapter) adds to the catalogue
				foreach (var p in v.AsList())
				{
					var lp = LocalProductMasterData.Unpack(p);
					// Keyed by product ID, so a later response for the same ID replaces the
					// earlier one.
					master.LocalProducts[lp.ID] = lp;
				}
			}
			if (reply.TryGetValue(ApiDefine.LD_PURCHASE, out v))
			{
				// Cleared first, so the reply is the full owned set: [[5, 2], [7, 1]] leaves
				// exactly ID 5 with count 2 and ID 7 with count 1.
				user.LocalProducts.Clear();
				foreach (var p in v.AsList())
				{
					user.LocalProducts[p.AsList()[0].AsInt32()] = p.AsList()[1].AsInt32();
				}
			}
			// These two handlers receive the entire reply map, not only the value under their
			// code.
			if (reply.ContainsKey(ApiDefine.US_EPISODE_DATA)) SingletonMonoBehaviour<GameManager>.Instance.ResponseSaveData(new MessagePackObject(reply));
			if (reply.ContainsKey(ApiDefine.EP_SCHEDULE)) user.ResponseEpisodeSchedule(new MessagePackObject(reply));
			if (reply.TryGetValue(ApiDefine.US_STORY_END, out v)) user.ResponseEpisodeBonus(v);
			if (reply.TryGetValue(ApiDefine.US_STATUS, out v)) user.ResponseUserStatusRequest(v);
			if (reply.ContainsKey(ApiDefine.SH_PRODUCT_LIST))
			{
				// Purchasing is initialized only after the new product list has been stored.
				master.ShopProductResponseData = ShopProductResponse.Unpack(reply);
				SingletonMonoBehaviour<PurchaseManager>.Instance.InitializePurchasing();
			}
		}
		#endregion

		#region records
		/// <summary>
		/// Builds a map from alternating key and value arguments: Map("a", 1, "b", x) gives {a: 1,
		/// b: x}. Keys must be strings. Values that are already a MessagePackObject are kept as
		/// they are, and the rest go through FromObject. An odd count throws on the missing value.
		/// </summary>
		static MessagePackObject Map(params object[] kv)
		{
			var d = new MessagePackObjectDictionary();
			for (int i = 0; i < kv.Length; i += 2)
			{
				var v = kv[i + 1];
				d[(string)kv[i]] = v is MessagePackObject ? (MessagePackObject)v : MessagePackObject.FromObject(v);
			}
			return new MessagePackObject(d);
		}

		/// <summary>
		/// Save records go as maps, with Data sent as its JSON text, or null when there is no Data.
		/// </summary>
		static MessagePackObject Pack(UserSaveData s)
		{
			return Map("drama_id", s.DramaId, "episode_id", s.EpisodeId, "story_id", s.StoryId, "language_id", s.LanguageId,
				"chapter_id", s.ChapterId, "command_id", s.CommandId, "save_slot", s.SaveSlot, "point", s.Point, "serial", s.Serial,
				"last_played_at", s.LastPlayedAt, "version", s.Version, "data", s.Data == null ? null : s.Data.ToJson());
		}

		static MessagePackObject Pack(UserDramaSaveData s)
		{
			return Map("drama_id", s.DramaId, "nickname", s.NickName, "version", s.Version);
		}

		static MessagePackObject Pack(ExchangeProductMasterData p)
		{
			return Map("asset_id", p.AssetId, "asset_group_id", p.AssetGroupId, "asset_num", p.AssetNum,
				"ex_asset_group_id", p.ExchangeAssetGroupId, "ex_asset_num", p.ExchangeAssetNum, "title", p.Title, "desc", p.Description);
		}

		/// <summary>
		/// This is a positional array, so the field order here must match the order the server
		/// unpacks; reordering or inserting a field shifts every later value.
		/// </summary>
		static MessagePackObject Pack(ShopProductMasterData p)
		{
			return new MessagePackObject(new MessagePackObject[] { p.ShopProductId, p.AssetGroupId, p.Title, p.Description, p.Sku, p.Price,
				p.Num, p.Bonus, p.DealFlg });
		}

		/// <summary>
		/// Local products follow the same positional rule: eight values, with ID first.
		/// </summary>
		static MessagePackObject Pack(LocalProductMasterData p)
		{
			return new MessagePackObject(new MessagePackObject[] { p.ID, p.Key, p.TypeID, p.DramaId, p.EpisodeId, p.ChapterId,
				p.Rubies, p.Tickets });
		}
		#endregion
	}
}
