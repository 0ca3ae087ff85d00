/*
 * A drama thumbnail that loads its image and title from Data and starts the drama's prologue when
 * tapped. OnClick logs the stored click behaviour if present and picks the chapter and slot from
 * any existing save. It then asks ApiManager to start the episode behind a loading overlay and, on
 * success, reloads the save and starts the game.
 */
using UnityEngine;
using UnityEngine.Video;
using UnityEngine.UI;

namespace QuavoTo {
    public class TutorialThumbnailItem : GNUIComponent {

        //----------------
        // UI fields
        //----------------
        [SerializeField]
        MaskImageDownloader MaskImage;
        [SerializeField]
        Text m_Title;

        //----------------
        // life cycle
        //----------------
        public override void Init(){
            base.Init();
        }

        public override void ExecuteAfterOneFrame(){
            base.ExecuteAfterOneFrame();
            int width = 4;
            if(Data != null){
                if(Data.ContainsKey(DataKeys.DramaMasterData)){
                    DramaMasterData dmd = (DramaMasterData)Data[DataKeys.DramaMasterData];
                    MaskImage.LoadImage(dmd.GetUrl(width));
                }
            }
            if(Data != null){
                if(Data.ContainsKey(DataKeys.title)){
                    m_Title.SetText((string)Data[DataKeys.title]);
                }
            }
        }

        /// <summary>
        /// サムネイルのクリックイベント
        /// </summary>
        public void OnClick(){
            if(Data != null){
                if(Data.ContainsKey(DataKeys.UserClickBehavior)){
                    UserClickBehavior clickBehavior = (UserClickBehavior)Data[DataKeys.UserClickBehavior];
                    AnalyticsHelper.PushData(clickBehavior);
                }
            }
            if(Data != null){
                if(Data.ContainsKey(DataKeys.DramaMasterData)){
                    DramaMasterData dmd = (DramaMasterData)Data[DataKeys.DramaMasterData];

                    UserSaveData saveData = SingletonMonoBehaviour<GameManager>.Instance.
                    LoadSaveData(dmd.DramaId, dmd.PrologueEpisodeId, (int)GameManager.SaveSlot.Normal);

                    FirebaseManager.LogFirstDrama(dmd.DramaId);

                    // Defaults are chapter 1 in the Normal slot. A save found for the prologue
                    // replaces both with its own chapter and slot.
                    int chapter = 1;
                    int slot = (int)GameManager.SaveSlot.Normal;
                    if(saveData != null){
                        chapter = saveData.ChapterId;
                        slot = saveData.SaveSlot;
                    }

                    GNUIBase Loading = GlobalSceneManager.ShowLoading(true);
                    // The request carries the chosen chapter and slot. On failure only the overlay
                    // is hidden, and the game does not start.
                    SingletonMonoBehaviour<ApiManager>.Instance.RequestEpisodeStart(dmd.DramaId, dmd.PrologueEpisodeId, chapter, slot, delegate {
                        if(Loading != null){
                            Loading.Hide();
                        }
                        // The save is read again once the request succeeds, from the slot used in
                        // the request, so StartGame gets the data as it stands then.
                        saveData = SingletonMonoBehaviour<GameManager>.Instance.
                            LoadSaveData(dmd.DramaId, dmd.PrologueEpisodeId, slot);
                        SingletonMonoBehaviour<GameManager>.Instance.StartGame(dmd, saveData);
                    }, delegate{
                        if(Loading != null){
                            Loading.Hide();
                        }
                    });
                }
            }
        }
    }
}
