using UnityEngine;
using System;
using System.Text.RegularExpressions;



namespace DalriVex.Center
{
    /// <summary>
    /// Класс вспомогательных функций для внутреннего использования портала
    /// </summary>
    public class Helper
    {
        #region Методы

        /// <summary>
        /// Keeps only the numeric parts of the version, e.g. "5.6.3p2" becomes "5.6.3" plus "." and
        /// the leading digits of "p2" only if they start it, so "3p2" gives "3".
        /// </summary>
        public static string GetUnityVersion()
        {
            string cleanVersion = string.Empty;
            string[] parts = Application.unityVersion.Split ('.');

            for (int i = 0; i < parts.Length; i++) {
                int ver;
                //  If current part is a number
                if (int.TryParse (parts [i], out ver)) {
                    //  If it's the first part, do not set up delimiter
                    if (i == 0) {
                        cleanVersion = parts [i];
                    } else {
                        cleanVersion += "." + parts [i];
                    }
                } else {
                    //  Trying to find some digits in the part
                    string[] cleaned = Regex.Split (parts [i], @"[^\d]+");
                    // Regex.Split yields an empty first item when the part starts with a
                    // non-digit, so such parts are dropped.
                    if (cleaned.Length > 0 && int.TryParse (cleaned [0], out ver)) {
                        cleanVersion += "." + cleaned [0];
                    }
                }
            }
			return cleanVersion;
        }


        #endregion
    }
}
