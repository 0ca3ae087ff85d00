/*
 * Registers each build scene with a loader that instantiates its view prefab from Resources/Scenes
 * and renames the root, Managers for Boot and Canvas for the rest. Program calls Register before
 * LoadBoot, so the boot loader exists when it is loaded.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

namespace QuavoTo.Example
{
	/// <summary>
	/// ビルドのシーン一覧。各シーンは Resources/Scenes/&lt;名前&gt; のビュー一つ（起動シーン Boot はマネージャー群、ほかはキャンバスとその画面）
	/// </summary>
	public static class Scenes
	{
		public const string Boot = "Boot";
		static readonly string[] List = { Boot, "LoginScene", "MainScene", "GameScene", "TutorialScene", "IndividualScene" };

		public static void Register()
		{
			// ビューはゲームのコンポーネントを型名で指す: ゲームのアセンブリを先に読み込んでおく
			_ = typeof(GameManager).Assembly;
			foreach (var name in List)
			{
				// Copied inside the loop so each loader lambda captures its own scene name.
				var scene = name;
				SceneManager.RegisterScene(scene, () =>
				{
					var root = Object.Instantiate(Resources.Load<GameObject>("Scenes/" + scene));
					root.name = scene == Boot ? "Managers" : "Canvas";
				});
			}
		}

		/// <summary>
		/// ビルドの最初のシーン: マネージャー群が LoginScene から先を進める
		/// </summary>
		public static void LoadBoot()
		{
			SceneManager.LoadScene(Boot);
		}
	}
}
