/*
 * Each content command stores the speaker and text in the permanent TextState under a new sequence
 * number. ApplyState compares that number with the applied state's number and writes to the text
 * UI only when it has changed. Force and Init clear the UI but leave both states alone.
 */
using System.Collections.Generic;

namespace QuavoTo.V1
{
	/// <summary>
	/// 台詞 ("content" [話者, 本文]) を状態にし、その状態を GameTextUI に出す（[name] はプレイヤー名に置き換える）。
	/// 台詞は永続の状態に置くので、途中から再開したときは最後に読んだ台詞が出る。状態がリセットされても
	/// 表示中の台詞は次の台詞まで残る
	/// </summary>
	public class TextResponder : CommandResponder, SceneStateManager.Module
	{
		static readonly TextResponder s_instance = new TextResponder();
		/// <summary>
		/// Counts up for the life of the singleton, so every stored line gets a new nonzero Seq,
		/// even after a state has been reset to 0.
		/// </summary>
		int m_seq;

		public static void Register()
		{
			CommandThreadV1.RegisterResponder(s_instance);
			SceneStateManager.RegisterModule(s_instance);
		}

		static GameTextUI GameText
		{
			get { return GameUIManager.IsInstantiated() ? GameUIManager.Instance.GameText : null; }
		}

		static void ClearText()
		{
			var text = GameText;
			if (text)
			{
				text.SetSpeakerName(string.Empty);
				text.SetContext(string.Empty, false);
			}
		}

		#region CommandResponder
		public bool ApplyCommandToState(string name, List<string> args, SceneStateManager.State state, CommandEngine engine)
		{
			if (name != "content" || args == null || args.Count < 2)
			{
				return false;
			}
			TextState text = state.Permanent<TextState>();
			text.Seq = ++m_seq;
			text.NickName = args[0];
			text.Text = args[1];
			return true;
		}

		public void Force(bool playing)
		{
			ClearText();
		}

		public int GetOrder()
		{
			return 100;
		}
		#endregion

		#region Module
		public void Init()
		{
			ClearText();
		}

		public bool IsReady()
		{
			return true;
		}

		public void ApplyState(CommandEngine engine, SceneStateManager.State state, SceneStateManager.State applied)
		{
			TextState current = state.Permanent<TextState>();
			TextState done = applied.Permanent<TextState>();
			var ui = GameUIManager.IsInstantiated() ? GameUIManager.Instance : null;
			// The controls are made visible on every apply, even when the line has not changed.
			if (ui != null && ui.Controls && !ui.Controls.visible)
			{
				ui.Controls.visible = true;
			}
			// Equal numbers mean the line was already shown; for example, applying twice after one
			// content command writes only once.
			if (current.Seq == done.Seq)
			{
				return;
			}
			done.Seq = current.Seq;
			done.NickName = current.NickName;
			done.Text = current.Text;
			var text = GameText;
			// With Seq 0 the applied state is updated but nothing is written, which is why the old
			// text stays on screen.
			if (current.Seq == 0 || !text)
			{
				return;
			}
			text.SetSpeakerName(GameManager.ReplacePlayerName(current.NickName));
			text.SetContext(GameManager.ReplacePlayerName(current.Text), true);
		}

		public void StateFromJSON(string json, SceneStateManager.State state)
		{
			state.permanent.FromJson<TextState>(json);
		}
		#endregion
	}
}
