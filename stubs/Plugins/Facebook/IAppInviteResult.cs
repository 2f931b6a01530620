// Stand-in for the Facebook SDK's Facebook.Unity.IAppInviteResult.
namespace Facebook.Unity
{
    public interface IAppInviteResult : IResult
    {
    }
}
