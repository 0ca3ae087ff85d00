/*
 * String tags for analytics metrics. Each nested class pairs a KEY with the VALUE strings, or
 * other strings, that go with it.
 */
namespace QuavoTo
{
    public class Metrics
    {
        public class CHAPTER_END_METRICS
        {
            public const string KEY = "ch_end";

            public class VALUE
            {
                /// <summary>
                /// Same text as AD_METRICS.BEHAVIOUR.JUMP, so only the KEY sent with it tells them
                /// apart.
                /// </summary>
                public const string JUMP_DRAMA_LINK = "jump";
            }
        }

        public class CLICK_METRICS
        {
            /// <summary>
            /// The values below name which link the user clicked, from drama banners to social
            /// sites.
            /// </summary>
            public const string KEY = "click";

            public class VALUE
            {
                // Global drama banner url.
                public const string GLOBAL_JUMP_DRAMA_LINK = "gl_url";
                // Chapter end banner url.
                public const string CHAPTER_END_DRAMA_LINK = "ch_end_url";
                // Drama end banner url.
                public const string DRAMA_END_DRAMA_LINK = "dr_end_url";
                // Link to facebook.
                public const string FACEBOOK_LINK = "fb";
                // Link to twitter.
                public const string TWITTER_LINK = "twitter";
                // Link to vk.
                public const string VK_LINK = "vk";
                // Link to instagram.
                public const string INSTAGRAM_LINK = "instagram";
            }
        }

        public class AD_METRICS
        {
            public const string KEY = "ad";
            /// <summary>
            /// Ad metrics split into what happened (BEHAVIOUR) and where (AT) instead of one VALUE
            /// class.
            /// </summary>
            public class BEHAVIOUR
            {
                public const string JUMP = "jump";
                public const string DISPLAY = "disp";
            }
            /// <summary>
            /// The screen or moment at which the ad event took place.
            /// </summary>
            public class AT
            {
                public const string MENU = "menu";
                public const string LAUNCH = "launch";
                public const string BACK = "back";
                public const string START = "start";
            }
        }

    }
}
