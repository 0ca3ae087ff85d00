/*
 * A header widget for the ticket balance and the countdown to the next ticket refill. Update polls
 * the user status each frame: it rewrites the count only when it changes, then calls Refresh.
 * Refresh opens or updates the countdown while a refill is pending and closes it otherwise. isOpen
 * records whether the countdown has been scaled in, so the open and close animations each play
 * once per transition. The shop button opens the shop on its ticket tab.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System;

namespace QuavoTo
{

	
	// 共通のヘッダー。コインの所持数やクーポンの購入など
	public class HeaderTicketItem : GNUIComponent
	{

		private const string NUM_TEXT = "NumText";
		private const string BTN_OPEN_SHOP = "BtnOpenShop";
		
		private const string COUNT_DOWN = "CountDown";
		private const string COUNT_DOWN_TEXT = "CountDownText";
		/// <summary>
		/// This is true between the scale-in in OpenOrSetCounter and the scale-out in CloseCounter.
		/// </summary>
		bool isOpen = false;
		
		[SerializeField]
		private Text m_TicketNumText;

		[SerializeField]
		private Button btnOpenShop;
		
		[SerializeField]
		private Text m_CoolDownTime;

		[SerializeField]
		private GameObject m_CoolDownObj;
		
		private int m_ticketNum = 0;
		/// <summary>
		/// This is the refill time that last triggered a punch. It starts at -1, which a
		/// non-negative refillTime never equals.
		/// </summary>
		private int m_punchTime = -1;
		
		public HeaderTicketItem() : base()
		{
		}
		
		public override void Init()
		{
			base.Init();
			
			m_TicketNumText = m_TicketNumText ?? transform.Child<Text>(NUM_TEXT, true);
			
			m_CoolDownObj = m_CoolDownObj ?? transform.Child(COUNT_DOWN, true).gameObject;
			m_CoolDownTime = m_CoolDownTime ?? transform.Child<Text>(COUNT_DOWN_TEXT, true) ;
			
			btnOpenShop = btnOpenShop ?? transform.Child<Button>(BTN_OPEN_SHOP,true);
			
			btnOpenShop.onClick.RemoveAllListeners();
			btnOpenShop.onClick.AddListener(OnOpenShop);
			
			SetTicketNum(0);
			m_CoolDownObj.SetActive(false);
		}
		
		public override void ExecuteAfterOneFrame()
		{
			base.ExecuteAfterOneFrame();
			
			if(UserDataManager.Instance.UserStatus != null)
			{
				SetTicketNum(UserDataManager.Instance.UserStatus.TicketNum);
			}
		}
		
		public void SetTicketNum(int ticketNum)
		{
			if(m_TicketNumText) m_TicketNumText.text = ticketNum.NumFormat();
		}
		
		public void Refresh(){
			if(UserDataManager.Instance.IsRefillingTicket()){
				// チケット回復中
				OpenOrSetCounter((int)UserDataManager.Instance.GetTimeTillRefillTicket());
			}else{
				// チケット回復してない
				CloseCounter();
			}
		}

		public void OpenOrSetCounter(int refillTime){
			m_CoolDownObj.SetActive(true);

			if(refillTime >= 0){
				// 表示閉じてなかったら表示開ける
				if(!isOpen){
					isOpen = true;
					Action onComplete = () =>
					{
					};

					m_CoolDownObj.transform.localScale = Vector3.one;
					iTween.ScaleFrom(m_CoolDownObj, iTween.Hash("scale", Vector3.zero, "oncomplete", onComplete));
				}
				TimeSpan ts = TimeSpan.FromSeconds((double)refillTime);
				// Only the hours, minutes and seconds parts are used, so 3725 seconds shows
				// 01:02:05, while 90000 seconds shows 01:00:00 because whole days are dropped.
				m_CoolDownTime.text = string.Format ("{0:D2}:{1:D2}:{2:D2}", ts.Hours, ts.Minutes, ts.Seconds);
				// The punch plays when the seconds part is a multiple of 5, and once per distinct
				// refillTime, so repeated calls at 3725 do not restart it.
				if (ts.Seconds % 5 == 0 && refillTime != m_punchTime) {
					m_punchTime = refillTime;
					m_CoolDownObj.transform.localScale = Vector3.one;
					iTween.PunchScale(m_CoolDownObj, new Vector3(0.2f, 0.3f), 1f);
				}

			}else{
				// A negative time shows 00:00:00 while the counter stays visible.
				m_CoolDownTime.text = string.Format ("{0:D2}:{1:D2}:{2:D2}", 0, 0, 0);
			}
		}
		public void CloseCounter(){
			// When closed, the counter hides at once. When open, it scales to zero, then hides and
			// resets its scale to 1 so the next scale-in starts from full size.
			if(isOpen){
				isOpen = false;
				Action onComplete = () =>
				{
					m_CoolDownObj.SetActive(false);
					m_CoolDownObj.transform.localScale = Vector3.one;
				};

				iTween.ScaleTo(m_CoolDownObj, iTween.Hash("scale", Vector3.zero, "oncomplete", onComplete));
			}else{
				m_CoolDownObj.SetActive(false);
			}
		}
		
		private void Update()
		{
			if (UserDataManager.Instance.UserStatus == null)
			{
				return;
			}
			
			if (m_ticketNum != UserDataManager.Instance.UserStatus.TicketNum)
			{
				m_ticketNum = UserDataManager.Instance.UserStatus.TicketNum;
				SetTicketNum(m_ticketNum);
			}
			Refresh();
		}
		public void OnOpenShop()
		{
			IDictionary<string,object> args = new Dictionary<string,object>();
			args.Add("tab", "ticket");
			GlobalSceneManager.ShowShop(args, true);
		}
	}
}
