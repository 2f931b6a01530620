using DalriVex.FSM;

namespace DalriVex.FlatArmy2
{
    using UnityEngine;

    /// <summary>
    /// A hangar panel shown while the model's current panel is its Panel.
    /// </summary>
    public class PanelControl : BaseSliding
    {
        [SerializeField]
        private PanelEnum panel;

        public PanelEnum Panel
        {
            get { return panel; }
        }

        protected override string DataName
        {
            get { return "panel"; }
        }

        protected override bool State
        {
            get { return Main.Instance.CurrentPanel == Panel; }
        }

        protected virtual void Awake()
        {
        }
    }
}
