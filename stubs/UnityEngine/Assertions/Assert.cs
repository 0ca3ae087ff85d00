// Stands in for UnityEngine.Assertions.Assert: a failed assertion is logged as an error.
namespace UnityEngine.Assertions
{
	public static partial class Assert
	{
		public static void IsNotNull(object value, string message)
		{
			if (value == null || (value is Object o && !o)) Debug.LogError("Assertion failed. " + message);
		}
	}
}
