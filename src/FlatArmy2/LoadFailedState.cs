using DalriVex.FSM;
using UnityEngine;

namespace DalriVex.FlatArmy2
{
    /// <summary>
    /// Data could not be loaded: shows the "fatal" message and loads again once it is closed.
    /// args[0] may give the message text.
    /// </summary>
    [State("LoadFailedState")]
    class LoadFailedState : State
    {
        public override string Enter(string prevState, params object[] args)
        {
            Debug.Log("--------- LoadFailedState ---------");
            Data = Main.Instance.Data;
            var text = args.Length > 0 ? args[0] as string : L._("connection_problem");
            Main.Send(MessageBox.Events.MessageBoxShow, this, MessageContent.GetWindow(MessageBox.Ids.FatalMsgBox, text, "ok"));
            return base.Enter(prevState, args);
        }

        public override string Event(string name, params object[] args)
        {
            if (name == MessageBox.Events.MessageBoxClosed && args[0].ToString() == MessageBox.Ids.FatalMsgBox)
            {
                return "LoadDataState";
            }
            return base.Event(name, args);
        }
    }
}
