// Stands in for UnityEngine.AsyncOperation: an operation a coroutine can wait for; stand-ins complete it.
namespace UnityEngine
{
	public partial class AsyncOperation : YieldInstruction
	{
		internal bool m_done;
		internal float m_progress;

		public bool isDone { get { return m_done; } }
		public float progress { get { return m_done ? 1f : m_progress; } }

		internal void Complete() { m_progress = 1f; m_done = true; }
	}
}
