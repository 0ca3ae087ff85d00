// Stands in for UnityEngine.Video.VideoClip's name and length (read from the MP4 movie header; 0 when unknown).
using System.IO;

namespace UnityEngine.Video
{
	public partial class VideoClip
	{
		double m_length = -1;

		public override string name
		{
			get { var n = base.name; return string.IsNullOrEmpty(n) && path != null ? Path.GetFileNameWithoutExtension(path) : n; }
			set { base.name = value; }
		}

		public double length { get { if (m_length < 0) m_length = Mp4Length(); return m_length; } }

		/// <summary>
		/// Length comes from the file's first mvhd box, and is 0 if that box or the file is absent;
		/// Unity reads it from the imported clip.
		/// </summary>
		double Mp4Length()
		{
			if (path == null || !File.Exists(path)) return 0;
			var d = File.ReadAllBytes(path);
			for (int i = 0; i + 36 <= d.Length; i++)
			{
				if (d[i] != 'm' || d[i + 1] != 'v' || d[i + 2] != 'h' || d[i + 3] != 'd') continue;
				bool v1 = d[i + 4] == 1;
				ulong scale = Be(d, i + (v1 ? 24 : 16), 4), duration = Be(d, i + (v1 ? 28 : 20), v1 ? 8 : 4);
				return scale == 0 ? 0 : (double)duration / scale;
			}
			return 0;
		}

		static ulong Be(byte[] d, int at, int n)
		{
			ulong v = 0;
			for (int k = 0; k < n; k++) v = (v << 8) | d[at + k];
			return v;
		}
	}
}
