/*
 * Empty class: it declares no members, only its name.
 */
namespace QuavoTo
{
    public class MasterVersion
    {
    }
}
