// Stands in for Facebook.Unity.FB (Facebook SDK): initialising works; a login answers "not logged in" (cancelled) and a share answers cancelled, each on a later frame.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Facebook.Unity
{
	public static class FB
	{
		public static bool IsInitialized { get; private set; }
		/// <summary>
		/// This stub always returns false, so the game never sees a logged-in session, unlike the
		/// SDK, which reports a held access token.
		/// </summary>
		public static bool IsLoggedIn { get { return false; } }

		public static void Init(Action onInitComplete = null)
		{
			Host.Post(() => { IsInitialized = true; onInitComplete?.Invoke(); });
		}

		public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
		{
			Host.Output.WriteLine("facebook: login: not logged in");
			Host.Post(() => callback?.Invoke(new CancelledResult()));
		}

		public static void ShareLink(Uri contentURL = null, string contentTitle = "", string contentDescription = "", Uri photoURL = null, FacebookDelegate<IShareResult> callback = null)
		{
			Host.Output.WriteLine("facebook: share " + contentURL + ": cancelled");
			Host.Post(() => callback?.Invoke(new CancelledResult()));
		}

		sealed class CancelledResult : ILoginResult, IShareResult
		{
			public string Error { get { return null; } }
			public bool Cancelled { get { return true; } }
			public string RawResult { get { return "{\"cancelled\":true}"; } }
			public string PostId { get { return null; } }
		}
	}
}
