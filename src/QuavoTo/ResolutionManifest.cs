namespace QuavoTo
{
	/// <summary>
	/// マニフェストの &lt;Resolution&gt; 要素 (縦横の向きを決める)
	/// </summary>
	public class ResolutionManifest
	{
		public int width;
		public int height;
	}
}
