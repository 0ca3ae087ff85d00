namespace Velvero
{
	/// <summary>
	/// Window resize event delegate
	/// </summary>
	public delegate void OnWindowResize();

}
