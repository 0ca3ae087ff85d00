/*
 * Holds shared game constants, currently the asset group ids, which take their values from
 * AssetGroupType.
 */
namespace QuavoTo
{
	public static class GameConst
	{
		/// <summary>
		/// アセットのグループID（サーバーの asset_group_id と同じ。ポイントはオファーウォールのポイント）
		/// </summary>
		public enum AssetGroupId
		{
			RUBY = AssetGroupType.ASSET_GROUP_RUBY,
			TICKET = AssetGroupType.ASSET_GROUP_TICKET,
			POINT = AssetGroupType.ASSET_GROUP_TAPJOY_POINT,
		}
	}
}
