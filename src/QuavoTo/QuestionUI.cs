/*
 * Builds the choice list and handles picking. Load creates one row per choice, named in order.
 * AddRow decides whether each row is free, owned, buyable or locked. A tap either chooses, through
 * Choose, or buys through Unlock, which calls Choose after the purchase succeeds. Choose reports
 * the pick to the server unless in editor mode, hides the view, and runs the choice on the engine.
 */
using UnityEngine;
using UnityEngine.UI;
using QuavoTo.V1;

namespace QuavoTo
{
	/// <summary>
	/// 選択肢の画面: "Content" に選択肢ごとの行 (QuestionChoice、@if(key) 付きは PremiumChoice) を作る。
	/// プレミアムの行はキーのローカル商品を持っていれば選べる。持っていなければタップでその商品を
	/// チケット（種別 0, 2）かルビー（種別 1, 3）で解放してから選ぶ。売られていないキーは選べない
	/// </summary>
	public class QuestionUI : GNUIGameComponent
	{
		const string CONTENT = "Content";
		const string LABEL = "Text";
		const string COST = "Cost";
		const string LOCK = "Lock";

		/// <summary>
		/// Set by the first Choose, so repeated taps cannot send or run a choice twice.
		/// </summary>
		bool m_Picked;

		public void Load(ChoiceStartCommand choiceStart)
		{
			var content = transform.Child(CONTENT, true) ?? transform;
			for (int i = 0; i < choiceStart.choices.Count; i++)
			{
				// Names are numbered from 1, so the first row is Choice1.
				AddRow(content, choiceStart.choices[i], "Choice" + (i + 1));
			}
		}

		/// <summary>
		/// 行の名前は上から Choice1, Choice2, ...
		/// </summary>
		void AddRow(Transform content, ChoiceCommand choice, string name)
		{
			// A choice with a key is premium and uses the premium row prefab.
			bool premium = !string.IsNullOrEmpty(choice.Key);
			var row = PrefabManager.LoadPrefab(premium ? ENGINE_V1_COMPONENT.PREMIUM_UI_CHOICE : ENGINE_V1_COMPONENT.QUESTION_UI_CHOICE, content);
			// Choices whose prefab fails to load get no row.
			if (row == null)
			{
				return;
			}
			row.name = name;
			var label = row.transform.Child<Text>(LABEL, true);
			if (label != null)
			{
				label.SetText(GameManager.ReplacePlayerName(choice.Text));
			}

			int episodeId = GameManager.Instance.LoadedSaveData.EpisodeId;
			// Non-premium choices always count as owned.
			bool owned = !premium || MasterDataManager.Instance.IsPurchasedProduct(episodeId, choice.Key);
			// Looked up only when not owned. It stays null when no local product exists for the
			// key.
			var product = owned ? null : MasterDataManager.Instance.GetLocalProduct(episodeId, choice.Key);
			if (premium)
			{
				var cost = row.transform.Child<Text>(COST, true);
				if (cost != null)
				{
					// Shows the ticket or ruby price. The cost is blank when nothing is sold.
					cost.SetText(product == null ? string.Empty : Price(product).ToString());
				}
				var mark = row.transform.Child(LOCK, true);
				if (mark != null)
				{
					// The lock mark shows while the choice is not owned.
					mark.gameObject.SetActive(!owned);
				}
			}

			var button = row.GetComponentInChildren<Button>(true);
			if (button == null)
			{
				return;
			}
			// A premium key that is neither owned nor sold leaves the button disabled.
			button.interactable = owned || product != null;
			// owned and product are captured when the row is built.
			button.onClick.AddListener(() =>
			{
				if (owned)
				{
					Choose(choice);
				}
				else
				{
					Unlock(choice, product);
				}
			});
		}

		static bool IsTicket(LocalProductMasterData product)
		{
			// Even TypeIDs cost tickets, and odd ones cost rubies. For example, type 2 costs
			// tickets and type 3 costs rubies.
			return product.TypeID % 2 == 0;
		}

		static int Price(LocalProductMasterData product)
		{
			return IsTicket(product) ? product.Tickets : product.Rubies;
		}

		void Unlock(ChoiceCommand choice, LocalProductMasterData product)
		{
			var status = UserDataManager.Instance.UserStatus;
			// For example, a ticket product priced 3 with 2 tickets held opens the
			// not-enough-ticket modal, and nothing is bought.
			if ((IsTicket(product) ? status.TicketNum : status.Ruby) < Price(product))
			{
				if (IsTicket(product))
				{
					GlobalSceneManager.ShowModal<ModalNotEnoughTicket>(ModalName.MODAL_NOT_ENOUGH_TICKET, null, null, true);
				}
				else
				{
					GlobalSceneManager.ShowModal<ModalNotEnoughRuby>(ModalName.MODAL_NOT_ENOUGH_RUBY, null, null, true);
				}
				return;
			}
			var loading = GlobalSceneManager.ShowLoading();
			ApiManager.Instance.RequestLocalPurchase(product, 1, () =>
			{
				if (loading != null)
				{
					loading.Hide();
				}
				// Chooses only if the master data lists the product as purchased after the request
				// returns.
				if (MasterDataManager.Instance.IsPurchasedProduct(product.EpisodeId, product.Key))
				{
					Choose(choice);
				}
			}, () =>
			{
				if (loading != null)
				{
					loading.Hide();
				}
				// On failure, the loading modal closes and a purchase-failed message appears; no
				// choice is made.
				GlobalSceneManager.ShowMessageModal(MasterDataManager.Instance.I18N(TextKeys.PURCHASE_FAILED));
			});
		}

		/// <summary>
		/// 選んだことをサーバーに送り、画面を閉じて選択肢の先へ進める
		/// </summary>
		void Choose(ChoiceCommand choice)
		{
			if (m_Picked)
			{
				return;
			}
			m_Picked = true;
			var save = GameManager.Instance.LoadedSaveData;
			if (!EditorInteractManager.IsInEditorMode())
			{
				ApiManager.Instance.RequestUserChoice(new UserChoiceRequest
				{
					drama_id = save.DramaId,
					episode_id = save.EpisodeId,
					chapter_id = save.ChapterId,
					command_id = choice.Id,
					key = choice.Key ?? string.Empty,
				});
			}
			Hide();
			// The view is hidden before the engine moves on to the choice's branch.
			choice.Execute(GameManager.Instance.Engine);
		}
	}
}
