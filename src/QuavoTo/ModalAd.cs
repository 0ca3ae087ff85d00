/*
 * Shows an ad modal. Show will not stack a second ad while one is already active in game.
 * Otherwise it opens the modal, starts the image download, stores the ad data and logs a "disp"
 * event. Init finds the buttons through Remap, wires both close buttons to Hide and wires the link
 * button to Jump. Jump opens the ad's URL on every tap but logs a "jump" event once per modal
 * instance, tracked by isJump.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using System;

namespace QuavoTo {
    public class ModalAd : GNUIModal
    {
        const string BTN_CLOSE = "BtnClose";
        const string BTN_CLOSE2 = "close";
        const string BTN_LINK = "BtnLink";

        const string AD_IMAGE = "AdImage";

        Button BtnClose;
        Button BtnClose2;
        Button BtnLink;

        RawImage AdImage;

        AdData m_data;//広告データ
        string m_at;//広告のトリガー起きのところ
        /// <summary>
        /// Set on the first Jump so later taps still open the URL without logging again. Init
        /// resets it to false.
        /// </summary>
        bool isJump;
        public override void Init(){
            base.Init();
            Remap();
            if(BtnClose){
                BtnClose.onClick.AddListener(Hide);
            }
            if (BtnClose2)
            {
                BtnClose2.onClick.AddListener(Hide);
            }
            if(BtnLink){
                BtnLink.onClick.AddListener(Jump);
            }
            isJump = false;
        }

        // ADのクリックイベント
        public void Jump()
        {
            if(m_data!=null)
            {
                Application.OpenURL(m_data.Url); //URLへ飛ぶ
                if (!isJump)
                {
                    // With package name P and at "title", the logged value is "P;jump;title".
                    string value = m_data.PackageName + ";jump;" + m_at;
                    MetricsAnalyticsData.PushData("ad", value);
                    isJump = true;
                }
            }
            
        }

        public override void Remap(){
            // Each reference keeps any inspector-assigned value and is otherwise looked up by
            // child name, so repeated Remap calls keep existing references.
            BtnClose = BtnClose != null ? BtnClose : transform.Child<Button>(BTN_CLOSE);
            BtnClose2 = BtnClose2 != null ? BtnClose2 : transform.Child<Button>(BTN_CLOSE2);
            BtnLink = BtnLink != null ? BtnLink : transform.Child<Button>(BTN_LINK);

            AdImage = AdImage != null ? AdImage : transform.Child<RawImage>(AD_IMAGE);
        }

        /// <summary>
        /// 広告データを設定
        /// </summary>
        /// <param name="data">広告データ</param>
        /// <param name="at">どこで起きたinterstitialか記録</param>
        public void SetAdData(AdData data, string at)
        {
            m_data = data;
            m_at = at;
        }

        /// <summary>
        /// 微調整したあとの広告画像をダウンロードして表示
        /// </summary>
        /// <param name="url">Url.</param>
        public void LoadImage(string url)
        {
            // The image is hidden until the texture arrives and its size has been set.
            AdImage.transform.gameObject.SetActive(false);
            Dictionary<string, object> param = new Dictionary<string, object>();
            param.Add("retry", 5);
            SingletonMonoBehaviour<DownloadManager>.Instance.DownloadTexture(url, param, delegate (Texture2D tex) {
                float windowWidth = AdImage.transform.parent.transform.GetComponent<RectTransform>().rect.width;
                float windowHeight = AdImage.transform.parent.transform.GetComponent<RectTransform>().rect.height;
                float newWidth = 0;
                float newHeight = 0;
                newWidth = windowWidth;
                // Width is fitted to the parent and height keeps the texture's aspect ratio. A
                // 1200x800 texture in a 600-wide parent becomes 600x400.
                newHeight = windowWidth * tex.height / tex.width;
                
                
                AdImage.transform.gameObject.SetActive(true);
                AdImage.rectTransform.sizeDelta = new Vector2(newWidth, newHeight);
                AdImage.texture = tex;

            },null);
        }
        
        /// <summary>
        /// どこからでも呼ばれる関数, 広告があったら表示
        /// </summary>
        /// <param name="at">どこで起きたinterstitialか記録</param>
        public static void Show(AdData ad, string at = "", Action cb = null)
        {
            //ゲーム中で同じモーダルが出ているならば、２重に出さない
            if (SingletonMonoBehaviour<GameUIManager>.IsInstantiated() && GameUIManager.IsModalActivated(typeof(ModalAd)))
            {
                // The callback still runs when the modal is skipped, so callers waiting on it
                // carry on.
                if (cb != null)
                {
                    cb();
                }
                return;
            }

            // cb is not run here; it is handed to ShowModal inside a callback and runs when
            // ShowModal invokes that callback.
            ModalAd modal = (ModalAd)GlobalSceneManager.ShowModal<ModalAd>(ModalName.MODAL_AD, null, (IDictionary<string, object> param) => {
                if(cb!=null){
                    cb();
                }
            }, true);

            // SetAdData follows in the same call, so m_data is set before any tap can reach Jump.
            modal.LoadImage(ad.Image);
            modal.SetAdData(ad, at);

            string value = ad.PackageName + ";disp;"+at;
            MetricsAnalyticsData.PushData("ad", value);
        }
    }
}
