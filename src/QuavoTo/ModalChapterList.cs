/*
 * Lists the chapters of the loaded save's episode as buttons separated by line items, and jumps to
 * a chapter when one is clicked. Every spawned object goes into m_SettingObjList. ClearObjects
 * destroys them on Init and before each Resume rebuild, so entries do not pile up.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using UnityEngine.Events;
using LitJson;


namespace QuavoTo
{
	public class ModalChapterList : GNUIModal
	{
		[SerializeField] Transform m_Content;

		/// <summary>
		/// The only record ClearObjects uses to remove the rows and separators spawned under
		/// m_Content.
		/// </summary>
		List<GameObject> m_SettingObjList = new List<GameObject>(); // 設定項目格納リスト

		#region Lifecycle
		public override void Init()
		{
			base.Init();
			ClearObjects();
		}

		public override void ExecuteAfterOneFrame()
		{
			base.ExecuteAfterOneFrame();

			// リストをリロードする
			LoadItems();
		}

		private void ClearObjects()
		{
			foreach(GameObject obj in m_SettingObjList){
				Destroy(obj);
			}
			m_SettingObjList.Clear();
		}

		public override void Resume()
		{
			// 一旦削除して再ロード
			ClearObjects();
			LoadItems();
		}

		#endregion

		/// <summary>
		/// Requests the chosen chapter for the save's drama, episode and slot. On success it
		/// reloads the save and starts the game with the drama already loaded; on failure it only
		/// hides the loading indicator.
		/// </summary>
		void ChangeChapter(UserSaveData saveData, ChapterManifest chap)
		{
			int dramaId = saveData.DramaId;
			int episodeId = saveData.EpisodeId;
			int storyId = saveData.StoryId;

			GNUIBase loading = GlobalSceneManager.ShowLoading (true);
			ApiManager.Instance.RequestDummyUserStoryOpen (dramaId, episodeId, chap.ChapterId,
				saveData.SaveSlot, () => {
					if (loading != null) {
						loading.Hide ();
					}

					saveData = GameManager.Instance.LoadSaveData (dramaId, episodeId, saveData.SaveSlot);

					GameManager.Instance.StartGame (GameManager.Instance.LoadedDramaData, saveData);
				}, 
				() => {
					if (loading != null) {
						loading.Hide ();
					}
				});
		}

		void LoadItems()
		{
			UserSaveData saveData = GameManager.Instance.LoadedSaveData;
			if (saveData == null) {
				return;
			}

			// The episode is matched on the save's StoryId, not its EpisodeId; with no match, the
			// list stays empty.
			EpisodeManifest  episode = GameManager.Instance.Engine.Manifest.Episodes.Find(e => e.EpisodeId == saveData.StoryId);
			if (episode != null) {
				// Each chapter adds a button and then a separator, so the list also ends with a
				// separator.
				episode.Chapters.ForEach (chap => {
					AddSettingItem (chap.Name, () => {
						// The lambda captures this chapter, so each button opens its own chapter.
						ChangeChapter(saveData, chap);
					});
					AddLine ();
				});
			}
		}

		/// <summary>
		/// 区切り線アイテムを項目に追加する
		/// </summary>
		private void AddLine()
		{
			GameObject line = PrefabManager.LoadPrefab ("Items/LineItem", m_Content);
			m_SettingObjList.Add (line);
		}

		/// <summary>
		/// 設定ボタンアイテムを項目に追加する
		/// </summary>
		/// <param name="title">Title.</param>
		/// <param name="cb">Cb.</param>
		private void AddSettingItem(string title, System.Action cb = null)
		{
			IDictionary<string, object> values = new Dictionary<string, object>();
			values["title"] = title;
			values["OnClick"] = cb;
			GNUIBase baseObj = GNUIManager.LoadUIBase("Items/SettingItem", m_Content, values);
			m_SettingObjList.Add (baseObj.gameObject);
		}
			
		/// <summary>
		/// 設定切り替えボタンアイテムを項目に追加する
		/// </summary>
		/// <param name="title">Title.</param>
		/// <param name="toggleVar">Toggle var.</param>
		/// <param name="cb">Cb.</param>
		private void AddSettingItemToggle(string title, bool toggleVar, System.Action<bool> cb = null)
		{
			IDictionary<string, object> values = new Dictionary<string, object>();
			GNUIBase baseObj = GNUIManager.LoadUIBase("Items/SettingItemToggle", m_Content, values);
			// The toggle starts at toggleVar; its changes are forwarded to cb, and the OnClick
			// entry passes the toggle's current state.
			Toggle tgl = baseObj.GetComponentInChildren<Toggle> ();
			tgl.isOn = toggleVar;
			values["title"] = title;
			values["OnClick"] = new System.Action(() => {
				if(cb != null) {
					cb(tgl.isOn);
				}
			});
			tgl.onValueChanged.AddListener((newVal) => {
				if(cb != null) {
					cb(newVal);
				}
			});

			m_SettingObjList.Add (baseObj.gameObject);
		}

	}
}
