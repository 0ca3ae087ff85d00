/*
 * Static device helpers that open external pages, fit a `RectTransform` to the screen's safe area,
 * and keep generated identifiers in `PlayerPrefs`. They also read app and device details through
 * Android Java interop. The package-info helper builds a `PackageInfo` object for the version
 * getters, which dispose it after reading one field.
 */
using UnityEngine;

namespace QuavoTo
{
	/// <remarks>
	/// デバイス系の便利関数
	/// </remarks>
	public class DeviceUtil
	{
		public static void OpenTwitterUrl()
		{
			Application.OpenURL("https://twitter.com/example_account");
		}
		
		public static void OpenInstagramUrl()
		{
			Application.OpenURL("https://www.instagram.com/example_account/");
		}

		public static void OpenFacebookUrl()
		{
			Application.OpenURL("https://www.facebook.com/example_page/");
		}
		
		public static void OpenVkUrl()
		{
			Application.OpenURL("https://vk.com/example_page");
		}
		
		public static void OpenRecommendUrl()
		{
			// Takes the base URL from the localized master data and appends the package name, the
			// user identifier and the language id as query parameters, so `MasterDataManager` and
			// `UserDataManager` must already be loaded.
			Application.OpenURL(MasterDataManager.Instance.I18N("APP_LIST_FEMALE_URL") + "&appname=" + DeviceUtil.GetPackageName() + "&userid=" + UserDataManager.Instance.UserStatus.identifier + "&lang=" + UserDataManager.Instance.UserStatus.LanguageId);
		}

		public static void OpenStoreUrl()
		{
			Application.OpenURL("https://play.google.com/store/apps/details?id=" + DeviceUtil.GetPackageName());
		}

		/// <remarks>
		/// Safe Areaに合わせたサイズにする
		/// </remarks>
		static Rect GetSafeArea()
		{
			return Screen.safeArea;
		}

		static bool IsNotSafeScreen()
		{
			var safeArea = GetSafeArea();
			// Only the size is compared, so a safe area with the full screen size but a nonzero
			// offset still counts as safe.
			return safeArea.width != Screen.width || safeArea.height != Screen.height;
		}

		public static void ApplySafeArea(Transform obj)
		{
			if (obj == null)
			{
				return;
			}
			
			var rt = obj.GetComponent<RectTransform>();
			if (rt)
			{
				ApplySafeArea(rt);
			}
		}

		public static void ApplySafeArea(RectTransform rect)
		{
			if (rect == null)
			{
				return;
			}
			
			if (DeviceUtil.IsNotSafeScreen())
			{
				Rect safeArea = DeviceUtil.GetSafeArea();
				// Example: with a 1080×2340 screen and a safe area of x 0, y 60, width 1080,
				// height 2200, `offsetMax` becomes (0, −80) and `offsetMin` becomes (0, 60). This
				// lines up with the safe area only when the rect stretches over a parent that
				// spans the whole screen.
				rect.offsetMax = new Vector2(safeArea.x + safeArea.width - Screen.width, safeArea.y + safeArea.height - Screen.height);
				rect.offsetMin = new Vector2(safeArea.x, safeArea.y);
			}
		}

		public static string GetOrCreateUUID()
		{
			string uuid = PlayerPrefs.GetString("uuid", string.Empty);

			// An empty stored value counts as missing, so a new id is generated.
			if (uuid != string.Empty)
			{
				return uuid;
			}

			// The default GUID text has 36 characters; removing the four hyphens leaves 32 hex
			// digits. Saving immediately keeps the id stable across restarts.
			uuid = System.Guid.NewGuid().ToString().Replace("-", string.Empty);
			PlayerPrefs.SetString("uuid", uuid);
			PlayerPrefs.Save();

			return uuid;
		}

		public static string GetOrCreateGUID()
		{
			// Uses its own "guid" key, so this value is independent of the one from
			// `GetOrCreateUUID`.
			string guid = PlayerPrefs.GetString("guid", string.Empty);

			if (guid != string.Empty)
			{
				return guid;
			}

			guid = System.Guid.NewGuid().ToString().Replace("-", string.Empty);
			PlayerPrefs.SetString("guid", guid);
			PlayerPrefs.Save();

			return guid;
		}

		/// <summary>
		/// (1:Android, 2:iOS)
		/// </summary>
		/// <returns></returns>
		public static string GetAppType()
		{
			// Always returns "1", whatever platform it runs on.
			return "1";
		}

		public static string GetPackageName()
		{
			// The same value is used in the store URL and the recommendation query.
			return StandaloneConfigAsset.ApplicationIdentifier;
		}

		/// <summary>
		/// (1:Android, 2:iOS)
		/// </summary>
		/// <returns></returns>
		public static string GetOSType()
		{
			return "1";
		}

		//Android
		#region Android LowLevel API

		public static string GetAppVersion()
		{
			using (AndroidJavaObject pkgInfo = GetPackageInfo())
			{
				// Reads the `versionName` field from the `PackageInfo` built by `GetPackageInfo`;
				// the `using` block disposes that object afterwards.
				return pkgInfo.Get<string>("versionName");
			}
		}

		public static string GetLocalCountryCode()
		{
			using (AndroidJavaClass helper = new AndroidJavaClass("com.genius.nativehelper.DeviceInfo"))
			{
				return helper.CallStatic<string>("getCountryCode");
			}
		}

		public static string GetReferrer()
		{
			using (AndroidJavaClass helper = new AndroidJavaClass("com.genius.nativehelper.ReferrerReceiver"))
			{
				return helper.CallStatic<string>("getReferrer");
			}
		}

		public static string GetDeviceName()
		{
			using (AndroidJavaClass helper = new AndroidJavaClass("com.genius.nativehelper.DeviceInfo"))
			{
				return helper.CallStatic<string>("getDeviceName");
			}
		}

		public static string GetBuildNumber()
		{
			using (AndroidJavaObject pkgInfo = GetPackageInfo())
			{
				// `versionCode` is read as an int and returned as decimal text.
				int versionCode = pkgInfo.Get<int>("versionCode");
				return versionCode.ToString();
			}
		}

		/// <summary>
		/// Walks from the current activity to its application context and package manager, then
		/// asks for this package's info. Every intermediate wrapper is disposed by its `using`
		/// block, but the returned object is not, so callers must dispose it.
		/// </summary>
		static AndroidJavaObject GetPackageInfo()
		{
			using (AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
			{
				using (AndroidJavaObject currentActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity"))
				{
					using (AndroidJavaObject context = currentActivity.Call<AndroidJavaObject>("getApplicationContext"))
					{
						using (AndroidJavaObject pkgMgr = context.Call<AndroidJavaObject>("getPackageManager"))
						{
							using (AndroidJavaClass pkgMgrClass = new AndroidJavaClass("android.content.pm.PackageManager"))
							{
								string pkgName  = context.Call<string>("getPackageName");
								// Despite its name, this variable holds the `GET_ACTIVITIES` flag
								// value read from `PackageManager`.
								int    MATCH_ALL = pkgMgrClass.GetStatic<int>("GET_ACTIVITIES");
								return pkgMgr.Call<AndroidJavaObject>("getPackageInfo", pkgName, MATCH_ALL);
							}
						}
					}
				}
			}
		}
		#endregion
	}
}
