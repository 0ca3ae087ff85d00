namespace QuavoTo
{
	/// <summary>
	/// シーンに置くサウンドの窓口。再生と音量は AudioManager が持つ
	/// </summary>
	public class SoundManager : SingletonMonoBehaviour<SoundManager>
	{
		public void Awake()
		{
			if (this != SingletonMonoBehaviour<SoundManager>.Instance)
			{
				Destroy(this);
			}
		}

		/// <summary>
		/// BGM を fade 秒でフェードアウトして止める
		/// </summary>
		public void StopBgm(float fade)
		{
			AudioManager.StopGroup(AudioGroup.GroupType.BGM, fade);
		}
	}
}
