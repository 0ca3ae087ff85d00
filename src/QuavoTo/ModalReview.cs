/*
 * Shows a five-star rating prompt and decides when it may appear again. Opening it stamps the
 * current time into local user data. IsOpenPopup compares the seconds elapsed since that stamp
 * against a seven-day interval and clears the reviewed flag once nine intervals have passed.
 * OnReview lights the chosen stars, and OnSubmit sends the rating to analytics. Only a five-star
 * rating marks the user as reviewed and opens the store page.
 */
using UnityEngine;
using UnityEngine.UI;

namespace QuavoTo
{
    public class ModalReview : GNUIModal
    {
        // 星5段階
        [SerializeField] private Button[] stars;

        // 通常時のイメージ
        [SerializeField] private Sprite defaultSprite;
        // クリック時のイメージ
        [SerializeField] private Sprite pressedSprite;

        private int starNum;

        // 7日
        private const double interval = 604800d;
        /// <summary>
        /// Nine times interval, in the same seconds; once this much time has passed since the last
        /// popup, the reviewed flag is cleared.
        /// </summary>
        private const double resetInterval = 5443200d;

        private void Awake()
        {
            // プレイヤープリファレンスにポップアップした時間を記録
            SingletonMonoBehaviour<UserDataManager>.Instance.UserLocal.LastPopupReviewAt = TimeUtil.SecondsSinceEpoch;
            SingletonMonoBehaviour<UserDataManager>.Instance.SaveUserLocalData();
        }

        // 表示できるかどうかを判定
        public static bool IsOpenPopup()
        {
            // Elapsed seconds since the last popup. For example, a popup shown 8 days ago gives
            // 691200, which exceeds interval, so an unreviewed user gets true.
            var isInterval = TimeUtil.SecondsSinceEpoch - SingletonMonoBehaviour<UserDataManager>.Instance.UserLocal.LastPopupReviewAt;

            // 評価するによるOK表示した時間からインターバル期間を経過していたらリセットさせたい
            if (isInterval > resetInterval)
            {
                // Clearing the flag here is a side effect of merely checking, and it is saved
                // immediately.
                SingletonMonoBehaviour<UserDataManager>.Instance.UserLocal.IsReviewed = false;
                SingletonMonoBehaviour<UserDataManager>.Instance.SaveUserLocalData();
            }

            // 未評価 かつ ポップアップしてから インターバル 経過していたら true
            return !SingletonMonoBehaviour<UserDataManager>.Instance.UserLocal.IsReviewed && isInterval > interval;
        }

        public override void Init()
        {
            base.Init();
            starNum = 0;
        }

        public void OnReview(int star)
        {
            starNum = star;
            // Stars below index star get the pressed sprite: star 3 lights indexes 0 to 2 and
            // resets 3 and 4.
            for (int i = 0; i < stars.Length; i++)
            {
                if (i < star)
                {
                    stars[i].image.sprite = pressedSprite;
                }
                else
                {
                    stars[i].image.sprite = defaultSprite;
                }
            }
        }

        public void OnSubmit()
        {
            // A rating of 0 means no star was tapped since Init; it matches neither branch, so
            // submitting then does nothing and the modal stays open.
            var reviewData = new ReviewAnalyticsData() { star = this.starNum};

            // 5をチェックしていたらtrue
            if (starNum == 5)
            {
                // アプリストア（アンドからはレビューのみだが他がある場合）に遷移
                AnalyticsHelper.PushData(reviewData);

                SingletonMonoBehaviour<UserDataManager>.Instance.UserLocal.IsReviewed = true;
                SingletonMonoBehaviour<UserDataManager>.Instance.SaveUserLocalData();
                Hide();
                DeviceUtil.OpenStoreUrl();
            }
            // 5以外
            else if (starNum > 0)
            {
                // Ratings 1 to 4 thank the user and close only after the message is dismissed;
                // IsReviewed stays false, so the prompt can return after the interval.
                GlobalSceneManager.ShowMessageModal(SingletonMonoBehaviour<MasterDataManager>.Instance.I18N("REVIEW_THANK_YOU_MESSAGE"), string.Empty, () =>
                {
                    Hide();
                }, null);

                // アプリストア以外の評価（サーバに送信）
                AnalyticsHelper.PushData(reviewData);
            }
        }

        public void OnCancel()
        {
            Hide();
        }
    }
}
