namespace QuavoTo
{
	/// <summary>
	/// A choice the player made in a story (011001): where it was and the chosen option's key.
	/// </summary>
	public class UserChoiceRequest
	{
		public int drama_id;
		public int episode_id;
		public int chapter_id;
		public int command_id;
		public string key;
	}
}
