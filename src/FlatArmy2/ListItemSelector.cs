/*
 * A left/right selector over a list stored in the model under dataName_values, with the current
 * position stored under dataName_index. The buttons only increment or decrement the index field.
 * OnChangeIndex clamps the index, publishes the chosen item to dataName, and shows its text. It
 * also enables each button only when a move in that direction stays in range. Replacing the values
 * list rereads it and applies the index again.
 */
namespace DalriVex.FlatArmy2
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using DalriVex.FSM;
    using UnityEngine;
    using UnityEngine.UI;

    public class ListItemSelector : BaseBindableBehaviour
    {
        public string dataName = string.Empty;

        public Text valueText;

        public Button leftButton;

        public Button rightButton;

        [SerializeField]
        private GameObject diasbleMask;

        private List<ISelectorItem> values;

        static public string ValuesDataname(string dataname)
        {
            return dataname + "_values";
        }

        static public string IndexDataname(string dataname)
        {
            return dataname + "_index";
        }

        private void Start()
        {
            this.leftButton.onClick.RemoveAllListeners();
            this.leftButton.onClick.AddListener(this.OnLeft);
            this.rightButton.onClick.RemoveAllListeners();
            this.rightButton.onClick.AddListener(this.OnRight);
            // The index is bound before the values, and OnChangeValues then runs once to load the
            // list and show the current item.
            this.BindChangeField(IndexDataname(dataName), this.OnChangeIndex);
            this.BindChangeField(ValuesDataname(dataName), this.OnChangeValues);
            this.OnChangeValues();
        }

        private void OnChangeIndex()
        {
            try
            {
                // Runs when the index changes before any list has been read, or with an empty
                // list, where no index is in range.
                if (this.values == null || this.values.Count == 0)
                {
                    Debug.LogError(dataName + " has empty values");
                    return;
                }

                var index = Model.GetInt(IndexDataname(dataName), 0);
                var clampedIndex = Mathf.Clamp(index, 0, this.values.Count - 1);
                // An out-of-range index is written back clamped, and this call stops without
                // updating the display. For example, index 5 with 3 items is stored as 2.
                if (index != clampedIndex)
                {
                    Model.Set(IndexDataname(dataName), clampedIndex);
                    return;
                }

                Model.Set(dataName, this.values[clampedIndex]);
                if (this.valueText != null)
                {
                    // The index is already in range here, so an item is always found.
                    this.valueText.text = this.values.ElementAtOrDefault(clampedIndex).DisplayText;
                }

                this.rightButton.interactable = clampedIndex < this.values.Count - 1;
                this.leftButton.interactable = clampedIndex > 0;
                if (diasbleMask)
                {
                    // The mask shows only when neither direction is available, which means the
                    // list has exactly one item.
                    diasbleMask.SetActive(!this.leftButton.interactable && !this.rightButton.interactable);
                }
            }
            catch (Exception e)
            {
                // The exception is logged, not rethrown, so it does not reach the code that sent
                // the change notification.
                Debug.LogException(e);
            }
        }

        private void OnChangeValues()
        {
            this.values = Model.Get<List<ISelectorItem>>(ValuesDataname(dataName));
            this.OnChangeIndex();
        }

        public void OnLeft()
        {
            // Bounds are enforced in OnChangeIndex, not here.
            Model.Dec(IndexDataname(dataName));
        }

        public void OnRight()
        {
            Model.Inc(IndexDataname(dataName));
        }
    }
}
