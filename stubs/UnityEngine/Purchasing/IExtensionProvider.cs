// Stands in for UnityEngine.Purchasing.IExtensionProvider (in-app purchasing): store-specific extensions.
namespace UnityEngine.Purchasing
{
	public interface IExtensionProvider
	{
		T GetExtension<T>();
	}
}
