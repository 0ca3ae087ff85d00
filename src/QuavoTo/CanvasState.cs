using System.Collections.Generic;

namespace QuavoTo
{
	/// <summary>
	/// キャンバスの状態: 表示するトップレベルノードと、差分 (variants) ノードで選んだ子
	/// </summary>
	public class CanvasState : SceneStateManager.StatePrototype
	{
		/// <summary>ノードID → 表示 (無ければキャンバスの既定)</summary>
		public Dictionary<string, bool> visible = new Dictionary<string, bool>();

		/// <summary>差分ノードID → 選んだ子のID</summary>
		public Dictionary<string, string> variant = new Dictionary<string, string>();

		public string GetName()
		{
			return "canvas";
		}
	}
}
