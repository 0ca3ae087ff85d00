/*
 * Shows weighted house ads and the Tapjoy offer wall, and logs completed purchases to metrics.
 * ShowAdData picks one ad for a placement and guarantees the caller hears about the close.
 * RequestOfferWall subscribes to the static placement events and removes both handlers on the
 * first result for its own placement.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using TapjoyUnity;

namespace QuavoTo
{
	/// <summary>
	/// 広告: 自社広告 (UserDataManager.AdDataList) のインタースティシャルと Tapjoy のオファーウォール
	/// </summary>
	public class AdManager : SingletonMonoBehaviour<AdManager>
	{
		const string OFFER_WALL_PLACEMENT = "offerwall";
		const string PURCHASE_METRICS_KEY = "purchase";

		static readonly Random random = new Random();

		public void Awake()
		{
			if (this != SingletonMonoBehaviour<AdManager>.Instance)
			{
				Destroy(this);
			}
		}

		/// <summary>
		/// at で出す広告を Weight の重みで一つ選んで ModalAd で見せる。
		/// onClosed は必ず一度呼ぶ (広告が無ければすぐ、あれば閉じたとき)
		/// </summary>
		public void ShowAdData(string at, Action onClosed)
		{
			// This guard keeps onClosed from running more than once when close is reached from
			// more than one path, such as ModalAd and the catch.
			bool closed = false;
			Action close = () => {
				if (closed) return;
				closed = true;
				if (onClosed != null) onClosed();
			};

			UserDataManager udm = SingletonMonoBehaviour<UserDataManager>.Instance;
			var ads = udm == null ? new List<AdData>() : udm.AdDataList
				.Where(ad => ad.Weight > 0 && ad.AtList != null && ad.AtList.Contains(at)).ToList();
			int total = ads.Sum(ad => ad.Weight);
			if (total <= 0)
			{
				close();
				return;
			}

			// Weighted draw: First subtracts each weight until pick goes negative. With weights 3
			// and 1 (total 4), pick 0 to 2 selects the first ad. Pick 3 falls through to the
			// second, because 3-3=0 is not negative and then 0-1=-1 is.
			int pick = random.Next(total);
			AdData data = ads.First(ad => (pick -= ad.Weight) < 0);
			try
			{
				ModalAd.Show(data, at, close);
			}
			catch (Exception e)
			{
				UnityEngine.Debug.LogException(e);
				close();
			}
		}

		/// <summary>
		/// オファーウォールを出す。出せたら ok、コンテンツが無いか失敗なら ng
		/// </summary>
		public void RequestOfferWall(Action ok, Action ng)
		{
			if (!Tapjoy.IsConnected)
			{
				Tapjoy.Connect();
			}

			TJPlacement placement = TJPlacement.CreatePlacement(OFFER_WALL_PLACEMENT);
			// These start as null so each lambda can refer to the other and unsubscribe both.
			Action<TJPlacement> onSuccess = null;
			Action<TJPlacement, string> onFailure = null;
			Action<Action> finish = cb => {
				TJPlacement.OnRequestSuccess -= onSuccess;
				TJPlacement.OnRequestFailure -= onFailure;
				if (cb != null) cb();
			};
			// The events are static and shared by every placement, so results for other placements
			// are ignored.
			onSuccess = p => { if (p == placement) finish(p.IsContentAvailable() ? ok : ng); };
			onFailure = (p, error) => { if (p == placement) finish(ng); };
			TJPlacement.OnRequestSuccess += onSuccess;
			TJPlacement.OnRequestFailure += onFailure;
			placement.RequestContent();
		}

		/// <summary>
		/// 課金の完了を計測に残す ("SKU;通貨;価格")
		/// </summary>
		public static void TrackPurchase(string storeSpecificId, string isoCurrency, double price)
		{
			MetricsAnalyticsData.PushData(PURCHASE_METRICS_KEY,
				string.Join(";", storeSpecificId, isoCurrency, price.ToString(CultureInfo.InvariantCulture)));
		}
	}
}
