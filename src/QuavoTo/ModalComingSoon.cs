/*
 * Shows a waiting dialog for an episode whose next chapter is not yet open: title and artwork, a
 * schedule label, a live countdown and a restart option. Init fills the fixed parts once from the
 * DramaMasterData and EpisodeMasterData in Data. Update calls Refresh every frame to redraw the
 * countdown from the user's story status. OnRestartEpisode reads Data again instead of keeping
 * fields, so it acts only while Data still holds both entries.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UTJ.MiniJSON;

namespace QuavoTo
{
    public class ModalComingSoon : GNUIModal
    {
        [SerializeField]
        private Text m_CoolDownTime;

        [SerializeField]
        private Text m_title;
        [SerializeField]
        private Text m_schedule;
        [SerializeField]
        private RawImageDownloader thumbnail;

        [SerializeField]
        private Text m_restart_chapter;

        public override void Init()
        {
            base.Init();
            Open();

            // Without both entries, the labels and thumbnail keep their prefab contents.
            if (Data != null && Data.ContainsKey("DramaMasterData") && Data.ContainsKey("EpisodeMasterData"))
            {

                var dmd = (DramaMasterData)Data["DramaMasterData"];
                var emd = (EpisodeMasterData)Data["EpisodeMasterData"];
                if (emd != null)
                {
                    int latestChapterId = 1;
                    // Reads the save in slot 1. The chapter stays at 1 when there is none.
                    var save = GameManager.Instance.LoadSaveData(dmd.DramaId, emd.EpisodeId, GameManager.DEFAULT_SAVE_SLOT);

                    if (save != null)
                    {
                        latestChapterId = save.ChapterId;
                    }

                    // The labels and thumbnail are used without null checks, so each must be
                    // assigned in the prefab.
                    m_restart_chapter.SetText(string.Format(MasterDataManager.Instance.I18N("RESTART_CURRENT_CHAPTER"), latestChapterId.ToString()));

                    // Episode type 6 shows the DAILY_TEXT string and type 4 the WEEKLY_TEXT
                    // string. Any other type empties the label.
                    if (emd.EpisodeTypeId == EpisodeType.EPISODE_TYPE_DAILY)
                    {
                        m_schedule.SetText(MasterDataManager.Instance.I18N("DAILY_TEXT"));
                    }
                    else if (emd.EpisodeTypeId == EpisodeType.EPISODE_TYPE_WEEKLY)
                    {
                        m_schedule.SetText(MasterDataManager.Instance.I18N("WEEKLY_TEXT"));
                    }
                    else
                    {
                        m_schedule.SetText(string.Empty);
                    }


                    // The prologue shows the drama's title and artwork, and other episodes show
                    // their own. A cached larger image loads directly. Otherwise the smaller one
                    // loads first and the larger one is requested from its callback.
                    if (dmd.PrologueEpisodeId == emd.EpisodeId)
                    {
                        m_title.SetText(dmd.title);
                        var url = dmd.GetUrl(DramaMasterData.Size.B640x360);
                        if (DownloadManager.IsCached(url))
                        {
                            thumbnail.LoadImage(url, null);
                        }
                        else
                        {
                            url = dmd.GetUrl(DramaMasterData.Size.B480x270);
                            thumbnail.LoadImage(url, () =>
                            {
                                url = dmd.GetUrl(DramaMasterData.Size.B640x360);
                                thumbnail.LoadImage(url, null);
                            });
                        }
                    }
                    else
                    {
                        m_title.SetText(emd.title);

                        var url = emd.GetUrl(EpisodeMasterData.Size.B320x180);
                        if (DownloadManager.IsCached(url))
                        {
                            thumbnail.LoadImage(url, null);
                        }
                        else
                        {
                            url = emd.GetUrl(EpisodeMasterData.Size.B160x090);
                            thumbnail.LoadImage(url, () =>
                            {
                                url = emd.GetUrl(EpisodeMasterData.Size.B320x180);
                                thumbnail.LoadImage(url, null);
                            });
                        }
                    }
                }
            }
        }
        
        public void OnRestartEpisode()
        {
            if (Data != null && Data.ContainsKey("DramaMasterData") && Data.ContainsKey("EpisodeMasterData"))
            {
                var dmd = (DramaMasterData)Data["DramaMasterData"];
                var emd = (EpisodeMasterData)Data["EpisodeMasterData"];
                if (dmd != null && emd != null)
                {
                    var chapterId = 1;
                    var save = GameManager.Instance.LoadSaveData(dmd.DramaId, emd.EpisodeId, GameManager.DEFAULT_SAVE_SLOT);
                    if (save != null)
                    {
                        chapterId = save.ChapterId;
                    }
                    var saveSlot = save != null ? save.SaveSlot : 1;

                    // Chapter 1 restarts without tickets. Later chapters need at least one, or the
                    // not-enough-ticket dialog opens.
                    if (UserDataManager.Instance.UserStatus.TicketNum > 0 || chapterId == 1)
                    {
                        // Only the first callback sends the restart request, and the last one does
                        // nothing.
                        GlobalSceneManager.ShowMessageModal(MasterDataManager.Instance.I18N("RESTART_CONFIRM_MESSAGE"),
                            string.Empty, () => {
                            var loading = GlobalSceneManager.ShowLoading(true);
                            ApiManager.Instance.RequestUserStoryRestart(dmd.DramaId, emd.EpisodeId, chapterId, saveSlot,
                            () => {
                                if (loading)
                                {
                                    loading.Hide();
                                }
                                // On success this hides the dialog, reloads the save from the same
                                // slot and starts the game if the save is found.
                                Hide();
                                save = GameManager.Instance.LoadSaveData(emd.DramaId, emd.EpisodeId, saveSlot);

                                if (save != null)
                                {
                                    GameManager.Instance.StartGame(dmd, save, null, null);
                                }
                            },
                            () => {
                                // On failure only the overlay is hidden, so the dialog stays open.
                                if (loading)
                                {
                                    loading.Hide();
                                }
                            });
                        }, () => {

                        });
                    }
                    else
                    {
                        GlobalSceneManager.ShowModal<ModalNotEnoughTicket>(ModalName.MODAL_NOT_ENOUGH_TICKET);
                    }
                }
            }
        }

        void Update()
        {
            // Called every frame, so the countdown stays current without a timer or coroutine.
            Refresh();
        }

        public void Refresh()
        {
            var currentSec = TimeUtil.SecondsSinceEpoch;
            // Seconds left until nextTimestamp, cast to int and clamped at zero, so a passed
            // timestamp shows 00:00:00.
            var limit = (int)(UserDataManager.Instance.UserStoryStatus.nextTimestamp - (long)currentSec);
            limit = limit > 0 ? limit : 0;
            if (limit > 0)
            {
                TimeSpan timeSpan = TimeSpan.FromSeconds(limit);

                // Days appear only when at least a full day remains. For example, 90061 seconds is
                // 1 day, 1 hour, 1 minute and 1 second and shows "01:01:01:01", while 3725 seconds
                // shows "01:02:05".
                if (timeSpan.Days > 0)
                {
                    m_CoolDownTime.text = string.Format("{0:D2}:{1:D2}:{2:D2}:{3:D2}", timeSpan.Days, timeSpan.Hours, timeSpan.Minutes, timeSpan.Seconds);
                }
                else
                {
                    m_CoolDownTime.text = string.Format("{0:D2}:{1:D2}:{2:D2}", timeSpan.Hours, timeSpan.Minutes, timeSpan.Seconds);
                }
            }
            else
            {
                m_CoolDownTime.text = string.Format("{0:D2}:{1:D2}:{2:D2}", 0, 0, 0);
            }
        }

    }


}
