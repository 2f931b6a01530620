// Stand-in for the Facebook SDK's Facebook.Unity.IAppRequestResult.
namespace Facebook.Unity
{
    public interface IAppRequestResult : IResult
    {
    }
}
