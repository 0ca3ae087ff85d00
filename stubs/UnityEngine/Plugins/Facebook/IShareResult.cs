// Stands in for Facebook.Unity.IShareResult (Facebook SDK): the answer to a share.
namespace Facebook.Unity
{
	public interface IShareResult : IResult
	{
		string PostId { get; }
	}
}
