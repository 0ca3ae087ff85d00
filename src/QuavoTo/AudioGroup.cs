namespace QuavoTo
{
	/// <summary>
	/// 音量をまとめて変えるチャンネル。Master は全体に掛かる
	/// </summary>
	public class AudioGroup
	{
		public enum GroupType
		{
			Master,
			BGM,
			SFX,
			VOICE,
		}
	}
}
