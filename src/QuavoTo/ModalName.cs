/*
 * Resolves named modal dialogs to resource path strings. Each static property looks itself up in
 * the public Map dictionary by nameof, so the key always equals the property name and Map holds
 * ROOT_DIR plus a file name. The path text lives only in Map, so renaming a file means editing one
 * entry. Reassigning an entry at run time changes the matching property, and removing one makes it
 * throw KeyNotFoundException.
 */
using System.Collections.Generic;
using UnityEngine;

namespace QuavoTo
{
    public class ModalName
    {
        /// <summary>
        /// Prefix shared by all 35 entries in Map. Map's initializer reads it, so it must return a
        /// value without reading Map itself.
        /// </summary>
        public static string ROOT_DIR
        {
            get
            {
                return "Prefabs/Modals/";
            }
        }

        /// <summary>
        /// Traced: nameof yields "MODAL_MESSAGE", and Map returns ROOT_DIR plus "ModalMessage",
        /// giving "Prefabs/Modals/ModalMessage".
        /// </summary>
        public static string MODAL_MESSAGE
        {
            get
            {
                return Map[nameof(MODAL_MESSAGE)];
            }
        }

        public static string MODAL_PRODUCT_SETTING
        {
            get
            {
                return Map[nameof(MODAL_PRODUCT_SETTING)];
            }
        }
        
        public static string MODAL_EPISODE_SETTING
        {
            get
            {
                return Map[nameof(MODAL_EPISODE_SETTING)];
            }
        }
        
        public static string MODAL_USER_SETTING
        {
            get
            {
                return Map[nameof(MODAL_USER_SETTING)];
            }
        }
        
        /// <summary>
        /// The file name has a UI suffix, "ModalGameSettingUI", so this path is not the plain name
        /// pattern the other setting modals follow.
        /// </summary>
        public static string MODAL_GAME_SETTING
        {
            get
            {
                return Map[nameof(MODAL_GAME_SETTING)];
            }
        }

        public static string MODAL_NEWS
        {
            get
            {
                return Map[nameof(MODAL_NEWS)];
            }
        }
        /// <summary>
        /// Separate from GAME_COMPONENT.LOADING_UI, which sits under "Prefabs/Game/" instead of the
        /// modal folder.
        /// </summary>
        public static string MODAL_LOADING
        {
            get
            {
                return Map[nameof(MODAL_LOADING)];
            }
        }
        public static string MODAL_INPUT
        {
            get
            {
                return Map[nameof(MODAL_INPUT)];
            }
        }
        
        public static string MODAL_SEND_HEART
        {
            get
            {
                return Map[nameof(MODAL_SEND_HEART)];
            }
        }
		
		/// <summary>
		/// Prize modals come in three kinds with separate files: ticket here, heart just below, and
		/// ruby further down.
		/// </summary>
		public static string MODAL_TICKET_PRIZE
        {
            get
            {
                return Map[nameof(MODAL_TICKET_PRIZE)];
            }
        }

        public static string MODAL_HEART_PRIZE
        {
            get
            {
                return Map[nameof(MODAL_HEART_PRIZE)];
            }
        }
        
        public static string MODAL_SHOP
        {
            get
            {
                return Map[nameof(MODAL_SHOP)];
            }
        }
        
        /// <summary>
        /// The chapter end, start and restart modals each map to their own file, for example
        /// "Prefabs/Modals/ModalChapterEnd".
        /// </summary>
        public static string MODAL_CHAPTER_END
        {
            get
            {
                return Map[nameof(MODAL_CHAPTER_END)];
            }
        }
        
        public static string MODAL_CHAPTER_START
        {
            get
            {
                return Map[nameof(MODAL_CHAPTER_START)];
            }
        }
        
        public static string MODAL_CHAPTER_RESTART
        {
            get
            {
                return Map[nameof(MODAL_CHAPTER_RESTART)];
            }
        }
        
