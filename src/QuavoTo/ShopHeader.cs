/*
 * Show loads the header on first use and afterwards only reparents the stored instance; Close
 * hides it and drops the reference, so the next Show loads a fresh one. Init adds the ruby and
 * ticket items as children.
 */
using UnityEngine;

namespace QuavoTo
{
	/// <summary>
	/// ルビーとチケットの所持数を出す共通ヘッダー。アプリ内に1つだけで、Show のたびに指定の親の一番上へ移る
	/// </summary>
	public class ShopHeader : GNUIComponent
	{
		static ShopHeader instance;

		public override void Init()
		{
			base.Init();
			GNUIManager.LoadUIBase<HeaderRubyItem>(ENGINE_V1_COMPONENT.SHOP_HEADER_RUBY_ITEM, transform);
			GNUIManager.LoadUIBase<HeaderTicketItem>(ENGINE_V1_COMPONENT.SHOP_HEADER_TICKET_ITEM, transform);
		}

		public static void Show(Transform parent)
		{
			if (instance == null)
			{
				instance = GNUIManager.LoadUIBase<ShopHeader>(HeaderName.SHOP_HEADER, parent) as ShopHeader;
			}
			else
			{
				// worldPositionStays false keeps the header's local layout relative to the new
				// parent.
				instance.transform.SetParent(parent, false);
			}
			if (instance != null)
			{
				instance.transform.SetAsLastSibling();
			}
		}

		/// <summary>
		/// 表示中のヘッダーを閉じる（なければ何もしない）
		/// </summary>
		public static void Close()
		{
			if (instance != null)
			{
				instance.Hide();
			}
			instance = null;
		}
	}
}
