/*
 * Declares an episode-type enum sharing EpisodeType's prologue value.
 */
namespace QuavoTo
{
	// EpisodeType.EPISODE_TYPE_PROLOGUE と同じ値
	public enum EPISODE_TYPE
	{
		PROLOGUE = EpisodeType.EPISODE_TYPE_PROLOGUE,
	}
}
