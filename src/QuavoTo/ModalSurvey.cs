/*
 * A survey modal that builds one rating row per comma-separated name in the modal data and submits
 * the chosen values, with drama, episode and chapter ids, through the API. Remap detaches a hidden
 * template row, and AddItem clones it under the content container. Clicking a toggle stores its
 * sibling index under the row's name and lights that toggle and the ones before it. Submit and
 * Cancel both hide the modal and then report success or failure to the optional onrated callback.
 * The static Show overloads open it through the in-game or out-of-game UI manager.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace QuavoTo{
public class ModalSurvey : GNUIModal
{   
    private Text m_title;
    private Text m_desc;
    private Transform m_content;
    private Transform m_baseItem;
    private Action<bool> OnRated;
    private SurveyRequest survey;
    private GNUIBase loading;
    const string TEXT_TITLE = "TextTitle";
    const string TEXT_DESC = "TextDesc";
    const string ITEMS_CONT = "ItemsCont";
    const string ITEM = "Item";
    const string ITEM_LABEL = "ItemLabel";
    const string BTN_OK = "BtnOk";    
    const string BTN_CANCEL = "BtnCancel";
    const string BTN_LINK_REVIEW = "LinkReview";
    /// <summary>
    /// Maps each row name to its selected toggle index. New rows start at 0, so unrated rows are
    /// submitted as 0. Submit sends this dictionary object itself as the request data.
    /// </summary>
    Dictionary<string, int> itemList = new Dictionary<string, int>();
    public override void Init()
    {
        base.Init();
        Remap();        
    }
    public override void ExecuteAfterOneFrame()
    {
        base.ExecuteAfterOneFrame();
        Load();
    }
    public override void Remap(){
        m_title = transform.Child<Text>(TEXT_TITLE,true);
        m_desc = transform.Child<Text>(TEXT_DESC,true);
        m_content = transform.Child(ITEMS_CONT,true);
        // The template is hidden and moved up to the content's parent, so Clear's DestroyChildren
        // on the content leaves it intact for later clones.
        m_baseItem = m_content.Child(ITEM,true);
        m_baseItem.gameObject.SetActive(false);
        m_baseItem.parent = m_content.parent;
        transform.Child<Button>(BTN_OK,true).onClick.AddListener(Submit);   
        transform.Child<Button>(BTN_CANCEL,true).onClick.AddListener(Cancel);
        transform.Child<Button>(BTN_LINK_REVIEW,true).onClick.AddListener(AddReview);  
    }
    public void AddReview()
    {
        DeviceUtil.OpenStoreUrl(); 
    }
    public  void Clear()
    {
        itemList.Clear();
        m_content.DestroyChildren();
    }

    private void OnChange(Toggle toggle)
    {
        // Assumes the row's toggles are siblings under one parent, so that the enumeration index
        // matches the sibling index. For example, with five toggles, clicking index 2 stores 2,
        // turns 0 to 2 on and turns 3 and 4 off.
        int toggleIndex = toggle.transform.GetSiblingIndex();
        itemList[toggle.transform.name] = toggle.transform.GetSiblingIndex();
        toggle.transform.parent.GetComponentsInChildren<Toggle>().ForEachWithIndex((t,i)=> {
            t.isOn = i <= toggleIndex;
        });
    }

    public void AddItem(string label, string name)
    {
        // Duplicate names are ignored, so the first label given for a name is kept.
        if (itemList.ContainsKey(name))
        {
            return;
        }
        var item = Instantiate(m_baseItem, new Vector3(), new Quaternion(), m_content);
        item.Child<Text>(ITEM_LABEL,true).text = label; 
        // Every toggle in the row is renamed to the row key, which is how OnChange finds the entry
        // to update. A PointerClick trigger is used, so the isOn changes made in OnChange do not
        // call back into it.
        item.GetComponentsInChildren<Toggle>(true).ForEach(t=> {
            t.name = name;                    
            EventTrigger.Entry entry = new EventTrigger.Entry();
            entry.eventID = EventTriggerType.PointerClick;
            entry.callback.AddListener((x) => OnChange(t));
            t.gameObject.AddComponent<EventTrigger>().triggers.Add(entry); 
        });
        itemList.Add(name, 0);
        item.gameObject.SetActive(true);
    }
    /// <summary>
    /// Leaves dst unchanged when the key is absent. A stored value of another type makes the cast
    /// throw.
    /// </summary>
    void FillValue<T>(ref T dst, string key, ReadOnlyDictionary<string, object> dic)
    {
        if (!dic.ContainsKey(key))
            return;
        dst = (T)dic[key]; 
    }

    void OnSubmitFinish(bool success)
    {
        // The loading overlay is hidden at once, and the rating callback runs only after the
        // modal's hide completes.
        if(loading != null) loading.Hide();
        this.Hide(()=>{
            if(OnRated!=null) OnRated(success);
        });
    }

    public void Submit()
    {
        SurveyRequest req = new SurveyRequest();
        req.data = this.itemList;
        // Ids missing from Data keep the request's defaults.
        FillValue(ref req.drama_id, "drama_id", Data);
        FillValue(ref req.episode_id, "episode_id", Data);
        FillValue(ref req.chapter_id, "chapter_id", Data);
        FillValue(ref req.desc, "desc", Data);
        loading = GlobalSceneManager.ShowLoading(true);
        SingletonMonoBehaviour<ApiManager>.Instance.RequestSurvey(req, () =>
        {
            OnSubmitFinish(true);
        },()=>{
            OnSubmitFinish(false);
        });
    }
    public void Cancel()
    {
        this.Hide(()=>{
            if(OnRated!=null) OnRated(false);
        });
    }
    public void Load()
    {
        Clear();
        // Unlike the keys read through FillValue, title and desc are indexed directly, so Data
        // must contain them.
        m_title.text = (string)Data["title"];
        m_desc.text = (string)Data["desc"];
        string param = string.Empty;
        FillValue(ref param, "param", Data);
        if (!string.IsNullOrEmpty(param))
        {
            // Row keys are the raw split parts and labels are those parts passed through
            // FirstCharToUpper. For example, "story,art" creates keys "story" and "art". No
            // trimming is done, so "a, b" creates the key " b".
            param.Split(',').ForEach(item =>
            {
                AddItem(item.FirstCharToUpper(), item);
            });
        }
        FillValue(ref OnRated, "onrated", Data);
    }

    static public void Show(Dictionary<string, object> data)
    {
        // Chooses the game scene's UI manager while in game and the general one otherwise.
        if (SingletonMonoBehaviour<GameManager>.Instance.IsInGame)
        {
            GameUIManager.ShowModal<ModalSurvey>(ModalName.MODAL_SURVEY, data);
        }
        else
        {
            UIManager.ShowModal<ModalSurvey>(ModalName.MODAL_SURVEY, data);
        }
    }

    static public void Show(string title, string desc, string param, Action<bool> OnRated = null)
    {
        // Fills the ids from the currently loaded save data, so that data must exist when this
        // overload is called.
        var modalData = new Dictionary<string, object>();
        modalData.Add("param", param);
        modalData.Add("drama_id", SingletonMonoBehaviour<GameManager>.Instance.LoadedSaveData.DramaId);
        modalData.Add("episode_id", SingletonMonoBehaviour<GameManager>.Instance.LoadedSaveData.EpisodeId);
        modalData.Add("chapter_id", SingletonMonoBehaviour<GameManager>.Instance.LoadedSaveData.ChapterId);
        modalData.Add("title", title);
        modalData.Add("desc", desc);
        modalData.Add("onrated", OnRated);
        Show(modalData);
    }


}
}
