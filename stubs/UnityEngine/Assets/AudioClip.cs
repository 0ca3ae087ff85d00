// Stands in for UnityEngine.AudioClip: a sound file from Resources (path kept; nothing is played).
namespace UnityEngine
{
	public partial class AudioClip : Object
	{
		internal string path;
	}
}
