/*
 * Fills a drama detail panel from the DramaMasterData stored in the component's Data.
 * ExecuteAfterOneFrame passes that entry to SetDramaMasterData, which sets title, description and
 * thumbnail. UpdateUserStatus then reads the same Data entry to look up the prologue episode,
 * choose the start button's label and show chapter progress. OnStartPrologue requests a game start
 * for the prologue in the default save slot. UpdateUserStatus calls it when the running episode is
 * on a different chapter than the saved one.
 */
using UnityEngine;
using UnityEngine.UI;

namespace QuavoTo {
    public class ProductDetailItem : GNUIComponent {

        [SerializeField]
        Text m_Title;
        [SerializeField]
        Text m_Description;
        [SerializeField]
        Text m_Progress;
        [SerializeField]
        RawImageDownloader ThumbnailImage;
        [SerializeField]
        Button StartButton;

        //----------------
        // life cycle
        //----------------
        public override void Init(){
            base.Init();
            // Texts are cleared so nothing shows until ExecuteAfterOneFrame supplies data.
            SetTitle(string.Empty);
            SetDescription(string.Empty);
        }

        public override void ExecuteAfterOneFrame(){
            base.ExecuteAfterOneFrame();

            if(Data != null){
                if(Data.ContainsKey(DataKeys.DramaMasterData)){
                    DramaMasterData dmd = (DramaMasterData)Data[DataKeys.DramaMasterData];
                    SetDramaMasterData(dmd);
                }
            }
        }

        /// <summary>
        /// Sets the title.
        /// </summary>
        /// <param name="title">Title.</param>
        public void SetTitle(string title){
            m_Title.text = title;
        }

        /// <summary>
        /// Sets the description.
        /// </summary>
        /// <param name="desc">Description.</param>
        public void SetDescription(string desc){
            m_Description.text = desc;
        }

        /// <summary>
        /// Sets the drama master data.
        /// </summary>
        /// <param name="dmd"></param>
        public void SetDramaMasterData(DramaMasterData dmd){
            SetTitle(dmd.title);
            SetDescription(dmd.description);
            string url = dmd.GetUrl(DramaMasterData.Size.B640x360);
            // If the 640x360 image is cached, it is loaded directly. Otherwise the 480x270 image
            // loads first, and its completion callback then loads the 640x360 one.
            if(DownloadManager.IsCached(url))
            {
                ThumbnailImage.LoadImage(url);
            }else
            {
                url = dmd.GetUrl(DramaMasterData.Size.B480x270);
                ThumbnailImage.LoadImage(url, delegate {
                    url = dmd.GetUrl(DramaMasterData.Size.B640x360);
                    ThumbnailImage.LoadImage(url);
                });
            }
            
            // UpdateUserStatus reads Data rather than dmd, so Data must hold a DramaMasterData
            // entry even when SetDramaMasterData is called directly.
            UpdateUserStatus();
        }

        /// <summary>
        /// Updates the user status.
        /// ユーザステータスを更新する
        /// </summary>
        public void UpdateUserStatus(){
            DramaMasterData dmd = (DramaMasterData)Data[DataKeys.DramaMasterData];
            int episodeId = dmd.PrologueEpisodeId;
            EpisodeMasterData emd = SingletonMonoBehaviour<MasterDataManager>.Instance.GetEpisodeMasterData(episodeId);

            int chapter = 1; //ダミー
            // Saves are looked up in the Normal slot. When one exists, the button reads Resume and
            // progress shows the saved chapter.
            if(SingletonMonoBehaviour<GameManager>.Instance.ExistsSaveData(dmd.DramaId, emd.EpisodeId, (int)GameManager.SaveSlot.Normal)){
                UserSaveData data = SingletonMonoBehaviour<GameManager>.Instance.LoadSaveData(dmd.DramaId, emd.EpisodeId, (int)GameManager.SaveSlot.Normal);
                // Only when this same prologue episode is running is the game sent to the
                // background, and it restarts if its chapter differs from the save.
                if(SingletonMonoBehaviour<GameManager>.Instance.IsInGame && SingletonMonoBehaviour<GameManager>.Instance.LoadedSaveData.EpisodeId == episodeId){
                    //同じエピソードを起動していたら、プレイ中の番組をバックグラウンドに。
                    SingletonMonoBehaviour<GameManager>.Instance.SetOutGameFlg();
                    if(data != null && SingletonMonoBehaviour<GameManager>.Instance.LoadedSaveData.ChapterId != data.ChapterId){
                        OnStartPrologue();
                    }
                }

                StartButton.GetComponentInChildren<Text>().text = SingletonMonoBehaviour<MasterDataManager>.Instance.I18N(TextKeys.BUTTON_RESUME);
                if(data!=null){
                    chapter = data.ChapterId;
                }
            }else{
                // With no save, a drama with more than one episode offers the prologue, and a
                // single-episode drama offers a plain start.
                if(dmd.EpisodeList.Count > 1){
                    StartButton.GetComponentInChildren<Text>().text = SingletonMonoBehaviour<MasterDataManager>.Instance.I18N(TextKeys.BUTTON_PROLOGUE);
                }else{
                    StartButton.GetComponentInChildren<Text>().text = SingletonMonoBehaviour<MasterDataManager>.Instance.I18N(TextKeys.BUTTON_START);
                }
            }

            string format = SingletonMonoBehaviour<MasterDataManager>.Instance.I18N(TextKeys.EPISODE_PROGRESS);
            // The format gets the chapter and the episode's chapter count as its first and second
            // arguments, e.g. 3 and 10.
            m_Progress.text = string.Format(format, chapter, emd.ChapterNum);
        }

        /// <summary>
        /// Raises the start prologue event.
        /// プロローグ開始ボタン
        /// </summary>
        public void OnStartPrologue(){
            DramaMasterData dmd = (DramaMasterData)Data[DataKeys.DramaMasterData];
            SingletonMonoBehaviour<GameManager>.Instance.RequestGameStart(dmd.DramaId, dmd.PrologueEpisodeId, GameManager.DEFAULT_SAVE_SLOT);
        }

   }
}
