/*
 * Maps page keys to prefab paths under Prefabs/Windows/; each property looks up its own name in
 * Map, so MAIN_PAGE returns Prefabs/Windows/MainPage.
 */
using System.Collections.Generic;

namespace QuavoTo
{
    public class WindowName
    {
        public static string ROOT_DIR
        {
            get
            {
                return "Prefabs/Windows/";
            }
        }

        public static string MAIN_PAGE
        {
            get
            {
                return Map[nameof(MAIN_PAGE)];
            }
        }

        public static string TUTORIAL_PAGE
        {
            get
            {
                return Map[nameof(TUTORIAL_PAGE)];
            }
        }

        public static string DRAMA_PAGE
        {
            get
            {
                return Map[nameof(DRAMA_PAGE)];
            }
        }

        public static string EPISODE_PAGE
        {
            get
            {
                return Map[nameof(EPISODE_PAGE)];
            }
        }

        /// <summary>
        /// Map is a public, mutable static field, so replacing an entry at run time changes what
        /// the matching property returns, and removing a key makes that property throw.
        /// </summary>
        public static Dictionary<string, string> Map = new Dictionary<string, string>()
        {
            { nameof(MAIN_PAGE),   ROOT_DIR + "MainPage" },
            { nameof(TUTORIAL_PAGE),   ROOT_DIR + "TutorialPage" },
            { nameof(DRAMA_PAGE),   ROOT_DIR + "DramaPage" },
            { nameof(EPISODE_PAGE),   ROOT_DIR + "EpisodePage" },
        };
    }
}
