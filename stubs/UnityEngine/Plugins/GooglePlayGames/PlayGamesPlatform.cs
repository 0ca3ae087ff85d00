// Stands in for GooglePlayGames.PlayGamesPlatform (Play Games plug-in): sign-in answers false on a later frame.
using System;
using GooglePlayGames.BasicApi;

namespace GooglePlayGames
{
	public class PlayGamesPlatform
	{
		public static PlayGamesPlatform Instance { get; } = new PlayGamesPlatform();

		public static void InitializeInstance(PlayGamesClientConfiguration configuration) { }
		public static PlayGamesPlatform Activate() { return Instance; }

		public void Authenticate(Action<bool> callback)
		{
			UnityEngine.Host.Output.WriteLine("sign-in: play games: not signed in");
			UnityEngine.Host.Post(() => callback?.Invoke(false));
		}
	}
}
