// Stands in for UnityEngine.Time: simulated clock, advanced by Host.Frame.
namespace UnityEngine
{
	public static partial class Time
	{
		public static float time { get; private set; }
		public static float deltaTime { get; private set; } = 1f / 60f;
		public static float unscaledDeltaTime { get; private set; } = 1f / 60f;
		public static float realtimeSinceStartup { get; private set; }
		public static int frameCount { get; private set; }
		public static float timeScale { get; set; } = 1f;

		internal static void Advance(float dt)
		{
			frameCount++;
			unscaledDeltaTime = dt;
			deltaTime = dt * timeScale;
			time += deltaTime;
			realtimeSinceStartup += dt;
		}

		internal static void Reset()
		{
			time = realtimeSinceStartup = 0f;
			frameCount = 0;
			timeScale = 1f;
			deltaTime = unscaledDeltaTime = 1f / 60f;
		}
	}
}
