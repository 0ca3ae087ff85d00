/*
 * Turns canvas commands into a CanvasState kept in the permanent part of the scene state, then
 * pushes a copy of that state to CanvasManager. ApplyCommandToState only edits the state and calls
 * RequestApply. ApplyState then snapshots the visible and variant maps into the applied state and
 * requests them. Register connects the single instance to both CommandThreadV1 and
 * SceneStateManager, so the same instance both receives commands and handles apply calls.
 */
using System.Collections.Generic;

namespace QuavoTo.V1
{
	/// <summary>
	/// キャンバスのコマンドを状態にし (show(node, ...), hide(node, ...), @Name show[(variant)], @Name face(variant),
	/// @Name hide)、その状態を CanvasManager でシーンに反映する
	/// </summary>
	public class CanvasResponder : CommandResponder, SceneStateManager.Module
	{
		static readonly CanvasResponder s_instance = new CanvasResponder();

		public static void Register()
		{
			CommandThreadV1.RegisterResponder(s_instance);
			SceneStateManager.RegisterModule(s_instance);
		}

		#region CommandResponder
		public bool ApplyCommandToState(string name, List<string> args, SceneStateManager.State state, CommandEngine engine)
		{
			CanvasState canvas = state.Permanent<CanvasState>();
			if (name == "character")
			{
				if (args.Count < 2) return false;
				string node = args[0];
				// The third argument is optional: show without a variant keeps the variant stored
				// earlier, while face returns false without one.
				string arg = args.Count > 2 ? args[2] : null;
				switch (args[1])
				{
					case "show":
						canvas.visible[node] = true;
						if (!string.IsNullOrEmpty(arg)) canvas.variant[node] = arg;
						break;
					case "face":
						if (string.IsNullOrEmpty(arg)) return false;
						canvas.variant[node] = arg;
						break;
					case "hide":
						canvas.visible[node] = false;
						break;
					default:
						return false;
				}
			}
			else if (name == "show" || name == "hide")
			{
				// Every listed node is set; for example, show(a, b) marks both a and b visible.
				if (args == null || args.Count == 0) return false;
				foreach (var node in args)
				{
					canvas.visible[node] = name == "show";
				}
			}
			else
			{
				// Unknown commands return false without requesting an apply.
				return false;
			}
			SceneStateManager.RequestApply();
			return true;
		}

		public void Force(bool playing)
		{
			CanvasManager.Force(playing);
		}

		public int GetOrder()
		{
			return 10;
		}
		#endregion

		#region Module
		public void Init()
		{
			CanvasManager.Clear();
		}

		public bool IsReady()
		{
			return !CanvasManager.IsAnimating;
		}

		public void ApplyState(CommandEngine engine, SceneStateManager.State state, SceneStateManager.State applied)
		{
			CanvasState current = state.Permanent<CanvasState>();
			CanvasState done = applied.Permanent<CanvasState>();
			// Copies the maps rather than sharing them, so later edits to the current state cannot
			// change what was handed to CanvasManager.
			done.visible = new Dictionary<string, bool>(current.visible);
			done.variant = new Dictionary<string, string>(current.variant);
			CanvasManager.Request(done);
		}

		public void StateFromJSON(string json, SceneStateManager.State state)
		{
			state.permanent.FromJson<CanvasState>(json);
		}
		#endregion
	}
}
