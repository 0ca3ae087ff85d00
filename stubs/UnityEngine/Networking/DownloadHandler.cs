// Stands in for UnityEngine.Networking.DownloadHandler: what a request does with the reply body.
using System;
using System.Text;

namespace UnityEngine.Networking
{
	public class DownloadHandler : IDisposable
	{
		byte[] m_data;

		public bool isDone { get; private set; }
		public virtual byte[] data { get { return m_data; } }
		public string text { get { var d = data; return d == null ? null : Encoding.UTF8.GetString(d); } }

		// success: the reply was 2xx/3xx (a file is written only then).
		internal virtual void Receive(byte[] body, bool success)
		{
			m_data = body;
			isDone = true;
		}

		public void Dispose() { }
	}
}
