/*
 * Declares the client's full set of server calls: login, user status, store and local purchases,
 * story opening and progress, saves, surveys, languages, assets and debug helpers. No method
 * returns a value; outcomes reach the caller only through optional callbacks that default to null,
 * so a caller passing none hears nothing back. SendRequest is the untyped form, taking a
 * MessagePack list and giving back the raw MessagePack reply.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using MsgPack;
using MsgPack.Serialization;
using UnityEngine.Networking;
using System;
using UnityEngine.Purchasing;

namespace QuavoTo
{
    public interface IApiManager
    {
        void RequestArchivedManifest(int drama_id, int serial, Action cbSuccess = null, Action cbFailed = null);

        void RequestDebugAssetGrant(int assetId, int assetNum, Action cbSuccess = null, Action cbFailed = null);

        void RequestDebugAssetInit(Action cbSuccess = null, Action cbFailed = null);

        void RequestDebugInit(Action cbSuccess = null, Action cbFailed = null);

        void RequestDramaResource(int dramaId, string packageName, List<string> hashList, Action cbSuccess = null, Action cbFailed = null);

        void RequestDramaSearch(string keyword, Action cbSuccess = null, Action cbFailed = null);

        void RequestDummyPurchase(ShopProductMasterData data, Action cbSuccess = null, Action cbFailed = null);

        /// <summary>
        /// Takes the same position (drama, episode, chapter, save slot) as RequestUserStoryOpen,
        /// RequestUserStoryRestart and RequestEpisodeStart.
        /// </summary>
        void RequestDummyUserStoryOpen(int dramaId, int episodeId, int chapterId, int saveSlot, Action cbSuccess = null, Action cbFailed = null);

        void RequestEpisodeStart(int dramaId, int episodeId, int chapterId, int saveSlot, Action cbSuccess = null, Action cbFailed = null);

        void RequestExchangeAsset(ExchangeProductMasterData data, Action cbSuccess = null, Action cbFailed = null);

        #region 多言語処理
        void RequestI18nMaster(int languageId, Action cbSuccess = null, Action cbFailed = null);

        void RequestLanguageList(Action cbSuccess = null, Action cbFailed = null);

        void RequestLanguageSelect(int language_id, Action cbSuccess = null, Action cbFailed = null);
        #endregion

        void RequestLocalProductList(int TypeID, int UserID, int DramaID, int EpisodeID, int ChapterID,
                                               Action cbSuccess = null, Action cbFailed = null);

        /// <summary>
        /// productNum is 1 when the caller omits it.
        /// </summary>
        void RequestLocalPurchase(LocalProductMasterData product, int productNum = 1, Action cbSuccess = null, Action cbFailed = null);

        void RequestLogin(Action cbSuccess = null, Action cbFailed = null);

        void RequestProductPage(int drama_id, Action cbSuccess = null, Action cbFailed = null);

        /// <summary>
        /// Takes a Unity IAP Product, while RequestDummyPurchase and RequestLocalPurchase take the
        /// app's own master-data records instead.
        /// </summary>
        void RequestPurchase(Product product, Action cbSuccess = null, Action cbFailed = null);

        void RequestSaveUserData(UserSaveData saveData, UserDramaSaveData dramaSaveData, Action cbSuccess = null, Action cbFailed = null);

        void RequestShopProduct(Action cbSuccess = null, Action cbFailed = null);

        /// <summary>
        /// Apart from SendRequest, this is the only call whose success callback carries data, a
        /// string.
        /// </summary>
        void RequestStoreUrl(Action<string> cbSuccess = null, Action cbFailed = null);

        void RequestStoryEnd(UserSaveData saveData, Action cbSuccess = null, Action cbFailed = null);

        /// <summary>
        /// remoteRegist stays true unless a caller passes false.
        /// </summary>
        void RequestSubscribeEvent(string eventKey, string userToken, bool remoteRegist = true, Action cbSuccess = null, Action cbFailed = null);

        void RequestSurvey(SurveyRequest request, Action cbSuccess = null, Action cbFailed = null);

        void RequestTicketRefill(Action cbSuccess = null, Action cbFailed = null);

        /// <summary>
        /// Here the failure callback carries a string, unlike every other method, whose failure
        /// callback takes no arguments.
        /// </summary>
        void RequestUpdateEmail(string email, Action cbSuccess = null, Action<string> cbFailed = null);

        void RequestUserChoice(UserChoiceRequest request, Action cbSuccess = null, Action cbFailed = null);

        void RequestUserStatus(Action cbSuccess = null, Action cbFailed = null);

        void RequestUserStoryOpen(int dramaId, int episodeId, int chapterId, int saveSlot, Action cbSuccess = null, Action cbFailed = null);

        void RequestUserStoryReset(UserSaveData saveData, Action cbSuccess = null, Action cbFailed = null);

        void RequestUserStoryRestart(int dramaId, int episodeId, int chapterId, int saveSlot, Action cbSuccess = null, Action cbFailed = null);

        /// <summary>
        /// Success receives the whole reply as one MessagePackObject for the caller to unpack;
        /// headers may be left null.
        /// </summary>
        void SendRequest(
            IList<MessagePackObject> request,
            Action<MessagePackObject> cbSuccess = null,
            Action cbFailed = null,
            Dictionary<string, string> headers = null);

        /// <summary>
        /// The TimeStampType value picks which moment is stamped: login, ticket use, or a local or
        /// remote purchase.
        /// </summary>
        void UpdateTimeStamp(TimeStampType timeStampType, Action cbSuccess = null, Action cbFailed = null);
    }
}
