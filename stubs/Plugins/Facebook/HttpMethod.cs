// Stand-in for the Facebook SDK's Facebook.Unity.HttpMethod.
namespace Facebook.Unity
{
    public enum HttpMethod
    {
        GET,
        POST,
        DELETE
    }
}
