/*
 * Signs the player in to a platform service and the game's OAuth backend, then runs a callback
 * once both have finished. Login starts a coroutine that polls every half second until the
 * platform attempt has ended and OAuth has succeeded. A failed OAuth request restarts both
 * attempts, while a failed platform login does not block the callback. Google Play Games is
 * configured and activated in Awake.
 */
using System.Collections;
using System;
using UnityEngine;
using UnityEngine.UI;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using UnityEngine.SocialPlatforms;

namespace QuavoTo
{
	public class LoginManager : SingletonMonoBehaviour<LoginManager>
	{
		public enum LoginType
		{
			NONE,
			GGPS,
			IOSGC,
		};

		private bool oauthSuccess;
		private bool platformRequesting;

		void Awake()
		{
			oauthSuccess = false;
			InitializePlayGames();
		}

		public void Login(LoginType loginType, Action CB)
		{
			base.StartCoroutine(_Login(loginType, CB));
		}

		IEnumerator _Login(LoginType loginType, Action CB)
		{
			platformRequesting = false;
			OauthLogin(loginType);
			while (platformRequesting || !oauthSuccess)
			{
				yield return new WaitForSeconds(0.5f);
			}
			CB();
		}

		void OauthLogin(LoginType loginType)
		{
			// Set before PlatformLogin because its callbacks can run synchronously, as NONE does,
			// and the flag they clear must not be set again afterwards.
			platformRequesting = true;
			PlatformLogin(loginType, () =>
			{
				platformRequesting = false;
			}, () =>
			{
				platformRequesting = false;
			});
			oauthSuccess = false;
			SingletonMonoBehaviour<NetworkManager>.Instance.OauthRequest(()=>{
				oauthSuccess = true;
			}, ()=> {
				// Retries without limit, repeating the platform login each time.
				OauthLogin(loginType);
			});
		}

		public void PlatformLogin(LoginType loginType, Action CBSuccess, Action CBFailed)
		{
			Action<bool> onResult = (bool result) =>
			{
				Debug.LogFormat("<color=orange>DoLogin for {0} Result:{1} </color>", loginType.ToString(), result);
				if (result)
				{
					CBSuccess();
				}
				else
				{
					CBFailed();
				}
			};
			switch (loginType)
			{
				case LoginType.NONE:
					// NONE skips platform sign-in and reports success at once.
					onResult(true);
					break;
				case LoginType.GGPS:
					PlayGamesPlatform.Instance.Authenticate(onResult);
					break;
				case LoginType.IOSGC:
					Social.localUser.Authenticate(onResult);
					break;
			}
		}

		public static void FacebookLogin(Action<bool> CB)
		{
			FacebookManager.DoLogin(CB);
		}

		public static string GetPlatformAccountId()
		{
			return Social.localUser.id;
		}

		private void InitializePlayGames()
		{
			PlayGamesClientConfiguration config = new PlayGamesClientConfiguration.Builder()
				.Build();
			PlayGamesPlatform.InitializeInstance(config);

			PlayGamesPlatform.Activate();
		}
	}
}
