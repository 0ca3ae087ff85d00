/*
 * A single shop modal that shows the player's coin, ruby and ticket balances and fills a content
 * list, plus a separate deal slot, with product items for the selected navigation tab. Init hides
 * any earlier shop, resolves child references by name, clears the item areas, and wires the tab
 * toggles and buttons. ExecuteAfterOneFrame then builds the activity callback that is handed to
 * every item. It also requests shop products from the API unless the purchase manager is already
 * initialized, and selects the tab named in the modal data. Each tab switch rebuilds both item
 * areas from master data, and the counters are rewritten every frame once user status exists.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System;
using System.Linq;
using UnityEngine.Purchasing;
namespace QuavoTo{
public class ModalShop : GNUIModal
{  
    /// <summary>
    /// Last shop to run Init. A newer shop hides the older one, and OnDestroy clears this field
    /// only while it still points to this object.
    /// </summary>
    public static ModalShop instance = null;
    const string CONTENT = "Content";
    const string DEAL_WRAP = "DealWrap";
    const string NAV_TAB = "NavTab";
    /// <summary>
    /// These three tab names must equal the toggle GameObject names, because SetTab finds toggles
    /// by name and OnTabChange passes toggle.name straight to LoadItems.
    /// </summary>
    const string TAB_COINS = "coinsToggle";
    const string TAB_RUBIES="rubiesToggle";
    const string TAB_TICKETS="ticketsToggle";
    const string COINS_COUNTER="coinsCounter";
    const string TICKETS_COUNTER = "ticketsCounter";
    const string RUBIES_COUNTER = "rubiesCounter";
    const string BTN_CLOSE="BtnClose";
    const string BTN_BLOCK = "block";
    const string BTN_TAPJOY="BtnTapjoy";

    /// <summary>
    /// Remap overwrites these serialized references with children found by name, so inspector
    /// assignments are replaced at Init.
    /// </summary>
    [SerializeField] private Transform Content;
    [SerializeField] private Transform DealWrap;
    [SerializeField]private ToggleGroup NavBar;
    [SerializeField]private Text CoinsCounter;
    [SerializeField]private Text TicketsCounter;
    [SerializeField]private Text RubiesCounter;
    [SerializeField]private Button BtnClose;
    Button BtnTapjoy;
    Button BtnBlock;

    /// <summary>
    /// Built in ExecuteAfterOneFrame to refresh the counters and then run any onActivity action
    /// from the modal data. AddItem attaches it to an item's parameters only when it is non-null.
    /// </summary>
    Action m_OnActivity;
    /// <summary>
    /// Direct children of Content, inactive ones included. The parent filter drops Content itself
    /// and any deeper descendants that GetComponentsInChildren also returns.
    /// </summary>
    List<Transform> ItemObjList {
        get {
            return Content.GetComponentsInChildren<Transform>(true).Where( c => c.transform.parent == Content ).ToList();
        }
    }
    /// <summary>
    /// While true, the coins tab gets a deal item, and the ruby and ticket tabs fall back to their
    /// first product as the deal when none is flagged.
    /// </summary>
    private bool showFirstDeal = true;
    public override void Init()
    {
        // Hides the previous shop so that only one is open before this one takes the static slot.
        if (instance)
            instance.Hide();
        instance = this;   
        base.Init();
        // Holds the back-handling override at FALSE while the shop is open. Both close paths set
        // it to DISABLED before hiding.
        GlobalSceneManager.overrideBackHidingModals = GlobalSceneManager.HidingModalsOverride.FALSE;
        // Remap must come first, because ClearObjects and Refresh use the Content, DealWrap and
        // counter references it assigns.
        Remap();
        ClearObjects();
        Refresh();
        // Every toggle's change event calls OnTabChange, which ignores the switch-off event. A tab
        // switch in the group therefore loads items once, for the toggle turned on.
        NavBar.GetToggles().ForEach(T =>{
            T.onValueChanged.AddListener( a => {
                    OnTabChange(T);
            });
        });
        BtnClose.onClick.AddListener(()=>{
            GlobalSceneManager.overrideBackHidingModals = GlobalSceneManager.HidingModalsOverride.DISABLED;
            this.Hide();
        });

        BtnBlock.onClick.AddListener(()=>{
            GlobalSceneManager.overrideBackHidingModals = GlobalSceneManager.HidingModalsOverride.DISABLED;
            this.Hide();
        });
        BtnTapjoy.onClick.AddListener(TapJoy);
    }
    public override void Remap(){
        Content = transform.Child(CONTENT,true);
        DealWrap = transform.Child(DEAL_WRAP, true);
        NavBar = transform.Child<ToggleGroup >(NAV_TAB,true);
        CoinsCounter = transform.Child<Text>(COINS_COUNTER,true);
        TicketsCounter = transform.Child<Text>(TICKETS_COUNTER,true);
        RubiesCounter = transform.Child<Text>(RUBIES_COUNTER,true);
        BtnClose = transform.Child<Button>(BTN_CLOSE,true);
        BtnBlock = transform.Child<Button>(BTN_BLOCK,true);
        BtnTapjoy = transform.Child<Button>(BTN_TAPJOY,true);
    }
    private void Update(){
        // Refresh reads UserStatus directly, so counters are skipped each frame until user status
        // has been loaded.
        if(SingletonMonoBehaviour<UserDataManager>.Instance.UserStatus==null)return;
        Refresh();
    }  
    public void Refresh()
    {
       // Copies Point, Ruby and TicketNum into the coin, ruby and ticket counters.
       CoinsCounter.text = SingletonMonoBehaviour<UserDataManager>.Instance.UserStatus.Point.ToString();
        RubiesCounter.text = SingletonMonoBehaviour<UserDataManager>.Instance.UserStatus.Ruby.ToString();
        TicketsCounter.text = SingletonMonoBehaviour<UserDataManager>.Instance.UserStatus.TicketNum.ToString();
    }
    
    public override void ExecuteAfterOneFrame()
    {
        base.ExecuteAfterOneFrame();
        // Created here rather than in Init so that it can read the modal's Data when an item
        // reports activity.
        m_OnActivity = () => {
            Refresh();
            if(Data!=null && Data.ContainsKey("onActivity")) 
                ((Action)Data["onActivity"])();
        };
        // Tab selection waits for products. When the purchase manager is already initialized, the
        // callback runs immediately. The values "ruby", "ticket" and "point" map to the rubies,
        // tickets and coins toggles; any other value leaves the current toggle untouched.
        RequestShopProduct(()=>{
            if(Data!=null && Data.ContainsKey("tab"))
            {
                string tab = (string)Data["tab"];
                Debug.Log("DATA_TAB: " + tab);
                if(string.Equals(tab, "ruby")) {
                    SetTab(TAB_RUBIES);
                } else if(string.Equals(tab, "ticket")) {
                    SetTab(TAB_TICKETS);
                } else if (string.Equals(tab, "point")) {
                    SetTab(TAB_COINS);
                }
            } 
        });
        // The header is shown only when showHeader is present and true.
        if(Data!=null && Data.ContainsKey("showHeader") && (bool)Data["showHeader"]) ShopHeader.Show(this.transform);   
    }
    public void SetTab(string toggleName)
    {
        Debug.Log("Setting tab:" + toggleName);
        // A name with no matching toggle does nothing. Setting isOn on a toggle that is already on
        // raises no change event, so a tab that is already selected is not reloaded here.
        Toggle target = NavBar.GetToggles().FirstOrDefault( t => t.name == toggleName );
        if (target) target.isOn = true;
    }
    public void OnTabChange(Toggle toggle)
    {
        // A toggle group switch fires for the toggle going off as well as the one going on. Only
        // the one going on reloads items.
        if (!toggle.isOn)  return;
        Debug.Log("OnTabChange: " + toggle.name);
        LoadItems(toggle.name);
      
    }
   
    void RequestShopProduct(Action OnFinish, Action OnError = null)
    {
        
            // Without an initialized purchase manager, OnFinish and OnError are left to the API
            // request. Otherwise OnFinish runs synchronously before this method returns.
            if (!SingletonMonoBehaviour<PurchaseManager>.Instance.IsInitialized())
                SingletonMonoBehaviour<ApiManager>.Instance.RequestShopProduct(OnFinish, OnError);
            else 
                OnFinish();
        
    }

    void ClearObjects()
    {
        Content.DestroyChildren();
        DealWrap.DestroyChildren();
    }

    /// <summary>
    /// Each item gets a fresh parameter dictionary holding the data under paramName, plus
    /// onActivity when it is set. A deal item first empties DealWrap, so the deal slot keeps only
    /// the latest deal added. For example, the coins deal is created with "dummy" mapped to null.
    /// </summary>
    void AddItem<T>(string prefab, string paramName, object data, bool isDeal = false) where T : GNUIComponent{
        Dictionary<string, object> Params = new Dictionary<string, object>();
        Params[paramName] = data;
        if (m_OnActivity != null)
            Params["onActivity"] = m_OnActivity;
        if(isDeal)DealWrap.DestroyChildren();
        GNUIManager.LoadUIBase<T>(prefab, isDeal? DealWrap:Content, Params);
    }

    void LoadItems(string TabType)
    {
        // Both areas are emptied before every tab load, including the deal slot, so a tab with no
        // deal shows none.
        ClearObjects();
        switch (TabType)
        {
            case TAB_COINS:
                // The coins tab lists exchange products. Each entry's AssetGroupId picks the ruby,
                // ticket or coin exchange prefab, and any other group id is skipped.
                List<ExchangeProductMasterData> productsPoints = SingletonMonoBehaviour<MasterDataManager>.Instance.ShopProductResponseData.ExchangeProductList;

                if (productsPoints == null)
                {
                    Debug.LogWarning("ExchangeProductPointList is null");
                    break;
                }
                if(showFirstDeal){
                    // The coin deal carries no product data, only the placeholder key with a null
                    // value.
                    AddItem<ExchangeProductItem>(ENGINE_V1_COMPONENT.SHOP_DEAL_POINT_ITEM,"dummy",null,true);
                }
                productsPoints.ForEach( productData =>{
                    switch(productData.AssetGroupId){
                        case (int)GameConst.AssetGroupId.RUBY:
                            AddItem<ExchangeProductItem>(ENGINE_V1_COMPONENT.SHOP_EXCHANGE_RUBY_ITEM,"ExchangeProductMasterData",productData);
                            break;
                        case (int)GameConst.AssetGroupId.TICKET:
                            AddItem<ExchangeProductItem>(ENGINE_V1_COMPONENT.SHOP_EXCHANGE_TICKET_ITEM,"ExchangeProductMasterData",productData);
                            
                            break;
                        case (int)GameConst.AssetGroupId.POINT:
                            AddItem<ExchangeProductItem>(ENGINE_V1_COMPONENT.SHOP_EXCHANGE_COIN_ITEM,"ExchangeProductMasterData",productData);
                            break;
                        default:
                            break;
                    }
                });

                break;

            case TAB_TICKETS:
            case TAB_RUBIES:
                // The ticket and ruby tabs share one product list, narrowed here to the tab's
                // AssetGroupId.
                List<ShopProductMasterData> productsData = SingletonMonoBehaviour<MasterDataManager>.Instance.ShopProductResponseData.ProductList;

                if (productsData == null)
                {
                    Debug.LogWarning("ProductOthersList is null");
                    return;
                }
                switch (TabType)
                {
                    case TAB_TICKETS:
                        productsData = productsData.Where( p => p.AssetGroupId == (int)GameConst.AssetGroupId.TICKET ).ToList();
                        break;
                    case TAB_RUBIES:
                        productsData = productsData.Where( p => p.AssetGroupId == (int)GameConst.AssetGroupId.RUBY ).ToList();
                        break;
                }
                // Only products that the purchase manager returns for their Sku are shown. Others
                // are skipped, and so is their deal check.
                productsData.ForEachWithIndex((productData,idx)=>{
                            Product product = SingletonMonoBehaviour<PurchaseManager>.Instance.GetProduct(productData.Sku);
                            if(product!=null){
                                switch(productData.AssetGroupId){
                                    case (int)GameConst.AssetGroupId.RUBY:
                                        AddItem<ShopProductItem>(ENGINE_V1_COMPONENT.SHOP_RUBY_ITEM,"ShopProductMasterData",productData);
                                        // A product with DealFlg becomes the deal. If the filtered
                                        // list has no flagged product, the one at index 0 does
                                        // instead, but only if it has a store product. Because
                                        // each deal add clears the slot, with [A, B flagged, C
                                        // flagged] the slot ends up holding C.
                                        if(productData.DealFlg || ( showFirstDeal && (!productsData.Any(  pData => pData.DealFlg ) && idx == 0 ))) {
                                            AddItem<ShopProductItem>(ENGINE_V1_COMPONENT.SHOP_DEAL_RUBY_ITEM,"ShopProductMasterData",productData,true);
                                        }
                                        break;
                                    case (int)GameConst.AssetGroupId.TICKET:
                                        AddItem<ShopProductItem>(ENGINE_V1_COMPONENT.SHOP_TICKET_ITEM,"ShopProductMasterData",productData);
                                         if(productData.DealFlg || ( showFirstDeal && (!productsData.Any(  pData => pData.DealFlg ) && idx == 0 ))) {
                                            AddItem<ShopProductItem>(ENGINE_V1_COMPONENT.SHOP_DEAL_TICKET_ITEM,"ShopProductMasterData",productData,true);
                                        }
                                        break;
                                    default:
                                        break;
                                }
                            }
                            
                        });
                break;
        }
    }

    
    /// <summary>
    /// Shows a loading overlay and opens the offer wall. When the wall succeeds, user status is
    /// requested again. The overlay is hidden on the status success, the status failure and the
    /// offer wall failure.
    /// </summary>
    public void TapJoy(){
        GNUIBase loading = GlobalSceneManager.ShowLoading(true);
        SingletonMonoBehaviour<AdManager>.Instance.RequestOfferWall( () =>{
            SingletonMonoBehaviour<ApiManager>.Instance.RequestUserStatus(()=>{
            if(loading != null) loading.Hide();
        },()=>{
            if(loading != null) loading.Hide(); 
        }); 
        },()=>{
             if(loading != null) loading.Hide();
        });
        
    }


    private void OnDestroy()
    {
        // Another shop may already have replaced the static reference, so it is cleared only when
        // it still refers to this object.
        if (instance == this)
        {
            instance = null;
        }
    }
}
}
