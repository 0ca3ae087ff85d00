/*
 * Names audio file formats; unknown is pinned to -1, the others count up from 0.
 */
namespace RuntimeAudioClipLoader
{
    public enum AudioFormat
    {
        wav,
        mp3,
        aiff,
        ogg,
        unknown = -1,
    }
}
