/*
 * Integer codes for asset groups: coin, ruby, ticket and tapjoy point.
 */
namespace QuavoTo
{
    public class AssetGroupType
    {
        public const int ASSET_GROUP_COIN = 1;
        public const int ASSET_GROUP_RUBY = 2;
        public const int ASSET_GROUP_TICKET = 3;
        public const int ASSET_GROUP_TAPJOY_POINT = 4;
    }
}
