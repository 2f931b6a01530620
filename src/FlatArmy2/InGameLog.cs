using System;
using System.IO;
using System.Text;
using DalriVex.Center;
using DalriVex.FlatArmy2.Character;
using UnityEngine;

namespace DalriVex.FlatArmy2
{
    /// <summary>
    /// Keeps the game's log: every log line is collected, StoreLog appends them to log.txt in the
    /// data folder, and a bug report sends the message with the end of that file to the backend.
    /// </summary>
    public class InGameLog : MonoBehaviour
    {
        private const long MaxLogSize = 512 * 1024;
        private const int ReportLogSize = 16 * 1024;

        private static readonly StringBuilder lines = new StringBuilder();

        private static string LogPath
        {
            get { return Path.Combine(Application.persistentDataPath, "log.txt"); }
        }

        private void Awake()
        {
            Application.logMessageReceived += OnLog;
        }

        private void OnDestroy()
        {
            Application.logMessageReceived -= OnLog;
        }

        private static void OnLog(string condition, string stackTrace, LogType type)
        {
            // Web requests log from other threads.
            lock (lines)
            {
                lines.AppendFormat("{0:u} [{1}] {2}", DateTime.UtcNow, type, condition).AppendLine();
                if (type == LogType.Exception || type == LogType.Error)
                    lines.AppendLine(stackTrace);
            }
        }

        /// <summary>
        /// Appends the lines collected since the last call to the log file.
        /// </summary>
        public static void StoreLog()
        {
            string text;
            lock (lines)
            {
                text = lines.ToString();
                lines.Clear();
            }
            if (text.Length == 0)
                return;
            try
            {
                File.AppendAllText(LogPath, text);
            }
            catch (Exception e)
            {
                Console.WriteLine("[InGameLog] " + e.Message);
            }
        }

        /// <summary>
        /// Keeps only the newer half of a log file that has grown too large.
        /// </summary>
        public static void CheckLogVolume()
        {
            var info = new FileInfo(LogPath);
            if (!info.Exists || info.Length <= MaxLogSize)
                return;
            var text = File.ReadAllText(LogPath);
            File.WriteAllText(LogPath, text.Substring(text.Length / 2));
        }

        /// <summary>
        /// Sends a bug report: the player's message and email with the end of the log.
        /// </summary>
        public static void SendLog(string message, string email)
        {
            StoreLog();
            var log = File.Exists(LogPath) ? File.ReadAllText(LogPath) : string.Empty;
            if (log.Length > ReportLogSize)
                log = log.Substring(log.Length - ReportLogSize);
            var supportId = CharacterData.Instance != null ? CharacterData.Instance.SupportId : string.Empty;
            SGCustomAnalytics.LogEvent("BugReport", "report", supportId, new double[0], new[] { message, email, log }, null);
        }
    }
}
