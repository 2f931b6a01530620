// Stand-in for the game's obfuscator-generated UnityEngine.Purchasing.Security.GooglePlayTangle: no key.
namespace UnityEngine.Purchasing.Security
{
    public class GooglePlayTangle
    {
        public static byte[] Data()
        {
            return new byte[0];
        }
    }
}
