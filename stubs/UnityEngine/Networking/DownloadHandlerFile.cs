// Stands in for UnityEngine.Networking.DownloadHandlerFile: writes a successful reply body to a path, creating its folders.
using System.IO;

namespace UnityEngine.Networking
{
	public sealed class DownloadHandlerFile : DownloadHandler
	{
		readonly string path;

		public DownloadHandlerFile(string path) { this.path = path; }

		public override byte[] data { get { return null; } }

		internal override void Receive(byte[] body, bool success)
		{
			base.Receive(null, success);
			if (!success) return;
			var dir = Path.GetDirectoryName(Path.GetFullPath(path));
			Directory.CreateDirectory(dir);
			File.WriteAllBytes(path, body);
		}
	}
}
