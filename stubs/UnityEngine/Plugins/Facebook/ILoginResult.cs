// Stands in for Facebook.Unity.ILoginResult (Facebook SDK): the answer to a login.
namespace Facebook.Unity
{
	public interface ILoginResult : IResult
	{
	}
}
