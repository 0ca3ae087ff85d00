/*
 * Logs in to Facebook through the Unity SDK and reports the result once through a bool callback.
 * DoLogin initializes the SDK first when needed, and Login then either reuses an existing session
 * or asks for read permissions.
 */
using System;
using Facebook.Unity;

namespace QuavoTo
{
	/// <summary>
	/// Facebook ログイン。SDK を初期化してからログインし、ログインできたかを返す
	/// </summary>
	public static class FacebookManager
	{
		private static readonly string[] PERMISSIONS = { "public_profile" };

		public static void DoLogin(Action<bool> cb)
		{
			if (!FB.IsInitialized)
			{
				// Login runs only after initialization completes, so the IsLoggedIn check never
				// sees an uninitialized SDK.
				FB.Init(() => Login(cb));
				return;
			}
			Login(cb);
		}

		private static void Login(Action<bool> cb)
		{
			if (FB.IsLoggedIn)
			{
				if (cb != null) cb(true);
				return;
			}
			FB.LogInWithReadPermissions(PERMISSIONS, (ILoginResult result) => {
				// Success needs all of these: a result is present, it has no error, it was not
				// cancelled, and the SDK reports a session afterwards.
				bool success = result != null && string.IsNullOrEmpty(result.Error) && !result.Cancelled && FB.IsLoggedIn;
				if (cb != null) cb(success);
			});
		}
	}
}
