/*
 * A shop entry that trades points for an asset. Init first fills any unassigned UI references by
 * searching child names, clears the texts, and wires the main button and a second button that
 * calls ModalShop's TapJoy when a shop instance exists. One frame later the product record from
 * Data is shown with its price and currency label. Update watches the point balance and rewrites
 * the text only when it changes. A click checks the balance locally, then shows a loading overlay
 * while the exchange request runs.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace QuavoTo
{
	// ストーリー購入画面でのアイテム
	public class ExchangeProductItem : GNUIComponent
	{
		/// <summary>
		/// These are child object names that Remap searches for when a reference is not set in the
		/// Inspector.
		/// </summary>
		private const string TITLE_TEXT = "TitleText";
		private const string DESC_TEXT = "DescText";
		private const string POINTS_TEXT = "PointsText";
		private const string ASSET_NUM_TEXT = "AssetNumText";
		private const string ASSET_NUM_TEXT_PRO = "AssetNumTextPro";		
		private const string BTN_TAPJOY = "BtnTapjoy";
		
		[SerializeField]
		private Button m_Button;
		[SerializeField]
		private Text m_Title;
		[SerializeField]
		private Text m_Description;
		[SerializeField]
		private Text m_PointTxt;
		/// <summary>
		/// This is the last point balance shown. It is compared each frame so the text is only
		/// rewritten on change, and it starts at 0 to match SetPointNum(0) in Init.
		/// </summary>
		private int m_point = 0;
		[SerializeField]
		private Text m_ExchangeAssetNum;
	    [SerializeField]
		private TextMeshProUGUI m_ExchangeAssetNumPro;
		[SerializeField]
		private Button m_TapJoyButton;
			
		public void OnClick(){
			if (Data != null && Data.ContainsKey("ExchangeProductMasterData")) {
				ExchangeProductMasterData epMasterData = (ExchangeProductMasterData)Data["ExchangeProductMasterData"];
				RequestExchange(epMasterData);
			}
		}
		
		/// <summary>
		/// A price equal to the balance passes. A 500 pt item with 500 points goes to the request;
		/// with 499 points the warning modal appears and nothing is sent.
		/// </summary>
		private void RequestExchange(ExchangeProductMasterData epmd){
			// 持ってるポイントを確認して足りなかったら警告を出す
			if (epmd.ExchangeAssetNum > UserDataManager.Instance.UserStatus.Point){
				// 足りないよ警告を出す
				GlobalSceneManager.ShowMessageModal(MasterDataManager.Instance.I18N("MS_NOT_ENOUGH_POINT"), string.Empty);
			} else {
				// Hide is called in both callbacks, so the overlay closes on success and failure
				// alike. On success the optional onActivity callback runs before the completion
				// message.
				GNUIBase loading = GlobalSceneManager.ShowLoading(false);
				
				ApiManager.Instance.RequestExchangeAsset(epmd,
					() =>
					{
						// ローディング非表示
						if(loading != null) loading.Hide();

						// 交換完了したことを反映させる
						if (Data.ContainsKey("onActivity"))
							((System.Action)Data["onActivity"])();

						// 交換完了したことを通知する
						GlobalSceneManager.ShowMessageModal(MasterDataManager.Instance.I18N("EXCHANGE_COMPLETE"), string.Empty);
					},
					() =>
					{
						// ローディング非表示
						if(loading != null) loading.Hide();
						// エラー出す
						GlobalSceneManager.ShowMessageModal(MasterDataManager.Instance.I18N("EXCHANGE_FAILED"), string.Empty);
					}
				);
			}
		}
		
		private void Update()
		{
			if (UserDataManager.Instance.UserStatus == null)
			{
				return;
			}
			
			if (m_point != UserDataManager.Instance.UserStatus.Point)
			{
				m_point = UserDataManager.Instance.UserStatus.Point;
				SetPointNum(m_point);
			}
		}

		public void SetPointNum(int point){
			if(m_PointTxt == null)return;
			m_PointTxt.SetText(point.NumFormat());
		}
		
		public override void Init()
		{
			// Remap runs first, so the null checks below see references found by child-name
			// search.
			Remap();

			base.Init();
			
			if(m_Title != null)
				m_Title.SetText(string.Empty);
			
			if(m_Description != null)
				m_Description.SetText(string.Empty);

			if(m_ExchangeAssetNum != null)
				m_ExchangeAssetNum.SetText(string.Empty);

			if(m_ExchangeAssetNumPro != null)
				m_ExchangeAssetNumPro.SetText(string.Empty);

			if(m_Button != null)
				m_Button.onClick.AddListener( () => { OnClick(); });

			// ポイント残量
			SetPointNum(0);

			if(m_TapJoyButton != null)
				m_TapJoyButton.onClick.AddListener( () => { if (ModalShop.instance == null) return; ModalShop.instance.TapJoy(); });
		}
		
		/// <summary>
		/// m_Button is always replaced by the Button on this object. The other fields keep an
		/// Inspector value and only fall back to a child search when null.
		/// </summary>
		private void Remap()
		{
			// ボタン
			m_Button = GetComponent<Button>();
			
			// タイトル
			m_Title = m_Title ?? transform.Child<Text>(TITLE_TEXT, true);
			// エピソードもしくはドラマの説明
			m_Description = m_Description ?? transform.Child<Text>(DESC_TEXT, true);
			// ポイント残量
			m_PointTxt = m_PointTxt ?? transform.Child<Text>(POINTS_TEXT, true); 
			// 交換後の数量表示
			m_ExchangeAssetNum = m_ExchangeAssetNum ?? transform.Child<Text>(ASSET_NUM_TEXT, true);
			m_ExchangeAssetNumPro = m_ExchangeAssetNumPro ?? transform.Child<TextMeshProUGUI>(ASSET_NUM_TEXT_PRO, true);
			
			// タップジョイバナー
			m_TapJoyButton = m_TapJoyButton ?? transform.Child<Button>(BTN_TAPJOY, true);
		}
		
		public override void ExecuteAfterOneFrame()
		{
			base.ExecuteAfterOneFrame();
			
			if (Data != null && Data.ContainsKey("ExchangeProductMasterData")) {
				ExchangeProductMasterData data = (ExchangeProductMasterData)Data["ExchangeProductMasterData"];
				SetExchangeProductMasterData(data);
			}
		}
		
		public void SetExchangeProductMasterData(ExchangeProductMasterData epmd)
		{
			// The title shows the granted amount prefixed with "x ", so an AssetNum of 10 gives "x
			// 10".
			if(m_Title != null)
				m_Title.SetText("x " + epmd.AssetNum);
			
			if(m_Description != null)
				m_Description.SetText(epmd.Description);
			
			// Only these three asset groups get a price label, followed by pt, ticket or ruby. Any
			// other group leaves the amount text empty, as cleared in Init.
			if (epmd.ExchangeAssetGroupId == AssetGroupType.ASSET_GROUP_TAPJOY_POINT) {
				if(m_ExchangeAssetNum != null)
					m_ExchangeAssetNum.SetText(epmd.ExchangeAssetNum.NumFormat() + " pt");

				if(m_ExchangeAssetNumPro != null)
					m_ExchangeAssetNumPro.SetText(epmd.ExchangeAssetNum.NumFormat() + " pt");

			} else if (epmd.ExchangeAssetGroupId == AssetGroupType.ASSET_GROUP_TICKET) {
				if(m_ExchangeAssetNum != null)
					m_ExchangeAssetNum.SetText(epmd.ExchangeAssetNum.NumFormat() + " ticket");

				if(m_ExchangeAssetNumPro != null)
					m_ExchangeAssetNumPro.SetText(epmd.ExchangeAssetNum.NumFormat() + " ticket");

			} else if (epmd.ExchangeAssetGroupId == AssetGroupType.ASSET_GROUP_RUBY) {
				if(m_ExchangeAssetNum != null)
					m_ExchangeAssetNum.SetText(epmd.ExchangeAssetNum.NumFormat() + " ruby");

				if(m_ExchangeAssetNumPro != null)
					m_ExchangeAssetNumPro.SetText(epmd.ExchangeAssetNum.NumFormat() + " ruby");
			}
		}
	}
}
