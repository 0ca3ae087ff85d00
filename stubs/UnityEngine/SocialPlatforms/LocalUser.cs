// Stands in for UnityEngine.SocialPlatforms.Impl.LocalUser: sign-in answers false (not signed in) on a later frame; the id stays empty.
using System;

namespace UnityEngine.SocialPlatforms.Impl
{
	public class LocalUser
	{
		public string id { get { return ""; } }

		public void Authenticate(Action<bool> callback)
		{
			Host.Output.WriteLine("sign-in: game service: not signed in");
			Host.Post(() => callback?.Invoke(false));
		}
	}
}
