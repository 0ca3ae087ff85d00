/*
 * Shop prompt that opens the ticket tab and shows a live countdown until the next ticket refill.
 * Update calls Refresh each frame once user status has loaded. Refresh shows the countdown only
 * while a refill is pending, animates it in when it first appears and punches it every five
 * seconds.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using QuavoTo;

namespace QuavoTo
{
public class ModalNotEnoughTicket : GNUIModal
{

	const string HEADER = "ShopHeader";
	const string BTN_GET_MORE = "BtnGetMore";
	const string COOL_DOWN_OBJ = "CoolDownObj";
	const string COOL_DOWN_TIME = "CoolDownTime";
	const string BTN_CANCEL = "block";

	[SerializeField] Button 		BtnGetMore;
	[SerializeField] Text 			m_CoolDownTime;
	[SerializeField] GameObject 	m_CoolDownObj;
	[SerializeField] GameObject 	m_header;

	Button BtnCancel;
	/// <summary>
	/// Holds the remaining seconds at the last punch, so a multiple-of-five second punches only
	/// once although many frames see it.
	/// </summary>
	int m_punchTime = -1;

	void Awake(){
		
	}

    public override void Init(){
        base.Init();
		Remap();

		if(m_CoolDownObj) m_CoolDownObj.SetActive(false);

		if (BtnGetMore) {
			BtnGetMore.onClick.AddListener (OpenShop);
		}
		if (BtnCancel) {
			BtnCancel.onClick.AddListener (Hide);
		}
        ShopHeader.Show(this.transform);
	}

	public override void Remap ()
	{
		BtnGetMore 		= BtnGetMore 		?? transform.Child<Button> (BTN_GET_MORE, true);
		BtnCancel 		= BtnCancel 		?? transform.Child<Button> (BTN_CANCEL, true);

		m_CoolDownTime 	= m_CoolDownTime 	?? transform.Child<Text>(COOL_DOWN_TIME, true);
		m_CoolDownObj 	= m_CoolDownObj 	?? transform.Child(COOL_DOWN_OBJ, true).gameObject;
		m_header 		= m_header 			?? transform.Child<Transform>(HEADER, true).gameObject;
	}

	public void Refresh() {

		if(SingletonMonoBehaviour<UserDataManager>.Instance.IsRefillingTicket()){
			// Checked before activating so the scale-in runs only on the frame the countdown first
			// becomes visible.
			bool isOpen = m_CoolDownObj.activeSelf;
			m_CoolDownObj.SetActive(true);
			int time = (int)SingletonMonoBehaviour<UserDataManager>.Instance.GetTimeTillRefillTicket();

			if (time >= 0) {
				if (!isOpen) {
					System.Action cb = ()=>{};

					m_CoolDownObj.transform.localScale = Vector3.one;
					iTween.ScaleFrom(m_CoolDownObj, iTween.Hash("scale", Vector3.zero, "oncomplete", cb));
				}

				var t = TimeSpan.FromSeconds (time);

				// Shows the hours, minutes and seconds of the TimeSpan, so 3725 seconds shows as
				// 01:02:05.
				m_CoolDownTime.text = string.Format ("{0:D2}:{1:D2}:{2:D2}", t.Hours, t.Minutes, t.Seconds);

				if (t.Seconds % 5 == 0 && time != m_punchTime) {
					m_punchTime = time;
					m_CoolDownObj.transform.localScale = Vector3.one;
					iTween.PunchScale (m_CoolDownObj, new Vector3 (0.2f, 0.3f), 1);
				}
			} else {
				// A negative remaining time is shown as zero.
				m_CoolDownTime.text = string.Format ("{0:D2}:{1:D2}:{2:D2}", 0, 0, 0);
			}
		}else{
			// With no refill pending, the countdown is hidden.
			m_CoolDownObj.SetActive(false);
		}
	}

	void Update() {
		// Refresh reads user data, so it waits until the status exists.
		if (SingletonMonoBehaviour<UserDataManager>.Instance.UserStatus == null) {
			return;
		}

		Refresh ();
	}

	public void OpenShop() {
		IDictionary<string, object> param = new Dictionary<string, object> ();
		param.Add ("tab", "ticket");

        GlobalSceneManager.ShowShop(param:param, showHeader: true);
	}

    void OnDestroy() {
        ShopHeader.Close();
    }
}
}
