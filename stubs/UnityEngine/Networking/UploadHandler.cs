// Stands in for UnityEngine.Networking.UploadHandler: the body a request sends.
using System;

namespace UnityEngine.Networking
{
	public class UploadHandler : IDisposable
	{
		internal byte[] m_data;

		public byte[] data { get { return m_data; } }
		public string contentType { get; set; }

		public void Dispose() { }
	}
}
