using DalriVex.FlatArmy2.Character;
using DalriVex.FSM;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace DalriVex.FlatArmy2
{
    /// <summary>
    /// The register window of the start scene: a new or restored account logs in.
    /// </summary>
    [State("RegistrationState")]
    class RegistrationState : State
    {
        public override string Enter(string prevState, params object[] args)
        {
            Debug.Log("--------- RegistrationState ---------");
            Data = Main.Instance.Data;
            SceneLoadingFader.Hide();
            if (SceneManager.GetActiveScene().buildIndex != (int)LevelEnum.Connecting)
                SceneManager.LoadScene((int)LevelEnum.Connecting);
            return base.Enter(prevState, args);
        }

        public override string Event(string name, params object[] args)
        {
            if (name == "register_completed" || name == "register_account_restored")
            {
                // A restored account's progress is the one on the server.
                if (name == "register_account_restored")
                    CharacterData.Instance.IsSendedToServer = true;
                Parent.ChangeState("LoginState", CharacterData.Instance.Info.Credentials);
                return string.Empty;
            }
            return base.Event(name, args);
        }
    }
}
