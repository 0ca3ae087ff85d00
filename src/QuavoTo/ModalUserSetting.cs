/*
 * A settings modal that builds rows under a content transform and records each created row in a
 * list, so that ClearObjects can destroy exactly those rows. Rows are built one frame after
 * opening and rebuilt on Resume. LoadItems adds a row showing the user identifier, which copies it
 * to the clipboard and confirms with a message, followed by a divider line.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace QuavoTo{
public class ModalUserSetting : GNUIModal
{

	[SerializeField]
	private Transform m_Content;

	/// <summary>
	/// Tracks every row created by the Add methods. Only objects in this list are destroyed when
	/// clearing.
	/// </summary>
	List<GameObject> m_SettingObjList = new List<GameObject>();

	public override void Init()
	{
		base.Init();
		ClearObjects();
	}

	public override void ExecuteAfterOneFrame()
	{
		base.ExecuteAfterOneFrame();
		LoadItems();
	}

	void ClearObjects()
	{
		foreach (GameObject gobj in m_SettingObjList)
		{
			Destroy(gobj);
		}
		m_SettingObjList.Clear();
	}
	/// <summary>
	/// Resume clears the old rows before loading, so repeated resumes do not stack duplicate rows.
	/// </summary>
	public override void Resume()
	{
		ClearObjects();
		LoadItems();
	}
	
	

    void LoadItems(){

		string copyContent = "ID : " + SingletonMonoBehaviour<UserDataManager>.Instance.UserStatus.identifier;
		
		AddSettingItem(copyContent, ()=>{
			// Selecting all text in a TextEditor and copying it places the identifier on the
			// system clipboard.
			TextEditor te = new TextEditor();
			te.text = SingletonMonoBehaviour<UserDataManager>.Instance.UserStatus.identifier;
			te.SelectAll();
			te.Copy();
			GlobalSceneManager.ShowMessageModal(SingletonMonoBehaviour<MasterDataManager>.Instance.I18N("USER_ID_COPY_COMPLETE"),string.Empty,null,null,true);
		});
		AddLine();
	}

	void AddLine(){

		GameObject lineObj = PrefabManager.LoadPrefab("Items/LineItem", m_Content);
		m_SettingObjList.Add(lineObj);
	}

	void AddSettingItem(string title, System.Action cb = null)
	{
		Dictionary<string, object> itemData = new Dictionary<string, object>();
		itemData["title"] = title;
		itemData["OnClick"] = cb;
		GNUIBase item = GNUIManager.LoadUIBase("Items/SettingItem", m_Content, itemData);
		m_SettingObjList.Add(item.gameObject);
	}

	/// <summary>
	/// The callback fires with the new value on every toggle change. The OnClick entry passes the
	/// toggle's current state instead.
	/// </summary>
	void AddSettingItemToggle(string title, bool toggleVar, System.Action<bool> cb = null)
	{
		Dictionary<string, object> itemData = new Dictionary<string, object>();
		GNUIBase item = GNUIManager.LoadUIBase("Items/SettingItemToggle", m_Content, itemData);
		Toggle tgl = item.GetComponentInChildren<Toggle>();
		tgl.isOn = toggleVar;
		itemData["title"] = title;
		itemData["OnClick"] = (System.Action) (() =>
		{
			if(cb!=null) cb(tgl.isOn);
		});

		
		tgl.onValueChanged.AddListener( newVal => {
			if(cb!=null) cb(newVal);
		});
		m_SettingObjList.Add(item.gameObject);
	}
	

}
}
