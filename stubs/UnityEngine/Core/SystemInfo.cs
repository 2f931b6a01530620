// Stand-in for Unity's UnityEngine.SystemInfo: fixed answers; the device id is stable per machine (settable for tests).
using System;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
    public static class SystemInfo
    {
        public static string deviceUniqueIdentifier { get; set; } = Convert.ToHexString(SHA1.HashData(Encoding.UTF8.GetBytes(Environment.MachineName))).ToLowerInvariant();

        public static string deviceModel { get { return "Headless"; } }

        public static string deviceName { get { return Environment.MachineName; } }

        public static string operatingSystem { get { return RuntimeInformation.OSDescription; } }

        public static bool supportsImageEffects { get { return false; } }
    }
}
