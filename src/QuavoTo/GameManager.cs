/*
 * Runs one drama playback session and keeps the save files behind it. RequestGameStart,
 * StartWithManifest and StartWithScript all end in StartGame. StartGame loads the game scene,
 * resets state and builds the CommandEngine, then either starts a script directly or first
 * downloads and decrypts the chapter manifest and any uncached assets. StartGameV1 creates the
 * command thread, and FadeAnimation runs it after a fade and any ad. EndChapter, EndGame and
 * BackToHome report to the API and tear the session down through InitAllGameObjects.
 * LoadedDramaData, LoadedSaveData and LoadedDramaSaveData are the shared session state, and Init
 * nulls them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using MsgPack;
using System.IO;
using QuavoTo;
using QuavoTo.V1;
using System.Linq;
using Ionic.Zip;

namespace QuavoTo
{
    public class GameManager : SingletonMonoBehaviour<GameManager>
    {
        /// <summary>
        /// Caps how long FadeAnimation waits behind the black screen for the thread to become
        /// ready. Once it is passed, the screen fades back in and play proceeds anyway.
        /// </summary>
        private const int maxFadeDuration = 5; //!< 5 sec.

        public const int TEMPORARY_SLOT = 0;
        /// <summary>
        /// Slot used by every save-data helper when no slot is passed; SaveSlot.Normal maps to it.
        /// </summary>
        public const int DEFAULT_SAVE_SLOT = 1;

        public enum SaveSlot
        {
            Normal = DEFAULT_SAVE_SLOT,
        }

        /// <summary>
        /// Parent of the engine object. Clear destroys all of its children, which also removes the
        /// threads that StartGameV1 creates beneath the engine.
        /// </summary>
        [SerializeField]
        private Transform Wrap;

        /// <summary>
        /// Written to Application.targetFrameRate on every Init.
        /// </summary>
        public int targetFrameRate => 60;

        /// <summary>
        /// Set by LoadComponents and nulled by Clear. GetChapterManifest, IsEndEpisode, SaveGame
        /// and ToDramaAssetPath dereference it without a check, so they need LoadComponents to have
        /// run in the current session.
        /// </summary>
        public CommandEngine engine;

        public CommandEngine Engine => engine;

        /// <summary>
        /// Set by SetInGameFlg when StartGame begins and cleared by SetOutGameFlg; Update only
        /// forwards orientation changes while it is true.
        /// </summary>
        private bool m_isInGame;

        public bool IsInGame => m_isInGame;

        /// <summary>
        /// Empty until drama save data is loaded; unlike PlayerName it never substitutes the editor
        /// placeholder.
        /// </summary>
        public string InGameName
        {
            get
            {
                return LoadedDramaSaveData != null ? LoadedDramaSaveData.NickName : string.Empty;
            }
        }

        private StandaloneConfigAsset _individualConfig;
        /// <summary>
        /// Loaded from Resources on first read and cached; a null load is retried on the next read.
        /// The setter discards whatever is assigned.
        /// </summary>
        public StandaloneConfigAsset individualConfig
        {
            get
            {
                _individualConfig = _individualConfig ?? Resources.Load<StandaloneConfigAsset>(ENGINE_V1_COMPONENT.INDIVIDUAL_CNF_FILE);
                return _individualConfig;
            }
            set {}
        }

        public int CurrentEpisodeId
        {
            // 0 when no episode save is loaded.
            get { return LoadedSaveData != null ? LoadedSaveData.EpisodeId : 0; }
        }

        public int CurrentDramaId
        {
            // 0 when no drama master data is loaded.
            get { return LoadedDramaData != null ? LoadedDramaData.DramaId : 0; }
        }

        public string PlayerName
        {
            get {
                // Editor mode always yields "<Player>" so scripts show a name without any save
                // data. ReplacePlayerName and the launch-ad check in FadeAnimation both read this
                // property.
                if (EditorInteractManager.IsInEditorMode()) { return "<Player>"; }
                return LoadedDramaSaveData != null ? LoadedDramaSaveData.NickName : string.Empty;
            }
        }

        /// <summary>
        /// Current session data, assigned in StartGame after Init has nulled them. The file that
        /// LoadedSaveData writes to is its Path, which SetSlot rewrites.
        /// </summary>
        public DramaMasterData LoadedDramaData;
        public UserSaveData LoadedSaveData;
        public UserDramaSaveData LoadedDramaSaveData;

        public CommandThread ActiveThread => activeThread;

        // User Data
        const string USER_SAVE_DATA_ROOT = "data";
        /// <summary>
        /// Folder names under PersistentDataPath/data for per-episode saves, per-drama saves and
        /// per-chapter backups; the path helpers in the UserData region combine them.
        /// </summary>
        const string USER_EPISODE_SAVE_DATA_DIRECTORY = "ep";
        const string USER_DRAMA_SAVE_DATA_DIRECTORY = "dm";
        const string USER_SAVE_BACKUP_DIRECTORY = "bk";

        /// <summary>
        /// Folder names under TemporaryCachePath for downloaded assets and manifests, each split
        /// further by package name.
        /// </summary>
        const string DRAMA_ASSET_DIRECTORY = "assets";
        const string DRAMA_MANIFEST_DIRECTORY = "manifests";

        /// <summary>
        /// Called by Update when the derived orientation changes during a game; a null value means
        /// nothing is called.
        /// </summary>
        private System.Action m_deviceRotateCB;

        /// <summary>
        /// Last orientation seen by Update, starting at Portrait so the first differing reading
        /// counts as a change.
        /// </summary>
        private UnityEngine.DeviceOrientation m_orientation = UnityEngine.DeviceOrientation.Portrait;

        /// <summary>
        /// Auto-advance timing: a minimum wait in seconds and an extra wait per character.
        /// SetAutoSpeed overwrites both, and these defaults of 2 and 0.03 are what a speed of 0.5
        /// produces.
        /// </summary>
        public float AutoModeWaitMin = 2f;
        public float AutoModeWaitPerChar = 0.03f;

        private void Start()
        {
            // If it has not been set yet, the default provider is used.
            if (ResourcesProvider.provider == null) {
                // Installs GameResProvider only when no provider has been set yet, so a provider
                // assigned earlier by another component is kept. The same instance is handed to
                // ResourceMeta.
                var provider = new GameResProvider ();
                ResourcesProvider.provider = provider;
                ResourceMeta.SetProvider (provider);
            }
        }

        public void Awake()
        {
            // A GameManager that is not the singleton instance removes this component and skips
            // Init, so only one instance sets the frame rate and prefabs.
            if (this != SingletonMonoBehaviour<GameManager>.Instance)
            {
                Destroy(this);
                return;
            }

            Init ();
        }

        public void Init()
        {
            Debug.Log("GameManager.init");

            // Besides applying the frame rate, Init nulls the three loaded data fields. StartGame
            // calls it inside the scene-load callback, before it assigns the new session data.
            Application.targetFrameRate = targetFrameRate;
            Debug.LogFormat("Application.targetFrameRate:{0}", Application.targetFrameRate);

            LoadedSaveData = null;
            LoadedDramaData = null;
            LoadedDramaSaveData = null;

            ConfigurePrefabs();
        }

        public void Clear()
        {
            // Destroying Wrap's children removes the engine and every thread parented to it.
            // Loaded save data is left untouched.
            Wrap.DestroyChildren();
            engine = null;
            activeThread = null;
        }

        public void LoadComponents()
        {
            // Reuses a child named "engine" if one exists and creates it otherwise, so repeated
            // calls leave a single engine.
            engine = Wrap.Find<CommandEngine> ("engine");
            if (engine == null) {
                engine = Wrap.AddChildGameObjectComponent<CommandEngine> ("engine");
            }
        }

        public void StartWithManifest(string manifest, int episode, int chapter, int commandID, int slot = DEFAULT_SAVE_SLOT)
        {
            // Only the package name and the list of episode ids are copied from the XML manifest
            // into the master data. The manifest string itself is passed to StartGame, which then
            // parses it instead of downloading anything.
            QuavoToManifest mm = XmlUtil.DeserializeXml<QuavoToManifest>(manifest);

            // Manifestを元に、マスターデータを構成する
            // packageNameを変えると初めからになる
            DramaMasterData dmp = new DramaMasterData();
            dmp.PackageName = mm.PackageName;
            dmp.EpisodeList = (from E in mm.Episodes select new EpisodeMasterData { EpisodeId = E.EpisodeId }).ToList();

            // The save is opened for the requested episode and slot. Its story, chapter and
            // command ids are overwritten in memory only, so that GetChapterManifest selects the
            // requested chapter; nothing is written to disk.
            UserSaveData savedata = LoadSaveDataCreateIfMissing(dmp.DramaId, episode, slot);
            {
                // 見る場所指定はとりあえずコマンドの位置指定でやる
                savedata.StoryId   = episode;
                savedata.ChapterId = chapter;
                savedata.CommandId = commandID;
            }

            StartGame(dmp, savedata, manifest);
        }

        public void StartWithScript(string script, string canvasURL, int commandID, int slot = DEFAULT_SAVE_SLOT)
        {
            // Returns silently when the script is null or empty, or when a canvas URL is given and
            // CanvasManager fails to load it.
            if (string.IsNullOrEmpty(script)) return;

            if (canvasURL != null)
            {
                if (CanvasManager.Load(canvasURL) == false) return;
            }

            // Manifestを元に、マスターデータを構成する
            // packageNameを変えると初めからになる
            DramaMasterData dmp = new DramaMasterData();
            {
                dmp.PackageName = "Editor";
                dmp.DramaId = 0; // ???とりあえずここで手で代入しておく（GetInGameName）
            }

            // Script sessions keep their progress in drama 0, episode 1 of the chosen slot; only
            // the starting command id is overridden.
            UserSaveData savedata = LoadSaveDataCreateIfMissing(0, 1, slot);
            {
                // 見る場所指定はとりあえずコマンドの位置指定でやる
                savedata.CommandId = commandID;
            }

            StartGame(dmp, savedata, null, script);
        }

        void SetInGameFlg(UserSaveData save)
        {
            // Marks the session as in-game both in memory and in the persisted local user data,
            // together with the last played drama and episode ids taken from the save.
            m_isInGame = true;
            UserDataManager.Instance.UserLocal.InGame = true;
            UserDataManager.Instance.UserLocal.LastPlayedDramaId = save.DramaId;
            UserDataManager.Instance.UserLocal.LastPlayedEpisodeId = save.EpisodeId;
            UserDataManager.Instance.SaveUserLocalData();
        }

        public void SetOutGameFlg()
        {
            // Clears both in-game flags and saves; the last played ids are kept.
            m_isInGame = false;
            UserDataManager.Instance.UserLocal.InGame = false;
            UserDataManager.Instance.SaveUserLocalData();
        }

        /// <summary>
        /// セーブデータ登録.
        /// </summary>
        public void ResponseSaveData(MsgPack.MessagePackObject obj)
        {
            // Records under "050005" are matched to local episode saves by drama, episode and
            // slot. A missing local file yields a fresh in-memory record carrying those ids, so
            // the id checks below then hold. Records under "050014" only update the drama save's
            // nickname.
            MessagePackObjectDictionary data = obj.AsDictionary();

            // ドラマセーブデータ
            data.FirstOrDefault(D => D.Key == "050005").Value.AsList()
                .ToList()
                .ForEach(save => {
                    var userSaveData = UserSaveData.Unpack(save);
                    // Only two outcomes change local data. A record on the local chapter with a
                    // non-zero command id leaves the local file as it is.
                    var saveData = LoadSaveDataCreateIfMissing(userSaveData.DramaId, userSaveData.EpisodeId, userSaveData.SaveSlot);

                    if (
                        (saveData.DramaId == userSaveData.DramaId) &&
                        (saveData.EpisodeId == userSaveData.EpisodeId) &&
                        (saveData.ChapterId != userSaveData.ChapterId)
                    )
                    {
                        // APIのセーブデータの章がローカルデータと異なる場合はローカルデータを上書きする
                        saveData.DramaId    = userSaveData.DramaId;
                        saveData.EpisodeId  = userSaveData.EpisodeId;
                        saveData.StoryId    = userSaveData.StoryId;
                        saveData.ChapterId  = userSaveData.ChapterId;
                        saveData.LanguageId = userSaveData.LanguageId;
                        saveData.CommandId  = userSaveData.CommandId;
                        saveData.SaveSlot   = userSaveData.SaveSlot;
                        saveData.LastPlayedAt = userSaveData.LastPlayedAt;
                        saveData.Serial = userSaveData.Serial;
                        saveData.Version = userSaveData.Version;

                        // ローカルのセーブデータの章は終わっているので、次の章にする
                        saveData.Point = userSaveData.ChapterId - 1;

                        // Point is one less than the server chapter, so server chapter 4 gives
                        // Point 3. The record is then written to its own Path.
                        WriteData(saveData);

                        // A copied command id of 1 also stores this record as the backup for its
                        // chapter, which the branch below can later restore.
                        if (saveData.CommandId == 1)
                        {
                            WriteBackupData(saveData);
                        }
                    }
                    else if (
                        (saveData.DramaId == userSaveData.DramaId) &&
                        (saveData.EpisodeId == userSaveData.EpisodeId) &&
                        (saveData.ChapterId == userSaveData.ChapterId) &&
                        (userSaveData.CommandId == 0)
                    )
                    {
                        // APIのコマンドIDが0の場合はローカルデータを初期化する
                        // バックアップデータから復旧を試み、復旧できない場合はセーブデータを初期化する

                        GameManager.Instance.CopyBackupToSaveIfExists(userSaveData.DramaId, userSaveData.EpisodeId, userSaveData.ChapterId, userSaveData.SaveSlot);
                        // The save is read again after the restore attempt. It therefore holds the
                        // backup if one matched, else the previous local file, else a fresh
                        // record. Command id 1 and the server's serial and play time are applied
                        // on top.
                        var newSaveData = GameManager.Instance.LoadSaveDataCreateIfMissing(userSaveData.DramaId, userSaveData.EpisodeId, userSaveData.SaveSlot);
                        newSaveData.CommandId = 1;
                        newSaveData.Serial = userSaveData.Serial;
                        newSaveData.LastPlayedAt = userSaveData.LastPlayedAt;

                        // ローカルのセーブデータの章は終わっているので、次の章にする
                        newSaveData.Point = userSaveData.ChapterId - 1;

                        GameManager.Instance.WriteData(newSaveData);
                    }
                }
            );

            // ユーザ話データ
            if (data.Any(D => D.Key == "050014"))
            {
                data.FirstOrDefault(D => D.Key == "050014").Value.AsList()
                    .ToList()
                    .ForEach(save =>
                    {
                        var userDramaSaveData       = UserDramaSaveData.Unpack(save);
                        // Each drama save record replaces LoadedDramaSaveData in turn, so after
                        // the loop the field holds the last record processed, even outside a game.
                        LoadedDramaSaveData         = GameManager.Instance.LoadDramaSaveDataCreateIfMissing(userDramaSaveData.DramaId);
                        if (LoadedDramaSaveData.DramaId == userDramaSaveData.DramaId)
                        {
                            LoadedDramaSaveData.NickName = userDramaSaveData.NickName;
                            GameManager.Instance.WriteData(LoadedDramaSaveData);
                        }
                    })
                ;
            }
        }

        public void RequestGameStart(int dramaId, int episodeId, int slot = DEFAULT_SAVE_SLOT)
        {
            UserSaveData saveData = GameManager.Instance.LoadSaveData (dramaId, episodeId, slot);
            DramaMasterData dmd = MasterDataManager.Instance.GetDramaMasterData(dramaId);

            // The local save's chapter is sent with the start request, or chapter 1 when no save
            // file reads. The loading overlay stays until either callback fires; nothing starts on
            // failure.
            int chapterId = 1;
            if (saveData != null)
            {
                chapterId = saveData.ChapterId;
            }

            var loading = GlobalSceneManager.ShowLoading ();

            ApiManager.Instance.RequestEpisodeStart (dramaId, episodeId, chapterId, slot,
                // Success
                () => {
                    if (loading != null) loading.Hide();

                    // 読み込んだのち、言語情報を消さないように注意する
                    saveData = GameManager.Instance.LoadSaveData(dramaId, episodeId, slot);

                    var episode = MasterDataManager.Instance.GetEpisodeMasterData(episodeId);
                    Dictionary<string, object> data = new Dictionary<string, object>
                    {
                        { "DramaMasterData", dmd },
                        { "EpisodeMasterData", episode }
                    };

                    // StartGame receives the copy of the save read from disk inside this callback,
                    // not the one read before the request.
                    GameManager.Instance.StartGame(dmd, saveData);
                },
                // Error
                () => {
                    if (loading != null) loading.Hide();
                }
            );
        }

        public void StartGame(DramaMasterData dmd, UserSaveData save, string manifest = null, string script = null)
        {
            // Pending downloads are cancelled, the session is flagged in-game and the outer UI is
            // hidden before the scene loads; all remaining setup runs in the scene-load callback.
            DownloadManager.Instance.DestroyAllDownload();

            SetInGameFlg(save);
            // NOTE:アセットエクスポートまたは、下書きのリソースで起動している場合は、ドラマ変更の際にリソースを再初期化する
            if (DebugManager.Instance.ExportCurrentDrama || DebugManager.Instance.ResourcesOverride)
            {
                DebugManager.Instance.InitOverride(dmd.PackageName);
            }

            if (UIManager.IsInstantiated())
            {
                UIManager.Instance.Activate(false);
            }

            GlobalSceneManager.LoadGameScene(() => {

                // NOTE: EditorModeでシーンを開いた際に、ようそがDestroyDownloadがされないため、フラグを戻す
                // EditorのフラグONの状態だとDrama終了後にダウンロードが走ってしまう
                DownloadManager.Instance.ClearCachedPool();


                // Order matters in this callback. InitAllGameObjects destroys the old engine and
                // threads, and Init nulls the loaded data. Only then are dmd and save assigned;
                // assigning them earlier would wipe them again.
                GameUIManager.Instance.Activate(true);

                // cleanup values
                InitAllGameObjects();

                // Initialize GameManager
                this.Init();

                // execute managers
                this.LoadedDramaData = dmd;
                this.LoadedSaveData  = save;
                // The drama save is read from disk or created in memory, which gives PlayerName
                // its nickname.
                this.LoadedDramaSaveData = LoadDramaSaveDataCreateIfMissing(dmd.DramaId);

                if (!string.IsNullOrEmpty(script))
                {
                    GameUIManager.Instance.LoadComponentsEditor ();
                }
                else
                {
                    GameUIManager.Instance.LoadComponents ();
                }
                // The engine has to exist before any of the start coroutines below reads
                // engine.Manifest.
                LoadComponents();

                // Load Animation
                if (GameUIManager.Instance.Loading != null)
                {
                    GameUIManager.Instance.Loading.Open ();
                }

                // Start paths, in priority order: an inline script runs directly, a manifest
                // string is parsed without downloading, and otherwise the manifest and assets for
                // the save's Serial are downloaded.
                if (!string.IsNullOrEmpty(script))
                {
                    StartCoroutine(StartInEditorWithScript(script, "Editor"));
                }
                else if (!string.IsNullOrEmpty(manifest))
                {
                    StartCoroutine(StartInEditorMode(manifest));
                }
                else
                {
                    // Start DL manifest (manifest -> json)
                    StartCoroutine(DownloadAssetAndStart());
                }

                // Initialize Auto mode
                SetAutoSpeed(UserDataManager.Instance.UserLocal.AutoDialogSpeed);

                // Initialize BGM,Voice,SE Volume
                AudioManager.SetVolume(AudioGroup.GroupType.Master, UserDataManager.Instance.UserLocal.MainVolume);
                AudioManager.SetVolume(AudioGroup.GroupType.BGM,  UserDataManager.Instance.UserLocal.BGMVolume);
                AudioManager.SetVolume(AudioGroup.GroupType.VOICE, UserDataManager.Instance.UserLocal.VoiceVolume);
                AudioManager.SetVolume(AudioGroup.GroupType.SFX,   UserDataManager.Instance.UserLocal.SFXVolume);

                LoadedSaveData.EnableHistoryLog();
            });
        }

        public void ResumeGame(int commandId)
        {
            // Does nothing without an active thread; otherwise the whole session is rebuilt from
            // the new command.
            if (ActiveThread == null) { return; }

            // run coroutine and wait for complete destroying.
            StartCoroutine(_ResumeGame(commandId));
        }

        IEnumerator _ResumeGame(int commandId)
        {
            // The thread is terminated and then polled each frame until IsTerminated, and only
            // after that is its object destroyed.
            ActiveThread.Terminate();
            while (!ActiveThread.IsTerminated) { yield return null; }

            // destroy ActiveThread.
            Destroy(ActiveThread.gameObject);
            activeThread = null;

            // start game again with new commandId. like save data.
            LoadedSaveData.CommandId = commandId;
            // The new command id is stored in LoadedSaveData in memory only. StartGame then
            // reloads the game scene with the same drama and save.
            StartGame(LoadedDramaData, LoadedSaveData);
        }

        private System.Collections.IEnumerator DownloadAssetAndStart()
        {
            // Nothing more happens on success, because the inner coroutine has already started
            // play. On failure, both callbacks of the modal start this coroutine again, so the
            // manifest and asset steps repeat until they succeed.
            var co = new CoroutineWithData(this, _DownloadAssetAndStart());
            yield return co.Coroutine;

            if (co.IsSuccess) {
            }
            else {
                // 再試行
                string message = MasterDataManager.Instance.I18N("DOWNLOAD_FAILED_MESSAGE");
                GameUIManager.Instance.ShowMessageModal(message, string.Empty,
                    () => {
                    // 再試行
                    StartCoroutine(DownloadAssetAndStart());
                }, () => {
                    // 再試行
                    StartCoroutine(DownloadAssetAndStart());
                }, true);
            }
        }

        /// <summary>
        /// 現在プレイしている章のマニフェストを返します。
        /// 例が発生した場合は<code>null</code>を返します。
        /// </summary>
        /// <returns>The current chapter manifest.</returns>
        private ChapterManifest GetChapterManifest()
        {
            if (engine.Manifest == null) { return null; }
            // StoryId and ChapterId act as 1-based positions, not ids: StoryId 2 with ChapterId 3
            // selects Episodes[1].Chapters[2]. Any out-of-range index, or a missing manifest,
            // gives null.
            int episodeIdx = LoadedSaveData.StoryId - 1;
            if (episodeIdx < 0 || episodeIdx >= engine.Manifest.Episodes.Count) { return null; }

            EpisodeManifest em = engine.Manifest.Episodes[episodeIdx];
            int chapterIdx = LoadedSaveData.ChapterId - 1;
            if (chapterIdx < 0 || chapterIdx >= em.Chapters.Count) { return null; }

            return em.Chapters[chapterIdx];
        }

        private System.Collections.IEnumerator _DownloadAssetAndStart()
        {
            // Loads the manifest, collects the uncached assets, downloads them with timing
            // analytics, loads the chapter canvas and starts the script. Failure is signalled by
            // yielding "failed" and ending; callers wrap this in CoroutineWithData and branch on
            // IsSuccess.
            FirebaseManager.LogFirstDownloadStart();

            // システム的には最初にプレイした章だが、ドラマの１話ではないとき
            //
            // すでにダウンロード済みのマニフェストがあればマニフェストをダウンロードする
            // マニフェストに記載されているアセットをダウンロード済みでなければダウンロードする
            //

            var co = new CoroutineWithData(this, LoadManifest());
            yield return co.Coroutine;
            if (co.IsSuccess == false) { 
                yield return "failed";
                yield break;
            }

            // ダウンロードするアセットのリスト
            List<AssetManifest> assets = new List<AssetManifest>();
            ChapterManifest chapterManifest = null;
            bool isSuccess = true;


            #region ダウンロードするアセットを決定
            chapterManifest = this.GetChapterManifest();
            if (chapterManifest != null)
            {
                // Auto rotate activate.
                if (this.engine.Manifest.Resolution != null)
                {
                    // Orientation is locked from the manifest resolution. A width below the height
                    // locks portrait, for example 720x1280, while an equal or greater width locks
                    // landscape.
                    if (engine.Manifest.Resolution.width < engine.Manifest.Resolution.height)
                    {
                        FixPortrait();
                    }
                    else
                    {
                        FixLandScape();
                    }
                }

                try
                {
                    // On this drama's first download every manifest asset is checked; later runs
                    // check only the current chapter's assets. Assets already cached under their
                    // hash name are skipped.
                    if (UserDataManager.Instance.UserLocal.IsDownloadFirst(LoadedDramaData.DramaId))
                    {
                        // このドラマの初回起動ならマニフェスト中の全アセットをダウンロードする必要がある
                        foreach (var manifest in Engine.Manifest.GetAssets())
                        {
                            string path = ToDramaAssetPath(manifest.Hash);
                            if (File.Exists(path)) { continue; }
                            assets.Add(manifest);
                        }
                    }
                    else
                    {
                        // ２回目以降の起動ならいま見ている章のアセットを集める
                        foreach (var manifest in chapterManifest.Assets)
                        {
                            string path = ToDramaAssetPath(manifest.Hash);
                            if (File.Exists(path)) { continue; }
                            assets.Add(manifest);
                        }
                    }
                }
                catch (System.Exception)
                {
                    // Any exception while collecting assets becomes a failed result rather than
                    // propagating.
                    isSuccess = false;
                }
            }
            else
            {
                // A save pointing at no chapter manifest is also a failure, which
                // DownloadAssetAndStart turns into a retry prompt.
                isSuccess = false;
            }
            #endregion

            if (!isSuccess)
            {
                yield return "failed";
                yield break;
            }

            if (assets.Count > 0) {
                // 計測
				float _startTime = Time.realtimeSinceStartup;

                co = new CoroutineWithData (this, DownloadAssetManifests (assets));
                yield return co.Coroutine;
                if (co.IsSuccess == false) {
                    yield return "failed";
                    yield break;
                }

                float _endTime = Time.realtimeSinceStartup;
				// Time is measured only when something was downloaded and is floored to whole
				// milliseconds, so 1.2347 s is reported as 1234.
				double _timeElapsed = Math.Floor((_endTime - _startTime) * 1000);
				var analyticsData = new AssetDownloadAnalyticsData(){
					drama_id = LoadedSaveData.DramaId,
					episode_id = LoadedSaveData.EpisodeId,
					chapter_id = LoadedSaveData.ChapterId,
					asset_num = assets.Count,
					ms = _timeElapsed
				};
				AnalyticsHelper.PushData(analyticsData);
            }

            FirebaseManager.LogFirstDownloadEnd();

            // Play starts only when the canvas loads, the chapter's script path resolves to an
            // asset and the manifest engine version parses to V1. Every other outcome falls
            // through to the final failure, and int.Parse throws on a non-numeric version.
            if (CanvasManager.Load(chapterManifest.Canvas))
            {
                UnityEngine.Assertions.Assert.IsNotNull(
                    chapterManifest,
                    "chapterManifest is not valid value: "+ LoadedSaveData.ChapterId
                );

                AssetManifest scriptAsset = engine.Manifest.GetAsset(chapterManifest.Path);
                if (scriptAsset != null)
                {
                    if (int.Parse(engine.Manifest.Engine.Version) == (int)QUAVOTO_API_VERSION.V1)
                    {
                        co = new CoroutineWithData(this, StartGameV1(scriptAsset));
                        yield return co.Coroutine;
                        if (co.IsSuccess == false) {
                            yield return "failed";
                            yield break;
                        }
                        // A plain null yield after the inner coroutine marks success.
                        yield return null;
                        yield break;
                    }
                }
            }

            yield return "failed";
        }

        IEnumerator StartInEditorWithScript(string script, string hash)
        {
            // Starts synchronously with the fixed hash "Editor", which becomes the thread object's
            // name.
            StartGameV1(script, hash);
            yield return null;
        }

        IEnumerator StartInEditorMode(string manifest, System.Action<string> OnError = null)
        {
            try
            {
                // A manifest that fails to parse is ignored, leaving engine.Manifest as it was.
                engine.Manifest = XmlUtil.DeserializeXml<QuavoToManifest>(manifest);
            }
            catch (Exception)
            {
                // failed to parse manifest
            }

            // If no chapter resolves, Stop tears the session down before the coroutine reports
            // failure.
            var chapterManifest = GetChapterManifest();
            if (chapterManifest == null) {
                // 該当チャプターマニフェストはないので再生を中断
                this.Stop();
                yield return "failed";
                yield break;
            }

            CanvasManager.Load(chapterManifest.Canvas);

            AssetManifest scriptAsset = engine.Manifest.GetAsset(chapterManifest.Path);

            if (scriptAsset != null)
            {
                var text = ResourcesProvider.LoadText(scriptAsset.Path);
                StartGameV1(text, scriptAsset.Hash);
                yield return null;
                yield break;
            }

            yield return "failed";
        }

        /// <summary>
        /// ドラママニフェストダウンロードコルーチン
        /// </summary>
        IEnumerator LoadManifest()
        {
            // Finds the manifest generation matching the save's Serial in the drama master data,
            // asking the API to add it when missing. It then makes sure the encrypted manifest is
            // cached and parses it into engine.Manifest.
            bool isSuccess = true;

            // マニフェストURLリストのうち、このセーブデータのSerialにマッチするものを探索
            var data = LoadedDramaData.GetManifestData(this.LoadedSaveData.Serial);
            if (data == null)
            {
                // 見つからなかった場合はセーブデータのSerialの世代のマニフェスト情報を
                // APIから取得し、ドラママスターデータ(LoadedDramaData)に追加する
                bool isRequesting = true;

                isSuccess = true;
                ApiManager.Instance.RequestArchivedManifest(LoadedDramaData.DramaId, this.LoadedSaveData.Serial,
                    () => // success callback
                    {
                        isRequesting = false;
                        isSuccess = true;
                    },
                    () => // failed callback
                    {
                        isRequesting = false;
                        isSuccess = false;
                    }
                );
                // The API callbacks only flip flags, and this loop polls them once per frame until
                // one of them fires.
                while (isRequesting)
                {
                    yield return null;
                }

                if (isSuccess)
                {
                    data = LoadedDramaData.GetManifestData(this.LoadedSaveData.Serial);
                }
                else
                {
                    yield return "failed"; yield break;
                }

            }

            // セーブデータのSerialとマッチした世代のマニフェストがドラママスターデータに含まれた状態になるので、
            // そのマニフェスト情報(ManifestData)を元にマニフェストをダウンロードする
            string manifestPath = GetDramaManifestPath(LoadedDramaData.PackageName, data.hash);
            bool isDownloading = true;
            isSuccess = true;
            // The cached file is keyed by package name and manifest hash, so an existing file is
            // reused without any download and a new hash always gets a new file.
            if (!File.Exists(manifestPath))
            {
                Dictionary<string, object> form = new Dictionary<string, object>();
                // The same key is sent under both form names, with five retries. The file is
                // stored encrypted and decrypted when it is read below.
                form.Add("s3_encryption_key", data.encryption_key);
                form.Add("encryption_key", data.encryption_key);
                form.Add("retry", 5);

                SingletonMonoBehaviour<DownloadManager>.Instance.DownloadAsset(
                    data.url,
                    manifestPath,
                    form,
                    () => {
                        // success.
                        // will unzip in read process.
                        isDownloading = false;
                    },
                    () => {
                        // failed
                        isSuccess = false;
                        isDownloading = false;
                    }
                );
            }
            else
            {
                isDownloading = false;
            }

            while(isDownloading)
            {
                yield return null;
            }

            if (isSuccess)
            {
                bool isDesrialize = true;
                try
                {
                    var bytes = File.ReadAllBytes(manifestPath);
                    var manifest = string.Empty;

                    //上書きされたmanifestがあるかどうか
                    if (SingletonMonoBehaviour<DebugManager>.Instance.IsOverridable(LoadedDramaData.PackageName, "manifest.xml"))
                    {
                        //上書きされたファイルがあるので、そちらを使う
                        manifest = File.ReadAllText(SingletonMonoBehaviour<DebugManager>.Instance.getOverridablePath(LoadedDramaData.PackageName, "manifest.xml"));
                    }
                    else
                    {
                        bytes = Crypt.DecryptAES(bytes, Crypt.MasterKey, data.encryption_key, Crypt.CRYPT_TYPE.AES_256);
                        manifest = FileUtil.GetTextWithoutBOM(bytes);

                        if (SingletonMonoBehaviour<DebugManager>.Instance.ExportCurrentDrama)
                        {
                            var outputPath = SingletonMonoBehaviour<DebugManager>.Instance.getOverridablePath(LoadedDramaData.PackageName, "manifest.xml");
                            FileUtil.CreateDirectoryIfNotExist(outputPath);
                            File.WriteAllText(outputPath, manifest);
                        }
                    }

                    engine.Manifest = XmlUtil.DeserializeXml<QuavoToManifest>(manifest);
                }
                catch (System.Exception)
                {
                    isDesrialize = false;
                    // On any read, decrypt or parse error the cached file is deleted, so the next
                    // attempt downloads it afresh.
                    SingletonMonoBehaviour<FileIOManager>.Instance.Delete(manifestPath);
                }

                if (isDesrialize) {
                    yield return null;
                }
                else {
                    yield return "failed";
                }
            }
            else
            {
                // エラーモーダル
                yield return "failed";
            }
        }

        /// <summary>
        /// アセットをダウンロードします
        /// </summary>
        /// <returns>The asset manifests.</returns>
        private System.Collections.IEnumerator DownloadAssetManifests(List<AssetManifest> assetList)
        {
            GameUIManager.Instance.Loading.Progress(0);

            // Duplicate hashes in the list collapse here, so each asset is requested, downloaded
            // and counted once.
            HashSet<string> hashList = new HashSet<string>();
            foreach (var asset in assetList) {
                hashList.Add(asset.Hash);
            }

            // リソーススロットを申請
            bool isRequesting = true;
            bool isSuccess    = false;

            int dramaId = LoadedDramaData.DramaId;
            string packageName = LoadedDramaData.PackageName;
            // The API must first grant resources for these hashes; its callbacks set flags that
            // the loop below polls each frame.
            ApiManager.Instance.RequestDramaResource(dramaId, packageName, hashList.ToList(),
                // success
                () => {
                isSuccess = true;
                isRequesting = false;
                }, () => {
                    // failed
                    isRequesting = false;
                }
            );

            while (isRequesting) yield return null;
            if (!isSuccess) {
                yield return "failed";
                yield break;
            }

            int total = hashList.Count;
            int cnt = 0;

            // The response must list exactly one resource per distinct hash, otherwise nothing is
            // downloaded. total then serves as the completion target.
            if (MasterDataManager.Instance.DramaResourceResponseData.resources.Count != hashList.Count) {
                // リソース数が不正
                yield return "failed";
                yield break;
            }

            var resources = MasterDataManager.Instance.DramaResourceResponseData.resources;

            // 総サイズ計算
            int kb = 0;
            // Progress is measured by size, not count. With resources of 100 and 300 KB, finishing
            // the smaller one shows 100/400, which is 0.25.
            int totalKb = resources.Sum(v => v.Kb);
            foreach (var resource in resources)
            {
                string path = ToDramaAssetPath(resource.Hash, LoadedDramaData.PackageName);

                Dictionary<string, object> form = new Dictionary<string, object>();
                form.Add("s3_encryption_key", resource.EncryptionKey);
                form.Add("retry", 3);

                // Every download is started in this loop without waiting. Each success callback
                // bumps cnt and kb, and the wait below ends when cnt reaches total or a failure
                // callback clears isSuccess.
                SingletonMonoBehaviour<DownloadManager>.Instance.DownloadAsset(resource.Url, path, form,
                    () => {
                        ++cnt;
                        kb += resource.Kb;
                        float progress = (float)kb / totalKb;
                        GameUIManager.Instance.Loading.DataProgress(kb, totalKb);
                        GameUIManager.Instance.Loading.Progress(progress);
                    },
                    () => {
                        isSuccess = false;
                    }
                );
            }

            while (total != cnt && isSuccess) yield return null;

            if (!isSuccess) {
                yield return "failed";
                yield break;
            }

            GameUIManager.Instance.Loading.Progress(1);

            yield return null;
        }


        public void JumpCommand(int commandId)
        {
            // Ignored when no thread is running.
            if (ActiveThread != null)
            {
                ActiveThread.Jump(commandId);
            }
        }

        private IEnumerator FadeAnimation()
        {
            // Without GameUIManager or its fade screen the coroutine ends here, and the thread is
            // not run from this method.
            if (GameUIManager.IsInstantiated() == false || GameUIManager.Instance.FadeScreen == null)
            {
                yield return null;
                yield break;
            }

            if (GameUIManager.Instance.Loading != null) {
                GameUIManager.Instance.Loading.Hide ();
            }

            // Fades to black over 0.5 s and then polls IsReadyToPlay each frame for up to
            // maxFadeDuration seconds before fading back in.
            yield return GameUIManager.Instance.FadeScreen.FadeTask(FadeScreenUI.FADE_TYPE.OUT, 0.5f, FadeScreenUI.FADE_COLOR.BLACK);

            float duration = 0f;
            while (!activeThread.IsReadyToPlay)
            {
                if (duration > maxFadeDuration) break;

                duration += Time.deltaTime;
                yield return null;
            }

            yield return GameUIManager.Instance.FadeScreen.FadeTask(FadeScreenUI.FADE_TYPE.IN, 0.5f, FadeScreenUI.FADE_COLOR.BLACK);

            bool isAdClosed = false;

            // Returning players get the "start" ad. On the first play the "launch" ad shows only
            // when a player name exists, and IsPlayed is set and saved either way. Run waits for
            // the ad's close callback.
            if (UserDataManager.Instance.UserLocal.IsPlayed)
            {
                SingletonMonoBehaviour<AdManager>.Instance.ShowAdData("start", () => {
                    isAdClosed = true;
                });
            }
            else
            {
                if (!String.IsNullOrEmpty(GameManager.Instance.PlayerName))
                {
                    SingletonMonoBehaviour<AdManager>.Instance.ShowAdData("launch", () => {
                        isAdClosed = true;
                    });
                }
                else
                {
                    isAdClosed = true;
                }

                // 何回目のアクセスでも広告を流すからここでフラグON
                UserDataManager.Instance.UserLocal.IsPlayed = true;
                UserDataManager.Instance.SaveUserLocalData();
            }

            while (!isAdClosed)
            {
                yield return null;
            }

            activeThread.Run();
        }

        /// <summary>
        /// エピソード終了かどうか
        /// </summary>
        /// <returns><c>true</c>, if end episode was ised, <c>false</c> otherwise.</returns>
        bool IsEndEpisode()
        {
            // Finds the episode whose EpisodeId equals the save's StoryId and looks for a chapter
            // numbered one higher. Chapter 3 therefore ends the episode unless chapter 4 is
            // listed, and no matching episode also counts as ended.
            foreach (EpisodeManifest em in this.engine.Manifest.Episodes)
            {
                if (em.EpisodeId == LoadedSaveData.StoryId)
                {
                    foreach (ChapterManifest cm in em.Chapters)
                    {
                        if (cm.ChapterId == (LoadedSaveData.ChapterId + 1))
                        {
                            // EpisodeManifestにまだこの先の章がある場合、Episodeが終了していないと判定
                            return false;
                        }
                    }
                }
            }


            // EpisodeManifestにまだこの先の章がない場合、Episodeが終了したと判定
            return true;
        }

        public void Stop()
        {
            // Uses Unity's object truthiness, so a destroyed thread that is still referenced
            // counts as absent.
            if (ActiveThread)
            {
                Destroy(ActiveThread.gameObject);
                activeThread = null;
            }
            GameManager.Instance.InitAllGameObjects();
        }

        public void EndChapter()
        {
            // The thread is destroyed first. Editor sessions only notify and stop; other sessions
            // log analytics, and ReachChapterEnd writes Point before the API is told the story
            // ended.
            if (ActiveThread != null)
            {
                Destroy(ActiveThread.gameObject);
                activeThread = null;
            }

            if (EditorInteractManager.IsInEditorMode())
            {
                EditorInteractManager.OnDramaFinish();
                Stop();
                return;
            }

            if (LoadedDramaData.PrologueEpisodeId == LoadedSaveData.EpisodeId)
            {
                FirebaseManager.LogFirstChapterEnd();
            }
            else
            {
                FirebaseManager.LogChapterEnd(LoadedSaveData.ChapterId);
            }

            ReachChapterEnd();
            string message = string.Empty;

            // There are three endings: a prologue in a drama with more than one episode, the end
            // of any other episode, or a chapter inside an episode.
            if (IsEndEpisode())
            {
                // エピソード終了の場合
                if (LoadedDramaData.PrologueEpisodeId == LoadedSaveData.EpisodeId && LoadedDramaData.EpisodeList.Count > 1)
                {
                    // プロローグの場合
                    ApiManager.Instance.RequestStoryEnd(LoadedSaveData,
                        () => {
                        // After the end is recorded, the user's story progress is reset. On
                        // success a prologue message comes before the choice below; on failure the
                        // choice is made at once. Episode select opens only when the drama has a
                        // prologue-type episode, otherwise the game ends.
                        ApiManager.Instance.RequestUserStoryReset(LoadedSaveData, () => {
                            // システム的にエピソード終了ではあるが、ドラマ的にはこれで終了ではないためエピソード再生履歴を更新するだけで本編は読めないよ案内
                            message = MasterDataManager.Instance.I18N("PROLOGUE_END_MESSAGE");
                            GameUIManager.Instance.ShowMessageModal(message, string.Empty, () => {
                                    if (LoadedDramaData.EpisodeList.Any(ep => ep.EpisodeTypeId == (int)EPISODE_TYPE.PROLOGUE))
                                    {
                                        GameUIManager.ShowModal(ModalName.MODAL_EPISODE_SELECT, null, (data) => {}, true);
                                    }
                                    else
                                    {
                                        GameManager.Instance.EndGame();
                                    }
                            }, null, true);
                        }, () => {
                            if (LoadedDramaData.EpisodeList.Any(ep => ep.EpisodeTypeId == (int)EPISODE_TYPE.PROLOGUE))
                            {
                                GameUIManager.ShowModal(ModalName.MODAL_EPISODE_SELECT, null, (data) => {}, true);
                            }
                            else
                            {
                                GameManager.Instance.EndGame();
                            }
                        });
                    }, () => {
                        // A failed story-end request calls EndChapter again, which repeats the
                        // analytics and ReachChapterEnd before retrying.
                        EndChapter();
                    });
                }
                else
                {
                    // 本編の場合
                    var loading = GlobalSceneManager.ShowLoading ();
                    ApiManager.Instance.RequestStoryEnd(LoadedSaveData,
                        () => {
                            if (loading != null) loading.Hide();
                        // When the review popup is due it is shown first, and the game-end modal
                        // follows when it closes.
                        if (ModalReview.IsOpenPopup())
                        {
                            GameUIManager.ShowModal(ModalName.MODAL_REVIEW, null,
                                (data) =>
                                {
                                    ModalGameEnd.Show();
                                }, true
                            );
                        }
                        else
                        {
                            ModalGameEnd.Show();
                        }
                    }, () => {
                        if (loading != null) loading.Hide();
                        EndChapter();
                    });
                }
            }
            else
            {
                // エピソード前編またはエピソードの途中で章が終了の場合
                // ドラマの章終了時は続きを聞く広告を入れるので、すべてのサウンドを終了する
                AudioManager.StopAll(0.5f);

                // All sound is stopped with a 0.5 s fade before the request.
                var loading = GlobalSceneManager.ShowLoading ();
                ApiManager.Instance.RequestStoryEnd(LoadedSaveData,
                    () => {
                        if (loading != null) loading.Hide();

                        // モーダルに渡すデータを作成
                        DramaMasterData dmd = MasterDataManager.Instance.GetDramaMasterData(LoadedSaveData.DramaId);
                        EpisodeMasterData emd = MasterDataManager.Instance.GetEpisodeMasterData(LoadedSaveData.EpisodeId);
                        Dictionary<string, object> data = new Dictionary<string, object>
                        {
                            { "DramaMasterData", dmd },
                            { "EpisodeMasterData", emd }
                        };

                        // 章終了の次のモーダルを表示する
                        if (UserDataManager.Instance.UserStoryStatus.available)
                        {
                            // With the story available, the modal depends on the master chapter
                            // count. With ChapterNum 5, chapter 3 opens MODAL_CHAPTER_END and
                            // chapter 5 opens MODAL_CHAPTER_START. Without it, a positive ruby
                            // balance offers reading ahead and zero shows coming soon.
                            if (LoadedSaveData.ChapterId < emd.ChapterNum)
                            {
                                // エピソードの最終章ではない場合、お得な章モーダルを表示する
                                GlobalSceneManager.ShowModal<ModalChapterEnd>(ModalName.MODAL_CHAPTER_END, data, null, true);
                            }
                            else
                            {
                                // エピソードの最終章の場合、お得なエピソードモーダルを表示する
                                GlobalSceneManager.ShowModal<ModalChapterStart>(ModalName.MODAL_CHAPTER_START, data, null, true);
                            }
                        }
                        else
                        {
                            if (UserDataManager.Instance.UserStoryStatus.ruby > 0)
                            {
                                // ルビで先読みそうモーダルを表示する
                                GlobalSceneManager.ShowModal<ModalAheadRead>(ModalName.MODAL_AHEAD_READ, data, null, true);
                            }
                            else
                            {
                                // カミングスーン消化
                                GlobalSceneManager.ShowModal<ModalComingSoon> (ModalName.MODAL_COMING_SOON, data, null, true);
                            }
                        }
                }, () => {
                    if (loading != null) loading.Hide();
                    EndChapter();
                });
            }
        }

        public void RequestSaveData(System.Action cbSuccess = null, System.Action cbFailed = null)
        {
            // Uploads the current episode and drama saves; either callback may be null.
            ApiManager.Instance.RequestSaveUserData(LoadedSaveData, LoadedDramaSaveData, () => {
                if (cbSuccess != null) { cbSuccess(); }
            }, () => {
                if (cbFailed != null) { cbFailed(); }
            });
        }

        public void EndGame()
        {
            SingletonMonoBehaviour<SoundManager> .Instance.StopBgm(0.3f);

            if (EditorInteractManager.IsInEditorMode()) {
                this.Stop ();
                return;
            }

            // The save is marked dirty and uploaded only when the episode save file exists and
            // reads. Home is reached whether that upload succeeds or fails.
            if (ExistsSaveData(LoadedDramaData.DramaId, LoadedSaveData.EpisodeId, LoadedSaveData.SaveSlot))
            {
                var loading = GlobalSceneManager.ShowLoading ();
                GameManager.Instance.LoadedSaveData.IsDirty = true;
                ApiManager.Instance.RequestSaveUserData(LoadedSaveData, LoadedDramaSaveData,
                    () => {
                        loading.Hide ();
                        BackToHome();
                    },
                    () => {
                        loading.Hide ();
                        BackToHome();
                    }
                );
            }
            else
            {
                BackToHome();
            }
        }

        private void BackToHome()
        {
            if (EditorInteractManager.IsInEditorMode())
            {
                this.Stop();
                return;
            }

            // After Game Process
            this.InitAllGameObjects();

            SetOutGameFlg();

            if (GameUIManager.IsInstantiated())
            {
                GameUIManager.Instance.Activate(false);
            }

            MasterDataManager.Instance.PutTopToQuavoTo(LoadedSaveData.DramaId);

            AppManager.Instance.OpenFirstScene();
        }

        public void InitAllGameObjects()
        {
            // Scene state is applied to the engine before Clear nulls that field, so these steps
            // must stay in this order. Shared texture and audio caches are emptied and unused
            // assets unloaded last.
            SceneStateManager.ResetState();
            SceneStateManager.ApplyState(engine);
            SceneStateManager.Init();

            AudioManager.StopAll(0.5f);

            SingletonMonoBehaviour<GameManager>.Instance.Clear();

            if (GameUIManager.IsInstantiated())
            {
                GameUIManager.Instance.Clear();
            }

            if (UIManager.IsInstantiated())
            {
                UIManager.Instance.ResumeActiveWindow();
            }

            // Clear sharedResources
            SharedResources<Texture2D>.ClearAll();
            SharedResources<AudioClip>.ClearAll();
            Resources.UnloadUnusedAssets();
        }

        public void Pause()
        {
            if (ActiveThread != null)
            {
                ActiveThread.Pause();
            }
        }

        public void Next()
        {
            if (ActiveThread != null)
            {
                // A manual advance cancels auto mode first.
                ActiveThread.StopAuto();
                ActiveThread.Next();
            }
        }

        public void AutoStop()
        {
            if (ActiveThread != null)
            {
                // Stops the thread's auto mode and tells the UI through OnDramaAccelerateStops;
                // each step is skipped when its object is missing.
                ActiveThread.StopAuto();
            }
            if (GameUIManager.Instance)
            {
                GameUIManager.Instance.OnDramaAccelerateStops.Invoke();
            }
        }

        /// <summary>
        /// オートモードを開始.
        /// </summary>
        public void Auto()
        {
            if (GameUIManager.Instance)
            {
                GameUIManager.Instance.OnDramaAccelerate.Invoke();
            }
            if (ActiveThread != null)
            {
                // Uses the thread's debug auto mode, not the timed StartAuto that AutoNormal uses.
                ActiveThread.StartAutoDebug();
            }
        }

        public void SetAutoSpeed(float percent)
        {
            // The speed is stored in local user data but not saved here.
            UserDataManager.Instance.UserLocal.AutoDialogSpeed = percent;

            // Mathf.Lerp clamps percent to 0..1. A value of 0 gives 3 s and 0.05 s per character,
            // 1 gives 1 s and 0.01 s, and 0.5 gives 2 s and 0.03 s.
            GameManager.Instance.AutoModeWaitMin     = Mathf.Lerp(3.0f , 1.0f  , percent);
            GameManager.Instance.AutoModeWaitPerChar = Mathf.Lerp(0.050f, 0.010f, percent);
        }

        public float GetAutoModeSpeed()
        {
            var percent = Mathf.InverseLerp(3.0f , 1.0f  , GameManager.Instance.AutoModeWaitMin);
            var percent2 = Mathf.InverseLerp(0.050f, 0.010f, GameManager.Instance.AutoModeWaitPerChar);
            // Inverts SetAutoSpeed for both waits and averages the two results. After
            // SetAutoSpeed(0.5) both are 0.5, so the result is 0.5; waits outside the ranges clamp
            // to 0 or 1.
            var percent3 = (percent + percent2) / 2.0f;

            return percent3;
        }

        public void AutoNormal()
        {
            if (GameUIManager.Instance)
            {
                GameUIManager.Instance.OnDramaAccelerate.Invoke();
            }
            if (ActiveThread != null)
            {
                // Passes the per-character wait first and the minimum wait second.
                ActiveThread.StartAuto(AutoModeWaitPerChar, AutoModeWaitMin);
            }
        }

        void Update()
        {
            UnityEngine.DeviceOrientation deviceOrientation = getOrientation();
            // The stored orientation is updated even outside a game, so a rotation made out of
            // game never fires the callback later.
            if (m_orientation != deviceOrientation)
            {
                m_orientation = deviceOrientation;
                if (this.IsInGame)
                {
                    if (null != m_deviceRotateCB) m_deviceRotateCB();
                }
            }
        }

        public static string ReplacePlayerName(string text)
        {
            if (null == text) return null;

            // Both tokens end up as the player name, because "[name]" is first rewritten to
            // "[namae]" and then every "[namae]" is replaced. In editor mode "Hi [name]" becomes
            // "Hi <Player>".
            return text
                .Replace("[name]", "[namae]")
                .Replace("[namae]", SingletonMonoBehaviour<GameManager>.Instance.PlayerName)
            ;
        }

        /// <summary>
        /// オンラインのユーザーデータを最新化
        /// </summary>
        public void UpdateRemoteUserData()
        {
            if (!EditorInteractManager.IsInEditorMode())
            {
                // Editor sessions never upload.
                ApiManager.Instance.RequestSaveUserData(LoadedSaveData, LoadedDramaSaveData);
            }
         }

        void ReachChapterEnd()
        {
            // 実際に到着したChapterIdがあればそれに更新する
            LoadedSaveData.Point = LoadedSaveData.ChapterId;

            // Point becomes the chapter just finished, 3 after chapter 3, and the save is written
            // to its Path. ResponseSaveData instead stores one less than the server's chapter.
            WriteData(LoadedSaveData);
        }

        /// <summary>
        /// 再生したログを取得
        /// </summary>

        public string GetHistoryLog()
        {
            // Returns null when there is no save, history list, thread or command list.
            if (LoadedSaveData == null) { return null; }

            List<int> historyIDs = LoadedSaveData.HistoryTextIDs;
            if (historyIDs == null) { return null; }

            if (ActiveThread == null || ActiveThread.Commands == null) { return null; }

            // hot-fix#2609
            var contentCommands = new Dictionary<int, QuavoTo.V1.ContentCommand>();
            {
                // Only commands whose runtime type is exactly ContentCommand are taken; a later
                // command reusing an id replaces the earlier one.
                foreach(QuavoTo.Command _cmd in ActiveThread.Commands) {
                    if (_cmd.GetType() != typeof(QuavoTo.V1.ContentCommand)) { continue; }
                    contentCommands[_cmd.Id] = (QuavoTo.V1.ContentCommand)_cmd;
                }
            }

            string HistoryLogText = string.Empty;
            // Lines follow the order of the history ids, one per ContentCommand with that id. Each
            // reads "Name: text" when a nickname is set, or just the text, and ends in a newline;
            // a repeated id repeats its line.
            foreach (int commandID in historyIDs)
            {
                foreach (QuavoTo.Command command in ActiveThread.Commands)
                {
                    if(command.Id == commandID && command.GetType() == typeof(QuavoTo.V1.ContentCommand))
                    {
                        QuavoTo.V1.ContentCommand cmd = (QuavoTo.V1.ContentCommand)command;
                        var textline = string.IsNullOrEmpty(cmd.NickName) ? string.Empty : ReplacePlayerName(cmd.NickName) + ": ";
                        textline += ReplacePlayerName(cmd.Text);
                        HistoryLogText += textline + "\n";
                    }
                }
            }

            return HistoryLogText;
        }

        public bool IsPortrait
        {
            get { 
                // The aspect fallback in getOrientation never returns PortraitUpsideDown, and it
                // returns landscape for square screens, so those count as not portrait.
                DeviceOrientation orient = getOrientation();
                if (orient == DeviceOrientation.Portrait ||
                    orient == DeviceOrientation.PortraitUpsideDown) {
                    return true;
                } else {
                    return false;
                }
            }
        }

        UnityEngine.DeviceOrientation getOrientation()
        {
            UnityEngine.DeviceOrientation deviceOrientation = UnityEngine.Input.deviceOrientation;
            // Unknown, face-up and face-down readings are replaced by the screen's aspect:
            // 1080x1920 gives Portrait, while equal or wider sizes give LandscapeLeft.
            if (deviceOrientation == UnityEngine.DeviceOrientation.Unknown  ||
                deviceOrientation == UnityEngine.DeviceOrientation.FaceDown ||
                deviceOrientation == UnityEngine.DeviceOrientation.FaceUp)
            {
                // エディタで回転する場合や認識できない場合は縦横比から判定する
                if (UnityEngine.Screen.width < UnityEngine.Screen.height)
                {
                    deviceOrientation = UnityEngine.DeviceOrientation.Portrait;
                }
                else
                {
                    deviceOrientation = UnityEngine.DeviceOrientation.LandscapeLeft;
                }
            }
            return deviceOrientation;
        }

        public static void FixLandScape()
        {
            // Forces landscape-left now and allows auto-rotation only between the two landscape
            // orientations.
            UnityEngine.Screen.orientation = ScreenOrientation.LandscapeLeft;

            UnityEngine.Screen.autorotateToPortrait           = false;
            UnityEngine.Screen.autorotateToPortraitUpsideDown = false;

            UnityEngine.Screen.autorotateToLandscapeRight = true;
            UnityEngine.Screen.autorotateToLandscapeLeft  = true;
        }

        public static void FixPortrait()
        {
            // Forces portrait now and allows auto-rotation only between the two portrait
            // orientations.
            UnityEngine.Screen.orientation = ScreenOrientation.Portrait;

            UnityEngine.Screen.autorotateToPortrait           = true;
            UnityEngine.Screen.autorotateToPortraitUpsideDown = true;

            UnityEngine.Screen.autorotateToLandscapeRight = false;
            UnityEngine.Screen.autorotateToLandscapeLeft  = false;
        }

        public static void ConfigurePrefabs()
        {
            Debug.Log("GameManager.ConfigurePrefabs");

            // Falls back to an empty language name when no current language is set.
            string currentLanguage = string.Empty;
            LanguageMasterData languageMasterData = SingletonMonoBehaviour<MasterDataManager>.Instance.CurrentLanguage;
            if (languageMasterData != null)
            {
                currentLanguage = languageMasterData.isoName;
            }
            PrefabManager.ConfigurePrefabs(StandaloneConfigAsset.ApplicationIdentifier, currentLanguage);
        }

        #region UserData
        public static string BackupPath()
        {
            // Backups sit at PersistentDataPath/data/bk/{drama}/{episode}/{chapter}/{slot}, one
            // file per chapter and slot, built by the next two helpers.
            return FileUtil.CombinePath(
                FileIOManager.PersistentDataPath, USER_SAVE_DATA_ROOT, USER_SAVE_BACKUP_DIRECTORY);
        }

        public static string ToBackupPath(int dramaId, int episodeId, int chapterId, int slot)
        {
            return FileUtil.CombinePath(
            ToBackupDirectory (dramaId, episodeId), chapterId.ToString(), slot.ToString());
        }

        public static string ToBackupDirectory(int dramaId, int episodeId)
        {
            return FileUtil.CombinePath(
                BackupPath(), dramaId.ToString(), episodeId.ToString());
        }

        public static string SaveDataPath()
        {
            // Episode saves sit at PersistentDataPath/data/ep/{drama}/{episode}/{slot}, one file
            // per drama, episode and slot.
            return FileUtil.CombinePath(
                FileIOManager.PersistentDataPath, USER_SAVE_DATA_ROOT, USER_EPISODE_SAVE_DATA_DIRECTORY);
        }

        /// ゲーム起動時のセーブデータ格納先
        public static string ToSaveDataPath(int dramaId, int episodeId, int slot)
        {
            return FileUtil.CombinePath(
                SaveDataPath(), dramaId.ToString(), episodeId.ToString(), slot.ToString());
        }

        public static string DramaSaveDataPath()
        {
            // Drama saves sit at PersistentDataPath/data/dm/{drama}, one file per drama.
            return FileUtil.CombinePath(
                FileIOManager.PersistentDataPath, USER_SAVE_DATA_ROOT, USER_DRAMA_SAVE_DATA_DIRECTORY);
        }

        public static string ToDramaSaveDataPath(int dramaId)
        {
            return FileUtil.CombinePath(
                DramaSaveDataPath(), dramaId.ToString());
        }

        public bool ExistsBackupData(int dramaId, int episodeId, int chapterId, int slot = DEFAULT_SAVE_SLOT)
        {
            // Counts as present only when the file reads successfully, not merely when it exists.
            string path = GameManager.ToBackupPath(dramaId, episodeId, chapterId, slot);
            UserSaveData data = new UserSaveData(path);
            if (ReadData(data))
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        public void WriteBackupData(UserSaveData data)
        {
            // Writes to the backup path derived from the record's own ids, not to its Path, so the
            // record keeps pointing at its save file.
            FileIOManager.Instance.WriteBinary(
                GameManager.ToBackupPath(data.DramaId, data.EpisodeId, data.ChapterId, data.SaveSlot),
                data.Write
            );
        }

        /// <summary>
        /// 巻き戻される代わりにバックアップ復元
        /// </summary>
        public bool CopyBackupToSaveIfExists(int dramaId, int episodeId, int chapterId, int slot = DEFAULT_SAVE_SLOT)
        {
            // Returns true only when the backup reads and its stored drama, episode, chapter and
            // slot all match the request. The record is then repointed at the episode save path
            // and written there.
            string path = GameManager.ToBackupPath(dramaId, episodeId, chapterId, slot);
            UserSaveData data = new UserSaveData(path);
            if (ReadData(data))
            {
                if((data.DramaId == dramaId) && (data.EpisodeId == episodeId) && (data.ChapterId == chapterId) && (data.SaveSlot == slot))
                {
                    string newPath = GameManager.ToSaveDataPath(dramaId, episodeId, slot);
                    data.Path = newPath;
                    WriteData(data);

                    return true;
                }
            }
            else
            {
                return false;
            }

            return false;
        }

        public void DeleteBackupData(int dramaId, int episodeId, int slot = DEFAULT_SAVE_SLOT)
        {
            // Removes each chapter folder under the episode's backup directory and then the
            // directory itself; nothing happens when it does not exist.
            string directoryPath = GameManager.ToBackupDirectory(dramaId, episodeId);
            if (!Directory.Exists(directoryPath))
            {
                return;
            }

            string[] chapterFolders = System.IO.Directory.GetDirectories(directoryPath);
            foreach (string chapterFolder in chapterFolders)
            {
                FileUtil.Delete(chapterFolder);
            }

            Directory.Delete(directoryPath);
        }

        public void DeleteBackupData(int dramaId, int episodeId, int chapterId, int slot = DEFAULT_SAVE_SLOT)
        {
            // Deletes one chapter's backup file for the slot, if present.
            string filePath = GameManager.ToBackupPath(dramaId, episodeId, chapterId, slot);
            if (FileIOManager.Instance.Exists(filePath))
            {
                File.Delete(filePath);
            }
        }

        /// <summary>
        /// バイナリでデータ作成.
        /// </summary>
        public bool WriteData(IBinaryIOItem data)
        {
            return FileIOManager.Instance.WriteBinary(data);
        }

        public bool ReadData(IBinaryIOItem data)
        {
            // The load and existence helpers below treat a false result here as a missing or
            // unreadable file.
            return FileIOManager.Instance.ReadBinary(data);
        }

        public bool ExistsSaveData(int dramaId , int episodeId, int slot = DEFAULT_SAVE_SLOT)
        {
            // Requires the file both to exist and to read successfully.
            string path = GameManager.ToSaveDataPath(dramaId, episodeId, slot);

            if (FileIOManager.Instance.Exists(path))
            {
                UserSaveData data = new UserSaveData(path);
                return ReadData(data);
            }
            else
            {
                return false;
            }
        }

        public UserDramaSaveData LoadDramaSaveData(int dramaId)
        {
            string path = GameManager.ToDramaSaveDataPath(dramaId);
            UserDramaSaveData data = new UserDramaSaveData(path);
            // Returns null instead of a blank record when the read fails.
            if (ReadData(data))
            {
                return data;
            }
            else
            {
                return null;
            }
        }

        public UserDramaSaveData LoadDramaSaveDataCreateIfMissing(int dramaId)
        {
            string path = GameManager.ToDramaSaveDataPath(dramaId);
            UserDramaSaveData data = new UserDramaSaveData(path);
            // On a failed read only the drama id is set and nothing is written, so callers write
            // the record when needed.
            if (ReadData(data) == false)
            {
                data.DramaId = dramaId;
            }

            return data;
        }

        public static void DeleteAllSaveData()
        {
            // Only the save trees are deleted; cached assets and manifests stay.
            FileUtil.Delete(DramaSaveDataPath());
            FileUtil.Delete(SaveDataPath());
            FileUtil.Delete(BackupPath());
        }

        public void DeleteDramaSaveData(int dramaId)
        {
            string path = GameManager.ToDramaSaveDataPath(dramaId);
            if (FileIOManager.Instance.Exists(path))
            {
                File.Delete(path);
            }
        }

        public UserSaveData LoadSaveData(int dramaId, int episodeId, int slot = DEFAULT_SAVE_SLOT)
        {
            string path = GameManager.ToSaveDataPath(dramaId, episodeId, slot);
            UserSaveData data = new UserSaveData(path);
            // Returns null when the read fails, which lets RequestGameStart fall back to chapter
            // 1.
            if (ReadData(data))
            {
                return data;
            }
            else
            {
                return null;
            }
        }

        public UserSaveData LoadSaveDataCreateIfMissing(int dramaId, int episodeId, int slot = DEFAULT_SAVE_SLOT)
        {
            string path = GameManager.ToSaveDataPath(dramaId, episodeId, slot);
            UserSaveData data = new UserSaveData (path);
            // On a failed read only drama, episode and slot are set. The record is bound to its
            // path, but nothing is written here.
            if (ReadData(data) == false)
            {
                data.DramaId   = dramaId;
                data.EpisodeId = episodeId;
                data.SaveSlot  = slot;
            }

            return data;
        }

        public void DeleteSaveData(int dramaId, int episodeId, int slot = DEFAULT_SAVE_SLOT)
        {
            string path = GameManager.ToSaveDataPath(dramaId, episodeId, slot);
            if (FileIOManager.Instance.Exists(path))
            {
                File.Delete(path);
            }
        }

        /// <summary>
        /// Save work data.
        /// </summary>
        public void SaveGame()
        {
            var engine = GameManager.Instance.Engine;

            // Saving happens only for a V1 manifest. The thread's command id and a local time
            // stamp in yyyy-MM-dd HH:mm:ss are stored, and the save is written to its Path; a
            // loaded manifest and a running thread are required.
            if (int.Parse(engine.Manifest.Engine.Version) == (int)QUAVOTO_API_VERSION.V1)
            {
                // V1
                LoadedSaveData.CommandId = this.ActiveThread.CommandId;
                LoadedSaveData.LastPlayedAt = System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");

                GameManager.Instance.WriteData(GameManager.Instance.LoadedSaveData);
            }
        }

        /// <summary>
        /// Save work data.
        /// </summary>
        public void SaveGame(int slot)
        {
            // Writes to another slot without switching the session. On slot 1, SaveGame(2)
            // repoints Path to .../2, writes, and then restores slot 1 and its path; CommandId and
            // LastPlayedAt stay changed in memory.
            int currentSlot = LoadedSaveData.SaveSlot;
            SetSlot(slot);

            var engine = GameManager.Instance.Engine;
            if (int.Parse(engine.Manifest.Engine.Version) == (int)QUAVOTO_API_VERSION.V1)
            {
                // V1
                LoadedSaveData.CommandId = this.ActiveThread.CommandId;
                LoadedSaveData.LastPlayedAt = System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");

                GameManager.Instance.WriteData(GameManager.Instance.LoadedSaveData);
            }

            SetSlot(currentSlot);
        }

        public void SetSlot(int slot)
        {
            // Keeps SaveSlot and Path in step, deriving the path from the save's drama and
            // episode.
            LoadedSaveData.SaveSlot = slot;
            LoadedSaveData.Path = ToSaveDataPath(LoadedSaveData.DramaId, LoadedSaveData.EpisodeId, slot);
        }
        #endregion

        #region Path
        public static string ToDramaAssetPath(string fileName)
        {
            // Reads the package name from the loaded engine manifest, so an engine with a manifest
            // is required; the overload below takes the package name directly.
            return FileUtil.CombinePath(
                FileIOManager.TemporaryCachePath,
                DRAMA_ASSET_DIRECTORY,
                SingletonMonoBehaviour<GameManager>.Instance.Engine.Manifest.PackageName,
                fileName);
        }

        public static string ToDramaAssetPath(string fileName, string packageName)
        {
            return FileUtil.CombinePath(
                FileIOManager.TemporaryCachePath,
                DRAMA_ASSET_DIRECTORY,
                packageName,
                fileName);
        }

        public string GetDramaManifestPath(string packageName, string hash)
        {
            return FileUtil.CombinePath(
                FileIOManager.TemporaryCachePath,
                DRAMA_MANIFEST_DIRECTORY,
                packageName, hash);
        }

        /// <summary>
        /// Check drama slot directory path exists or not.
        /// </summary>
        /// <returns>If exist returns true otherwise false.</returns>
        public static bool ExistAssets(string packageName)
        {
            // A path to a dummy file name is built only so that its directory, the package's asset
            // folder, can be taken from it.
            string testAssetsPath = ToDramaAssetPath(
                "tmp", // To get directory path.
                packageName);

            string testAssetsDir = FileUtil.GetDirectoryPath(testAssetsPath);
            return Directory.Exists(testAssetsDir);
        }

        /// <summary>
        /// Delete drama slot directory path.
        /// </summary>
        /// <param name="packageName">Package name.</param>
        public static void DeleteAssets(string packageName)
        {
            string testAssetsPath = ToDramaAssetPath(
                "tmp", // To get directory path.
                packageName);

            string testAssetsDir = FileUtil.GetDirectoryPath(testAssetsPath);
            FileUtil.Delete(testAssetsDir);
        }
        #endregion

        #region Engine process
        IEnumerator StartGameV1(AssetManifest asset) {
            bool isSuccess = true;
            try
            {
                // Asset exports
                // 差分チェック、ダウンロードが終わっているため、
                // Assetフォルダからセーブファイルにコピーするのみ
                if (DebugManager.Instance.ExportCurrentDrama)
                {
                    List<AssetManifest> assets = Engine.Manifest.GetAssets();
                    foreach (AssetManifest a in assets)
                    {
                        string srcAssetPath = ToDramaAssetPath(a.Hash, LoadedDramaData.PackageName);
                        if (File.Exists (srcAssetPath) && !DebugManager.Instance.IsOverridable(LoadedDramaData.PackageName, a.Path) )
                        {
                            string dstPath = SingletonMonoBehaviour<DebugManager>.Instance.getOverridablePath(LoadedDramaData.PackageName, a.Path);

                            FileUtil.CreateDirectoryIfNotExist(dstPath);
                            File.Copy(srcAssetPath, dstPath);
                        }
                    }
                }

                DebugManager.Instance.RefreshOverride(LoadedDramaData.PackageName);

                var text = ResourcesProvider.LoadText(asset.Path);
                StartGameV1(text, asset.Hash);
            }
            catch(System.Exception)
            {
                isSuccess = false;
            }

            if (isSuccess) {
            } else {
                yield return "failed";
            }
        }

        void StartGameV1(string text, string hash)
        {
            // Play resumes at the save's CommandId. The V1 thread is created under the engine,
            // named by hash, initialised with the script and loaded at that command. It is not run
            // here; FadeAnimation calls Run after the fade and any ad.
            int previousCommandId = LoadedSaveData.CommandId;

            activeThread = Engine.transform.AddChildGameObjectComponent<QuavoTo.V1.CommandThreadV1> (hash);
            activeThread.Init (Engine, text, previousCommandId);

            activeThread.Load(previousCommandId);

            StartCoroutine(FadeAnimation());
        }

        /// <summary>
        /// Set only by StartGameV1; nulled wherever its object is destroyed and by Clear.
        /// </summary>
        CommandThread activeThread;
        #endregion
    }
}
