namespace QuavoTo
{
	/// <summary>
	/// セーブスロット（BEGINNING は通常のスロット）
	/// </summary>
	public enum SaveFlags
	{
		BEGINNING = GameManager.DEFAULT_SAVE_SLOT,
	}
}
