/*
 * Builds the server endpoint URLs. It reads a dev override, the main environment variable, or a
 * built-in default, in that order, and always ends the result with a slash before appending the
 * path.
 */
using System;
using UnityEngine;

namespace QuavoTo
{
	/// <summary>
	/// サーバの URL: 設定 QUAVOTO_SERVER_URL (開発サーバ切替時は QUAVOTO_DEV_SERVER_URL)
	/// </summary>
	public static class NetworkDefine
	{
		private const string DEFAULT_SERVER_URL = "http://localhost:5080/";

		// UserDataManager.UseDev と同じ判定 (PlayerPrefs "environment" かつデバッグビルド)
		private static bool UseDev
		{
			// Dev is used only in a debug build, and only when the environment preference is
			// exactly development.
			get { return Debug.isDebugBuild && string.Equals(PlayerPrefs.GetString("environment"), "development"); }
		}

		private static string GetServerURL()
		{
			// In dev, an unset QUAVOTO_DEV_SERVER_URL falls back to QUAVOTO_SERVER_URL.
			var url = UseDev ? Environment.GetEnvironmentVariable("QUAVOTO_DEV_SERVER_URL") : null;
			if (string.IsNullOrEmpty(url))
			{
				url = Environment.GetEnvironmentVariable("QUAVOTO_SERVER_URL");
			}
			if (string.IsNullOrEmpty(url))
			{
				url = DEFAULT_SERVER_URL;
			}
			// For example, a base of x becomes x/, so GetApiURL gives x/api.
			return url.EndsWith("/") ? url : url + "/";
		}

		public static string GetApiURL()
		{
			return GetServerURL() + "api";
		}

		public static string GetOauthURL()
		{
			return GetServerURL() + "oauth";
		}

		public static string GetAssetURL()
		{
			return GetServerURL() + "files/";
		}
	}
}
