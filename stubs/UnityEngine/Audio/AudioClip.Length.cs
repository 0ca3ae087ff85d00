// Stands in for UnityEngine.AudioClip's name and length (read from a WAV header; 0 when unknown).
using System.IO;

namespace UnityEngine
{
	public partial class AudioClip
	{
		float m_length = -1f;

		public override string name
		{
			get { var n = base.name; return string.IsNullOrEmpty(n) && path != null ? Path.GetFileNameWithoutExtension(path) : n; }
			set { base.name = value; }
		}

		public float length { get { if (m_length < 0f) m_length = WavLength(); return m_length; } }

		float WavLength()
		{
			if (path == null || !File.Exists(path)) return 0f;
			var d = File.ReadAllBytes(path);
			// Only RIFF files get a length; MP3 or Ogg give 0 here, where Unity reports their
			// length.
			if (d.Length < 12 || d[0] != 'R' || d[1] != 'I' || d[2] != 'F' || d[3] != 'F') return 0f;
			long byteRate = 0, size = 0;
			for (int pos = 12; pos + 8 <= d.Length;)
			{
				string id = System.Text.Encoding.ASCII.GetString(d, pos, 4);
				long len = (uint)System.BitConverter.ToInt32(d, pos + 4);
				if (id == "fmt " && pos + 16 <= d.Length) byteRate = (uint)System.BitConverter.ToInt32(d, pos + 16);
				if (id == "data") size = len;
				pos += 8 + (int)len + (int)(len & 1);
			}
			return byteRate > 0 ? (float)size / byteRate : 0f;
		}
	}
}
