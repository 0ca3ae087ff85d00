/*
 * Maps each engine-one prefab and shop item name to a resource path string. Each named static
 * property reads its entry from the shared Map dictionary by nameof, so the key is always the
 * property's own name and Map holds the path built from ROOT_DIR or ITEM_ROOT_DIR. Map is a
 * public, writable static field, so changing an entry changes what the matching property returns.
 * Removing an entry makes that property throw KeyNotFoundException.
 */
using System.Collections.Generic;

namespace QuavoTo
{
    public class ENGINE_V1_COMPONENT
    {
        /// <summary>
        /// Prefix for the engine-one UI and model paths. Map's initializer reads it, so it must
        /// return a value without reading Map itself.
        /// </summary>
        public static string ROOT_DIR
        {
            get
            {
                return "Prefabs/Game/EngineV1/";
            }
        }

        /// <summary>
        /// Traced: nameof gives the key "CHARACTER_MODEL", whose entry is ROOT_DIR plus
        /// "CharacterModel", so this returns "Prefabs/Game/EngineV1/CharacterModel".
        /// </summary>
        public static string CHARACTER_MODEL
        {
            get
            {
                return Map[nameof(CHARACTER_MODEL)];
            }
        }

        public static string GAME_HISTORY_UI
        {
            get
            {
                return Map[nameof(GAME_HISTORY_UI)];
            }
        }

        public static string GAME_TEXT_UI
        {
            get
            {
                return Map[nameof(GAME_TEXT_UI)];
            }
        }

        public static string GAME_UI
        {
            get
            {
                return Map[nameof(GAME_UI)];
            }
        }

        public static string IN_GAME_DEBUG_UI
        {
            get
            {
                return Map[nameof(IN_GAME_DEBUG_UI)];
            }
        }

        public static string IN_GAME_SETTINGS_DEBUG_UI
        {
            get
            {
                return Map[nameof(IN_GAME_SETTINGS_DEBUG_UI)];
            }
        }

        public static string CHARACTER_CUSTOMIZATION_UI
        {
            get
            {
                return Map[nameof(CHARACTER_CUSTOMIZATION_UI)];
            }
        }
        public static string QUESTION_UI
        {
            get
            {
                return Map[nameof(QUESTION_UI)];
            }
        }

        /// <summary>
        /// The file name here is "QuestionChoice", not the property name. PREMIUM_UI_CHOICE maps to
        /// "PremiumChoice" and INDIVIDUAL_MAIN_MENU to "MainMenuUI", so check Map for the real
        /// file.
        /// </summary>
        public static string QUESTION_UI_CHOICE
        {
            get
            {
                return Map[nameof(QUESTION_UI_CHOICE)];
            }
        }

        public static string PREMIUM_UI_CHOICE
        {
            get
            {
                return Map[nameof(PREMIUM_UI_CHOICE)];
            }
        }

        public static string INDIVIDUAL_MAIN_MENU
        {
            get
            {
                return Map[nameof(INDIVIDUAL_MAIN_MENU)];
            }
        }

        public static string SPLASH_SCREEN
        {
            get
            {
                return Map[nameof(SPLASH_SCREEN)];
            }
        }

        /// <summary>
        /// Unlike every other entry, this path has neither root prefix, so it returns exactly
        /// "Individual/config".
        /// </summary>
        public static string INDIVIDUAL_CNF_FILE
        {
            get
            {
                return Map[nameof(INDIVIDUAL_CNF_FILE)];
            }
        }

        /// <summary>
        /// Shorter prefix shared by the shop item and header entries, which add their own Items/ or
        /// Headers/Items/ subfolder beneath it.
        /// </summary>
        public static string ITEM_ROOT_DIR
        {
            get
            {
                return "Prefabs/";
            }
        }

        /// <summary>
        /// Resolves to "Prefabs/Items/ShopTicketItem". The deal and exchange variants follow the
        /// same pattern under "Prefabs/Items/".
        /// </summary>
        public static string SHOP_TICKET_ITEM
        {
            get
            {
                return Map[nameof(SHOP_TICKET_ITEM)];
            }
        }

        public static string SHOP_RUBY_ITEM
        {
            get
            {
                return Map[nameof(SHOP_RUBY_ITEM)];
            }
        }

        public static string SHOP_COIN_ITEM
        {
            get
            {
                return Map[nameof(SHOP_COIN_ITEM)];
            }
        }

        public static string SHOP_DEAL_RUBY_ITEM
        {
            get
            {
                return Map[nameof(SHOP_DEAL_RUBY_ITEM)];
            }
        }

        public static string SHOP_DEAL_TICKET_ITEM
        {
            get
            {
                return Map[nameof(SHOP_DEAL_TICKET_ITEM)];
            }
        }

        public static string SHOP_DEAL_POINT_ITEM
        {
            get
            {
                return Map[nameof(SHOP_DEAL_POINT_ITEM)];
            }
        }

