using System;
using DalriVex.Center;
using DalriVex.Center.SimpleJSON;
using DalriVex.FlatArmy2.Character;
using DalriVex.FlatArmy2.Stuff;
using DalriVex.FSM;
using UnityEngine;

namespace DalriVex.FlatArmy2
{
    /// <summary>
    /// Loads the game configuration through SGStorage, then the local account, and chooses the
    /// next state: saved credentials log in, a first run starts the tutorial.
    /// </summary>
    [State("LoadDataState")]
    class LoadDataState : State
    {
        public override string Enter(string prevState, params object[] args)
        {
            Debug.Log("--------- LoadDataState ---------");
            Data = Main.Instance.Data;
            Data.Set("show_loading_bar", true);
            Data.Set("data_loading_progress", 0f);
            StuffHolder.Init();
            StuffHolder.UpdateStorage();
            return base.Enter(prevState, args);
        }

        public override void Service()
        {
            base.Service();
            var storage = SGStorage.Instance;
            Data.Set("data_loading_progress", storage.Progress);
            if (!storage.IsDone)
                return;

            Data.Set("show_loading_bar", false);
            // Main.IsOfflineMode reads this: cached files mean the backend is out of reach.
            Data.Set("storage_loaded_locally", storage.IsLoadedLocally);
            if (storage.HasErrors)
            {
                Parent.ChangeState("LoadFailedState");
                return;
            }
            try
            {
                StuffHolder.PostLoading();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                Parent.ChangeState("LoadFailedState");
                return;
            }
            if (Main.IsVersionInvalid())
            {
                Parent.ChangeState("LoadFailedState", L._("need_update_cllient"));
                return;
            }
            LoadAccount();
        }

        /// <summary>
        /// The local save (or an older version's save, converted and kept) becomes the character;
        /// credentials, from their file or from that save, lead to the login; a save without them
        /// to the registration; with neither, the tutorial plays first.
        /// </summary>
        private void LoadAccount()
        {
            var data = CharacterDataLayer.Manager.TryToLoadData();
            var converted = data == null && (data = ConvertLegacyAccount()) != null;
            if (data != null)
                CharacterDataLayer.SetCharacterData(data);
            // A converted save is kept in the current format.
            if (converted)
                CharacterDataLayer.Manager.NeedSave();
            var credentials = AccountManager.GetLocalSavedCredentials();
            if ((credentials == null || !credentials.IsValid) && data != null)
            {
                credentials = data.Info.Credentials;
            }
            if (credentials != null && credentials.IsValid)
                Parent.ChangeState("LoginState", credentials);
            else
                Parent.ChangeState(data != null ? "RegistrationState" : "TutorialCombatState");
        }

        /// <summary>
        /// Hook for the saves of the older game versions (src/FlatArmy, src/FlatArmyBA): a
        /// converted account is returned, with `convert_accountinfo_window` set to the old save,
        /// or the message `legacy_account_fail_convert_data` shown; null when there is none.
        /// </summary>
        private CharacterData ConvertLegacyAccount()
        {
            var text = CharacterDataLayer.Manager.LegacyData;
            if (text == null)
                return null;
            try
            {
                if (text.StartsWith("{"))
                    return DalriVex.FlatArmyBA.Character.CharacterData.Load(JSONNode.Parse(text)).ConvertToNewData();

                var oldSave = DalriVex.FlatArmy.CharacterData.Load(text);
                var data = oldSave.GetConvertedData();
                Data.Set(ConvertAccountInfoWindow.dataname, oldSave);
                return data;
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                Main.Send(MessageBox.Events.MessageBoxShow, this, MessageContent.GetWindow(MessageBox.Ids.LegacyAccountFailConvertData, L._(MessageBox.Ids.LegacyAccountFailConvertData), "ok"));
                return null;
            }
        }
    }
}
