// Stands in for UnityEngine.Video.VideoClip: a movie file from Resources (path kept; nothing is shown).
namespace UnityEngine.Video
{
	public partial class VideoClip : Object
	{
		internal string path;
	}
}
