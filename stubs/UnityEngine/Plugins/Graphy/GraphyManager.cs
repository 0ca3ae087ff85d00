// Stands in for the Graphy plug-in's GraphyManager: only the two nested enums src/Tayx/Graphy/UI names (no member is used).
namespace Tayx.Graphy
{
	public class GraphyManager
	{
		public enum ModuleState { }

		public enum ModulePosition { }
	}
}
