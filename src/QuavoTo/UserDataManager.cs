/*
 * A singleton component that holds the player's status, local settings, analytics, owned local
 * items, ad entries, episode schedule and pending bonuses. Awake loads the stored status, local
 * and analytics data, then loads the language master and reschedules a reminder for a week later.
 * Server replies arrive as MessagePack objects through the Response methods, which fill in-memory
 * state; the Announce methods later show a ruby modal and clear that bonus. A status reply is
 * saved to disk and restarts a coroutine that waits for the next ticket refill and then requests
 * it.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Text;

using UnityEngine;
using UnityEngine.Purchasing;

using MsgPack;


namespace QuavoTo {
	public class UserDataManager : SingletonMonoBehaviour<UserDataManager> {
		private const string USER_STATUS_DATA_KEY = "user_status";
		private const string USER_LOCAL_DATA_KEY = "user_local";
		private const string USER_ANALYTICS_DATA_KEY = "analytics";
		private const string USER_DATA_DIRECTORY = "usr";

		/// <summary>
		/// This and the other private backing properties are created lazily by their public
		/// getters, so those getters never return null.
		/// </summary>
		private IDictionary<int,int> localProducts { get; set; }
		/// <summary>ローカルで所持しているアイテム</summary>
		public IDictionary<int,int> LocalProducts {
			get { return localProducts ?? (localProducts = new Dictionary<int, int>()); }
			set { localProducts = value; }
		}

		/// <summary>ログインボーナス</summary>
		private struct BonusAsset { public int ruby, ticket; }
		private BonusAsset loginBonus;
		private BonusAsset episodeBonus;
		private Coroutine giftTicketTimer;

		public bool UseDev {
			get {
				// Development is used only when the stored preference says development and the
				// build is a debug build, so a release build reports false whatever the preference
				// holds.
				bool flag = string.Equals(PlayerPrefs.GetString("environment"), "development");
				return flag && Debug.isDebugBuild;
			}
			set {
				// Any false value stores production, so the key only ever holds one of these two
				// strings when set here.
				string value2 = value ? "development" : "production";
				PlayerPrefs.SetString("environment", value2);
			}
		}

		private bool isAnalyticsSyncing = false;
		public bool IsAnalyticsSyncing {
			set { isAnalyticsSyncing = value; }
			get { return isAnalyticsSyncing; }
		}

		private AnalyticsData analytics { get; set; }
		public AnalyticsData Analytics {
			get { return analytics ?? (analytics = new AnalyticsData()); }
			set { analytics = value; }
		}

		/// <summary>広告用ロジック調整用</summary>
		private List<AdData> adDataList = null;
		public List<AdData> AdDataList {
			// There is no setter; within this class the list is cleared and refilled in place by
			// ResponseAdURL.
			get { return adDataList ?? (adDataList = new List<AdData>()); }
		}

		public struct StoryStatus {
			public int ruby, day;
			public bool available;
			public int nextTimestamp;
		}
		private StoryStatus storyStatus;
		/// <summary>
		/// A struct is returned by value, so callers get a copy and cannot change the stored
		/// schedule through it.
		/// </summary>
		public StoryStatus UserStoryStatus { get { return storyStatus; } }

		public string AnalyticsDataPath { get { return FileUtil.CombinePath(FileIOManager.PersistentDataPath, USER_DATA_DIRECTORY, USER_ANALYTICS_DATA_KEY); } }
		private UserLocalData userLocal { get; set; }
		public UserLocalData UserLocal {
			get { return userLocal ?? (userLocal = new UserLocalData()); }
			set { userLocal = value; }
		}
		public static string UserLocalDataPath {
			get {
				// Reading this path creates the usr folder if it is missing, so writes through it
				// do not fail on a fresh install.
				string path = FileUtil.CombinePath(FileIOManager.PersistentDataPath, USER_DATA_DIRECTORY, USER_LOCAL_DATA_KEY);
				string folderPath = Path.GetDirectoryName(path);
				if(!Directory.Exists(folderPath)) {
					Directory.CreateDirectory(folderPath);
				}
				return path;
			}
		}

		private UserStatusData userStatus { get; set; }
		public UserStatusData UserStatus {
			get { return userStatus ?? (userStatus = new UserStatusData()); }
			set { userStatus = value; }
		}
		public static string UserStatusDataPath { get { return FileUtil.CombinePath(FileIOManager.PersistentDataPath, USER_DATA_DIRECTORY, USER_STATUS_DATA_KEY); } }
		public void Awake() {
			// Extra instances remove themselves and skip the loading below, so initialisation runs
			// on the singleton alone.
			if(this != Instance) {
				Destroy(this);
				return;
			}

			// Status is loaded first because the language master load that follows reads
			// UserStatus.LanguageId.
			LoadUserStatusData();
			LoadUserLocalData();
			LoadAnalyticsData();

			// デフォルト言語マスタをダウンロード
			MasterDataManager.Instance.LoadI18nMaster(UserStatus.LanguageId);

			// 一週間連続ログインチキン用プッシュを削除
			NotificationManager.Instance.ClearNotification(10002);

			// IDの違うプッシュ通知を毎回作り直す
			if(MasterDataManager.Instance.ExistI18NKey("REMIND_USER_IN_A_WEEK_TITLE") && MasterDataManager.Instance.ExistI18NKey("REMIND_USER_IN_A_WEEK")) {
				// This is reached only when both keys exist in the loaded language data. The
				// reminder fires after 604800 seconds, which is seven days, under ID 10002; that
				// ID was cleared just above, so the reminder is replaced rather than stacked.
				var title = MasterDataManager.Instance.I18N("REMIND_USER_IN_A_WEEK_TITLE");
				var message = MasterDataManager.Instance.I18N("REMIND_USER_IN_A_WEEK");
				NotificationManager.Instance.Notify(message, title, 604800L, 10002);
			}
		}

		public bool HasLoginBonus() {
			// A positive ticket count or a positive ruby count each counts as a pending bonus.
			return loginBonus.ticket > 0 || loginBonus.ruby > 0;
		}

		public void AnnounceLoginBonus(Action cb = null) {
			if(HasLoginBonus()) {
				// A bonus with tickets but no rubies shows nothing, keeps its values and leaves cb
				// uncalled.
				if(loginBonus.ruby > 0) {
					// ルビーが発生したらすこーしモーダルを出してモーダルを閉じたらコールバックをよんで新しい報酬を見せる
					Dictionary<string, object> _param = new Dictionary<string, object>();
					_param.Add("cbOk", cb);
					_param.Add("title", SingletonMonoBehaviour<MasterDataManager>.Instance.I18N("LOGIN_BONUS_TITLE"));	// もらった！
					// Exactly one ruby uses a fixed message; any other count is formatted into the
					// text, so 3 rubies fills {0} with 3.
					if(loginBonus.ruby == 1) {
						_param.Add("message", SingletonMonoBehaviour<MasterDataManager>.Instance.I18N("LOGIN_BONUS_RUBY_MESSAGE"));	// ルビーをプレンゼントBOXに贈ったよ！
					} else {
						_param.Add("message", String.Format(SingletonMonoBehaviour<MasterDataManager>.Instance.I18N("LOGIN_BONUS_RUBIES_MESSAGE"), loginBonus.ruby)); // プレンゼントBOXにルビーを{0}個とどけたよ！
					}
					// ルビーモーダルを開く
					UIManager.ShowModal(ModalName.MODAL_RUBY_PRIZE, _param, null, true);
					// Both counts are reset after the modal opens, so a second call does nothing
					// until a new bonus response arrives.
					loginBonus.ruby = 0;
					loginBonus.ticket = 0;
				}
			}
		}

		public void ResponseEpisodeSchedule(MessagePackObject obj) {
			// Defaults are set before parsing, so a reply without the schedule key leaves the
			// episode available with ruby, day and timestamp all at 0.
			storyStatus.available = true;
			storyStatus.ruby = 0;
			storyStatus.day = 0;
		    storyStatus.nextTimestamp = 0;
			MessagePackObjectDictionary dict = obj.AsDictionary();
			foreach(KeyValuePair<MessagePackObject, MessagePackObject> pair in dict) {
				string key1 = pair.Key.AsString();
				MessagePackObject value = pair.Value;
				if(string.Equals(ApiDefine.EP_SCHEDULE, key1)) {
					MessagePackObjectDictionary dictionary = value.AsDictionary();
					foreach(KeyValuePair<MessagePackObject, MessagePackObject> pair2 in dictionary) {
						string key2 = pair2.Key.AsString();
						MessagePackObject value2 = pair2.Value;
						if(string.Equals("available", key2)) {
							storyStatus.available = value2.AsBoolean();
						} else if(string.Equals("ruby", key2)) {
							storyStatus.ruby = value2.AsInt32();
						} else if(string.Equals("day", key2)) {
							storyStatus.day = value2.AsInt32();
						} else if(string.Equals("next_ts", key2)) {
						    // next_ts is read as a 32-bit integer.
						    storyStatus.nextTimestamp = value2.AsInt32();
						}
					}
				}
			}
		}

		public void ResponseLoginBonus(MessagePackObject obj) {
			// Replies that are not maps are ignored. Inside a map, only the keys present overwrite
			// values, so an absent ticket or ruby keeps its previous count.
			if(obj.IsDictionary) {
				MessagePackObjectDictionary dict = obj.AsDictionary();
				foreach(KeyValuePair<MessagePackObject, MessagePackObject> pair in dict) {
					string key1 = pair.Key.AsString();
					MessagePackObject value = pair.Value;

					if(string.Equals("bonus", key1)) {
						// Reassigning dict does not disturb the outer foreach, whose enumerator
						// was already taken from the original map.
						dict = value.AsDictionary();
						foreach(KeyValuePair<MessagePackObject, MessagePackObject> pair2 in dict) {
							if(string.Equals("ticket", pair2.Key.AsString())) {
								loginBonus.ticket = pair2.Value.AsInt32();
							} else if(string.Equals("ruby", pair2.Key.AsString())) {
								loginBonus.ruby = pair2.Value.AsInt32();
							}
						}
					}
				}
			}
		}

		public bool HasEpisodeBonus() {
			return episodeBonus.ticket > 0 || episodeBonus.ruby > 0;
		}

		public void AnnounceEpisodeBonus(Action cb = null) {
			if(HasEpisodeBonus()) {
				// This follows the same flow as the login bonus, but uses chapter-complete texts
				// and opens the modal through GameUIManager.
				if(episodeBonus.ruby > 0) {
					// ルビーが発生したらすこーしモーダルを出してモーダルを閉じたらコールバックをよんで新しい報酬を見せる
					Dictionary<string, object> _param = new Dictionary<string, object>();
					_param.Add("cbOk", cb);
					_param.Add("title", SingletonMonoBehaviour<MasterDataManager>.Instance.I18N("CHAPTER_COMPLETE_BONUS_TITLE"));	// もらった！
					if(episodeBonus.ruby == 1) {
						_param.Add("message", SingletonMonoBehaviour<MasterDataManager>.Instance.I18N("CHAPTER_COMPLETE_BONUS_RUBY_MESSAGE"));	// ルビーをプレンゼントBOXに贈ったよ！
					} else {
						_param.Add("message", String.Format(SingletonMonoBehaviour<MasterDataManager>.Instance.I18N("CHAPTER_COMPLETE_BONUS_RUBIES_MESSAGE"), episodeBonus.ruby)); // プレンゼントBOXにルビーを{0}個とどけたよ！
					}
					// ルビーモーダルを開く
					GameUIManager.ShowModal(ModalName.MODAL_RUBY_PRIZE, _param, null, true);
					episodeBonus.ruby = 0;
					episodeBonus.ticket = 0;
				}
			}
		}

		public void ResponseAdURL(MessagePackObject obj) {
			if(obj.IsDictionary) {
				// The old list is cleared only for map replies, so any other reply keeps the
				// previous ads.
				AdDataList.Clear();

				MessagePackObjectDictionary dict = obj.AsDictionary();
				foreach(KeyValuePair<MessagePackObject, MessagePackObject> pair in dict) {
					string key1 = pair.Key.AsString();
					MessagePackObject value = pair.Value;
					if(string.Equals("dramas", key1)) {
						foreach(MessagePackObject obj2 in value.AsList()) {
							AdData _data = new AdData();
							// Unknown keys are skipped. The "at" entries are appended in order to
							// the list created by AdData's constructor.
							foreach(KeyValuePair<MessagePackObject, MessagePackObject> pair2 in obj2.AsDictionary()) {
								if(string.Equals("image", pair2.Key.AsString())) {
									_data.Image = pair2.Value.AsString();
								} else if(string.Equals("package_name", pair2.Key.AsString())) {
									_data.PackageName = pair2.Value.AsString();
								} else if(string.Equals("url", pair2.Key.AsString())) {
									_data.Url = pair2.Value.AsString();
								} else if(string.Equals("at", pair2.Key.AsString())) {
									foreach(MessagePackObject obj3 in pair2.Value.AsList()) {
										_data.AtList.Add(obj3.AsString());
									}
								} else if(string.Equals("weight", pair2.Key.AsString())) {
									_data.Weight = pair2.Value.AsInt32();
								}
							}
							// Each dramas entry becomes one AdData, even when it has none of the
							// known keys.
							AdDataList.Add(_data);
						}
					}
				}
			}
		}

		public void ResponseEpisodeBonus(MessagePackObject obj) {
			if(obj.IsDictionary) {
				MessagePackObjectDictionary dict = obj.AsDictionary();
				foreach(KeyValuePair<MessagePackObject, MessagePackObject> pair in dict) {
					string key1 = pair.Key.AsString();
					MessagePackObject value = pair.Value;

					if(string.Equals("bonus", key1)) {
						dict = value.AsDictionary();
						foreach(KeyValuePair<MessagePackObject, MessagePackObject> pair2 in dict) {
							if(string.Equals("ticket", pair2.Key.AsString())) {
								episodeBonus.ticket = pair2.Value.AsInt32();
							} else if(string.Equals("ruby", pair2.Key.AsString())) {
								episodeBonus.ruby = pair2.Value.AsInt32();
							}
						}
					}
				}
			}
		}

		public void ResponseUserStatusRequest(MsgPack.MessagePackObject value) {
			// クリアしたタイミングで取得したポイントを表示する
			int oldPointValue = SingletonMonoBehaviour<UserDataManager>.Instance.UserStatus.Point;

			// ユーザーステータスを更新
			SingletonMonoBehaviour<UserDataManager>.Instance.UserStatus = UserStatusData.Unpack(value);
			// The change in Point across the status replacement is the amount just earned; for
			// example, 120 before and 150 after shows 30. A drop or no change shows nothing.
			int newPointValue = SingletonMonoBehaviour<UserDataManager>.Instance.UserStatus.Point - oldPointValue;
			if(newPointValue > 0) {
				// 獲得ポイントであるnewPointValue[pt]を取得したよ！
				string descripton = string.Format(SingletonMonoBehaviour<MasterDataManager>.Instance.I18N("POINT_GET_COMPLETE"), newPointValue.ToString());
				GlobalSceneManager.ShowMessageModal(descripton, string.Empty, ()=>{}, hideOtherModals: false);
			}

			// The new status is written to disk on every reply.
			SaveUserStatusData();

			// Any running countdown is stopped first, so the handle tracks a single timer for the
			// latest refill timestamp.
			if(giftTicketTimer != null) {
				StopCoroutine(giftTicketTimer);
			}
			giftTicketTimer = StartCoroutine(GiftTicketCountDownTimer());
		}

		public void LoadAnalyticsData() {
			// In editor mode, or when no file exists, fresh analytics data is used instead.
			if(! EditorInteractManager.IsInEditorMode() && FileIOManager.Instance.Exists(AnalyticsDataPath)) {
				AnalyticsData loadedData = new AnalyticsData();
				bool success = FileIOManager.Instance.ReadBinary(AnalyticsDataPath, loadedData.Read);
				if(success) {
					analytics = loadedData;

					// Loaded data that fails the size check is replaced with a fresh instance.
					if(! AnalyticsHelper.ValidateSize(Analytics)) {
						analytics = new AnalyticsData();
					}

					return;
				}
			}
			// This line is also reached when the binary read reports failure.
			analytics = new AnalyticsData();
		}

		public static void DeleteUserData() {
			// Analytics data stays on disk; only the local and status files are removed.
			FileUtil.Delete(UserLocalDataPath);
			FileUtil.Delete(UserStatusDataPath);
		}

		public void SaveAnalyticsData() {
			if(EditorInteractManager.IsInEditorMode()) {
				return;
			}

			// 書き込み
			if(Analytics != null) {
				FileIOManager.Instance.WriteBinary(AnalyticsDataPath, Analytics.Write);
			}
		}

		public void LoadUserLocalData() {
			// ファイル有無
			if(! EditorInteractManager.IsInEditorMode() && FileIOManager.Instance.Exists(UserLocalDataPath)) {
				// Local data is stored as JSON text, unlike the status and analytics data, which
				// use binary writers.
				string userLocalJson = File.ReadAllText(UserLocalDataPath);
				UserLocalData loadedUserLocalData = null;
				// A parse failure falls through to a fresh UserLocalData.
				if(UserLocalData.FromJson(userLocalJson, out loadedUserLocalData)) {
					userLocal = loadedUserLocalData;
					return;
				}
			}
			userLocal = new UserLocalData();
		}

		public void SaveUserLocalData() {
			if(EditorInteractManager.IsInEditorMode()) {
				return;
			}

			// 書き込み
			if(UserLocal != null) {
				var userLocalJson = string.Empty;
				// The file is written only when serialisation succeeds; otherwise the existing
				// file is left as it is.
				if(UserLocal.ToJson(out userLocalJson)) {
					File.WriteAllText(UserLocalDataPath, userLocalJson);
				}
			}
		}

		/// <summary>
		/// Unlike the other save methods, this one writes even in editor mode.
		/// </summary>
		private void SaveUserStatusData() {
			// 書き込み
			FileIOManager.Instance.WriteBinary(UserStatusDataPath, UserStatus.Write);
		}

		public void LoadUserStatusData() {
			// Stored data is read into the current UserStatus instance, which the getter creates
			// if it does not exist yet.
			FileIOManager.Instance.ReadBinary(UserStatusDataPath, UserStatus.Read);
		}

		public int GetLocalProductNum(LocalProductMasterData product) {
			if(product == null) {
				return 0;
			}
			// A null product, and any item missing from the dictionary, counts as zero.
			return LocalProducts.ContainsKey(product.ID) ? LocalProducts[product.ID] : 0;
		}

		/// <summary>
		/// Sets the player name. This will upload the new name to the server, and save to local files.
		/// Additionally, if a drama is loaded, modifies the {nickname} setting and marks the episode data as dirty to be uploaded
		/// </summary>
		/// <param name="newName">New name</param>
		public void SetCharacterName(string newName = "") {
			// ローカルファイル記録
			SingletonMonoBehaviour<UserDataManager>.Instance.UserLocal.DefaultName = newName;
			// The local file is saved before the loaded drama save and the ranking data are
			// touched, so the name is kept even when no drama is loaded.
			SingletonMonoBehaviour<UserDataManager>.Instance.SaveUserLocalData();

			// 名前を変えたときにプレイ中のエピソードがあればエピソードデータを更新し、アップロード対象にする
			// 読み込み中のエピソードがあれば書き込み
			if(SingletonMonoBehaviour<GameManager>.Instance.LoadedDramaSaveData != null) {
				SingletonMonoBehaviour<GameManager>.Instance.LoadedDramaSaveData.NickName = newName;
				SingletonMonoBehaviour<GameManager>.Instance.LoadedDramaSaveData.IsDirty = true;
				SingletonMonoBehaviour<GameManager>.Instance.WriteData(SingletonMonoBehaviour<GameManager>.Instance.LoadedDramaSaveData);
			}

			// 通信ランキング更新
			SingletonMonoBehaviour<GameManager>.Instance.UpdateRemoteUserData();

			// シーンの再設定
			SceneStateManager.ReapplyState(SingletonMonoBehaviour<GameManager>.Instance.Engine);
		}

		/// <summary>
		/// Flags the current play session as dirty, causing it to be saved and uploaded to the server when exiting the story.
		/// </summary>
		/// <param name="isDirty">If set to <c>true</c> is dirty - uploaded to server</param>
		public void SetEpisodeSaveDirty(bool isDirty = true) {
			SingletonMonoBehaviour<GameManager>.Instance.LoadedDramaSaveData.IsDirty = isDirty;
		}

		IEnumerator GiftTicketCountDownTimer() {
			// With no pending refill timestamp, the coroutine ends without scheduling a
			// notification or sending a request.
			if(! IsRefillingTicket()) {
				yield break;
			}

			SingletonMonoBehaviour<NotificationManager>.Instance.ClearNotification(10001);
			var title = MasterDataManager.Instance.I18N("TICKET_REFILL_TITLE");
			var message = MasterDataManager.Instance.I18N("TICKET_REFILL_MESSAGE");
			// The refill notification replaces any earlier one with ID 10001 and is due after the
			// remaining seconds; a timestamp of 1000 with the current time at 940 schedules it 60
			// seconds ahead.
			SingletonMonoBehaviour<NotificationManager>.Instance.Notify(message, title, GetTimeTillRefillTicket(), 10001);

			// This polls every half second of real time, unaffected by time scale, until the
			// refill moment has passed.
			while(GetTimeTillRefillTicket() > 0) {
				yield return new WaitForSecondsRealtime(0.5f);
			}

			// The request is sent once the remaining time reaches zero or below.
			SingletonMonoBehaviour<ApiManager>.Instance.RequestTicketRefill();
		}

		public bool IsRefillingTicket() {
			// A timestamp of zero or less means no refill is pending.
			return UserStatus.NextTicketTimeStamp > 0;
		}

		public long GetTimeTillRefillTicket() {
			double epoch = TimeUtil.SecondsSinceEpoch;
			// Gives the seconds left until NextTicketTimeStamp, with the current epoch time
			// truncated to whole seconds. The result turns negative once that moment has passed.
			return UserStatus.NextTicketTimeStamp - (long)epoch;
		}
	}
}
