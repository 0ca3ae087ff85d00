namespace QuavoTo
{
	/// <summary>
	/// マニフェストの &lt;Engine&gt; 要素
	/// </summary>
	public class EngineManifest
	{
		public string Version;
	}
}
