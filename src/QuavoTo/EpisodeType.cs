/*
 * Integer codes for episode types, numbered one to six: normal, prologue, premium, weekly,
 * disabled and daily.
 */
namespace QuavoTo
{
    public class EpisodeType
    {
        public const int EPISODE_TYPE_NORMAL = 1;
        public const int EPISODE_TYPE_PROLOGUE = 2;
        public const int EPISODE_TYPE_PREMIUM = 3;
        public const int EPISODE_TYPE_WEEKLY = 4;
        public const int EPISODE_TYPE_DISABLED = 5;
        public const int EPISODE_TYPE_DAILY = 6;
    }
}
