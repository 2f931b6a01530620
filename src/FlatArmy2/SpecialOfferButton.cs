/*
 * A special-offer button whose countdown is the current offer's remaining duration in the Model.
 * It stays active during the countdown, and a click opens the offer panel.
 */
namespace DalriVex.FlatArmy2
{
    using System;

    using DalriVex.FlatArmy2;
    using DalriVex.FlatArmy2.Stuff;

    using UnityEngine;
    using UnityEngine.UI;

    public class SpecialOfferButton : BaseTimedButton
    {
        [SerializeField]
        private Text label;

        public override TimeSpan ElapsedTime
        {
            get
            {
                // With no current offer the remaining time is zero, so the base update shows the
                // ready state with the button disabled.
                ShopItem shopItem = Model.Get<ShopItem>("special_offer_current_item", null);
                if (shopItem != null)
                {
                    return shopItem.ElapsedDuration;
                }

                return new TimeSpan();
            }
        }

        private void Start()
        {
            // True inverts the base behaviour: the button is enabled and blinking while time
            // remains and disabled at zero.
            this.activeInElapsedTime = true;
        }

        private void OnEnable()
        {
            // The label is refreshed on each enable from the offer key plus _short; with no offer
            // it keeps its previous text.
            ShopItem shopItem = Model.Get<ShopItem>("special_offer_current_item", null);

            if (shopItem != null)
            {
                this.label.text = L._(shopItem.Key + "_short");
            }
        }

        protected override void OnClick()
        {
            Main.Send("open_offer_panel", null);
        }
    }
}
