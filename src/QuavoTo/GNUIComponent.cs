namespace QuavoTo
{
	/// <summary>
	/// リスト項目などの部品
	/// </summary>
	public class GNUIComponent : GNUIBase
	{
	}
}
