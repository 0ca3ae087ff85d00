/*
 * Chooses the screen opened after login and resumes play. StartLastEpisode uses the locally saved
 * last drama and episode. If none is saved, it uses the first episode of the drama matching the
 * package name, and it starts that episode through GameManager in the default save slot.
 */
using System.Linq;

namespace QuavoTo
{
	/// <summary>
	/// ログイン後の最初のシーンと、最後に遊んだエピソードの再開
	/// </summary>
	public class AppManager : SingletonMonoBehaviour<AppManager>
	{
		/// <summary>
		/// 設定アセットがドラマ1本を指していれば IndividualScene、でなければ MainScene
		/// </summary>
		public void OpenFirstScene()
		{
			if (string.IsNullOrEmpty(StandaloneConfigAsset.ApplicationIdentifier))
			{
				GlobalSceneManager.LoadMainScene();
			}
			else
			{
				GlobalSceneManager.LoadIndividualScene();
			}
		}

		/// <summary>
		/// 最後に遊んだエピソードを再開する（まだなければ、このアプリのドラマの最初のエピソード）
		/// </summary>
		public void StartLastEpisode()
		{
			var local = UserDataManager.Instance.UserLocal;
			int dramaId = local.LastPlayedDramaId;
			int episodeId = local.LastPlayedEpisodeId;
			// A zero in either ID means nothing was recorded. When no drama matches or it has no
			// episodes, nothing starts.
			if (dramaId == 0 || episodeId == 0)
			{
				var drama = MasterDataManager.Instance.GetDramaMasterData(DeviceUtil.GetPackageName());
				if (drama == null || drama.EpisodeList.Count == 0)
				{
					return;
				}
				dramaId = drama.DramaId;
				episodeId = drama.EpisodeList.First().EpisodeId;
			}
			GameManager.Instance.RequestGameStart(dramaId, episodeId, GameManager.DEFAULT_SAVE_SLOT);
		}
	}
}
