/*
 * Integer language codes numbered one to eight, from LANG_EN up to LANG_JA.
 */
namespace QuavoTo
{
    public class Language
    {
        public const int LANG_EN = 1;
        public const int LANG_ES = 2;
        public const int LANG_DE = 3;
        public const int LANG_FR = 4;
        public const int LANG_PR = 5;
        public const int LANG_RU = 6;
        public const int LANG_ZH = 7;
        public const int LANG_JA = 8;
    }
}
