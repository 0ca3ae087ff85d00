/*
 * A header widget that shows the user's ruby count and opens the shop on its ruby tab. Init finds
 * unassigned references by child name, rebinds the button and shows 0. The real count appears one
 * frame later, and Update rewrites it whenever the balance differs from the last value seen.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

namespace QuavoTo
{
	// 共通のヘッダー。コインの所持数やクーポンの購入など
	public class HeaderRubyItem : GNUIComponent
	{

		private const string NUM_TEXT = "NumText";
		private const string BTN_OPEN_SHOP = "BtnOpenShop";

		[SerializeField]
		private Text m_RubyNumText;

		[SerializeField]
		private Button btnOpenShop;
		
		private int m_rubyNum = 0;
		
		public HeaderRubyItem() : base()
		{
		}

		public override void Init()
		{
			base.Init();

			btnOpenShop = btnOpenShop ?? transform.Child<Button>(BTN_OPEN_SHOP,true);
			
			m_RubyNumText = m_RubyNumText ?? transform.Child<Text>(NUM_TEXT, true);
			

			btnOpenShop = btnOpenShop ?? transform.Child<Button>(BTN_OPEN_SHOP,true);
			
			// Existing listeners are removed first, so repeated Init calls leave a single
			// OnOpenShop handler.
			btnOpenShop.onClick.RemoveAllListeners();
			btnOpenShop.onClick.AddListener(OnOpenShop);
			
			SetRubyNum(0);
		}

		public override void ExecuteAfterOneFrame()
		{
			base.ExecuteAfterOneFrame();
			
			if(UserDataManager.Instance.UserStatus != null)
			{
				SetRubyNum(UserDataManager.Instance.UserStatus.Ruby);
			}
		}
		
		public void SetRubyNum(int rubyNum)
		{
			// The Unity object test skips the write when the text reference is missing or
			// destroyed.
			if(m_RubyNumText) m_RubyNumText.text = rubyNum.NumFormat();
		}
		
		private void Update()
		{
			if (UserDataManager.Instance.UserStatus == null)
			{
				return;
			}
			
			if (m_rubyNum != UserDataManager.Instance.UserStatus.Ruby)
			{
				m_rubyNum = UserDataManager.Instance.UserStatus.Ruby;
				SetRubyNum(m_rubyNum);
			}
		}
		public void OnOpenShop()
		{
			IDictionary<string,object> args = new Dictionary<string,object>();
			args.Add("tab", "ruby");
			GlobalSceneManager.ShowShop(args, true);
		}
	}
}
