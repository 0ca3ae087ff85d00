// Stands in for Facebook.Unity.FacebookDelegate (Facebook SDK): the callback of a request.
namespace Facebook.Unity
{
	public delegate void FacebookDelegate<T>(T result) where T : IResult;
}
