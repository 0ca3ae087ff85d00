// Stands in for UnityEngine.Social: the platform's game service, where nobody is signed in.
using UnityEngine.SocialPlatforms.Impl;

namespace UnityEngine
{
	public static class Social
	{
		public static LocalUser localUser { get; } = new LocalUser();
	}
}
