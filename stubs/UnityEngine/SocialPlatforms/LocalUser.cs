// Stands in for UnityEngine.SocialPlatforms.Impl.LocalUser: sign-in answers false (not signed in) on a later frame; id and userName stay empty.
using System;

namespace UnityEngine.SocialPlatforms.Impl
{
	public class LocalUser
	{
		public string id { get { return ""; } }
		public string userName { get { return ""; } }
		public bool authenticated { get { return false; } }

		public void Authenticate(Action<bool> callback)
		{
			Host.Output.WriteLine("sign-in: game service: not signed in");
			Host.Post(() => callback?.Invoke(false));
		}
	}
}
