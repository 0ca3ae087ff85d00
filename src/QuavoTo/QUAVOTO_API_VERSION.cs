namespace QuavoTo
{
	/// <summary>
	/// マニフェストの Engine.Version が示すスクリプトエンジンの版
	/// </summary>
	public enum QUAVOTO_API_VERSION
	{
		V1 = 1,
	}
}
