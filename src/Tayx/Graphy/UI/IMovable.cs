/*
 * Lets a Graphy module be moved to a GraphyManager.ModulePosition.
 */
namespace Tayx.Graphy.UI
{
    public interface IMovable
    {
        void SetPosition(GraphyManager.ModulePosition newModulePosition);
    }
}
