/*
 * Displays one shop product and buys it on click. Init calls Remap to resolve each UI reference,
 * wire the buy and earn-points buttons, hide the deal ribbon and show the user's points, then
 * clears the texts. ExecuteAfterOneFrame takes the ShopProductMasterData from Data and fills deal
 * title, amount, description and price. OnClick reads the same Data entry and runs a store
 * purchase behind a loading overlay, reporting success or failure in a message modal.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using UnityEngine.Purchasing;
using TMPro;

namespace QuavoTo {
    public class ShopProductItem : GNUIComponent {

        const string DEAL_TEXT = "DealTitle";
        const string TITLE_TEXT = "TitleText";
        const string DESC_TEXT = "DescText";
        const string PRICE_TEXT = "PriceText";
        const string PRICE_TEXT_PRO = "PriceTextPro";
        const string DEAL_RIBBON = "DealRibbon";
        const string POINTS_TEXT = "PointsText";
        const string BTN_GET_POINTS = "BtnGetPoints";

        //----------------
        // Inspector fields
        //----------------

        [SerializeField]
        Button m_Button;
        [SerializeField]
        Text m_dealTitle;
        [SerializeField]
        Text m_Title;
        [SerializeField]
        Text m_Description;
        [SerializeField]
        Text m_Price;
        [SerializeField]
        TextMeshProUGUI m_PricePro;
        [SerializeField]
        Text m_Points;
        [SerializeField]
        GameObject DealRibbon;
        [SerializeField]
        Button BtnEarnPoints;

        //----------------
        // life cycle
        //----------------
        public override void Init(){
            base.Init();
            Remap();
            SetTitle(string.Empty);
            SetDescription(string.Empty);
            SetPrice(string.Empty);
            SetDealTitle(string.Empty);
        }

        public override void Remap(){
            // Each reference prefers the inspector value and falls back to a lookup by child name.
            // DealRibbon uses ?. so a missing child leaves it null.
            m_dealTitle = m_dealTitle == null ? transform.Child<Text>(DEAL_TEXT) : m_dealTitle;
            m_Title = m_Title == null ? transform.Child<Text>(TITLE_TEXT) : m_Title;
            m_Description = m_Description == null ? transform.Child<Text>(DESC_TEXT) : m_Description;
            m_Price = m_Price == null ? transform.Child<Text>(PRICE_TEXT) : m_Price;
            m_PricePro = m_PricePro == null ? transform.Child<TextMeshProUGUI>(PRICE_TEXT_PRO) : m_PricePro;
            m_Points = m_Points == null ? transform.Child<Text>(POINTS_TEXT) : m_Points;
            DealRibbon = DealRibbon == null ? transform.Child(DEAL_RIBBON)?.gameObject : DealRibbon;

            // Without an inspector button, the item's own Button becomes the buy trigger.
            m_Button = (m_Button != null) ? m_Button : gameObject.GetComponent<Button>();
            if(m_Button != null){
                m_Button.onClick.AddListener(OnClick);
            }

            BtnEarnPoints = BtnEarnPoints == null ? transform.Child<Button>(BTN_GET_POINTS) : BtnEarnPoints;
            // The earn-points listener is added only if ModalShop.instance exists when Remap runs;
            // otherwise that button stays unwired.
            if(ModalShop.instance)
            {
                BtnEarnPoints?.onClick.AddListener(ModalShop.instance.TapJoy);
            }

            if (DealRibbon != null)
            {
                DealRibbon.SetActive(false);
            }

            // This returns early when there is no points text, so it must stay the last step of
            // Remap.
            if (m_Points == null) return;
            m_Points.SetText(SingletonMonoBehaviour<UserDataManager>.Instance.UserStatus.Point.ToString());
        }

        public override void ExecuteAfterOneFrame(){
            base.ExecuteAfterOneFrame();

            if(Data != null){
                if(Data.ContainsKey(DataKeys.ShopProductMasterData) &&
                Data[DataKeys.ShopProductMasterData] != null){
                    ShopProductMasterData spmd = (ShopProductMasterData)Data[DataKeys.ShopProductMasterData];
                    SetShopProductMasterData(spmd);
                }
            }
        }

        /// <summary>
        /// 購入ボタン
        /// </summary>
        public void OnClick(){
            // Data itself must be set before a click; only the key's presence is checked.
            if(!Data.ContainsKey(DataKeys.ShopProductMasterData)){
                Debug.LogWarning("ShopProductMasterData is missing");
                return;
            }
            ShopProductMasterData spmd = (ShopProductMasterData)Data[DataKeys.ShopProductMasterData];

            // Each purchase callback hides this overlay before showing its message.
            GNUIBase Loading = GlobalSceneManager.ShowLoading(false);
            SingletonMonoBehaviour<PurchaseManager>.Instance.BuyConsumable(spmd.Sku, () => {
                if(Loading != null){
                    Loading.Hide();
                }
                GlobalSceneManager.ShowMessageModal(
                    SingletonMonoBehaviour<MasterDataManager>.Instance.I18N(TextKeys.PURCHASE_COMPLETE),
                    string.Empty,
                    delegate {
                        // onActivity, if present in Data, runs from the message modal's callback
                        // rather than right after the purchase.
                        if(Data.ContainsKey(DataKeys.onActivity)){
                            ((Action)Data[DataKeys.onActivity])();
                        }
                    });
            }, () => {
                if(Loading != null){
                    Loading.Hide();
                }
                GlobalSceneManager.ShowMessageModal(
                SingletonMonoBehaviour<MasterDataManager>.Instance.I18N(TextKeys.PURCHASE_FAILED),
                    string.Empty);
            });
        }

        /// <summary>
        /// ダミー課金
        /// </summary>
        /// <param name="spmd">Spmd.</param>
        private void RequestPurchase(ShopProductMasterData spmd){
            // Follows OnClick's flow but asks ApiManager for a dummy purchase instead of the
            // store, and uses ?. to skip a null overlay.
            GNUIModal Loading = (GNUIModal)GlobalSceneManager.ShowLoading(false);
            SingletonMonoBehaviour<ApiManager>.Instance.RequestDummyPurchase(spmd, () => {
                Loading?.Hide();
                GlobalSceneManager.ShowMessageModal(
                    SingletonMonoBehaviour<MasterDataManager>.Instance.I18N(TextKeys.PURCHASE_COMPLETE),
                    string.Empty,
                    delegate {
                        if(Data.ContainsKey(DataKeys.onActivity)){
                            ((Action)Data[DataKeys.onActivity])();
                        }
                    });
            }, () => {
                Loading?.Hide();
                GlobalSceneManager.ShowMessageModal(
                    SingletonMonoBehaviour<MasterDataManager>.Instance.I18N(TextKeys.PURCHASE_FAILED),
                    string.Empty);
            });
        }

        public void SetShopProductMasterData(ShopProductMasterData spmd){
            SetDealTitle(spmd.Title);
            // The parentheses make Num and Bonus add as integers first. Num 100 and Bonus 20 give
            // "x120"; without them the result would be "x10020".
            SetTitle("x" + (spmd.Num + spmd.Bonus));
            SetDescription(spmd.Description);
            // The store's localized price string is used when PurchaseManager has the product;
            // otherwise the master data price text is shown.
            Product product = SingletonMonoBehaviour<PurchaseManager>.Instance.GetProduct(spmd.Sku);
            if(product != null){
                SetPrice(product.metadata.localizedPriceString);
            }else{
                SetPrice(spmd.Price);
            }
        }

        public void SetDealTitle(string title)
        {
            if(m_dealTitle){
                m_dealTitle.text = title;
            }
        }

        public void SetTitle(string title){
            if (m_Title)
            {
                m_Title.text = title;
            }
        }
        
        public void SetDescription(string desc){
            if (m_Description)
            {
                m_Description.text = desc;
            }
        }
        
        /// <summary>
        /// Writes to both the Text and the TextMeshPro label, whichever exist, so a prefab can use
        /// either.
        /// </summary>
        public void SetPrice(string price){
            if (m_Price)
            {
                m_Price.text = price;
            }

            if(m_PricePro)
            {
                m_PricePro.text = price;
            }
        }
    }
}
