/*
 * Forwards toast, scheduled-notification and cancel requests to a native Android Java class
 * through `AndroidJavaClass` static calls. Each public method creates a fresh class wrapper, makes
 * one static call and then disposes the wrapper. Before scheduling, the Unity colors are converted
 * into the forms the native method takes: a packed RGB int for the light and a "#RRGGBB" string
 * for the background. Scheduling returns the notification id, which `CancelNotification` later
 * needs.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms.Impl;

public class AndroidLocalNotification
{
	static string fullClassName = "com.genius.nativehelper.NotificationsController";
	/// <summary>
	/// Shared by every id-generating call. `Next()` returns a non-negative int, so generated ids
	/// fall in 0 to `int.MaxValue - 1`, and nothing stops a new id from repeating an earlier one.
	/// </summary>
	static System.Random rnd = new System.Random();

	public static void ToastNotification(string _body, int milliseconds = 1500)
	{
		AndroidJavaClass notificationManager = new AndroidJavaClass(fullClassName);

		if (notificationManager != null)
		{
			// The duration crosses to the native side as an int number of milliseconds; the
			// default is 1500.
			notificationManager.CallStatic("ToastNotification", _body, milliseconds);
			notificationManager.Dispose();
		}
		else
		{
		}
	}

	/// <summary>	
	/// 通知を送る
	/// </summary>	
	/// <param name="delayMs">通知までの遅延（ミリ秒）</param>	
	/// <param name="title">タイトル文字列</param>	
	/// <param name="message">本文文字列</param>	
	/// <returns>通知ID</returns>
	public static int SendNotification(long delayMs, string title, string message, Color32? bgColor = null, string sound = "", long[] vibratePatern = null, Color? _lightColor = null, int blinkOnDur = 1000, int blinkOffDur = 1000, string largeIconBase64 = "", string smallIconBase64 = "")
	{
		// A random id lets callers schedule without tracking ids, but they must keep the returned
		// value to cancel the notification later.
		int id = rnd.Next();

		return SendNotification( id, delayMs, title, message, bgColor, sound, vibratePatern, _lightColor, blinkOnDur, blinkOffDur, largeIconBase64, smallIconBase64);
	}

	/// <summary>	
	/// 通知を送る
	/// </summary>	
	/// <param name="id">通知ID</param>	
	/// <param name="delayMs">通知までの遅延（ミリ秒）</param>	
	/// <param name="title">タイトル文字列</param>	
	/// <param name="message">本文文字列</param>	
	/// <returns>通知ID</returns>	
	public static int SendNotification(int id,long delayMs, string title, string message, Color? bgColor = null, string sound = "", long[] vibratePatern = null, Color? _lightColor = null, int blinkOnDur = 1000, int blinkOffDur = 1000, string largeIconBase64 = "", string smallIconBase64 = "")
	{
		// Converting to `Color32` gives 0–255 byte channels; the alpha channel is dropped on the
		// next line.
		Color32 lightColor = _lightColor.HasValue ? (Color32)_lightColor.Value : new Color32(255, 20, 147, 255);
		// Packs the channels as r·65536 + g·256 + b. For the default color (255, 20, 147) that is
		// 16711680 + 5120 + 147 = 16716947.
		var lightColorInt = System.Convert.ToInt32((lightColor.r * 65536) + (lightColor.g * 256) + lightColor.b);
		var notifyColor = ColorToHex(bgColor.HasValue ? bgColor.Value : Color.yellow);

		AndroidJavaClass notificationManager = new AndroidJavaClass(fullClassName);

		if (notificationManager != null)
		{
			// The light settings travel as one int array in the order [packed color, on duration,
			// off duration]. When no vibration pattern is given, a fixed six-value pattern is sent
			// instead.
			notificationManager.CallStatic("SetLocalNotification", id, delayMs, title, message, notifyColor, sound, vibratePatern == null ? new long[] { 0, 1000, 250, 500, 250, 500 } : vibratePatern, new int[] { lightColorInt, blinkOnDur, blinkOffDur }, largeIconBase64, smallIconBase64);
			notificationManager.Dispose();
		}
		else
		{
			return 0;
		}

		return id;
	}

	/// <summary>
	/// 通知を削除する
	/// </summary>
	public static void CancelNotification(int id)
	{
		AndroidJavaClass notificationManager = new AndroidJavaClass(fullClassName);

		if (notificationManager != null)
		{
			// Pass the id returned by `SendNotification` (or the one given to it) so that the same
			// native notification is cleared.
			notificationManager.CallStatic("ClearNotification", id);
			notificationManager.Dispose();
		}
		else
		{
		}
	}

	/// <summary>	
	/// 16進数変換	
	/// </summary>	
	/// <param name="color">カラー</param>	
	/// <returns>色の16進数（#000000）</returns>	
	static string ColorToHex(Color32 color)
	{
		// Each channel is formatted as two uppercase hex digits, so `Color32(255, 20, 147, 255)`
		// becomes "#FF1493".
		string hex = "#" + color.r.ToString("X2") + color.g.ToString("X2") + color.b.ToString("X2");
		return hex;
	}
}
