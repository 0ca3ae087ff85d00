namespace QuavoTo
{
	/// <summary>
	/// テキストボックスの状態: 最後に出した台詞（話者と本文、名前の置き換え前）と、その通し番号
	/// </summary>
	public class TextState : SceneStateManager.StatePrototype
	{
		/// <summary>0 = 台詞なし（リセット後）</summary>
		public int Seq;
		public string NickName;
		public string Text;

		public string GetName()
		{
			return "text";
		}
	}
}
