using System.Collections.Generic;

namespace QuavoTo
{
	/// <summary>
	/// A survey answer (011003): the ratings by item and where in the story it was asked.
	/// </summary>
	public class SurveyRequest
	{
		public Dictionary<string, int> data;
		public int drama_id;
		public int episode_id;
		public int chapter_id;
		public string desc;
	}
}
