/*
 * Holds a single integer count in `Num`, with no other behavior.
 */
namespace QuavoTo
{
	public class UserLocalProductData
	{
		public UserLocalProductData()
		{
		}

		public int Num { get; set; }
	}
}
