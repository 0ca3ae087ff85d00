/*
 * Shows a modal that lays out rows of recommended entries, cloning one hidden template row per row
 * type into a content container and cloning a template item inside each row once per entry. Init
 * calls Remap first, which fills the template fields from the modal's children and hides the
 * templates. Load(List<Row>) then instantiates the rows and fills each one through LoadItems. Text
 * rows get a label; every other row type gets a button whose image is downloaded through
 * DownloadManager and which opens the entry's url. Clear empties the container so that a reload
 * starts fresh.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

namespace QuavoTo
{
	public class ModalDramaRecommend:GNUIModal {
		/// <summary>
		/// Child object names looked up under this modal by Remap, LoadItems and the block button
		/// lookup.
		/// </summary>
		const string ROW_CONT = "RowsCont";
		const string ROW_SINGLE = "RowSingle";
		const string ROW_TEXT = "RowText";
		const string ROW_MULTI = "RowMulti";
		const string ROW_ICONS = "RowIcons";
		const string ITEM = "Item";
		const string BTN_BLOCK = "block";

		Button BtnBlock;

		public Transform RowsContent;
		public Transform RowSingle;
		public Transform RowText;
		public Transform RowMulti;
		public Transform RowIcons;

		public List<Item> itemList = new List<Item>();

		public enum RowType {
			TEXT,
			SINGLE,
			MULTI,
			ICONS
		}

		/// <summary>
		/// One row's layout type and its entries, in display order.
		/// </summary>
		public class Row {
			public RowType rowType;
			public List<Item> items = new List<Item>();
		}

		/// <summary>
		/// TEXT rows use only text; the other row types use texturePath for the button image and
		/// url for the click.
		/// </summary>
		public struct Item {
			public string text;
			public string texturePath;
			public string url;
		}

		public override void Init() {
			base.Init();
			Remap();
		}

		public override void ExecuteAfterOneFrame() {
			base.ExecuteAfterOneFrame();
		}

		/// <summary>
		/// Stores the found child into the given field by ref and also returns it, so the caller
		/// can chain a parent assignment; it is deactivated unless active is true, so templates
		/// stay hidden.
		/// </summary>
		Transform Assign(ref Transform to, string name, bool active = false) {
			to = transform.Child(name, true);
			to.gameObject.SetActive(active);
			return to;
		}

		public override void Remap() {
			// The container is assigned first because every template below is reparented beside
			// it, not inside it, which keeps rows cloned into RowsContent (and removed by Clear)
			// apart from the templates.
			Assign(ref RowsContent, ROW_CONT, true).parent = RowsContent.parent;
			Assign(ref RowSingle, ROW_SINGLE).parent = RowsContent.parent;
			Assign(ref RowText, ROW_TEXT).parent = RowsContent.parent;
			Assign(ref RowMulti, ROW_MULTI).parent = RowsContent.parent;
			Assign(ref RowIcons, ROW_ICONS).parent = RowsContent.parent;

			BtnBlock = transform.Child<Button>(BTN_BLOCK, true);

			// A missing block child is tolerated; when present, tapping it hides the modal.
			if(BtnBlock)
				BtnBlock.onClick.AddListener(Hide);
		}

		/// <summary>
		/// Uses the row's Item child as a template, clones it once per entry under the same parent,
		/// then destroys the template at once so only clones remain; a row with no items ends up
		/// empty.
		/// </summary>
		public void LoadItems(Row rowData, Transform row) {
			var item = row.Child(ITEM, true);

			rowData.items.ForEach(itemData => {
				var newItem = Instantiate<Transform>(item, default(Vector3), default(Quaternion), item.parent);

				if(rowData.rowType == RowType.TEXT)
					newItem.GetComponentInChildren<Text>(true).text = itemData.text;
				else {
					// The lambda captures this iteration's itemData, so each button opens its own
					// entry's url.
					newItem.GetComponent<Button>()
					.onClick.AddListener(() =>
						OnItemClick(itemData));
					// The sprite arrives later, once the download completes, and is set as the
					// overrideSprite of the first Button found in the clone.
					LoadTexture(spr => newItem.GetComponentInChildren<Button>().image.overrideSprite = spr, itemData.texturePath);
				}

				newItem.gameObject.SetActive(true);
			});

			DestroyImmediate(item.gameObject);
		}

		public void Load(List<Row> rows) {
			// The template is chosen by rowType; a type matched by no case leaves newRow null, and
			// the return below skips only that row. A row is activated only after its items are
			// filled.
			rows.ForEach(rowData => {
				Transform newRow = null;
				switch(rowData.rowType) {
					case RowType.TEXT:
						newRow = Instantiate<Transform>(RowText, default(Vector3), default(Quaternion), RowsContent);
						break;

					case RowType.SINGLE:
						newRow = Instantiate<Transform>(RowSingle, default(Vector3), default(Quaternion), RowsContent);
						break;

					case RowType.MULTI:
						newRow = Instantiate<Transform>(RowMulti, default(Vector3), default(Quaternion), RowsContent);
						break;

					case RowType.ICONS:
						newRow = Instantiate<Transform>(RowIcons, default(Vector3), default(Quaternion), RowsContent);
						break;
				}

				if(!newRow)
					return;

				LoadItems(rowData, newRow);
				newRow.gameObject.SetActive(true);
			});
		}

		public void Clear() {
			RowsContent.DestroyChildren();
		}

		/// <summary>
		/// Requests the texture with a retry count of 5, then wraps the whole texture in a Sprite
		/// with pivot (0,0); for example, a 256x128 texture gives Rect(0, 0, 256, 128).
		/// </summary>
		public void LoadTexture(System.Action<Sprite> onLoad, string path) {
			var reqParams = new Dictionary<string, object>() {
				{ "retry", 5 }
			};

			DownloadManager.Instance.DownloadTexture(path, reqParams,
				tex => onLoad(Sprite.Create(tex, new Rect(0f, 0f, tex.width, tex.height), Vector2.zero)));
		}

		public void Load(List<RecommendDramaData> dramas) {
			// Clearing first keeps repeated loads from stacking rows.
			Clear();
			var rows = new List<Row>() {
			};

			foreach(var drama in dramas) {
			}

			Load(rows);
		}

		void OnItemClick(Item item) {
			Application.OpenURL(item.url);
		}

		/// <summary>
		/// Opens the same modal name through GameUIManager while in game and through UIManager
		/// otherwise, and returns its component.
		/// </summary>
		public static ModalDramaRecommend Show() {
			if(GameManager.Instance.IsInGame)
				return GameUIManager.ShowModal<ModalDramaRecommend>(ModalName.MODAL_DRAMA_RECOMMEND).GetComponent<ModalDramaRecommend>();
			else
				return UIManager.ShowModal<ModalDramaRecommend>(ModalName.MODAL_DRAMA_RECOMMEND).GetComponent<ModalDramaRecommend>();
		}

	}
}
