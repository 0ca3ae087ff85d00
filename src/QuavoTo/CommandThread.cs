/*
 * Base for a per-scene script runner component. It holds the parsed command list, the current
 * command Id and a status that moves from INITIALIZING through READY_TO_PLAY, PLAYING and WAITING
 * to END or TERMINATED. Subclasses supply parsing and the run loop through the abstract Jump,
 * Next, Load, Run, Pause, Resume and Terminate. The base's own Update implements auto-advance:
 * while the thread sits in WAITING, it times how long the current line has been shown and calls
 * Next once a threshold passes. Init must run first, since it sets the engine and resets status,
 * pause and auto mode.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using QuavoTo.V1;
using System.Linq;

namespace QuavoTo
{
	public abstract class  CommandThread : MonoBehaviour
	{	
		protected List<Command> m_commands;
		
		//--- Private/Protected fields
		
		private int m_commandId = 1;

		private CommandEngine engine;

		private AutoMode m_autoMode;
		private bool m_isPaused;
		
		private COMMAND_STATUS status;
		
		/// <summary>
		/// Grows every frame while auto mode is on, whatever the status, and is reset only when
		/// Update calls Next.
		/// </summary>
		private float m_autoInterval;	// 次のコマンドまでの間隔計算用
		
		private const float	AUTO_DEBUG_INTERVAL			= 0.02f;
		private float			m_autoMinTextInterval;	// テキスト表示短かったときの最低表示待ち時間
		private float			m_autoTextPerCharInterval;	// テキスト1文字表示毎に待つ時間
		
		//=========================
		public enum AutoMode
		{
			AUTO_DISABLED,
			AUTO_DEBUG,
			AUTO_NORMAL,
		}

		protected enum COMMAND_STATUS
		{
			INITIALIZING,
			READY_TO_PLAY,
			PLAYING,
			WAITING,
			END,
			TERMINATING,
			TERMINATED,
		}

		//--- Public Methods
		public List<Command> Commands
		{
			get
			{
				return m_commands;
			}
		}

		public int CommandId
		{
			get
			{
				return m_commandId;
			}
			set
			{
				m_commandId = value;
			}
		}

		public CommandEngine Engine
		{
			get
			{
				return engine;
			}
		}

		public bool IsPaused
		{
			get { return m_isPaused; }
			set { m_isPaused = value; }
		}

		public bool IsEnd
		{
			get
			{
				return STATUS == COMMAND_STATUS.END;
			}
		}

		public bool IsTerminated
		{
			get
			{
				return STATUS == COMMAND_STATUS.TERMINATED;
			}
		}

		public bool IsReadyToPlay
		{
			get
			{
				return (STATUS == COMMAND_STATUS.READY_TO_PLAY);
			}
		}

		protected COMMAND_STATUS STATUS
		{
			get
			{
				return status;
			}
			set
			{
				status = value;
			}
		}

		/// <summary>
		/// The text argument is unused here; subclasses parse it after calling this.
		/// </summary>
		public virtual void Init(CommandEngine _engine, string text, int commandId)
		{
			engine = _engine;
			m_commandId = commandId;
			m_autoMode = AutoMode.AUTO_DISABLED;

			status = COMMAND_STATUS.INITIALIZING;
			m_isPaused = false;
		}

		private void Update()
		{
			bool check = false;
			if (m_autoMode != AutoMode.AUTO_DISABLED)
			{
				if (status == COMMAND_STATUS.WAITING)
				{
					switch (m_autoMode)
					{
						case AutoMode.AUTO_DEBUG:
							{
								if (m_autoInterval >= AUTO_DEBUG_INTERVAL)
								{
									check = true;
								}
							}
							break;
						case AutoMode.AUTO_NORMAL:
							{
								Command command = GetCommand(m_commandId, m_commands);
								if (command != null && command is ContentCommand)
								{
									var text = (command as ContentCommand).Text;
									// The threshold scales with the line's character count and is
									// floored at the minimum. For example, at 0.05 s per char a
									// 30-char line waits 1.5 s, but with a 2 s minimum it waits 2
									// s.
									float textInterval = m_autoTextPerCharInterval * (text == null ? 0 : text.Count());
									if (textInterval < m_autoMinTextInterval)
									{
										textInterval = m_autoMinTextInterval;
									}
									if (m_autoInterval >= textInterval)
									{
										check = true;
									}
								}
								else if (m_autoInterval >= m_autoMinTextInterval)
								{
									check = true;
								}

								break;
							}
					}
				}
				if (check)
				{
					m_autoInterval = 0;
					Next();
				}
				m_autoInterval += Time.deltaTime;
			}
		}

		/// <summary>
		/// Linear search by Id. It returns null when no command has that Id, which the run loop
		/// treats as running past the last command.
		/// </summary>
		protected Command GetCommand(int id, List<Command> commands)
		{
			foreach (var C in commands)
			{
				if (id == C.Id)
				{
					return C;
				}
			}
			return null;
		}

		public abstract void Jump(int commandId);
		public abstract void Next();
		public abstract void Load(int commandId);

		public abstract void Run();
		public abstract void Pause();
		public abstract void Resume();
		public abstract void Terminate();

		public void StartAutoDebug()
		{
			m_autoMode = AutoMode.AUTO_DEBUG;
		}

		public void StartAuto(float autoTextPerCharInterval, float autoMinTextInterval)
		{
			m_autoMode = AutoMode.AUTO_NORMAL;
			m_autoTextPerCharInterval = autoTextPerCharInterval;
			m_autoMinTextInterval = autoMinTextInterval;
		}

		public void StopAuto()
		{
			m_autoMode = AutoMode.AUTO_DISABLED;
		}

		//コマンドをユーザ入力があるまで無限待ちします。
		protected IEnumerator WaitInput()
		{
			// Blocks the calling coroutine until another call moves status off WAITING, such as
			// Next in the subclass. A save happens each time a wait begins.
			status = COMMAND_STATUS.WAITING;

			//ゲームデータを強制的にセーブします。
			GameManager.Instance.SaveGame();

			while (status == COMMAND_STATUS.WAITING)
			{
				yield return null;
			}
		}
	}
}
