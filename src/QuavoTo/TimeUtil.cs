using System;

namespace QuavoTo
{
	public static class TimeUtil
	{
		// UNIX 秒
		public static double SecondsSinceEpoch
		{
			// Current UTC Unix time, keeping milliseconds as the fraction.
			get { return DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() / 1000.0; }
		}
	}
}
