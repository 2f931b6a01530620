// Stand-in for the game's obfuscator-generated UnityEngine.Purchasing.Security.AppleTangle: no key.
namespace UnityEngine.Purchasing.Security
{
    public class AppleTangle
    {
        public static byte[] Data()
        {
            return new byte[0];
        }
    }
}
