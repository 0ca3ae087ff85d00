/*
 * Groups constant definitions; currently only an episode-info enum lives here.
 */
namespace QuavoTo
{
	public static class Constants
	{
		public static class EpisodeInfo
		{
			// EpisodeType.EPISODE_TYPE_PROLOGUE と同じ値
			public enum EpisodeType
			{
				Prologue = QuavoTo.EpisodeType.EPISODE_TYPE_PROLOGUE,
			}
		}
	}
}
