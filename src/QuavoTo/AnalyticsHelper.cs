/*
 * Queues analytics items on the user data manager, saves them, and sends the whole queue in one
 * AN_COMMON request when a token exists. Sync sends a snapshot, and on reply it removes only those
 * items. Entries pushed in the meantime remain and go out in the recursive Sync that follows.
 * IsAnalyticsSyncing keeps a second request from starting while one is out.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using MsgPack;

namespace QuavoTo
{
	/// <summary>
	/// 分析データを UserDataManager.Analytics に溜めて保存し、ログイン中ならまとめてサーバーへ送る (AN_COMMON)。
	/// 送れたものはキューから消し、失敗したものは次の PushData で送り直す
	/// </summary>
	public static class AnalyticsHelper
	{
		// 溜めておく最大件数 (超えたら古いものから捨てる)
		private const int MAX_ITEMS = 500;

		public static void PushData(AnalyticsDataBase data)
		{
			UserDataManager udm = SingletonMonoBehaviour<UserDataManager>.Instance;
			if (data == null || udm == null)
			{
				return;
			}

			List<AnalyticsDataBase> items = udm.Analytics.Items;
			items.Add(data);
			if (items.Count > MAX_ITEMS)
			{
				// The oldest items are dropped: with 503 queued, the first 3 are removed, leaving
				// 500.
				items.RemoveRange(0, items.Count - MAX_ITEMS);
			}
			udm.SaveAnalyticsData();
			Sync(udm);
		}

		public static bool ValidateSize(AnalyticsData data)
		{
			return data != null && data.Items.Count <= MAX_ITEMS;
		}

		private static void Sync(UserDataManager udm)
		{
			ApiManager api = SingletonMonoBehaviour<ApiManager>.Instance;
			NetworkManager net = SingletonMonoBehaviour<NetworkManager>.Instance;
			if (udm.IsAnalyticsSyncing || api == null || net == null || string.IsNullOrEmpty(net.Token) || udm.Analytics.Items.Count == 0)
			{
				return;
			}

			var sending = new List<AnalyticsDataBase>(udm.Analytics.Items);
			var request = new MessagePackObject[] { ApiDefine.AN_COMMON, new MessagePackObject(sending.Select(Pack).ToList()) };
			udm.IsAnalyticsSyncing = true;
			api.SendRequest(request, reply => {
				// udm is a Unity object, and this check skips the work if it was destroyed while
				// the request was out.
				if (!udm) return;
				udm.IsAnalyticsSyncing = false;
				foreach (var d in sending)
				{
					udm.Analytics.Items.Remove(d);
				}
				udm.SaveAnalyticsData();
				Sync(udm);
			}, () => {
				if (udm) udm.IsAnalyticsSyncing = false;
			});
		}

		// {type, id, 公開フィールド...}
		private static MessagePackObject Pack(AnalyticsDataBase data)
		{
			var map = new MessagePackObjectDictionary();
			map["type"] = data.type;
			// Every public instance field, id included, is added under its field name; type is a
			// property, so it is set separately above.
			foreach (FieldInfo f in data.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
			{
				map[f.Name] = MessagePackObject.FromObject(f.GetValue(data));
			}
			return new MessagePackObject(map);
		}
	}
}
