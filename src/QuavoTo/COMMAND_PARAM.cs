/*
 * Integer constants for the character command parameters: outfit, expression, position key.
 */
namespace QuavoTo
{
    public class COMMAND_PARAM
    {
        public class CHARA
        {
            public const int OUTFIT = 1;
            public const int EXPRESSION = 2;
            public const int POSITION_KEY = 3;
        }
    }
}
