using System;
using System.Text;
using UnityEngine;
using System.IO;
using DalriVex.Center;
using DalriVex.Center.SimpleJSON;
using DalriVex.FlatArmy2.Character;

namespace DalriVex.FlatArmy2
{
    /// <summary>
    /// Keeps player progress as one JSON string in prefs and login credentials in a file plus a
    /// backup copy; needSave and needUpload are independent flags so a local save can run without a
    /// server upload.
    /// </summary>
    public class AccountManager
    {
        protected bool needSave;
        protected bool needUpload;
        protected string currentData = null;

        #region Encode/Decode credentials

        public AccountManager()
        {
        }

        private static string StoreFilePath
        {
            get { return Application.persistentDataPath + "/creds.txt"; }
        }

        private static string StoreFilePathBkp
        {
            get { return Application.persistentDataPath + "/creds.bkp"; }
        }

        protected static string PrefsKeySavedata
        {
            get
            {
                // Test-server builds use a separate prefs key, so test and live progress never
                // overwrite each other.
                return "save_name" + ((!Options.IsServerTest) ? string.Empty : "_test");
            }
        }

        /// <summary>
        /// Returns null when the file is missing or cannot be read or parsed; the exception is
        /// logged, not thrown.
        /// </summary>
        protected static CredentialsInfo ReadCredsFromFile(string filename)
        {
            try
            {
                if (File.Exists(filename))
                {
                    string savedCredentials = File.ReadAllText(filename);
                    return CredentialsInfo.Parse(savedCredentials);
                }
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
            return null;           
        }

		/// <summary>
        /// Gets the local saved credentials.
        /// </summary>
        /// <returns>The local saved credentials.</returns>

        public static CredentialsInfo GetLocalSavedCredentials()
        {
            // The main file is tried first; the backup is read only when the main file is absent
            // or unreadable.
            CredentialsInfo result = ReadCredsFromFile(StoreFilePath);
            if (result == null)
            {
                result = ReadCredsFromFile(StoreFilePathBkp);
            }
			return result;
        }

        /// <summary>
        /// Saves the credentials to file.
        /// </summary>
        /// <param name="info">Info.</param>

        public static void SaveCredentialsToFile(CredentialsInfo info)
        {
            // Order matters: the backup is written in full before the main file is deleted, so an
            // interrupted save still leaves one readable copy.
            try
            {
                File.WriteAllText(StoreFilePathBkp, info.Pair);
                if (File.Exists(StoreFilePath))
                {
                    File.Delete(StoreFilePath);
                }
                // File.Copy throws if the target exists, which is why the main file is deleted
                // just before.
                File.Copy(StoreFilePathBkp, StoreFilePath);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        #endregion

        /// <summary>
        /// Clears progress and both credential files; a failure deleting files is only logged, and
        /// prefs are still cleared by then.
        /// </summary>
        public static void ClearCurrentSaveData()
        {
            SGPlayerPrefs.SetString(PrefsKeySavedata, String.Empty);
            PlayerPrefs.Save();            
            #region Clear vonnection stuff
            try
            {
                File.Delete(StoreFilePath);
                File.Delete(StoreFilePathBkp);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }

            #endregion
            Debug.Log("ClearCurrentSaveData");
        }

        /// <summary>
        /// The text of an older game version's save that TryToLoadData found under the save key,
        /// left to the legacy conversion of the account load; null when there is none.
        /// </summary>
        public string LegacyData { get; private set; }

		/// <summary>
		/// load data from local
		/// </summary>
		/// <returns></returns>
		/// 

        public CharacterData TryToLoadData()
        {
            LegacyData = null;
            try
            {
                // An empty string here, either never saved or cleared, makes this return null
                // instead of a character.
                currentData = SGPlayerPrefs.GetString(PrefsKeySavedata, String.Empty);

                Debug.LogWarning("LOCAL DATA LOADED: " + currentData);

                // Load
                if (!String.IsNullOrEmpty(currentData))
                {
                    // A first-generation save is base64 text, not JSON.
                    if (!currentData.StartsWith("{"))
                    {
                        LegacyData = currentData;
                        return null;
                    }
                    // A parse failure or bad data is logged and gives null, so callers treat
                    // corrupt saves like no save.
                    JSONNode data = JSONNode.Parse(currentData);
                    if (data == null)
                        throw new Exception("Bad jsondata");
                    // A FlatArmyBA save keeps its weapons in "weaponsdict".
                    if (data["data"]["armoryinfo"]["weaponsdict"] is JSONObject)
                    {
                        LegacyData = currentData;
                        return null;
                    }
                    return CharacterData.Load(data);
                }
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
            return null;
        }
/// <summary>
        /// Upload the specified force.
        /// </summary>
        /// <param name="force">If set to <c>true</c> force.</param>
        public virtual void Upload(bool force = false)
		{
			// needUpload is cleared before the request, so changes made while it is in flight mark
			// it again and are sent on a later call.
			if(needUpload || force)
			{
				needUpload = false;
				// A forced upload takes a fresh snapshot first; otherwise the last saved
				// currentData is sent.
				if(force)
					SaveData();
				
				Debug.Log("[AccountManager] sending data to server");

			    if (Debug.isDebugBuild)
                    Debug.Log("REMOTE SAVED: " + currentData);

                SGBackend.SendUserData(currentData,
			    (result) =>
			    {
			        try
			        {
			            // Any answer other than result "ok", including null or an exception, marks
			            // the data as not sent, and the flag is saved locally either way.
			            if (result != null && result["result"] == "ok")
			            {
                            // A change marked while the upload was on its way is not on the
                            // server yet.
                            CharacterData.Instance.IsSendedToServer = !needUpload;
                            SaveData();
                            return;
			            }
			        }
			        catch (Exception e)
			        {
			            Debug.LogException(e);
                    }
                    CharacterData.Instance.IsSendedToServer = false;
                    SaveData();
                },
                CharacterData.Instance.AuthKey);
            }		
		}

        /// <summary>
        /// Saves the data.
        /// </summary>
        public void SaveData()
        {
            // The session is ended before serializing and restarted after, presumably so session
            // time is counted into the saved JSON.
            CharacterData.Instance.SessionEnd();            
            currentData = CharacterData.Instance.GetFullStringJsonData();
            SGPlayerPrefs.SetString(PrefsKeySavedata, currentData);
            PlayerPrefs.Save();            
            Debug.Log("[AccountManager] saving data to local Prefs");
            CharacterData.Instance.SessionStart();
        }

		/// <summary>
		/// Mark account for save
		/// </summary>
		/// <param name="forceUpload">If set to <c>true</c> force upload now: vital for survive in case app terminate.</param>
		public void NeedSave(bool forceUpload = false)
		{
			needSave = true;
			needUpload = true;
			// The change is not on the server until the next upload succeeds; the login reads
			// this flag to prefer the local save.
			if (CharacterData.Instance != null)
				CharacterData.Instance.IsSendedToServer = false;
			// Saves now and tries an upload at once, rather than waiting for the 1 s save timer
			// and 15 s upload timer in Main.
			if(forceUpload)
			{
                Update();
                Upload();
			}
		}

		/// <summary>
		/// Save data if need. Update service method.
		/// </summary>
        public void Update()
		{
			// Cleared before saving, so a NeedSave call made during SaveData is kept for the next
			// tick.
			if (needSave)
			{
				needSave = false;
				SaveData();
			}
		}

    }
}
