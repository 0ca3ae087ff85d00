/*
 * Shows the entry dialog for a story episode and lets the player open its next chapter or restart
 * the current one. Init binds the buttons and then calls Load. Load reads the DramaMasterData and
 * EpisodeMasterData passed in Data into dmd and emd, and the click handlers use those two fields
 * later, so Load must run first. Every path reads the save in slot 1 to learn the latest chapter.
 * Each server request, on success, hides the dialog, reloads the save from the slot it used and
 * starts the game with it.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UTJ.MiniJSON;

namespace QuavoTo
{
    public class ModalChapterStart : GNUIModal
    {
        /// <summary>
        /// Set only by Load from Data. The start handler sends no request while either this or emd
        /// is null.
        /// </summary>
        DramaMasterData dmd;
        EpisodeMasterData emd;

        /// <summary>
        /// These are the child object names that Remap looks up. A button renamed in the prefab
        /// needs the matching change here.
        /// </summary>
        private const string BTN_RESTART_CHP = "BtnRestartChapter";
        private const string BTN_RESTART_CHP_T = "BtnRestartWithTicket";
        private const string BTN_CONTINUE = "BtnContinue";
        private const string BTN_BLOCK = "block";

        [SerializeField]
        private Button BtnRestartChapter;
        [SerializeField]
        private Button BtnRestartWithTicket;
        [SerializeField]
        private Button BtnContinue;

        /// <summary>
        /// Not serialized, so only Remap assigns it, from the child named by BTN_BLOCK. Its click
        /// closes the dialog.
        /// </summary>
        private Button BtnBlock;
        [SerializeField]
        private Text m_title;
        [SerializeField]
        private RawImageDownloader thumbnail;
        [SerializeField]
        private Text m_start_next_chapter;
        [SerializeField]
        private Text m_restart_chapter;

        public override void Init()
        {
            base.Init();
            Open();
            // Remap runs before the listeners are added, so the buttons found by name, not the
            // serialized references, get the handlers. Each button is null-checked because a
            // missing child leaves its field empty.
            Remap();

            if (BtnContinue)
            {
                BtnContinue.onClick.AddListener(OnStartEpisode);
            }

            if (BtnRestartChapter)
            {
                BtnRestartChapter.onClick.AddListener(OnRestartEpisode);
            }

            if (BtnRestartWithTicket)
            {
                BtnRestartWithTicket.onClick.AddListener(OnRestartEpisode);
            }

            if (BtnBlock)
            {
                BtnBlock.onClick.AddListener(Hide);
            }

            // Load runs last, after the buttons are bound, because it chooses which restart button
            // is visible.
            Load();
        }

        public override void Remap()
        {
            // Overwrites the serialized references with the children found by name.
            BtnRestartChapter = transform.Child<Button>(BTN_RESTART_CHP, true);
            BtnRestartWithTicket = transform.Child<Button>(BTN_RESTART_CHP_T, true);
            BtnContinue = transform.Child<Button>(BTN_CONTINUE, true);
            BtnBlock = transform.Child<Button>(BTN_BLOCK, true);
        }

        public void Load()
        {
            // Nothing is shown unless both master data entries are present. In that case dmd and
            // emd stay null.
            if (Data != null && Data.ContainsKey("DramaMasterData") && Data.ContainsKey("EpisodeMasterData"))
            {

                dmd = (DramaMasterData)Data["DramaMasterData"];
                emd = (EpisodeMasterData)Data["EpisodeMasterData"];
                if (emd != null)
                {
                        int latestChapterId = 1;
                        // The chapter stays at 1 when slot 1 has no save.
                        var save = GameManager.Instance.LoadSaveData(dmd.DramaId, emd.EpisodeId, GameManager.DEFAULT_SAVE_SLOT);

                        if(save != null)
                        {
                            latestChapterId = save.ChapterId;
                        }
                        // Chapter 1 shows the plain restart button and any later chapter shows the
                        // ticket one. For example, a save at chapter 3 shows the ticket button,
                        // labels restart with 3 and labels next with 4.
                        BtnRestartChapter.gameObject.SetActive(latestChapterId == 1 ? true : false) ;
                        BtnRestartWithTicket.gameObject.SetActive(latestChapterId > 1 ? true : false);

                        int nextChapterId = latestChapterId + 1;

                        if (m_start_next_chapter != null)
                        {
                            m_start_next_chapter.SetText(string.Format(MasterDataManager.Instance.I18N("START_NEXT_CHAPTER"), nextChapterId.ToString()));
                        }

                        if (m_restart_chapter != null)
                        {
                            m_restart_chapter.SetText(string.Format(MasterDataManager.Instance.I18N("RESTART_CURRENT_CHAPTER"), latestChapterId.ToString()));
                        }

                        // The prologue episode shows the drama's title and artwork, and any other
                        // episode shows its own.
                        if (dmd.PrologueEpisodeId == emd.EpisodeId)
                        {
                            if (m_title)
                            {
                                m_title.SetText(dmd.title);
                            }

                            if (thumbnail)
                            {
                                // If the larger image is already cached, it loads directly.
                                // Otherwise the smaller image is shown first, and the larger
                                // image is requested from that load's callback.
                                var url = dmd.GetUrl(DramaMasterData.Size.B640x360);
                                if (DownloadManager.IsCached(url))
                                {
                                    thumbnail.LoadImage(url, null);
                                }
                                else
                                {
                                    url = dmd.GetUrl(DramaMasterData.Size.B480x270);
                                    thumbnail.LoadImage(url, ()=> {
                                        url = dmd.GetUrl(DramaMasterData.Size.B640x360);
                                        thumbnail.LoadImage(url, null);
                                    });
                                }
                            }
                        }
                        else
                        {
                            if (m_title)
                            {
                                m_title.SetText(emd.title);
                            }

                            if (thumbnail)
                            {
                                var url = emd.GetUrl(EpisodeMasterData.Size.B320x180);
                                if (DownloadManager.IsCached(url))
                                {
                                    thumbnail.LoadImage(url, null);
                                }
                                else
                                {
                                    url = emd.GetUrl(EpisodeMasterData.Size.B160x090);
                                    thumbnail.LoadImage(url, ()=>{
                                        url = emd.GetUrl(EpisodeMasterData.Size.B320x180);
                                        thumbnail.LoadImage(url, null);
                                    });
                                }
                            }
                        }
                }
            }
        }

        public void OnStartEpisode()
        {
            // Opening the next chapter needs at least one ticket. With none, the not-enough-ticket
            // dialog opens instead.
            if(UserDataManager.Instance.UserStatus.TicketNum > 0)
            {
                if (dmd != null && emd != null)
                {
                    var nextChapterId = 1;
                    var save = GameManager.Instance.LoadSaveData(dmd.DramaId, emd.EpisodeId, GameManager.DEFAULT_SAVE_SLOT);

                    if (save != null)
                    {
                        nextChapterId = save.ChapterId;
                    }
                    // Uses the save's own slot, or slot 1 when there is no save.
                    var saveSlot = save != null ? save.SaveSlot : 1;

                    // The request names the chapter after the saved one. A save at chapter 2 opens
                    // chapter 3, and no save opens chapter 2.
                    nextChapterId++;
                    // The overlay is hidden in both callbacks, so a failed request leaves this
                    // dialog open.
                    var loading = GlobalSceneManager.ShowLoading(true);
                    ApiManager.Instance.RequestUserStoryOpen(emd.DramaId, emd.EpisodeId, nextChapterId, saveSlot,
                    () =>
                    {
                        if (loading != null)
                        {
                            loading.Hide();
                        }
                        Hide();
                        // The save is reloaded after the server reply instead of being reused, and
                        // the game starts only if the reload finds one.
                        save = GameManager.Instance.LoadSaveData(emd.DramaId, emd.EpisodeId, saveSlot);

                        if (save != null)
                        {
                            GameManager.Instance.StartGame(dmd, save, null, null);
                        }
                    },
                    () =>
                    {
                        if (loading != null)
                        {
                            loading.Hide();
                        }
                    });
                }
            }
            else
            {
                GlobalSceneManager.ShowModal<ModalNotEnoughTicket>(ModalName.MODAL_NOT_ENOUGH_TICKET);
            }
        }

        public void OnRestartEpisode()
        {
            if (dmd != null && emd != null)
            {
                var chapterId = 1;
                var save = GameManager.Instance.LoadSaveData(dmd.DramaId, emd.EpisodeId, GameManager.DEFAULT_SAVE_SLOT);
                if (save != null)
                {
                    chapterId = save.ChapterId;
                }
                var saveSlot = save != null ? save.SaveSlot : 1;

                // Restarting chapter 1 needs no ticket, while any later chapter needs at least
                // one.
                if (UserDataManager.Instance.UserStatus.TicketNum > 0 || chapterId == 1)
                {
                    // Nothing is sent until the player confirms. okCb captures chapterId and
                    // saveSlot as they were at click time.
                    var message = MasterDataManager.Instance.I18N("RESTART_CONFIRM_MESSAGE");
                    Action okCb = () =>
                    {
                        var loading = GlobalSceneManager.ShowLoading(true);
                        ApiManager.Instance.RequestUserStoryRestart(dmd.DramaId, emd.EpisodeId, chapterId, saveSlot,
                        () =>
                        {
                            if (loading != null)
                            {
                                loading.Hide();
                            }
                            Hide();
                            save = GameManager.Instance.LoadSaveData(emd.DramaId, emd.EpisodeId, saveSlot);

                            if (save != null)
                            {
                                GameManager.Instance.StartGame(dmd, save, null, null);
                            }
                        },
                        () =>
                        {
                            if(loading != null)
                            {
                                loading.Hide();
                            }
                        });
                    };

                    // The confirmation uses the in-game UI manager while a game is running and the
                    // other manager otherwise.
                    if (GameManager.Instance.IsInGame)
                    {
                        GameUIManager.Instance.ShowMessageModal(message, string.Empty, okCb);
                    }
                    else
                    {
                        UIManager.Instance.ShowMessageModal(message, string.Empty, okCb);
                    }
                    // Returns so the not-enough-ticket dialog below opens only after the ticket
                    // check above fails.
                    return;
                }

                GlobalSceneManager.ShowModal<ModalNotEnoughTicket>(ModalName.MODAL_NOT_ENOUGH_TICKET);
            }
        }

        public void OnBackToHome()
        {
            GameManager.Instance.EndGame();
        }

        void OnDestroy()
        {
            // Closes the shop header whenever this dialog is destroyed, whichever button dismissed
            // it.
            ShopHeader.Close();
        }
    }


}
