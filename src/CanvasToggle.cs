/*
 * Shows or hides the Canvas on this object from the boolean model field named by dataname,
 * checking again on each change and once at Start. When setFlagInversion is set, the model is
 * ignored and inversion alone decides.
 */
using DalriVex.FSM;
using DalriVex.FlatArmy2;
using UnityEngine;

public class CanvasToggle : BaseBindableBehaviour
{
    [SerializeField]
    private string dataname = string.Empty;

    [SerializeField]
    private bool inversion;

    [SerializeField]
    private bool setFlagInversion;

    private Canvas canvas;

    private void Start()
    {
        // The Canvas must be fetched before the first OnChange call below, because OnChange writes
        // to it.
        this.canvas = this.GetComponent<Canvas>();
        this.BindChangeField(this.dataname, this.OnChange);
        this.OnChange();
    }

    private void OnChange()
    {
        if (!this.setFlagInversion)
        {
            bool modelValue = Model.GetBool(this.dataname, false);
            // With inversion set, the canvas shows when the model value is false.
            this.canvas.enabled = (this.inversion != modelValue);
        }
        else
        {
            this.canvas.enabled = this.inversion;
        }
    }
}
