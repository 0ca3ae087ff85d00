namespace QuavoTo
{
	/// <summary>
	/// ダイアログ（UIManager / GameUIManager のモーダル層に置かれる）
	/// </summary>
	public class GNUIModal : GNUIBase
	{
		protected void GenericBtnsMap()
		{
			MapButtonsByName(transform);
		}
	}
}
