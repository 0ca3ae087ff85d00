/*
 * Declares a contract for objects given a loaded scene's name.
 */
namespace QuavoTo
{
    public interface GlobalSceneResponder
    {
        void OnSceneLoaded(string name);
    }

}