        public static string MODAL_COMMAND_LIST
        {
            get
            {
                return Map[nameof(MODAL_COMMAND_LIST)];
            }
        }
        
        public static string MODAL_CHAPTER_LIST
        {
            get
            {
                return Map[nameof(MODAL_CHAPTER_LIST)];
            }
        }
        
        /// <summary>
        /// Resolves to "Prefabs/Modals/ModalSetting", a different file from the game, user, episode
        /// and product setting modals.
        /// </summary>
        public static string MODAL_SETTING
        {
            get
            {
                return Map[nameof(MODAL_SETTING)];
            }
        }
        
        public static string MODAL_LANGUAGE
        {
            get
            {
                return Map[nameof(MODAL_LANGUAGE)];
            }
        }
        
        public static string MODAL_DEBUG
        {
            get
            {
                return Map[nameof(MODAL_DEBUG)];
            }
        }
        
        /// <summary>
        /// Ruby and ticket shortages use separate entries, resolving to "ModalNotEnoughRuby" and
        /// "ModalNotEnoughTicket" under the prefix.
        /// </summary>
        public static string MODAL_NOT_ENOUGH_RUBY
        {
            get
            {
                return Map[nameof(MODAL_NOT_ENOUGH_RUBY)];
            }
        }
        
        public static string MODAL_NOT_ENOUGH_TICKET
        {
            get
            {
                return Map[nameof(MODAL_NOT_ENOUGH_TICKET)];
            }
        }
        
        public static string MODAL_RUBY_PRIZE
        {
            get
            {
                return Map[nameof(MODAL_RUBY_PRIZE)];
            }
        }
        
        public static string MODAL_REVIEW
        {
            get
            {
                return Map[nameof(MODAL_REVIEW)];
            }
        }

        public static string MODAL_EPISODE_SELECT
        {
            get
            {
                return Map[nameof(MODAL_EPISODE_SELECT)];
            }
        }
        
        public static string MODAL_COMING_SOON
        {
            get
            {
                return Map[nameof(MODAL_COMING_SOON)];
            }
        }

        public static string MODAL_AHEAD_READ
        {
            get
            {
                return Map[nameof(MODAL_AHEAD_READ)];
            }
        }

        public static string MODAL_SCROLLED_TEXT
        {
            get
            {
                return Map[nameof(MODAL_SCROLLED_TEXT)];
            }
        }

        public static string MODAL_SURVEY
        {
            get
            {
                return Map[nameof(MODAL_SURVEY)];
            }
        }

        public static string MODAL_AD
        {
            get
            {
                return Map[nameof(MODAL_AD)];
            }
        }
        public static string MODAL_DRAMA_RECOMMEND
        {
            get
            {
                return Map[nameof(MODAL_DRAMA_RECOMMEND)];
            }
        }

        public static string MODAL_GAME_COMMON_MENU
        {
            get
            {
                return Map[nameof(MODAL_GAME_COMMON_MENU)];
            }
        }

        /// <summary>
        /// Resolves to "Prefabs/Modals/ModalList", separate from the chapter list and command list
        /// modals.
        /// </summary>
        public static string MODAL_LIST
        {
            get
            {
                return Map[nameof(MODAL_LIST)];
            }
        }

        public static string MODAL_GAME_END
        {
            get
            {
                return Map[nameof(MODAL_GAME_END)];
            }
        }

        /// <summary>
        /// The only entry whose file name does not start with Modal: it resolves to
        /// "Prefabs/Modals/NewChapterTitle".
        /// </summary>
        public static string MODAL_NEXT_CHAPTER_TITLE
        {
            get
            {
                return Map[nameof(MODAL_NEXT_CHAPTER_TITLE)];
            }
        }

