/*
 * String codes for how the app is distributed, with "0" meaning unknown.
 */
namespace QuavoTo
{
    public class AppType
    {
        public const string MOBILE_INDIVIDUAL = "1";
        public const string MOBILE_PLATFORM = "2";
        public const string STEAM_INDIVIDUAL = "3";
        public const string UNKNOWN = "0";
    }
}
