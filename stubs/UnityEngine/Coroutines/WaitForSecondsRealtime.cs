// Stands in for UnityEngine.WaitForSecondsRealtime: resumes after unscaled simulated seconds.
namespace UnityEngine
{
	public class WaitForSecondsRealtime : CustomYieldInstruction
	{
		internal readonly float m_Seconds;
		internal float until = -1f;

		public WaitForSecondsRealtime(float time) { m_Seconds = time; }

		public override bool keepWaiting
		{
			get
			{
				if (until < 0f) until = Time.realtimeSinceStartup + m_Seconds;
				if (Time.realtimeSinceStartup < until - 1e-5f) return true;
				until = -1f;
				return false;
			}
		}
	}
}
