/*
 * A sliding panel that gives its base class DataName and a State. State is the boolean model field
 * named by dataName, read as false when missing and negated when inverse is set.
 */
using DalriVex.FSM;

namespace DalriVex.FlatArmy2
{
    using UnityEngine;

    public class TriggerPanelControl : BaseSliding
    {
        public string dataName = string.Empty;

        public bool inverse;

        protected override string DataName
        {
            get
            {
                return this.dataName;
            }
        }

        protected override bool State
        {
            get
            {
                return this.inverse ? !Model.GetBool(this.DataName, false) : Model.GetBool(this.DataName, false);
            }
        }

        protected override void OnChange()
        {
            base.OnChange();
        }
    }
}
