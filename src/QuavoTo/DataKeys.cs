/*
 * String keys for UI data; nameof makes each value equal to its constant's name, e.g. title is
 * "title".
 */
namespace QuavoTo
{
	/// <summary>
	/// UI部品に渡す Data のキー（値は書き手が使うキー名と同じ）
	/// </summary>
	public static class DataKeys
	{
		public const string DramaMasterData = nameof(DramaMasterData);
		public const string ShopProductMasterData = nameof(ShopProductMasterData);
		public const string UserClickBehavior = nameof(UserClickBehavior);
		public const string OnClick = nameof(OnClick);
		public const string onActivity = nameof(onActivity);
		public const string title = nameof(title);
	}
}
