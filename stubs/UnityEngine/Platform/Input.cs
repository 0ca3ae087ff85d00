// Stands in for UnityEngine.Input: state fed by the player or a test, one press lasting one frame.
using System.Collections.Generic;

namespace UnityEngine
{
	public static partial class Input
	{
		static readonly HashSet<KeyCode> pendingKeys = new HashSet<KeyCode>(), keysDown = new HashSet<KeyCode>();
		static readonly HashSet<int> pendingButtons = new HashSet<int>(), buttonsDown = new HashSet<int>();

		public static Vector3 mousePosition { get; private set; }
		public static DeviceOrientation deviceOrientation { get; set; } = DeviceOrientation.Unknown;

		public static bool anyKeyDown { get { return keysDown.Count > 0 || buttonsDown.Count > 0; } }
		public static bool GetKeyDown(KeyCode key) { return keysDown.Contains(key); }
		public static bool GetMouseButtonDown(int button) { return buttonsDown.Contains(button); }

		// Stand-in only: the key counts as pressed during the next frame.
		public static void SimulateKeyDown(KeyCode key) { pendingKeys.Add(key); }

		// Stand-in only: a touch (mouse button) at a screen position, pressed during the next frame.
		public static void SimulateMouseDown(Vector2 position, int button = 0)
		{
			mousePosition = position;
			pendingButtons.Add(button);
		}

		internal static void BeginFrame()
		{
			keysDown.UnionWith(pendingKeys);
			buttonsDown.UnionWith(pendingButtons);
			pendingKeys.Clear();
			pendingButtons.Clear();
		}

		internal static void EndFrame()
		{
			keysDown.Clear();
			buttonsDown.Clear();
		}

		internal static void Reset()
		{
			pendingKeys.Clear();
			pendingButtons.Clear();
			EndFrame();
			mousePosition = Vector3.zero;
			deviceOrientation = DeviceOrientation.Unknown;
		}
	}
}