        /// <summary>
        /// This is the only place the paths are defined. Keys come from nameof, so they track
        /// property renames. Each key must be unique, because the collection initializer calls Add;
        /// a duplicate throws during type initialization, and every member then fails with
        /// TypeInitializationException. A property with no entry here compiles but throws
        /// KeyNotFoundException when read.
        /// </summary>
        public static Dictionary<string, string> Map = new Dictionary<string, string>()
        {
            { nameof(MODAL_MESSAGE),   ROOT_DIR + "ModalMessage" },
            { nameof(MODAL_PRODUCT_SETTING),   ROOT_DIR + "ModalProductSetting" },
            { nameof(MODAL_EPISODE_SETTING),   ROOT_DIR + "ModalEpisodeSetting" },
            { nameof(MODAL_USER_SETTING),   ROOT_DIR + "ModalUserSetting" },
            { nameof(MODAL_GAME_SETTING),   ROOT_DIR + "ModalGameSettingUI" },
            { nameof(MODAL_NEWS),   ROOT_DIR + "ModalNews" },
            { nameof(MODAL_LOADING),   ROOT_DIR + "ModalLoading" },
            { nameof(MODAL_INPUT),   ROOT_DIR + "ModalInput" },
            { nameof(MODAL_SEND_HEART),   ROOT_DIR + "ModalSendHeart" },
			{ nameof(MODAL_TICKET_PRIZE),   ROOT_DIR + "ModalTicketPrize" },
            { nameof(MODAL_HEART_PRIZE),   ROOT_DIR + "ModalHeartPrize" },
            { nameof(MODAL_SHOP),   ROOT_DIR + "ModalShop" },
            { nameof(MODAL_CHAPTER_END),   ROOT_DIR + "ModalChapterEnd" },
            { nameof(MODAL_CHAPTER_START),   ROOT_DIR + "ModalChapterStart" },
            { nameof(MODAL_CHAPTER_RESTART),   ROOT_DIR + "ModalChapterRestart" },
            { nameof(MODAL_COMMAND_LIST),   ROOT_DIR + "ModalCommandList" },
            { nameof(MODAL_CHAPTER_LIST),   ROOT_DIR + "ModalChapterList" },
            { nameof(MODAL_SETTING),   ROOT_DIR + "ModalSetting" },
            { nameof(MODAL_LANGUAGE),   ROOT_DIR + "ModalLanguage" },
            { nameof(MODAL_DEBUG),   ROOT_DIR + "ModalDebug" },
            { nameof(MODAL_NOT_ENOUGH_RUBY),   ROOT_DIR + "ModalNotEnoughRuby" },
            { nameof(MODAL_NOT_ENOUGH_TICKET),   ROOT_DIR + "ModalNotEnoughTicket" },
            { nameof(MODAL_RUBY_PRIZE),   ROOT_DIR + "ModalRubyPrize" },
            { nameof(MODAL_REVIEW),   ROOT_DIR + "ModalReview" },
            { nameof(MODAL_EPISODE_SELECT),   ROOT_DIR + "ModalEpisodeSelect" },
            { nameof(MODAL_COMING_SOON),   ROOT_DIR + "ModalComingSoon" },
            { nameof(MODAL_AHEAD_READ),   ROOT_DIR + "ModalAheadRead" },
            { nameof(MODAL_SCROLLED_TEXT),   ROOT_DIR + "ModalScrolledText" },
            { nameof(MODAL_SURVEY),   ROOT_DIR + "ModalSurvey" },
            { nameof(MODAL_AD),   ROOT_DIR + "ModalAd" },
            { nameof(MODAL_DRAMA_RECOMMEND),   ROOT_DIR + "ModalDramaRecommend" },
            { nameof(MODAL_GAME_COMMON_MENU),   ROOT_DIR + "ModalGameCommonMenu" },
            { nameof(MODAL_LIST),   ROOT_DIR + "ModalList" },
            { nameof(MODAL_GAME_END),   ROOT_DIR + "ModalGameEnd" },
            { nameof(MODAL_NEXT_CHAPTER_TITLE),   ROOT_DIR + "NewChapterTitle" },
        };
    }
}
