// Stands in for the Tapjoy offer-wall SDK (TapjoyUnity.Tapjoy): connecting always works.
using UnityEngine;

namespace TapjoyUnity
{
	public static class Tapjoy
	{
		public static bool IsConnected { get; private set; }

		public static void Connect()
		{
			IsConnected = true;
			Host.Output.WriteLine("tapjoy: connected");
		}
	}
}
