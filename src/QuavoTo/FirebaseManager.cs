/*
 * Sends Firebase Analytics events. The First* methods go through MarkSent, which keeps a
 * PlayerPrefs flag for each event name so that the event is sent at most once per device.
 * LogChapterEnd sends every time it is called.
 */
using Firebase.Analytics;
using UnityEngine;

namespace QuavoTo
{
	/// <summary>
	/// Firebase Analytics へのイベント送信。First〜 は端末で最初の一回だけ送る
	/// </summary>
	public static class FirebaseManager
	{
		private const string SENT_KEY = "firebase_sent_";

		public static void LogFirstDownloadStart()
		{
			LogOnce("first_download_start");
		}

		public static void LogFirstDownloadEnd()
		{
			LogOnce("first_download_end");
		}

		public static void LogFirstChapterEnd()
		{
			LogOnce("first_chapter_end");
		}

		public static void LogFirstDrama(int dramaId)
		{
			// The flag is keyed only by the event name, so only the first drama's id is ever
			// reported.
			if (MarkSent("first_drama"))
			{
				FirebaseAnalytics.LogEvent("first_drama", "drama_id", dramaId);
			}
		}

		public static void LogChapterEnd(int chapterId)
		{
			FirebaseAnalytics.LogEvent("chapter_end", "chapter_id", chapterId);
		}

		private static void LogOnce(string eventName)
		{
			if (MarkSent(eventName))
			{
				FirebaseAnalytics.LogEvent(eventName);
			}
		}

		// まだ送っていなければ送った印をつけて true
		private static bool MarkSent(string eventName)
		{
			// The PlayerPrefs key is SENT_KEY followed by the event name, for example
			// firebase_sent_first_chapter_end.
			if (PlayerPrefs.GetInt(SENT_KEY + eventName, 0) != 0)
			{
				return false;
			}
			PlayerPrefs.SetInt(SENT_KEY + eventName, 1);
			// The flag is saved before the event is logged, so a later crash cannot cause the
			// event to be sent a second time.
			PlayerPrefs.Save();
			return true;
		}
	}
}
