/*
 * Keeps four cameras set in the inspector (background, character, foreground and overall) and lets
 * callers switch them on and off, move between the three layered cameras and the single overall
 * camera, shake the background camera, and turn image effects on a camera's GameObject on or off.
 * Every public operation finds its camera through GetCamera, and most of them do nothing when that
 * camera is not assigned. In Awake, any second instance removes its own component, and the one
 * that remains adds a camera to its own GameObject that only clears the screen. RuleFade turns on
 * a RuleFader and, once the fade's callback runs, turns it off again one frame later through the
 * DelayMethod coroutine.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityStandardAssets.ImageEffects;

namespace QuavoTo
{
	/// <summary>
	/// 作成Camera管理器
	/// </summary>
	/// <remarks>2017/03/13
	/// 添付した後、以下をインスペクターで設定して下さい
	/// ・PrefabのCharacterCameraとBackgroundCameraに対応した
	/// Camera ComponentをCharacterCameraとBackgroundCameraに入って下さい。
	/// </remarks>
	public class CameraManager : SingletonMonoBehaviour<CameraManager>
	{
		/// <summary>
		/// カメラータイプ
		/// </summary>
		public enum CAMERA_TYPE
		{
			/// <summary>
			/// 背景
			/// </summary>
			BACKGROUND,
			/// <summary>
			/// 立ち絵
			/// </summary>
			CHARACTER,
			/// <summary>
			/// 前景
			/// </summary>
			FOREGROUND,
			/// <summary>
			/// 全体
			/// </summary>
			OVERALL,
		}

		/// <summary>
		/// エフェクトタイプ
		/// </summary>
		public enum EFFECT_TYPE
		{
			/// <summary>
			/// 原画
			/// </summary>
			NORMAL,
			/// <summary>
			/// モノクロ
			/// </summary>
			GRAY,
			/// <summary>
			/// セピア
			/// </summary>
			SEPIA,
		}

		/// <summary>
		/// カメラモード
		/// </summary>
		public enum CAMERA_MODE
		{
			/// <summary>
			/// 個別カメラ
			/// </summary>
			INDIVIDUAL,
			/// <summary>
			/// 全体カメラ
			/// </summary>
			OVERALL,
		}

		/// <summary>
		/// 震度タイプ
		/// </summary>
		public enum QUAKE_TYPE
		{
			/// <summary>
			/// 縦
			/// </summary>
			PORTRAIT,
			/// <summary>
			/// 横
			/// </summary>
			HORIZONTAL
		}

		/// <summary>
		/// CharacterCamera
		/// </summary>
		[SerializeField]
		private Camera CharacterCamera;

		/// <summary>
		/// BackgroundCamera
		/// </summary>
		[SerializeField]
		private Camera BackgroundCamera;

		/// <summary>
		/// ForegroundCamera
		/// </summary>
		[SerializeField]
		private Camera ForegroundCamera;

		/// <summary>
		/// OverallCamera
		/// </summary>
		[SerializeField]
		private Camera OverallCamera;

		/// <summary>
		/// Awake
		/// </summary>
		/// <remarks>2017/03/13
		/// CameraManageはシングルトンパターンですので、別に一つのシーンが
		/// 同時にCameraManagerがある場合、そのCameraManagerは削除いたします
		/// </remarks>
		public void Awake()
		{
			// Any CameraManager that is not the shared instance destroys only this component, not
			// its GameObject, and returns before ClearCam, so it never adds a clear camera.
			if (this != SingletonMonoBehaviour<CameraManager>.Instance)
			{
				Destroy(this);
				return;
			}
			ClearCam ();
		}

		/// <summary>
		/// カメラを揺らします
		/// </summary>
		/// <param name="duration">時間</param>
		/// <param name="type">縦か横か</param>
		public void Quake(float duration = 0.3f, QUAKE_TYPE type = QUAKE_TYPE.HORIZONTAL, float strength = 0.3f)
		{
			// The vector starts at zero, so a QUAKE_TYPE outside the two cases below gives a zero
			// shake.
			Vector3 vec = new Vector3 ();

			switch (type) 
			{
			case QUAKE_TYPE.HORIZONTAL:
				vec.Set (1, 0, 0);
				break;
			case QUAKE_TYPE.PORTRAIT:
				vec.Set (0, 1, 0);
				break;
			}

			// Only the background camera's GameObject moves; the amount is the axis times
			// strength, so the defaults (HORIZONTAL, 0.3, 0.3) shake by (0.3, 0, 0) for 0.3
			// seconds.
			iTween.ShakePosition (
		    	BackgroundCamera.gameObject, 
				vec * strength,
				duration);
		}

        /// <summary>
        /// 指定したカメラON
        /// </summary>
        /// <param name="type">カメラタイプ</param>
        public void CameraOn(CAMERA_TYPE type)
        {
            Camera cam = GetCamera(type);
            // Unity's bool conversion is false for a null or destroyed Camera, so an unassigned
            // slot is skipped without error.
            if (cam)
            {
                cam.enabled = true;
            }
        }

        /// <summary>
        /// 指定したカメラOFF
        /// </summary>
        /// <param name="type">カメラタイプ</param>
        public void CameraOff(CAMERA_TYPE type)
        {
            Camera cam = GetCamera(type);
            if (cam)
            {
                cam.enabled = false;
            }
        }

        /// <summary>
        /// カメラモード変更
        /// </summary>
        public void SwitchCameraMode(CAMERA_MODE mode)
		{
			// INDIVIDUAL turns on the three layered cameras and turns off the overall one, and
			// OVERALL does the exact opposite, so only one of the two sets renders; an unassigned
			// camera is skipped inside CameraOn and CameraOff.
			switch (mode)
			{
                case CAMERA_MODE.INDIVIDUAL:
                    CameraOn(CAMERA_TYPE.CHARACTER);
                    CameraOn(CAMERA_TYPE.BACKGROUND);
                    CameraOn(CAMERA_TYPE.FOREGROUND);
                    CameraOff(CAMERA_TYPE.OVERALL);
                    break;
                case CAMERA_MODE.OVERALL:
                    CameraOff(CAMERA_TYPE.CHARACTER);
                    CameraOff(CAMERA_TYPE.BACKGROUND);
                    CameraOff(CAMERA_TYPE.FOREGROUND);
                    CameraOn(CAMERA_TYPE.OVERALL);
                    break;
			}
		}

        /// <summary>
        /// 指定したカメラの参照取得
        /// </summary>
        /// <param name="type">カメラタイプ</param>
        /// <returns>カメラの参照</returns>
        public Camera GetCamera(CAMERA_TYPE type)
        {
            // A value outside the four cases falls through and returns null, which callers treat
            // as "no camera".
            Camera cam = null;
            switch (type)
            {
                case CAMERA_TYPE.CHARACTER:
                    cam = CharacterCamera;
                    break;
                case CAMERA_TYPE.BACKGROUND:
                    cam =  BackgroundCamera;
                    break;
                case CAMERA_TYPE.FOREGROUND: 
                    cam = ForegroundCamera;
                    break;
                case CAMERA_TYPE.OVERALL:
                    cam = OverallCamera;
                    break;
            }
            return cam;
        }

        /// <summary>
        /// 指定したカメラのレイヤー取得
        /// </summary>
        /// <param name="type">カメラタイプ</param>
        /// <returns>カメラのレイヤー</returns>
        public int GetCameraLayer(CAMERA_TYPE type)
        {
            Camera cam = GetCamera(type);
            if(cam == null)
            {
                // A missing camera gives layer 1, so a caller cannot tell it apart from a camera
                // that really is on layer 1.
                return 1;
            }
            return cam.gameObject.layer;
        }

		/// <summary>
		/// すべてのエフェクトがOFFします
		/// </summary>
		/// <param name="type">OFFするカメラオブジェクトのカメラタイプ</param>
		public void AllEffectOff(CAMERA_TYPE type)
		{
            Camera cam = GetCamera(type);
            if (cam)
            {
                ImageEffectBase[] imageEffectBases;

                // GetComponents with the base class returns every effect that derives from
                // ImageEffectBase, Grayscale and SepiaTone included, so all of them are turned
                // off.
                imageEffectBases = cam.gameObject.GetComponents<ImageEffectBase>();

                foreach (ImageEffectBase imageEff in imageEffectBases)
                {
                    imageEff.enabled = false;
                }
            }
		}
		
        /// <summary>
        /// 指定したエフェクトをONする
        /// </summary>
        /// <param name="cameraType">効かせるカメラオブジェク</param>
        /// <param name="effectType">エフェクトタイプ</param>
        /// <param name="othersOff">他のエフェクトが自動的にOFFますか</param>
        public void EffectOn(CAMERA_TYPE cameraType, EFFECT_TYPE effectType, bool othersOff = true)
		{
            Camera cam = GetCamera(cameraType);
            Type type = null;

            if (cam)
            {
                switch (effectType)
                {
                    // NORMAL means no effect, so every effect is turned off and the method
                    // returns, whatever othersOff says.
                    case EFFECT_TYPE.NORMAL:
                        AllEffectOff(cameraType);
                        return;
                    case EFFECT_TYPE.GRAY:
                        type = typeof(Grayscale);
                        break;
                    case EFFECT_TYPE.SEPIA:
                        type = typeof(SepiaTone);
                        break;
                    default:
                        break;
                }

                // The default case leaves type null, and then no component is changed.
                if (type != null)
                {
                    ImageEffectBase[] imageEffectBases;

                    imageEffectBases = cam.gameObject.GetComponents<ImageEffectBase>();

                    foreach (ImageEffectBase imageEff in imageEffectBases)
                    {
                        // This is an exact type match. Example: a camera with Grayscale and
                        // SepiaTone, given SEPIA, turns SepiaTone on and Grayscale off, and with
                        // othersOff false Grayscale keeps its state; if no component of the asked
                        // type exists, none is turned on.
                        if (imageEff.GetType() == type)
                        {
                            imageEff.enabled = true;
                        }
                        else if (othersOff == true)
                        {
                            imageEff.enabled = false;
                        }
                    }
                }
            }
		}

		/// <summary>
		/// 指定したカメラで、ルールフェードを行う
		/// 
		/// 指定したカメラのRuleFaderコンポーネントを有効にし、演出完了後にRuleFaderコンポーネントを無効にします。
		/// 
		/// </summary>
		/// <param name="cameraType">掛けるカメラオブジェクト</param>
		/// <param name="ruleTex">RuleFadeで使われる画像</param>
		/// <param name="time">フェード演出時間</param>
		public void RuleFade(CAMERA_TYPE cameraType, Texture ruleTex, float time)
		{
			Camera cam = GetCamera (cameraType);
			if (cam)
			{
				// The camera's GameObject needs a RuleFader component, since the next line uses
				// the result without a check.
				UnityStandardAssets.ImageEffects.RuleFader fader = cam.gameObject.GetComponent<UnityStandardAssets.ImageEffects.RuleFader>();
				fader.enabled = true;
				// The callback does not turn the fader off itself; it starts a coroutine on this
				// manager that does so one frame later.
				fader.Fade(ruleTex, time, () =>{
				    // delayの後、フェード演出を無効化
				    StartCoroutine(DelayMethod(1, () =>
				        {
				        	fader.enabled = false;
				    	}));
				});                
			}
		}

	    /// <summary>
	    /// コルーチンをフレーム数後で実行
	    /// </summary>
	    /// <param name="delayFrameCount">何フレーム数に経過後Actionする</param>
	    private IEnumerator DelayMethod(int delayFrameCount, Action action)
	    {
	        // Each yield return null waits one frame, so a count of 1 runs the action on the next
	        // frame, and 0 or less runs it in the coroutine's first step.
	        for (int i = 0; i < delayFrameCount; i++)
	        {
	            yield return null;
	        } 
			action(); 
	    }

		/// <summary>
		/// カメラが存在しないシーンで、ClearColorが設定できないため、背景を設定するための
		/// カメラを追加して、描画が行われないカメラになる(AssetBundleを使用した場合には必要)
		/// </summary>
		public void ClearCam()
		{
			// A camera is added only when this GameObject has none, so calling ClearCam again does
			// not add a second one.
			if (!gameObject.GetComponent<Camera>()) {
				Camera cam = gameObject.AddComponent<Camera>();
				// Depth -100 places it before cameras with a higher depth; a solid black clear
				// with a culling mask of 0 draws no layers, so it only clears the screen to black.
				cam.depth = -100;
				cam.clearFlags = CameraClearFlags.SolidColor;
				cam.backgroundColor = Color.black;
				cam.cullingMask = 0;
			}
        }

    }
}
