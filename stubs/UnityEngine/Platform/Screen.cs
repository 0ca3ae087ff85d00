// Stands in for UnityEngine.Screen: size from UNITY_SCREEN (WIDTHxHEIGHT, default 1080x1920), turned when the
// game fixes the orientation; SetResolution overrides it.
using System;

namespace UnityEngine
{
	public static partial class Screen
	{
		static int setWidth, setHeight;
		static ScreenOrientation m_orientation = ScreenOrientation.AutoRotation;

		static void Size(out int w, out int h, bool display = false)
		{
			w = 1080; h = 1920;
			var parts = (Environment.GetEnvironmentVariable("UNITY_SCREEN") ?? "").Split('x', 'X');
			if (parts.Length == 2 && int.TryParse(parts[0], out var pw) && int.TryParse(parts[1], out var ph)) { w = pw; h = ph; }
			if (setWidth > 0 && !display) { w = setWidth; h = setHeight; return; }
			bool landscape = m_orientation == ScreenOrientation.LandscapeLeft || m_orientation == ScreenOrientation.LandscapeRight;
			bool portrait = m_orientation == ScreenOrientation.Portrait || m_orientation == ScreenOrientation.PortraitUpsideDown;
			if ((landscape && w < h) || (portrait && w > h)) { var t = w; w = h; h = t; }
		}

		public static int width { get { Size(out var w, out _); return w; } }
		public static int height { get { Size(out _, out var h); return h; } }
		/// <summary>
		/// This stub always returns the whole screen, while Unity on a device with a notch or
		/// rounded corners gives a smaller rect.
		/// </summary>
		public static Rect safeArea { get { return new Rect(0f, 0f, width, height); } }

		public static Resolution currentResolution
		{
			get
			{
				Size(out var w, out var h, true);
				return new Resolution { width = w, height = h };
			}
		}

		public static ScreenOrientation orientation
		{
			// With AutoRotation, this stub picks Portrait or LandscapeLeft from the width and
			// height, while Unity reports the device's actual orientation.
			get { return m_orientation != ScreenOrientation.AutoRotation ? m_orientation : width < height ? ScreenOrientation.Portrait : ScreenOrientation.LandscapeLeft; }
			set { m_orientation = value; }
		}
		public static bool autorotateToPortrait { get; set; } = true;
		public static bool autorotateToPortraitUpsideDown { get; set; } = true;
		public static bool autorotateToLandscapeLeft { get; set; } = true;
		public static bool autorotateToLandscapeRight { get; set; } = true;
		public static int sleepTimeout { get; set; } = -2;

		public static void SetResolution(int width, int height, bool fullscreen)
		{
			setWidth = width;
			setHeight = height;
		}

		internal static void Reset()
		{
			setWidth = setHeight = 0;
			m_orientation = ScreenOrientation.AutoRotation;
			autorotateToPortrait = autorotateToPortraitUpsideDown = autorotateToLandscapeLeft = autorotateToLandscapeRight = true;
			sleepTimeout = -2;
		}
	}
}
