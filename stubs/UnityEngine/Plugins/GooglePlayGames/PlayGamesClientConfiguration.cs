// Stands in for GooglePlayGames.BasicApi.PlayGamesClientConfiguration (Play Games plug-in): an empty configuration and its builder.
namespace GooglePlayGames.BasicApi
{
	public struct PlayGamesClientConfiguration
	{
		public class Builder
		{
			public PlayGamesClientConfiguration Build() { return new PlayGamesClientConfiguration(); }
		}
	}
}
