namespace QuavoTo
{
	/// <summary>
	/// サーバーの言語ID（Language と同じ値。TH は Language にない次の番号）
	/// </summary>
	public enum LANGUAGE
	{
		RU = Language.LANG_RU,
		TH = 9,
	}
}
