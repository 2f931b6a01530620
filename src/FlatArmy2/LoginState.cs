using System.Linq;
using DalriVex.Center;
using DalriVex.Center.SimpleJSON;
using DalriVex.FlatArmy2.Character;
using DalriVex.FlatArmy2.Stuff;
using DalriVex.FSM;
using UnityEngine;

namespace DalriVex.FlatArmy2
{
    /// <summary>
    /// Logs in with the credentials of args[0]: takes the server's save, or the local one when it
    /// holds changes not yet sent or the server is out of reach, then starts Photon and the chat.
    /// </summary>
    [State("LoginState")]
    class LoginState : State
    {
        private CredentialsInfo credentials;
        private CharacterData local;

        public override string Enter(string prevState, params object[] args)
        {
            Debug.Log("--------- LoginState ---------");
            Data = Main.Instance.Data;
            base.Enter(prevState, args);
            credentials = (CredentialsInfo)args[0];
            var current = CharacterData.Instance;
            local = current != null && current.Info.Credentials == credentials ? current : null;

            if (local != null && (!local.IsSendedToServer || Data.GetBool("storage_loaded_locally", true)))
                return Complete(local);
            SGBackend.GetUserData(credentials.Base64String, OnUserData);
            return null;
        }

        private void OnUserData(JSONNode node)
        {
            if (Parent.StateName != Name)
                return;
            var server = node != null && node["result"] == "ok" ? CharacterData.Load(node["data"]) : null;
            var data = server ?? local;
            if (data == null)
            {
                Parent.ChangeState("LoadFailedState");
                return;
            }
            if (server != null)
                server.IsSendedToServer = true;
            var next = Complete(data);
            // The server's copy is kept as the local save.
            if (server != null)
                CharacterDataLayer.Manager.SaveData();
            Parent.ChangeState(next);
        }

        private string Complete(CharacterData data)
        {
            CharacterDataLayer.SetCharacterData(data);
            // The shop's timed special offers get their armour set and weapon; a new choice is saved,
            // and so is a character not yet on the server.
            var offers = data.SpecialOfferInfo.ToList();
            StuffHolder.Sales.ForEach(o => o.CreateSpecialOfferContent());
            if (!data.IsSendedToServer || !data.SpecialOfferInfo.All(offers.Contains))
                CharacterDataLayer.Manager.NeedSave();
            // A restored account arrives with its credential files cleared.
            AccountManager.SaveCredentialsToFile(credentials);
            Main.Instance.InitClient();
            Main.Instance.Chat.Connect();
            return "HangarState";
        }
    }
}
