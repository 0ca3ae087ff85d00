// Stands in for UnityEngine.TextEditor: used by the game to copy text to the clipboard.
namespace UnityEngine
{
	public partial class TextEditor
	{
		public string text = "";
		public void SelectAll() { }
		public void Copy() { GUIUtility.systemCopyBuffer = text; }
	}
}
