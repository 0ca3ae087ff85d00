namespace QuavoTo
{
	/// <summary>
	/// ゲーム内の部品
	/// </summary>
	public class GNUIGameComponent : GNUIBase
	{
	}
}
