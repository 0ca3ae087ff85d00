/*
 * Runs the play-screen controls: menu, home, story log, auto-play and fast-forward, plus an
 * Animator driven by "tap" and "next" triggers. It starts hidden and listens to GameUIManager's
 * accelerate events. While the drama accelerates, the Buttons are hidden and the fast-forward
 * toggle remains. When acceleration stops, the toggle is switched off and every Button is shown
 * again.
 */
using UnityEngine;
using UnityEngine.UI;

namespace QuavoTo {
public class GameUI : GNUIGameComponent {
    private Animator animator;
    Animator Animator 
    {
        get { return gameObject.GetComponentCache(ref animator); }
    }

    const string TOG_FAST_FWD = "TogOnAutoMode";

	public override void Init(){
        // Set before base.Init, and it deactivates the GameObject.
        visible = false;
        base.Init();
        SingletonMonoBehaviour<GameUIManager>.Instance.OnDramaAccelerateStops
            .AddListener(() => ToggleByAutoMode(false));
        SingletonMonoBehaviour<GameUIManager>.Instance.OnDramaAccelerate
            .AddListener(() => ToggleByAutoMode(true));
    }

    // toggleカスタムイベントの実行判定
    public void ToggleByAutoMode(bool skippingNow) {
        var tog = this.GetElement<Toggle>(TOG_FAST_FWD);

        if (skippingNow) {
            if (tog)
            {
                // Runs only when the "TogOnAutoMode" toggle exists. Every Button whose name
                // differs from the toggle's name is hidden, while a Button sharing that name stays
                // visible.
                this.GetElements<Button>().ForEach(B => B.gameObject.SetActive(!(tog && B.name != tog.name)));
            }
        }
        else
        {
            if (tog)
            {
                tog.isOn = false;
            }
            this.GetElements<Button>().ForEach(B => B.gameObject.SetActive(true));
        }
    }

    bool _visible = false;
    public bool visible {
        get { return _visible; }
        set {
            _visible = value;
            gameObject.SetActive(value);
        }
    }

    public void Tap() {
        if(Animator == null) return;
        // Each trigger clears the other, so a trigger left pending by the previous call cannot
        // fire afterwards.
        Animator.SetTrigger("tap");
        Animator.ResetTrigger("next");
    }

    public void Next() {
        if(Animator == null) return;
        Animator.ResetTrigger("tap");
        Animator.SetTrigger("next");
    }

    public void OnMenu() {
        GameUIManager.ShowModal(ModalName.MODAL_GAME_COMMON_MENU);
        Tap();
    }

    public void OnHome() {
        SingletonMonoBehaviour<GameManager>.Instance.EndGame();
    }

    public void OnStory() {
        SingletonMonoBehaviour<GameUIManager>.Instance.ShowStoryLog();
    }

    /// <summary>
    /// Turning off fast-forward and turning off auto mode both end in the same AutoStop call.
    /// </summary>
    public void OnFastFoward(bool active) {
        if(active) {
            SingletonMonoBehaviour<GameManager>.Instance.Auto();
        } else {
            SingletonMonoBehaviour<GameManager>.Instance.AutoStop();
        }
    }

    public void OnAutoMode(bool active) {
        if(active) {
            SingletonMonoBehaviour<GameManager>.Instance.AutoNormal();
        } else {
            SingletonMonoBehaviour<GameManager>.Instance.AutoStop();
        }
    }

    public void OnInGameMenu() {
        ModalGameCommonMenu.Show();
    }

}
}
