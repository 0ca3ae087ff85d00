// Stands in for UnityEngine.ScriptableObject: a data asset (loaded from a JSON .asset file).
namespace UnityEngine
{
	public partial class ScriptableObject : Object
	{
	}
}
