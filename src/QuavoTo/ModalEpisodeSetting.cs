/*
 * Builds a per-drama settings list: a progress-reset entry when a default-slot save exists for the
 * episode, an asset-delete entry when the drama's package assets exist, and always a
 * download-all-first toggle. Data must hold both "DramaMasterData" and "EpisodeMasterData". Every
 * spawned object is recorded in m_SettingObjList so that ClearObjects can remove it before a
 * rebuild, which Resume and the end of asset deletion both trigger. Init only clears the list and
 * reads the toggle's saved state; the items themselves are created a frame later in
 * ExecuteAfterOneFrame.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace QuavoTo
{
	public class ModalEpisodeSetting : GNUIModal
	{
		[SerializeField] private Transform m_Content = null;
		/// <summary>
		/// Holds every object this modal spawned into m_Content, so that clearing removes exactly
		/// those.
		/// </summary>
		List<GameObject> m_SettingObjList = new List<GameObject>();

		//全アセットダウンロード設定
		bool downloadAssetFirstFlg;

		public override void Init()
		{
			base.Init();
			ClearObjects();

			//全アセットダウンロード関連
			var dramaMasterData = (DramaMasterData)Data["DramaMasterData"];
			// The toggle's initial state comes from the locally stored per-drama flag.
			downloadAssetFirstFlg = UserDataManager.Instance.UserLocal.IsDownloadFirst(dramaMasterData.DramaId);
		}

		public override void ExecuteAfterOneFrame()
		{
			base.ExecuteAfterOneFrame();
			LoadItems();
		}

		private void ClearObjects()
		{
			foreach (var i in m_SettingObjList)
			{
				GameObject.Destroy(i);
			}
			m_SettingObjList.Clear();
		}

		public override void Resume()
		{
			ClearObjects();
			LoadItems();
		}
		/// <summary>
		/// 冒頭からの進行状況をリセット
		/// </summary>
		private void ResetPrologueProgress()
		{
			UIManager.Instance.ShowMessageModal(
				MasterDataManager.Instance.I18N("EPISODE_DATA_RESET"),
				string.Empty,
				() =>
				{
					//Setting内でResetということは、冒頭の遊び方のリセットであるはずなので、EpisodeIdは1になるはず
					//その為、DramaIdが確定出来ればアプリ起動と共に、読み込まれるデータは決まる

					var dramaMasterData = (DramaMasterData)Data["DramaMasterData"];

					var episodeMasterData = (EpisodeMasterData)Data["EpisodeMasterData"];
					// Only a save in the default slot for this episode is reset; LoadSaveData may
					// still return null, and then nothing happens.
					if (GameManager.Instance.ExistsSaveData(dramaMasterData.DramaId, episodeMasterData.EpisodeId, GameManager.DEFAULT_SAVE_SLOT))
					{
						//存在していれば呼ぶ
						var userSaveData = GameManager.Instance.LoadSaveData(dramaMasterData.DramaId, episodeMasterData.EpisodeId, GameManager.DEFAULT_SAVE_SLOT);
						if (userSaveData != null)
						{
							// The loading overlay is hidden in both the success and the failure
							// callback, so it never outlives the request.
							GNUIBase loading = GlobalSceneManager.ShowLoading(true);
							ApiManager.Instance.RequestUserStoryReset(userSaveData, () =>
							{
								if (loading != null)
								{
									loading.Hide();
								}

							}, () =>
							{
								if (loading != null)
								{
									loading.Hide();
								}
							});
						}
					}
				},
				() =>
				{
					//キャンセル時
				});

		}

		/// <summary>
		/// DL済みドラマ用ファイル削除を選択
		/// </summary>
		private void DeleteDramaFile()
		{
			UIManager.Instance.ShowMessageModal(
				MasterDataManager.Instance.I18N("DRAMA_DATA_DELETE"),
				string.Empty,
				() =>
				{
					// Deletion runs as a coroutine so that it can wait before hiding the overlay
					// and rebuilding.
					StartCoroutine(DeleteAssets());
				},
				() =>
				{
					//キャンセル時
				});
		}
		/// <summary>
		/// アセットの削除作業
		/// </summary>
		/// <returns></returns>
		private IEnumerator DeleteAssets()
		{
			//ローディング開始
			GNUIBase loading = GlobalSceneManager.ShowLoading(true);

			var dramaMasterData = (DramaMasterData)Data["DramaMasterData"];
			// After deleting, it waits half a second with the overlay up; the rebuild through
			// Resume then drops the delete entry if the package assets are gone.
			GameManager.DeleteAssets(dramaMasterData.PackageName);

			yield return new WaitForSeconds(0.5f);
			if (loading != null)
			{
				loading.Hide();
			}
			//削除されたので、再描画
			Resume();
		}
		/// <summary>
		/// 全アセットダウンロード作業
		/// </summary>
		private void DownloadAllAssets()
		{
			UIManager.Instance.ShowMessageModal(
				MasterDataManager.Instance.I18N("DOWNLOAD_ALL_ASSET"),
				string.Empty,
				() =>
				{
				},
				() =>
				{
					//キャンセル時
				});
		}

		private void LoadItems()
		{
			var dramaMasterData = (DramaMasterData)Data["DramaMasterData"];
			var episodeMasterData = (EpisodeMasterData)Data["EpisodeMasterData"];
			// Entries go in a fixed order: reset, then delete, each followed by a separator line,
			// then the toggle with no line after it.
			if (GameManager.Instance.ExistsSaveData(dramaMasterData.DramaId, episodeMasterData.EpisodeId, GameManager.DEFAULT_SAVE_SLOT))
			{
				this.AddSettingItem(MasterDataManager.Instance.I18N("EPISODE_RESET"), "Items/SettingItems/ResetItem",
					() =>
					  {
						  ResetPrologueProgress();
					  });
				AddLine();
			}
			if (GameManager.ExistAssets(dramaMasterData.PackageName))
			{
				this.AddSettingItem(MasterDataManager.Instance.I18N("DATA_DELETE"), "Items/SettingItems/DeleteItem",
					() =>
					{
						DeleteDramaFile();
					});
				AddLine();
			}

			this.AddSettingItemToggle(MasterDataManager.Instance.I18N("DOWNLOAD_ALL_FIRST"), "Items/SettingItems/DownloadAllItem",
					downloadAssetFirstFlg,
					(isOn) =>
					{
						//ドラマのデータを保存しておく
						downloadAssetFirstFlg = isOn;
						// Each toggle change is saved to local user data at once, not on close.
						UserDataManager.Instance.UserLocal.SetDownloadFirstFlg(dramaMasterData.DramaId, downloadAssetFirstFlg);
						UserDataManager.Instance.SaveUserLocalData();
					}
			);
		}

		private void AddLine()
		{
			GameObject obj = PrefabManager.LoadPrefab("Items/LineItem", m_Content, null);
			m_SettingObjList.Add(obj);
		}



		/// <summary>
		/// Passes the title and click callback to the item through the "title" and "OnClick" keys
		/// of its parameter dictionary, then records the item for clearing.
		/// </summary>
		private void AddSettingItem(string title, string item = "Items/SettingItem", System.Action cb = null)
		{
			Dictionary<string, object> param = new Dictionary<string, object>();
			param["title"] = title;
			param["OnClick"] = cb;
			var itemUIObj = GNUIManager.LoadUIBase(item, m_Content, param);

			m_SettingObjList.Add(itemUIObj.gameObject);
		}

		private void AddSettingItemToggle(string title, string item, bool toggleVar, System.Action<bool> cb = null)
		{
			Dictionary<string, object> param = new Dictionary<string, object>();
			var itemUIObj = GNUIManager.LoadUIBase(item, m_Content, param);
			var tgl = itemUIObj.GetComponentInChildren<Toggle>();
			// The initial state is set before the change listener is attached, so restoring the
			// saved value does not call cb or save again.
			tgl.isOn = toggleVar;

			param["title"] = title;
			// OnClick reports the toggle's state at the moment it is invoked, not the value it had
			// when the item was built.
			param["OnClick"] = (System.Action)(() =>
			{
				if (cb != null)
					cb(tgl.isOn);
			});
			tgl.onValueChanged.AddListener(newVal =>
			{
				if (cb != null)
					cb(newVal);
			});

			m_SettingObjList.Add(itemUIObj.gameObject);
		}
	}
}
