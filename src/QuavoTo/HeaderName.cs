/*
 * Relative path strings for the shop header and chapter start header assets.
 */
namespace QuavoTo
{
    public class HeaderName
    {
        public const string SHOP_HEADER = "Headers/ShopHeader";
        public const string CHAPTER_START_HEADER = "Headers/ChapterStartHeader";
    }
}
