// Stands in for UnityEngine.Font: a font asset a Text refers to; glyphs are not read.
namespace UnityEngine
{
	public class Font : Object
	{
	}
}
