namespace QuavoTo
{
	/// <summary>
	/// 全画面のページ
	/// </summary>
	public class GNUIWindow : GNUIBase
	{
	}
}
