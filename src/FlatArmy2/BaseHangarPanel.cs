/*
 * Panel base whose active state follows the model's "panel" field, compared with the subclass's
 * Panel value. IsPreviousPanel reports whether a change event names this panel as the one being
 * left.
 */
namespace DalriVex.FlatArmy2
{
    using UnityEngine;
    using UnityEngine.UI;
    using FSM;

    abstract public class BaseHangarPanel : BasePanel
    {
        abstract public PanelEnum Panel { get; }

        protected override bool GetEnabled
        {
            get { return Main.Instance.CurrentPanel == this.Panel; }
        }

        protected override string GetBindKey
        {
            get
            {
                return "panel";
            }
        }

        protected bool IsPreviousPanel(ZEventArgs data)
        {
            PanelEnum prevpanel;
            if (!TryGetPreviousPanel(data, out prevpanel))
            {
                return false;
            }

            return prevpanel == this.Panel;
        }
    }
}
