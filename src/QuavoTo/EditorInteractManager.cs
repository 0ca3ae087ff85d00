namespace QuavoTo
{
	/// <summary>
	/// ストーリーエディタのプレビューとの橋渡し。プレビュー中だけエディタモード (保存・通信・名前入力をしない)。
	/// 通常のビルドではプレビューを始めない限り false。
	/// </summary>
	public static class EditorInteractManager
	{
		static bool s_editorMode;

		/// <summary>プレビューで最後に実行したコマンドID (エディタが再生位置を示す)</summary>
		public static int CommandId { get; private set; }

		public static bool IsInEditorMode()
		{
			return s_editorMode;
		}

		/// <summary>
		/// スクリプトをサーバーなしで commandId から再生する (canvasPath: キャンバスXMLのファイルパス、無ければ null)
		/// </summary>
		public static void PreviewScript(string script, string canvasPath, int commandId)
		{
			Begin();
			GameManager.Instance.StartWithScript(script, canvasPath, commandId);
		}

		/// <summary>
		/// マニフェスト (XML) の章を commandId から再生する。アセットはキャッシュかデバッグ上書きから読む
		/// </summary>
		public static void PreviewManifest(string manifest, int episode, int chapter, int commandId)
		{
			Begin();
			GameManager.Instance.StartWithManifest(manifest, episode, chapter, commandId);
		}

		public static void OnCommandExecute(int commandId)
		{
			CommandId = commandId;
		}

		/// <summary>
		/// プレビューの章が終わった: エディタモードを抜ける
		/// </summary>
		public static void OnDramaFinish()
		{
			s_editorMode = false;
		}

		static void Begin()
		{
			s_editorMode = true;
			CommandId = 0;
		}
	}
}
