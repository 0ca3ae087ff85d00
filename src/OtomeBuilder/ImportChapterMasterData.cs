/*
 * ScriptableObject holding one chapter's imported data: its ID, name and asset path, its scenes,
 * and its audio, background and character resource lists. The empty constructor leaves every list
 * null.
 */
using UnityEngine;
using System.Collections.Generic;

namespace OtomeBuilder
{
	public class ImportChapterMasterData : ScriptableObject
    {
		// Chapter ID
		public int ChapterId;
		
		// チャプター名
		public string Name;
		
		// アセットパス
		public string Path;
		
		// シーンリスト
		public List<ImportSceneMasterData> SceneList;
		
		// サウンドパス
		public List<ImportResourceData> AudioResourceList;
		
		// 背景パス
		public List<ImportResourceData> BackgroundResourceList;
		
		// 人物パス
		public List<ImportResourceData> CharacterResourceList;
		
		public ImportChapterMasterData()
		{
		}
	}
}
