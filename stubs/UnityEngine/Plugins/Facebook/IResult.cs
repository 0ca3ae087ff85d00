// Stands in for Facebook.Unity.IResult (Facebook SDK): what every request answers.
namespace Facebook.Unity
{
	public interface IResult
	{
		string Error { get; }
		bool Cancelled { get; }
		string RawResult { get; }
	}
}
