// Stands in for UnityEngine.GUIUtility: the clipboard, reported on Host.Output.
namespace UnityEngine
{
	public partial class GUIUtility
	{
		static string buffer = "";

		public static string systemCopyBuffer
		{
			get { return buffer; }
			set { buffer = value ?? ""; Host.Output.WriteLine("Clipboard " + buffer); }
		}
	}
}
