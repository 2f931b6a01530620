/*
 * Activates or deactivates its own GameObject from a boolean model field, flipped by inverse. This
 * happens on each change and once at Start.
 */
using DalriVex.FSM;

namespace DalriVex.FlatArmy2
{
    using UnityEngine;

    class TriggerObjectControl : BaseBindableBehaviour
    {
        [Tooltip("Enable/Disable gameObject")]
        public string dataname;
        public bool inverse;

        private void Start()
        {
            this.BindChangeField(this.dataname, this.OnChange);
            this.OnChange();
        }

        private void OnChange()
        {
            this.gameObject.SetActive(inverse ^ Main.Instance.Data.GetBool(this.dataname));
        }
    }
}
