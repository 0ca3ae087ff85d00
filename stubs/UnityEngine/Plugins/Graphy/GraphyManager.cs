// Stands in for the Graphy performance overlay plug-in's GraphyManager: the module state and position types its UI interfaces name.
using UnityEngine;

namespace Tayx.Graphy
{
	public class GraphyManager : MonoBehaviour
	{
		public enum ModuleState { FULL, TEXT, BASIC, BACKGROUND, OFF }
		public enum ModulePosition { TOP_RIGHT, TOP_LEFT, BOTTOM_RIGHT, BOTTOM_LEFT, FREE }
	}
}
