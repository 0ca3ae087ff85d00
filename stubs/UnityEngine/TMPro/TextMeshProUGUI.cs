// Stands in for TMPro.TextMeshProUGUI: a TextMeshPro label on a canvas.
namespace TMPro
{
	public class TextMeshProUGUI : TMP_Text
	{
	}
}