        public static string SHOP_HEADER
        {
            get
            {
                return Map[nameof(SHOP_HEADER)];
            }
        }

        public static string SHOP_EXCHANGE_TICKET_ITEM
        {
            get
            {
                return Map[nameof(SHOP_EXCHANGE_TICKET_ITEM)];
            }
        }

        public static string SHOP_EXCHANGE_RUBY_ITEM
        {
            get
            {
                return Map[nameof(SHOP_EXCHANGE_RUBY_ITEM)];
            }
        }
        
        public static string SHOP_EXCHANGE_COIN_ITEM
        {
            get
            {
                return Map[nameof(SHOP_EXCHANGE_COIN_ITEM)];
            }
        }

        /// <summary>
        /// Header items sit one level deeper: "Prefabs/" plus "Headers/Items/HeaderRubyItem" gives
        /// "Prefabs/Headers/Items/HeaderRubyItem".
        /// </summary>
        public static string SHOP_HEADER_RUBY_ITEM
        {
            get
            {
                return Map[nameof(SHOP_HEADER_RUBY_ITEM)];
            }
        }

        public static string SHOP_HEADER_TICKET_ITEM
        {
            get
            {
                return Map[nameof(SHOP_HEADER_TICKET_ITEM)];
            }
        }

        /// <summary>
        /// This is the only place the paths are defined. Keys come from nameof, so they follow a
        /// property through a rename. The collection initializer calls Add, so a duplicate key
        /// throws during type initialization, and every member access then fails with
        /// TypeInitializationException. A property with no entry still compiles but throws
        /// KeyNotFoundException when read.
        /// </summary>
        public static Dictionary<string, string> Map = new Dictionary<string, string>()
        {
            { nameof(CHARACTER_MODEL),   ROOT_DIR + "CharacterModel" },
            { nameof(GAME_HISTORY_UI),   ROOT_DIR + "GameHistoryUI" },
            { nameof(GAME_TEXT_UI),   ROOT_DIR + "GameTextUI" },
            { nameof(GAME_UI),   ROOT_DIR + "GameUI" },
            { nameof(IN_GAME_DEBUG_UI),   ROOT_DIR + "InGameDebugUI" },
            { nameof(IN_GAME_SETTINGS_DEBUG_UI),   ROOT_DIR + "InGameSettingsDebugUI" },
            { nameof(CHARACTER_CUSTOMIZATION_UI),   ROOT_DIR + "CharacterCustomizationUI" },
            { nameof(QUESTION_UI),   ROOT_DIR + "QuestionUI" },
            { nameof(QUESTION_UI_CHOICE),   ROOT_DIR + "QuestionChoice" },
            { nameof(PREMIUM_UI_CHOICE),   ROOT_DIR + "PremiumChoice" },
            { nameof(INDIVIDUAL_MAIN_MENU),   ROOT_DIR + "MainMenuUI" },
            { nameof(SPLASH_SCREEN),   ROOT_DIR + "SplashScreen" },
            { nameof(INDIVIDUAL_CNF_FILE),   "Individual/config" },
            { nameof(SHOP_TICKET_ITEM),   ITEM_ROOT_DIR + "Items/ShopTicketItem" },
            { nameof(SHOP_RUBY_ITEM),   ITEM_ROOT_DIR + "Items/ShopRubyItem" },
            { nameof(SHOP_COIN_ITEM),   ITEM_ROOT_DIR + "Items/ShopCoinItem" },
            { nameof(SHOP_DEAL_RUBY_ITEM),   ITEM_ROOT_DIR + "Items/ShopDealRubyItem" },
            { nameof(SHOP_DEAL_TICKET_ITEM),   ITEM_ROOT_DIR + "Items/ShopDealTicketItem" },
            { nameof(SHOP_DEAL_POINT_ITEM),   ITEM_ROOT_DIR + "Items/ShopDealPointItem" },
            { nameof(SHOP_HEADER),   ITEM_ROOT_DIR + "Items/ShopHeader" },
            { nameof(SHOP_EXCHANGE_TICKET_ITEM),   ITEM_ROOT_DIR + "Items/ExchangeTicketItem" },
            { nameof(SHOP_EXCHANGE_RUBY_ITEM),   ITEM_ROOT_DIR + "Items/ExchangeRubyItem" },
            { nameof(SHOP_EXCHANGE_COIN_ITEM),   ITEM_ROOT_DIR + "Items/ExchangeCoinItem" },
            { nameof(SHOP_HEADER_RUBY_ITEM),   ITEM_ROOT_DIR + "Headers/Items/HeaderRubyItem" },
            { nameof(SHOP_HEADER_TICKET_ITEM),   ITEM_ROOT_DIR + "Headers/Items/HeaderTicketItem" },
        };
    }
}
