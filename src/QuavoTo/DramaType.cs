/*
 * Integer code for the only drama type defined, engine one.
 */
namespace QuavoTo
{
    public class DramaType
    {
        public const int DRAMA_TYPE_OTOME_ENGINE1 = 1;
    }
}
