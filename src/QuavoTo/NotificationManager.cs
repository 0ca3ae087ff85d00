using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace QuavoTo
{
    /// <summary>
    /// 通知マネージャー
    /// </summary>
    public class NotificationManager : SingletonMonoBehaviour<NotificationManager>
    {

        new public void Awake()
        {
            if (this != SingletonMonoBehaviour<NotificationManager>.Instance)
            {
                Destroy(this);
                return;
            }

			Init();
        }

        /// <summary>
        /// 初期化
        /// </summary>
        public void Init()
        {
            
        }

        /// <summary>
        /// 通知を追加
		/// アプリが閉じたり、バックグラウンドに入っても通知
        /// </summary>
        /// <param name="_body">本文</param>
        /// <param name="_title">タイトル</param>
        /// <param name="delay">遅延秒数</param>
        /// <param name="notificationID">通知ID</param>
        public void Notify(string _body, string _title, long delay, int notificationID)
        {
            AndroidLocalNotification.SendNotification(notificationID, delay * 1000, _title, _body);
        }
        public void Notify(string _body, string _title, long delay, Dictionary<string, string> _userInfo = null)
        {
            AndroidLocalNotification.SendNotification(delay * 1000, _title, _body);
        }

        /// <summary>
        /// トースト通知を追加
        /// アプリが実行中の場合のみ、画面の端'っこにメッセージが出ます
        /// </summary>
        /// <param name="_body">本文</param>
        /// <param name="milliseconds">表示秒数(1000 = 1秒)</param>
        public void ToastNotify(string _body, int milliseconds = 1500)
        {
            AndroidLocalNotification.ToastNotification(_body, milliseconds);
        }

        /// <summary>
        /// 通知を削除
        /// </summary>
        /// <param name="notificationID">通知時に指定した通知ID</param>
        public void ClearNotification(int notificationID)
        {
            AndroidLocalNotification.CancelNotification(notificationID);
        }

        // Use this for initialization
        void Start()
        {

        }

        // Update is called once per frame
        void Update()
        {

        }
    }
}
