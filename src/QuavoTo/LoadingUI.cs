/*
 * Loading screen that shows either a progress bar with a percentage and a downloaded size, or an
 * animated indicator. Init looks up the fields by child name and resets progress to zero. After
 * that, Progress and DataProgress push updates, and the two Switch methods flip between bar and
 * animation.
 */
using UnityEngine;
using UnityEngine.UI;

namespace QuavoTo
{
    public class LoadingUI : GNUIGameWindow
    {
        private const string PERCENT_TEXT = "PercentText";
        private const string DATA_SIZE = "DataSize";
        private const string PROGRESS_BAR = "ProgressBar";
        private const string LOADING_OBJ = "LoadingAnimatedObj";

        [SerializeField]
        Text DataSize;

        [SerializeField]
        Text PercentText;
        [SerializeField]
        Slider ProgressBar;
        [SerializeField]
        GameObject LoadingObj;

        // Use this for initialization
        void Start()
        {
        }
        /// <summary>
        /// Shows the bar and hides the animation. Either object may be absent, hence the checks.
        /// </summary>
        void SwitchProgressBar()
        {
            if (LoadingObj)
            {
                LoadingObj.SetActive(false);
            }
            if (ProgressBar)
            {
                ProgressBar.gameObject.SetActive(true);
            }
        }
        void SwitchLoadingAnimation()
        {
            if (LoadingObj)
            {
                LoadingObj.SetActive(true);
            }
            if (ProgressBar)
            {
                ProgressBar.gameObject.SetActive(false);
            }
        }
        public override void Init()
        {
            base.Init();
            Remap();
            Progress(0f);
        }

        private void Remap()
        {
            DataSize = transform.Child<Text>(DATA_SIZE);
            PercentText = transform.Child<Text>(PERCENT_TEXT);
            ProgressBar = transform.Child<Slider>(PROGRESS_BAR);
            // LoadingObj is reassigned only when that child exists; otherwise it keeps its
            // serialized value.
            if (transform.Child(LOADING_OBJ))
            {
                LoadingObj = transform.Child(LOADING_OBJ).gameObject;
            }
        }

        /// <summary>
        /// Sizes are divided by 1000 and rounded to two places. For example, kb 1536 and total
        /// 20480 give "1.54MB / 20.48MB". Nothing happens when DataSize is missing.
        /// </summary>
        public void DataProgress(int kb, int total)
        {
            if (DataSize)
            {
                double mb = System.Math.Round((float)kb / 1000d, 2);
                double totalMb = System.Math.Round((float)total / 1000d, 2);
                string DataProgressMessage = mb + "MB / " + totalMb + "MB";
                DataSize.SetText(DataProgressMessage);
            }

        }

        /// <summary>
        /// rate is a 0 to 1 fraction. The percentage is floored, so 0.999 shows "99%". Both
        /// PercentText and ProgressBar are dereferenced without checks, so Init requires both
        /// children.
        /// </summary>
        public void Progress(float rate)
        {
            PercentText.text = Mathf.FloorToInt(rate * 100) + "%";
            ProgressBar.value = rate;
        }
    }
}
