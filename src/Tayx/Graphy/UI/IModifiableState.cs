/*
 * Lets a Graphy module be switched to a new GraphyManager.ModuleState.
 */
namespace Tayx.Graphy.UI
{
    public interface IModifiableState
    {
        void SetState(GraphyManager.ModuleState newState);
    }
}
