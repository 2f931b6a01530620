/*
 * Keeps the special-offer button's visibility in the Model in line with its timer, checking once
 * at Start and again whenever special_offer_current_item changes.
 */
namespace DalriVex.FlatArmy2
{
    using DalriVex.FlatArmy2.Stuff;
    using DalriVex.FSM;

    using UnityEngine;

#pragma warning disable 0649
    public class TimedPanel : BaseBindableBehaviour
    {
        #region Data members

        [SerializeField]
        protected MarafonButton buttonMarafon;

        [SerializeField]
        protected SpecialOfferButton buttonSpecialOffer;

        [SerializeField]
        protected VideoAdsButton buttonAds;

        #endregion

        private void Start()
        {
            Model.AddChangeFieldEvent("special_offer_current_item", this.ChangeVisible);
            this.ChangeVisible();
        }

        /// <summary>
        /// args defaults to null so Start can call this directly; it is never read. Visibility is
        /// recomputed only on those two occasions, not as time passes.
        /// </summary>
        protected void ChangeVisible(ZEventArgs args = null)
        {
            // кнопка показывается только в том случае, если ее таймер != 0
            var enabled = this.buttonSpecialOffer.ElapsedTime.TotalSeconds > 0;
            this.Model.Set(ButtonControl.GetVisibleKey(this.buttonSpecialOffer.Dataname), enabled);
        }
    }

#pragma warning restore 0649
}
