/*
 * Builds a settings modal whose sliders and buttons are found at runtime under its own GameObject.
 * LoadUI attaches one shared value handler to every Slider and one shared click handler to every
 * Button. It then seeds each named slider from the current audio, dialog-box or auto-play setting.
 * onSliderChange dispatches on the slider's name, applies the new value and copies it into
 * UserLocal. Close and Home call SaveUserLocalData. A button whose name starts with "Btn" runs the
 * method named by the rest of its name, which is how Close and Home are reached.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Linq;

namespace QuavoTo {
    public class InGameSettingsModal : GNUIModal {

        /// <summary>
        /// Slider names are compared with GameObject names in LoadUI and onSliderChange. If a
        /// slider is renamed in the prefab without updating these, it is neither seeded nor
        /// handled.
        /// </summary>
        const string SLD_MAIN_VOLUME     = "MainVolume"; // メイン音量
        const string SLD_BGM_VOLUME     = "BGMVolume"; // BGM音量
        const string SLD_SFX_VOLUME     = "SFXVolume"; // SFX音量
        const string SLD_VOICE_VOLUME     = "VoiceVolume"; // 声音量
        const string SLD_BCKG_ALPHA       = "TextBackgroundAlpha"; // フレーム不透明度（背景）
        const string SLD_AUTO_MODE_SPEED = "AutoModeSpeed"; // 自動再生速度
        /// <summary>
        /// Name of the child button that LoadUI hooks to Close, on top of the generic click handler
        /// it also receives.
        /// </summary>
        const string BTN_BLOCK = "block";
        Button BtnBlock;

        //---------------------------------
        // life cycle
        //---------------------------------
        public override void Init()
        {
            base.Init();
            LoadUI();
        }

        private void LoadUI()
        {
            Slider[] sliders = this.gameObject.GetComponentsInChildren<Slider>();
            // The handler ignores the float argument and reads slider.value from the captured
            // slider.
            sliders.ForEach(delegate(Slider slider) {
                Slider _slider = slider;
                slider.onValueChanged.AddListener((float a) => {
                    onSliderChange(_slider);
                });
            });

            Button[] buttons = this.gameObject.GetComponentsInChildren<Button>();
            buttons.ForEach(delegate(Button button) {

                Button _button = button;
                // Every child button goes through onBtnClick, including the block button and any
                // without a "Btn" prefix, so each one plays the punch animation.
                button.onClick.AddListener(()=>{
                    onBtnClick(_button);
                });

            });

            // Listeners are attached before seeding. In Unity, assigning a value that differs from
            // the slider's current one fires onSliderChange, which writes the same setting back
            // through AudioManager and UserLocal. A slider that is not found is skipped.
            Slider mainVolSlider = sliders.ToList().Find(slider => slider.name == SLD_MAIN_VOLUME); // ToList用法問題ない
            if(mainVolSlider != null){
                mainVolSlider.value = AudioManager.GetVolume(AudioGroup.GroupType.Master);
            }

            Slider bgmSlider = sliders.ToList().Find(slider => slider.name == SLD_BGM_VOLUME);
            if(bgmSlider != null){
                bgmSlider.value = AudioManager.GetVolume(AudioGroup.GroupType.BGM);
            }

            Slider voiceSlider = sliders.ToList().Find(slider => slider.name == SLD_VOICE_VOLUME);
            if(voiceSlider != null){
                // The voice slider shows the stored volume divided by 2.5, and onSliderChange
                // multiplies by 2.5. A stored 1.25 displays as 0.5, and a slider at 0.4 stores
                // 1.0.
                voiceSlider.value = AudioManager.GetVolume(AudioGroup.GroupType.VOICE) / 2.5f;
            }

            Slider sfxSlider = sliders.ToList().Find(slider => slider.name == SLD_SFX_VOLUME);
            if(sfxSlider != null){
                sfxSlider.value = AudioManager.GetVolume(AudioGroup.GroupType.SFX);
            }

            Slider bckgAlphaSlider = sliders.ToList().Find(slider => slider.name == SLD_BCKG_ALPHA);
            if(bckgAlphaSlider != null){
                bckgAlphaSlider.value = SingletonMonoBehaviour<GameUIManager>.Instance.GameText.dialogBoxAlpha;
            }

            Slider autoModeSpeedSlider = sliders.ToList().Find(slider => slider.name == SLD_AUTO_MODE_SPEED);
            if(autoModeSpeedSlider != null){
                autoModeSpeedSlider.value = SingletonMonoBehaviour<GameManager>.Instance.GetAutoModeSpeed();
            }

            // If no child named "block" exists, no click-outside close is wired, but a button
            // named "BtnClose" still reaches Close through onBtnClick.
            BtnBlock = transform.Child<Button>(BTN_BLOCK);
            if(BtnBlock){
                BtnBlock.onClick.AddListener(Close);
            }
        }

        /// <summary>
        /// 各ボタンのクリックイベントを制御する
        /// </summary>
        /// <param name="btn">押したボタン</param>
        private void onBtnClick(Button btn)
        {
            iTween.PunchScale(btn.gameObject, new Vector3(0.8f, 0.5f, 0.0f),
                              0.4f);
            if(btn.name.Left(3) == "Btn"){
                // Invoke calls the method on this component named by the button name minus its
                // first three characters, with zero delay. For example, "BtnHome" runs Home() and
                // "BtnClose" runs Close().
                Invoke(btn.name.Substring(3), 0);
            }
        }

        private void onSliderChange(Slider slider)
        {
            if (slider.name == SLD_MAIN_VOLUME)
            {
                AudioManager.SetVolume(AudioGroup.GroupType.Master, slider.value);
                SingletonMonoBehaviour<UserDataManager>.Instance.UserLocal.MainVolume = slider.value;
            }
            else if (slider.name == SLD_BGM_VOLUME)
            {
                AudioManager.SetVolume(AudioGroup.GroupType.BGM, slider.value);
                SingletonMonoBehaviour<UserDataManager>.Instance.UserLocal.BGMVolume = slider.value;
            }
            else if (slider.name == SLD_VOICE_VOLUME)
            {
                float _volume= slider.value*2.5f;
                AudioManager.SetVolume(AudioGroup.GroupType.VOICE, _volume);
                SingletonMonoBehaviour<UserDataManager>.Instance.UserLocal.VoiceVolume = _volume;
            }
            else if (slider.name == SLD_SFX_VOLUME)
            {
                AudioManager.SetVolume(AudioGroup.GroupType.SFX, slider.value);
                SingletonMonoBehaviour<UserDataManager>.Instance.UserLocal.SFXVolume = slider.value;
            }
            else if (slider.name == SLD_AUTO_MODE_SPEED)
            {
                AutoModeSpeed(slider.value);
            }
            else if (slider.name == SLD_BCKG_ALPHA)
            {
                // The alpha is applied to the live dialog box at once and kept in UserLocal until
                // a save.
                SingletonMonoBehaviour<GameUIManager>.Instance.GameText.dialogBoxAlpha = slider.value;
                SingletonMonoBehaviour<UserDataManager>.Instance.UserLocal.DialogBoxAlpha = slider.value;
            }
        }

        /// <summary>
        /// ユーザーデータ保存 -> モーダル削除 -> 次のモーダルの表示
        /// </summary>
        void Close()
        {
            // 現在の自動再生の速度をユーザーデータに保存する
            SingletonMonoBehaviour<UserDataManager>.Instance.SaveUserLocalData();
            // Saving comes before Hide, so the slider changes made in this modal are written out
            // first.
            Hide();
        }
        
        void Home()
        {
            // 現在の自動再生の速度をユーザーデータに保存する
            SingletonMonoBehaviour<UserDataManager>.Instance.SaveUserLocalData();
            // Saves, then ends the game; the modal itself is not hidden here.
            SingletonMonoBehaviour<GameManager>.Instance.EndGame();
        }

        /// <summary>
        /// 自動再生モード速度の変更
        /// </summary>
        /// <param name="percent">Percent.</param>
        void AutoModeSpeed(float percent)
        {
            SingletonMonoBehaviour<GameManager>.Instance.SetAutoSpeed(percent);
        }

        /// <summary>
        /// ゲーム内から
        /// </summary>
        public static void Show()
        {
            // In game, the modal goes under GameUIManager's ModalWrap; otherwise it goes under
            // UIManager's canvas. The same IsInGame check then picks which manager shows it.
            Transform parent = SingletonMonoBehaviour<GameManager>.Instance.IsInGame ? SingletonMonoBehaviour<GameUIManager>.Instance.ModalWrap : SingletonMonoBehaviour<UIManager>.Instance.m_CanvasObj;
            PrefabManager.LoadPrefab(ModalName.MODAL_GAME_SETTING, parent, delegate(GameObject instance){

                // The component is added to the freshly loaded prefab instance at runtime, so the
                // prefab needs no InGameSettingsModal attached.
                InGameSettingsModal modal = instance.AddComponent<InGameSettingsModal>();
                if(SingletonMonoBehaviour<GameManager>.Instance.IsInGame){
                    GameUIManager.ShowModal(modal);
                }else{
                    UIManager.ShowModal(modal);
                }
            });
        }
    }
}
