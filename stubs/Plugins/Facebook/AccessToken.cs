// Stand-in for the Facebook SDK's Facebook.Unity.AccessToken.
namespace Facebook.Unity
{
    /// <summary>
    /// No expiration time or permissions are kept, unlike the SDK's AccessToken.
    /// </summary>
    public class AccessToken
    {
        public AccessToken(string tokenString, string userId)
        {
            TokenString = tokenString;
            UserId = userId;
        }

        public static AccessToken CurrentAccessToken { get; internal set; }

        public string TokenString { get; private set; }

        public string UserId { get; private set; }
    }
}
