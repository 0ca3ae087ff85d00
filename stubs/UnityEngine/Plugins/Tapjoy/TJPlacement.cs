// Stands in for the Tapjoy offer-wall SDK's TJPlacement: a content request answers on a later frame with no content
// (OnRequestSuccess, IsContentAvailable() false), or OnRequestFailure when not connected; so the offer wall shows nothing.
using System;
using UnityEngine;

namespace TapjoyUnity
{
	public class TJPlacement
	{
		public static event Action<TJPlacement> OnRequestSuccess;
		public static event Action<TJPlacement, string> OnRequestFailure;

		public string name { get; private set; }

		public static TJPlacement CreatePlacement(string placementName) { return new TJPlacement { name = placementName }; }

		public void RequestContent()
		{
			Host.Output.WriteLine("tapjoy: " + name + ": " + (Tapjoy.IsConnected ? "no content" : "not connected"));
			Host.Post(() =>
			{
				if (Tapjoy.IsConnected) OnRequestSuccess?.Invoke(this);
				else OnRequestFailure?.Invoke(this, "not connected");
			});
		}

		public bool IsContentAvailable() { return false; }
	}
}
