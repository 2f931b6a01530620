using DalriVex.FSM;
using UnityEngine;

namespace DalriVex.FlatArmy2
{
    /// <summary>
    /// First state after start and after a long pause: starts the services nothing else starts,
    /// then loads the data.
    /// </summary>
    [State("InitState")]
    class InitState : State
    {
        public override string Enter(string prevState, params object[] args)
        {
            Debug.Log("--------- InitState ---------");
            Data = Main.Instance.Data;
            L.Init();
            FacebookManager.Init();
            base.Enter(prevState, args);
            return "LoadDataState";
        }
    }
}
