/*
 * Because the values come from nameof, renaming a constant also changes the key it looks up, so a
 * rename has to match the I18N data.
 */
namespace QuavoTo
{
	/// <summary>
	/// I18N のキー（値はキー名と同じ）
	/// </summary>
	public static class TextKeys
	{
		public const string BUTTON_PROLOGUE = nameof(BUTTON_PROLOGUE);
		public const string BUTTON_RESUME = nameof(BUTTON_RESUME);
		public const string BUTTON_START = nameof(BUTTON_START);
		public const string EPISODE_PROGRESS = nameof(EPISODE_PROGRESS);
		public const string PURCHASE_COMPLETE = nameof(PURCHASE_COMPLETE);
		public const string PURCHASE_FAILED = nameof(PURCHASE_FAILED);
	}
}
