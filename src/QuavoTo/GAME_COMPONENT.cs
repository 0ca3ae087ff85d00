/*
 * Gives named resource path strings for shared game screens and scene nodes. Each static property
 * reads its own entry from the public Map dictionary by nameof, so the property name is the key
 * and Map supplies ROOT_DIR plus a file name. Editing Map at run time changes what the properties
 * return. A missing key throws KeyNotFoundException.
 */
using System.Collections.Generic;
using UnityEngine;

namespace QuavoTo
{
    public class GAME_COMPONENT
    {
        /// <summary>
        /// All ten entries in Map share this prefix, so "LoadingUI" becomes
        /// "Prefabs/Game/LoadingUI".
        /// </summary>
        public static string ROOT_DIR
        {
            get
            {
                return "Prefabs/Game/";
            }
        }

        public static string CHAPTER_START_UI
        {
            get
            {
                return Map[nameof(CHAPTER_START_UI)];
            }
        }

        public static string CHAPTER_END_UI
        {
            get
            {
                return Map[nameof(CHAPTER_END_UI)];
            }
        }

        public static string LOADING_UI
        {
            get
            {
                return Map[nameof(LOADING_UI)];
            }
        }

        public static string FADE_SCREEN_UI
        {
            get
            {
                return Map[nameof(FADE_SCREEN_UI)];
            }
        }

        public static string POPUP_UI
        {
            get
            {
                return Map[nameof(POPUP_UI)];
            }
        }

        public static string NAME_INPUT_UI
        {
            get
            {
                return Map[nameof(NAME_INPUT_UI)];
            }
        }

        public static string JUMP_COMMAND_INPUT_UI
        {
            get
            {
                return Map[nameof(JUMP_COMMAND_INPUT_UI)];
            }
        }

        public static string BACKGROUND_NODE
        {
            get
            {
                return Map[nameof(BACKGROUND_NODE)];
            }
        }

        public static string CHARACTER_NODE
        {
            get
            {
                return Map[nameof(CHARACTER_NODE)];
            }
        }
        /// <summary>
        /// Resolves to "Prefabs/Game/CharacterPackNode", a separate file from CHARACTER_NODE's
        /// "CharacterNode".
        /// </summary>
        public static string CHARACTER_PACK_NODE
        {
            get
            {
                return Map[nameof(CHARACTER_PACK_NODE)];
            }
        }

        /// <summary>
        /// Each key must appear once. A duplicate makes Add throw during type initialization, and
        /// every member of the class then fails with TypeInitializationException.
        /// </summary>
        public static Dictionary<string, string> Map = new Dictionary<string, string>()
        {
            { nameof(CHAPTER_START_UI),   ROOT_DIR + "ChapterStartUI" },
            { nameof(CHAPTER_END_UI),   ROOT_DIR + "ChapterEndUI" },
            { nameof(LOADING_UI),   ROOT_DIR + "LoadingUI" },
            { nameof(FADE_SCREEN_UI),   ROOT_DIR + "FadeScreenUI" },
            { nameof(POPUP_UI),   ROOT_DIR + "PopupUI" },
            { nameof(NAME_INPUT_UI),   ROOT_DIR + "NameInputUI" },
            { nameof(JUMP_COMMAND_INPUT_UI),   ROOT_DIR + "JumpCommandInputUI" },
			{ nameof(BACKGROUND_NODE),   ROOT_DIR + "BackgroundNode" },
			{ nameof(CHARACTER_NODE),   ROOT_DIR + "CharacterNode" },
            { nameof(CHARACTER_PACK_NODE),   ROOT_DIR + "CharacterPackNode" },
        };
    }
}
