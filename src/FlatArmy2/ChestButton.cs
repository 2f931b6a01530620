/*
 * Drives one chest on the reward screen. Open plays the opening animation and effects, and after
 * 0.4 seconds reveals the reward as either a currency icon with its amount or an item icon.
 * ResetChest returns the chest to its closed, empty state and stops any pending reveal. Start
 * calls ResetChest, so a new chest starts closed.
 */
using System;
using System.Collections;
using DalriVex.FlatArmy2.Stuff;
using UnityEngine;
using UnityEngine.UI;

namespace DalriVex.FlatArmy2
{
    public class ChestButton : BaseBindableBehaviour
    {
        [SerializeField]
        private Button button;
        public Button Button
        {
            get => button;
            set => button = value;
        }

        public bool IsOpened { get; private set; }

        [SerializeField]
        private GameObject openEffects;

        [SerializeField]
        private Animator animator;

        [SerializeField]
        private BaseUIElementInfo currencyItem;

        [SerializeField]
        private Image iconItem;

        private void Start()
        {
            ResetChest();
        }

        public void Open(IDisplayItem item, Action callback = null)
        {
            IsOpened = true;
            StartCoroutine(ShowCard(item, callback));
        }

        public void ResetChest()
        {
            IsOpened = false;
            // Stopping coroutines keeps a ShowCard that is already waiting from revealing a reward
            // after the reset.
            StopAllCoroutines();
            animator.Rebind();
            iconItem.gameObject.SetActive(false);
            currencyItem.gameObject.SetActive(false);
            openEffects.SetActive(false);
        }

        IEnumerator ShowCard(IDisplayItem item, Action callback)
        {
            iconItem.gameObject.SetActive(false);
            currencyItem.gameObject.SetActive(false);

            openEffects.SetActive(true);
            animator.SetTrigger("open");
            yield return new WaitForSeconds(0.4f);

            // Errors while filling the display are logged rather than thrown, so the callback
            // below still runs.
            try
            {
                if (item is CurrencyItem)
                {
                    currencyItem.gameObject.SetActive(true);
                    var curr = item as CurrencyItem;
                    // Currency uses the first image and the first text of the currency element;
                    // for example, an amount of 50 shows "50".
                    currencyItem.Images[0].sprite = item.Icon;
                    currencyItem.Texts[0].text = curr.Amount.ToString();
                }
                else
                {
                    iconItem.gameObject.SetActive(true);
                    iconItem.sprite = item.Icon;
                    if (item is IColorIcon)
                    {
                        // Items that implement IColorIcon tint the icon with their own colour.
                        iconItem.color = (item as IColorIcon).Color;
                    }
                }
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
            callback?.Invoke();
        }
    }
}
