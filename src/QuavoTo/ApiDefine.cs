namespace QuavoTo
{
    public class ApiDefine
    {
        // ======================================
        // Common
        // ======================================

        // Login.
        public const string CM_LOGIN = "010001";

        // Get store information.
        public const string CM_STORE_URL = "010003";

        // Get AD VAST Url.
        public const string CM_AD_URL = "010004";

        // ======================================
        // Drama
        // ======================================

        // Get Drama Detail.
        public const string DR_DETAIL = "020001";

        // Get Drama Resource.
        public const string DR_RESOURCE = "020002";

        // Get Drama Ranking.
        public const string DR_RANKING = "020003";

        // Get Drama List.
        public const string DR_LIST = "020004";

        // Search Drama.
        public const string DR_SEARCH = "020005";

        // Get Favorite Dramas.
        public const string DR_FAVORITE = "020006";

        // Get Archived Version of Manifest File.
        public const string DR_ARCHIVED_MANIFEST = "020007";

        // ======================================
        // Character
        // ======================================

        // Get Character Detail.
        public const string CH_DETAIL = "030001";

        // Get Character Ranking.
        public const string CH_RANKING = "030002";

        // Send Heart to Character.
        public const string CH_SEND_HEART = "030003";

        // ======================================
        // Episode
        // ======================================

        // Get Episode Detail.
        public const string EP_DETAIL = "040001";

        // Get Today's Episode Schedule.
        public const string EP_SCHEDULE = "040002";

        // ======================================
        // User
        // ======================================

        // Get User Status.
        public const string US_STATUS = "050001";

        // Get User's Drama History.
        public const string US_DRAMA_HISTORY = "050002";

        // Get User's Favorite Drama List.
        public const string US_FAVORITE_DRAMA = "050003";

        // Save User's Episode Play Data.
        public const string US_EPISODE_DATA_SAVE = "050004";

        // Get User's Episode Play Data.
        public const string US_EPISODE_DATA = "050005";

        // Reset User's Episode Play Data.
        public const string US_EPISODE_DATA_RESET = "050006";

        // Select UI Language.
        public const string US_LANGUAGE_SELECT = "050007";

        // Redeem Story Open Item.
        public const string US_STORY_OPEN = "050008";

        // Redeem Story Restart Item.
        public const string US_STORY_RESTART = "050009";

        // Get Time Stamp.
        public const string US_TIME_STAMP = "050010";

        // Ticket Refill.
        public const string US_TICKET_REFILL = "050011";

        // Update User email.
        public const string US_UPDATE_EMAIL = "050012";

        // Heart Refill.
        public const string US_HEART_REFILL = "050013";

        // Get User's Drama Play Data.
        public const string US_DRAMA_DATA = "050014";

        // Save User's Drama Play Data.
        public const string US_DRAMA_DATA_SAVE = "050015";

        // Debug Chapter jump.
        public const string US_DEBUG_CHAPTER_JUMP = "050016";

        // Process Story End.
        public const string US_STORY_END = "050017";

        // ======================================
        // Shop
        // ======================================

        // Get Shop product List.
        public const string SH_PRODUCT_LIST = "060001";

        // Get ite exchange item List.
        public const string SH_EXCHANGE_LIST = "060002";

        // Start dummy purchase.
        public const string SH_DUMMY_PURCHASE = "060003";

        // Redeem exchanged item.
        public const string SH_EXCHANGE_ASSET = "060004";

        // iOS purchase.
        public const string SH_PURCHASE_IOS = "060005";

        // Android purchase.
        public const string SH_PURCHASE_ANDROID = "060006";

        // ======================================
        // Master
        // ======================================

        // Get Supported Languages.
        public const string MS_LANGUAGES = "070001";

        // Get Language Json.
        public const string MS_I18N = "070002";

        // ======================================
        // Loading Screen
        // ======================================

        // Get Product List.
        public const string LD_PRODUCT_LIST = "080001";

        // Online purchase.
        public const string LD_PURCHASE = "080002";

        // ======================================
        // E-mail Registration
        // ======================================
        // Subscription.
        public const string RN_SUBSCRIBE = "090001";

        // ======================================
        // Analytics
        // ======================================

        // Post analytics(choice)
        public const string AN_CHOICE = "011001";

        // Post analytics(common)
        public const string AN_COMMON = "011002";

        // Post analytics(survey)
        public const string AN_SURVEY = "011003";

        // ======================================
        // DB Initialize API
        // ======================================
        // Initialize.
        public const string DB_INIT = "012001";

        // Initialize player's assets.
        public const string DB_ASSET_INIT = "012002";

        // Grant asset to player.
        public const string DB_ASSET_GRANT = "012003";

        // Get package list
        public const string DB_PACKAGE_LIST = "012004";
    }
}
