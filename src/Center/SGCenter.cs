using UnityEngine;

using System;
using System.Text;
using System.IO;
using System.Security.Cryptography;

#if MOBILE && !UNITY_EDITOR
using Facebook.Unity;
#endif

namespace DalriVex.Center {
    public class SGCenter : MonoBehaviour {

        internal static SGCenter instance;

        public SGCenter() {

        }

        public static Boolean Initialized {
            get {
                return instance != null;
            }
        }

        public string UserId { get; private set; }

        void Awake() {
            if (instance != null) {
                Destroy(this.gameObject);

                return;
            } else {
                instance = this;
                UserId = GetUserId();
                DontDestroyOnLoad(this.gameObject);
            }
        }

        public static void OpenShareDialog(string title, string text, Texture2D image = null) {

            var sharing = new AndroidJavaClass("net.agasper.unitysharingplugin.Sharing");

            if (image != null) {
                var fullPath = sharing.CallStatic<string>("GetImagePath");
                File.WriteAllBytes(fullPath, image.EncodeToPNG());
            }

            sharing.CallStatic("Share", title, text, image != null ? 1 : 0);
        }

        public static string GetSystemId() {
            try {
                var unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
                var unityActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");

                var contentResolver = unityActivity.Call<AndroidJavaObject>("getContentResolver");
                var securedSettings = new AndroidJavaClass("android.provider.Settings$Secure");
                return securedSettings.CallStatic<string>("getString", contentResolver, "android_id");
            } catch {
                return SystemInfo.deviceUniqueIdentifier;
            }
        }

        public static string GetUserId() {
            using(var sha = SHA256.Create()) {
                byte[] textData = System.Text.Encoding.UTF8.GetBytes(GetSystemId());
                byte[] hash = sha.ComputeHash(textData);

                var sb = new StringBuilder();
                foreach (var b in hash)
                    sb.Append(b.ToString("x2").ToLower());

                return sb.ToString();

            }
        }





    }

}
