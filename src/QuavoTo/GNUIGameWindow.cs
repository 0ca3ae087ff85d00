namespace QuavoTo
{
	/// <summary>
	/// ゲーム内の全画面ウィンドウ
	/// </summary>
	public class GNUIGameWindow : GNUIBase
	{
	}
}
