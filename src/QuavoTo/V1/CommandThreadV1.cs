/*
 * Runs parsed V1 scripts. Init parses the text, Load or LoadAndStop starts the RunCommandsV1
 * coroutine, and that coroutine walks commands by CommandId. It dispatches state-changing commands
 * to a static, ordered list of responders and pauses at text, waits and choices. Commands before
 * the requested start Id are replayed silently to rebuild scene state, after which execution
 * becomes visible. ApplyState gates the visible part: its first call marks the thread
 * READY_TO_PLAY, and it blocks until Run sets PLAYING.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using QuavoTo.V1;
using System.Linq;

namespace QuavoTo.V1
{
	public class CommandThreadV1 : CommandThread
	{

		//--- Private/Protected fields
		private static List<CommandResponder> m_responders;
		
		//--- Public Methods

		public CommandThreadV1()
		{
		}

		/// <summary>
		/// Responders are static and shared by every thread. They are kept without duplicates and
		/// sorted by ascending GetOrder, so lower orders are asked first.
		/// </summary>
		public static void RegisterResponder(CommandResponder responder)
		{
			if (m_responders == null)
			{
				m_responders = new List<CommandResponder>();
			}
			if (!m_responders.Contains(responder))
			{
				m_responders.Add(responder);
				m_responders.Sort((a, b) =>
				{
					return a.GetOrder() - b.GetOrder();
				});
			}
		}

		public static void UnregisterResponder(CommandResponder responder)
		{
			if (m_responders != null)
			{
				m_responders.Remove(responder);
			}
		}

		/// <summary>
		/// Tells every responder whether this thread is currently PLAYING.
		/// </summary>
		public void Force()
		{
			if (m_responders != null)
			{
				foreach (var responder in m_responders)
				{
					responder.Force(STATUS == COMMAND_STATUS.PLAYING);
				}
			}
		}

		public override void Init(CommandEngine _engine, string text, int commandId)
		{
			base.Init(_engine, text, commandId);
			m_commands = CommandParser.Parse(text);
		}

		/// <summary>
		/// Handles one advance request in priority order: resume if paused, otherwise finish the
		/// typewriter, otherwise release a WaitInput by setting PLAYING, otherwise finish running
		/// canvas animations. Each request does only one of these.
		/// </summary>
		public override void Next()
		{
			// ポーズ中だったら再開
			if (IsPaused)
			{
				Resume();
				return;
			}

			// メッセージ表示が完了していない場合、完了させて終了
			if (SingletonMonoBehaviour<GameUIManager>.Instance.GameText.TypeWriting)
			{
				SingletonMonoBehaviour<GameUIManager>.Instance.GameText.CompleteTypeAnimation();
				return;
			}

			if (STATUS == COMMAND_STATUS.WAITING)
			{
				// 読み込み待ち解除
				STATUS = COMMAND_STATUS.PLAYING;
			}
			else
			{
				CanvasManager.FinishAnimations();
			}
		}

		/// <summary>
		/// Replays from command 1 with a fresh scene state. Commands below commandId are applied
		/// silently, so the scene matches what it would be on reaching commandId.
		/// </summary>
		public override void Load(int commandId)
		{
			CommandId = 1;
			SceneStateManager.ResetState();
			Force();
			StartCoroutine(RunCommandsV1(commandId));
		}

		/// <summary>
		/// Like Load, but the coroutine stops right after the first command past commandId, once
		/// state is applied.
		/// </summary>
		public void LoadAndStop(int commandId)
		{
			CommandId = 1;
			SceneStateManager.ResetState();
			Force();
			StartCoroutine(RunCommandsV1(commandId, true));
		}

		/// <summary>
		/// Only moves the cursor. The coroutine reads it after the current command finishes, and
		/// the choice wait loop ends when CommandId changes.
		/// </summary>
		public override void Jump(int commandId)
		{
			CommandId = commandId;
		}

		public override void Run()
		{
			// Has effect only after ApplyState has moved the thread to READY_TO_PLAY.
			if (STATUS == COMMAND_STATUS.READY_TO_PLAY)
			{
				STATUS = COMMAND_STATUS.PLAYING;
			}
			else
			{
				//エラー
			}
		}

		public override void Pause()
		{
			SingletonMonoBehaviour<GameUIManager>.Instance.Paused = true;
			IsPaused = true;
		}

		public override void Resume()
		{
			if (IsPaused)
			{
				IsPaused = false;
				SingletonMonoBehaviour<GameUIManager>.Instance.Paused = false;
			}
		}

		public override void Terminate()
		{
			// A finished thread stays END. Otherwise the running coroutine or ApplyState notices
			// TERMINATING and sets TERMINATED.
			if (STATUS != COMMAND_STATUS.END)
			{
				STATUS = COMMAND_STATUS.TERMINATING;
			}
		}
		
		//--- Coroutine
		private IEnumerator ApplyState()
		{
			// The first call after Init marks the thread ready; until Run sets PLAYING, this loop
			// holds every caller.
			if (STATUS == COMMAND_STATUS.INITIALIZING)
			{
				STATUS = COMMAND_STATUS.READY_TO_PLAY;
			}

			while (STATUS != COMMAND_STATUS.PLAYING)
			{
				// Once TERMINATED, the status is never PLAYING, so this loop keeps yielding and
				// the coroutine stays here.
				if (STATUS == COMMAND_STATUS.TERMINATING)
				{
					// 終了要求: 以降は進めず、スレッドの破棄を待つ
					STATUS = COMMAND_STATUS.TERMINATED;
				}
				yield return null;
			}

			// If there is no player name, the code prompts for one after a short delay before the
			// scene is shown.
			if (string.IsNullOrEmpty(GameManager.Instance.PlayerName))
			{
				yield return new WaitForSeconds(0.5f);
				yield return GameUIManager.OpenInputNickName(false);
			}

			// シーンの状態を反映する
			SceneStateManager.ApplyState(Engine);
			CanvasManager.ApplyLoad();
		}

		// 読み込みを行う
		private IEnumerator RunCommandsV1(int startCommand = 1, bool executeOnlyOne = false)
		{
			// Starts from CommandId, which Load resets to 1.
			var command = GetCommand(CommandId, m_commands);

			while (command != null)
			{
				// Throughout this loop, CommandId >= startCommand marks a live command; lower Ids
				// are being replayed silently.
				if (CommandId >= startCommand)
				{
					EditorInteractManager.OnCommandExecute(CommandId);
				}

				if (command.GetType() == typeof(ChoiceStartCommand))
				{
					var choiceStart = (ChoiceStartCommand)command;

					if (CommandId >= startCommand)
					{
						// Object mode: each left click hit-tests the canvas, and the choice whose
						// Text equals the hit text wins. CommandId then moves to the first command
						// of that choice's block.
						if (choiceStart.useObjects)
						{
							yield return ApplyState();

							bool choosen = false;
							while (!choosen && STATUS != COMMAND_STATUS.TERMINATING)
							{
								if (Input.GetMouseButtonDown(0))
								{
									var text = CanvasManager.HitTest();
									if (!string.IsNullOrEmpty(text))
									{
										foreach (var c in choiceStart.choices)
										{
											if (c.Text == text)
											{
												choosen = true;
												CommandId = c.Id + 1;
												break;
											}
										}
									}
								}
								yield return null;
							}
						}
						else
						{
							//オート停止
							GameManager.Instance.AutoStop();

							//選択肢表示
							GameUIManager.Instance.OpenQuestion(choiceStart);

							yield return ApplyState();

							//選択肢の結果CommandIdが変更されるまで無限ループ
							int prevCommand = CommandId;
							while (prevCommand == CommandId && STATUS != COMMAND_STATUS.TERMINATING)
							{
								yield return null;
							}
						}
					}
					else
					{
						// Replaying past a choice: with no choices the code goes straight to the
						// end, and a target at or after the end runs the last choice's block.
						if (choiceStart.choices.Count == 0)
						{
							CommandId = choiceStart.choiceEnd.Id;
						}
						else if (startCommand >= choiceStart.choiceEnd.Id)
						{
							CommandId = choiceStart.choices[choiceStart.choices.Count - 1].Id + 1;
						}
						else
						{
							// Otherwise it takes the last choice at or before the target. Example:
							// with choices at Ids 11 and 15 and a target of 17, it enters at 16. A
							// target equal to a choice Id moves startCommand to this ChoiceStart
							// and backs up one command, so the menu itself is shown live again.
							for (int i = choiceStart.choices.Count - 1; i >= 0; i--)
							{
								var id = choiceStart.choices[i].Id;
								if (id > startCommand)
								{
									continue;
								}

								if (id == startCommand)
								{
									// 選択肢後のステートを再現する
									startCommand = CommandId;
									CommandId--;
								}
								else
								{
									CommandId = id + 1;
								}
								break;
							}

							// If no branch changed CommandId, the code steps past the start so the
							// loop does not repeat it.
							if (CommandId == choiceStart.Id)
							{
								CommandId += 1;
							}
						}
					}
				}
				else if (command.GetType() == typeof(ChoiceCommand))
				{
					// Reaching a ChoiceCommand in sequence means the previous option's block has
					// finished, so the code skips to the shared end.
					var choice = (ChoiceCommand)command;
					CommandId = choice.choiceEnd.Id;
				}
				else if (command.GetType() == typeof(ChoiceRestartCommand))
				{
					var choiceRestart = (ChoiceRestartCommand)command;
					// A live restart jumps back to the ChoiceStart to ask again; during replay, or
					// at the target itself, execution continues forward.
					if (choiceRestart.choiceStart != null && CommandId > startCommand)
					{
						CommandId = choiceRestart.choiceStart.Id;
					}
					else
					{
						CommandId += 1;
					}
				}
				else if (command.GetType() == typeof(ChoiceEndCommand))
				{
					if (CommandId >= startCommand)
					{
						yield return ApplyState();
					}

					// The parser always sets Clear, so scene state is reset after each choice
					// block.
					if (((ChoiceEndCommand)command).Clear)
					{
						SceneStateManager.ResetState();
					}
					CommandId += 1;
				}
				else if (command.GetType() == typeof(SetExpressionCommand))
				{
					// Expressions are assigned only live, into the loaded save data.
					if (CommandId >= startCommand)
					{
						yield return ApplyState();

						if (GameManager.Instance.LoadedSaveData != null && GameManager.Instance.LoadedSaveData.Data != null)
						{
							var exprs = GameManager.Instance.LoadedSaveData.Data;
							exprs.Assign(((SetExpressionCommand)command).Expression);
						}
					}
					CommandId += 1;
				}
				else if (command.GetType() == typeof(ConditionStartCommand))
				{
					var condStart = (ConditionStartCommand)command;

					if (CommandId >= startCommand)
					{
						// Conditions are tried in order, and the first that holds enters its
						// block; with none, CommandId goes to the end. Without save data,
						// CommandId + 1 lands on the first ConditionCommand, which jumps to the
						// end and skips the whole if.
						if (GameManager.Instance.LoadedSaveData != null && GameManager.Instance.LoadedSaveData.Data != null)
						{
							var exprs = GameManager.Instance.LoadedSaveData.Data;

							bool jumpped = false;
							foreach (var c in condStart.conditions)
							{
								if (exprs.Compare(c.Expression))
								{
									CommandId = c.Id + 1;
									jumpped = true;
									break;
								}
							}

							if (!jumpped)
							{
								CommandId = condStart.conditionEnd.Id;
							}
						}
						else
						{
							CommandId += 1;
						}
					}
					else
					{
						// During replay the branch is chosen by the target's position, not by
						// evaluating expressions. A target at or after the end skips the if;
						// otherwise the last condition at or before the target is entered.
						if (startCommand >= condStart.conditionEnd.Id)
						{
							CommandId = condStart.conditionEnd.Id;
						}
						else
						{
							for (int i = condStart.conditions.Count - 1; i >= 0; i--)
							{
								var id = condStart.conditions[i].Id;
								if (id > startCommand)
								{
									continue;
								}

								CommandId = id + 1;

								break;
							}

							if (CommandId == condStart.Id)
							{
								CommandId += 1;
							}
						}
					}
				}
				else if (command.GetType() == typeof(ConditionCommand))
				{
					var cond = (ConditionCommand)command;
					// Reached after a branch's block ran, so the remaining branches are skipped.
					CommandId = cond.conditionEnd.Id;
				}
				else if (command.GetType() == typeof(ConditionEndCommand))
				{
					if (CommandId >= startCommand)
					{
						yield return ApplyState();
					}

					if (((ConditionEndCommand)command).Clear)
					{
						SceneStateManager.ResetState();
					}
					CommandId += 1;
				}
				else if (command.GetType() == typeof(ContentCommand))
				{
					var content = (ContentCommand)command;

					// Responders see every text line, live or replayed, as content with the
					// nickname and text; the first to return true stops the dispatch.
					if (m_responders != null)
					{
						var args = new List<string>();
						args.Add(content.NickName);
						args.Add(content.Text);
						foreach (var responder in m_responders)
						{
							if (responder.ApplyCommandToState("content", args, SceneStateManager.GetState(), Engine))
							{
								break;
							}
						}
					}

					if (CommandId >= startCommand)
					{
						yield return ApplyState();
						// Live lines show the scene and then wait for Next; replayed lines clear
						// the state immediately instead.
						yield return WaitInput();
					}
					else
					{
						SceneStateManager.GetState().ClearImmediate();
					}

					// Only lines shown live enter the history.
					if (CommandId >= startCommand && GameManager.Instance.LoadedSaveData != null && GameManager.Instance.LoadedSaveData.HistoryTextIDs != null)
					{
						GameManager.Instance.LoadedSaveData.HistoryTextIDs.Add(CommandId);
					}

					CommandId += 1;
				}
				else if (command.GetType() == typeof(FuncCommand))
				{
					var func = (FuncCommand)command;

					if (m_responders != null)
					{
						foreach (var responder in m_responders)
						{
							if (responder.ApplyCommandToState(func.Name, func.Args, SceneStateManager.GetState(), Engine))
							{
								break;
							}
						}
					}

					CommandId += 1;
				}
				else if (command.GetType() == typeof(CharacterCommand))
				{
					var character = (CharacterCommand)command;

					// Arguments go out as the name, the function, then the script arguments.
					var args = new List<string>();
					args.Add(character.Name);
					args.Add(character.FuncName);
					args.AddRange(character.Args);

					if (m_responders != null)
					{
						foreach (var responder in m_responders)
						{
							if (responder.ApplyCommandToState("character", args, SceneStateManager.GetState(), Engine))
							{
								break;
							}
						}
					}
					CommandId += 1;
				}
				else if (command.GetType() == typeof(WaitCommand))
				{
					// Waits apply only live; when both are set, the timed wait comes before the
					// input wait.
					if (CommandId >= startCommand)
					{
						yield return ApplyState();

						var cmd = (WaitCommand)command;
						if (cmd.Time > 0)
						{
							yield return new WaitForSeconds(cmd.Time);
						}

						if (cmd.WaitForInput)
						{
							yield return WaitInput();
						}
					}
					CommandId += 1;
				}
				else if (command.GetType() == typeof(ClearCommand))
				{
					SceneStateManager.ResetState();
					CommandId += 1;
				}
				else if (command.GetType() == typeof(PurchaseCommand))
				{
					// Purchase has no runtime action here.
					CommandId += 1;
				}
				else
				{
					//UI変更を伴わないデバッグ用コマンドなど
					command.Execute(Engine);
					CommandId += 1;
				}

				// A pending scene update is applied only after a live command, but the busy wait
				// below also runs during replay.
				if (CommandId >= startCommand && SceneStateManager.IsApplyRequested())
				{
					//シーン状態の更新要求が出ていたら更新する
					yield return ApplyState();
				}

				while (SceneStateManager.Busy())
				{
					//シーン状態を更新するエフェクト待ちなど
					yield return null;
				}

				// CommandId > startCommand here means the command at the target has just run.
				if (executeOnlyOne && CommandId > startCommand)
				{
					executeOnlyOne = false;
					yield return ApplyState();

					//----リピートのみ---
					// loadがTrueの時、Loadによるシーン状態の反映前にActionによってシーン状態が変更され
					// リピート画面とは異なるシーンとなってしまうので、事前に反映する。
					yield break;
				}

				// Termination is checked only between commands; the choice waits also exit on
				// TERMINATING.
				if (STATUS == COMMAND_STATUS.TERMINATING)
				{
					STATUS = COMMAND_STATUS.TERMINATED;
					yield break;
				}

				command = GetCommand(CommandId, m_commands);
			}

			// GetCommand returned null, meaning CommandId ran past the last Id.
			STATUS = COMMAND_STATUS.END;
			GameManager.Instance.EndChapter();
		}
	}
}
