// Stands in for UnityEngine.Time: simulated clock, advanced by Host.Frame.
namespace UnityEngine
{
	public static partial class Time
	{
		public static float time { get; private set; }
		public static float deltaTime { get; private set; } = 1f / 60f;
		/// <summary>
		/// This stub advances it only by simulated frames, unlike Unity's wall-clock value.
		/// </summary>
		public static float realtimeSinceStartup { get; private set; }
		public static int frameCount { get; private set; }

		internal static void Advance(float dt)
		{
			frameCount++;
			deltaTime = dt;
			time += deltaTime;
			realtimeSinceStartup += dt;
		}

		internal static void Reset()
		{
			time = realtimeSinceStartup = 0f;
			frameCount = 0;
			deltaTime = 1f / 60f;
		}
	}
}
