// Stands in for UnityEngine.Video.VideoAspectRatio.
namespace UnityEngine.Video
{
	public enum VideoAspectRatio { NoScaling, FitInside, FitOutside, Stretch }
}
