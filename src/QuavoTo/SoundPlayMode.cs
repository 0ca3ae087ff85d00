/*
 * Chooses how a new sound request treats sounds already playing; values run 0, 1, 2.
 */
namespace QuavoTo
{
    public enum SoundPlayMode
    {
        /// <summary>
        /// 接加する
        /// </summary>
        Add = 0,

        /// <summary>
        /// リプレイする
        /// </summary>
        Replay,

        /// <summary>
        /// 同じものは再生しない
        /// </summary>
        NotPlaySame
    }
}
