/*
 * Integer codes for the display layouts: top banner, two horizontal scrolls, grid.
 */
namespace QuavoTo
{
    public class DisplayType
    {
        public const int TOP_BANNER = 1;
        public const int HORIZONTAL_SCROLL_P = 2;
        public const int GRID4 = 3;
        public const int HORIZONTAL_SCROLL_H = 4;
    }
}
