/*
 * Integer version codes for the engine and for its body system: basic or parts.
 */
namespace QuavoTo
{
    public class EngineVersion
    {
        public const int VERSION_1 = 1;

        public class BODY_VERSION
        {
            public const int BASIC = 1;
            public const int PARTS_SYSTEM = 2;
        }
    }
}
