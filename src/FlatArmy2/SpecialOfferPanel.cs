/*
 * Presents a time-limited starter-pack offer as a hangar window. On the main screen, Check picks
 * the first sale that is a starter pack, purchasable, unexpired and within the player's level,
 * then loads its header, discount, description and price. Open or the show event switches to the
 * SpecialOffer panel and publishes the offer's armor and weapon items for preview. FixedUpdate
 * shows the remaining time and drops the offer when it runs out. Leaving the panel, expiry and a
 * successful purchase all close it, which clears the preview list and raises OnWindowClosed.
 */
using System;
using UnityEngine;
using DalriVex.FlatArmy2.Character;
using DalriVex.FlatArmy2.Stuff;
using System.Collections.Generic;
using System.Linq;

namespace DalriVex.FlatArmy2
{
    public class SpecialOfferPanel : BaseBindableBehaviour, IHangarWindow
    {
        [SerializeField] UnityEngine.UI.Text Header;
        [SerializeField] UnityEngine.UI.Text Description1;
        [SerializeField] UnityEngine.UI.Text Description2;

        [SerializeField] GameObject SaleContainer;
        [SerializeField] UnityEngine.UI.Text SalePercent;

        public const string CurrentItemDataname = "special_offer_current_item";
        public const string ButtonPurchase = "purchase_special_offer";
        public const string ShoweOfferPanel = "open_offer_panel";

        public event Action<IHangarWindow> OnWindowClosed;
        bool isOpened;
        bool needShow = false;

        private ShopItem currentOffer;
        public ShopItem CurrentOffer
        {
            get { return currentOffer; }
            // The setter also writes the offer to the model field, so bound views see null when it
            // is cleared.
            set
            {
                currentOffer = value;
                Model.Set(CurrentItemDataname, currentOffer);
            }
        }

        List<GameObject> itemIcons = new List<GameObject>();

        void Start()
        {
            Model.Set(ButtonControl.GetEnabledKey(ButtonPurchase), true);
            HangarWindowManager.Instance.Register(this);
            BindEvent(ButtonPurchase, OnPurchase); 
            BindEvent(ShoweOfferPanel, OnOpen);
            BindChangeField("panel", OnPanelChanged);          
        }

        void FixedUpdate()
        {        
            if (CurrentOffer != null)
            {
                // ElapsedDuration serves as the time left here: positive shows the countdown, zero
                // or less ends the offer.
                var elapsedTime = CurrentOffer.ElapsedDuration;

                if (elapsedTime.TotalSeconds > 0)
                {
                    var timeStr = Helper.FormatTimeSpan(elapsedTime);
                    Description2.text = L._("limited_offer") + Environment.NewLine + timeStr;
                }
                else
                {
                    // Clearing the offer first means later frames skip this block instead of
                    // closing again.
                    CurrentOffer = null;
                    OnClose();
                }
            }
        }

        /// <summary>
        /// Armors come before weapons in the preview list, whatever their order in Content.
        /// </summary>
        List<Character.Inventory.IArmoryItem> GetCurrentArmoryItems()
        {
            var lst = new List<Character.Inventory.IArmoryItem>();
            lst.AddRange(GetCurrentArmors().Cast<Character.Inventory.IArmoryItem>());
            lst.AddRange(GetCurrentWeapons().Cast<Character.Inventory.IArmoryItem>());
            return lst;
        }

        List<Character.Inventory.ArmorItem> GetCurrentArmors()
        {
            var lst = new List<Character.Inventory.ArmorItem>();
            // Reads CurrentOffer.Content, so callers need an offer set.
            foreach (var content in CurrentOffer.Content)
                if (content is Character.Inventory.ArmorItem)
                    lst.Add(content as Character.Inventory.ArmorItem);
            return lst;
        }

        List<Character.Inventory.WeaponItem> GetCurrentWeapons()
        {
            var lst = new List<Character.Inventory.WeaponItem>();
            foreach (var content in CurrentOffer.Content)
                if (content is Character.Inventory.WeaponItem)
                    lst.Add(content as Character.Inventory.WeaponItem);
            return lst;
        }       

        void OnOpen()
        {
            if (CurrentOffer == null)
                return;

            isOpened = true;
            LoadCurrentOffer();
            Main.Instance.PanelSelect(PanelEnum.SpecialOffer);           
            Model.Set("preview_items_list", GetCurrentArmoryItems());
        }

        void OnPanelChanged()
        {
            // Reacts only while this offer is shown, so panel changes at other times do nothing.
            if (CurrentOffer == null || !isOpened)
                return;

            var panel = Model.Get<PanelEnum>("panel");

            if (panel != PanelEnum.SpecialOffer)
                OnClose();
        }

        void OnClose()
        {
            isOpened = false;
            Model.Set("preview_items_list", null);
            if (OnWindowClosed != null)
                OnWindowClosed(this);
        }

        void OnPurchase()
        {            
            // The button is disabled while the purchase runs and re-enabled only on failure, so it
            // stays disabled after success.
            Model.Set(ButtonControl.GetEnabledKey(ButtonPurchase), false);

            Interface.ShopControl.PurchaseIap(CurrentOffer, (success) =>
            {
                if(success)
                {
                    // CurrentOffer is read here before it is cleared two lines below, so this
                    // order matters.
                    CharacterData.Instance.IapsShowTime[CurrentOffer.Key] = 0;
                    CharacterDataLayer.Manager.NeedSave();
                    CurrentOffer = null;
                    Main.Instance.PanelSelect(PanelEnum.MainScreen);
                    OnClose();
                }
                else
                {
                    Model.Set(ButtonControl.GetEnabledKey(ButtonPurchase), true);
                }
            });
        }

        #region IHangarWindow

        public bool IsNeedShow
        {
            get { return needShow; }
        }

        public int Index
        {
            get { return 5; }
        }

        public void Check()
        {
            // Outside the main screen, Check leaves needShow and CurrentOffer as they were.
            var panel = Model.Get<PanelEnum>("panel");
            if (panel != PanelEnum.MainScreen)
                return;

            // Sales order decides the pick: at level 3, packs with MinLevel 5 then 2 give the
            // second.
            var prizes = StuffHolder.Sales
                .Where(o => o.IsStarterPack && o.CanPurchase() && o.ElapsedDuration.TotalSeconds > 0)
                .ToList();

            ShopItem offer = null;
            offer = prizes.FirstOrDefault(o => o.MinLevel <= (int)CharacterData.Instance.Info.Level);

            if (offer != null)
            {
                // needShow is set only for an offer not yet opened; an opened one is still loaded
                // but not asked to show.
                if (!offer.IsOpened())
                {
                    offer.StartTimePressing();
                    needShow = true;
                }
                CurrentOffer = offer;
                LoadCurrentOffer();
            }
            else
                needShow = false;
        }


        void LoadCurrentOffer()
        {
            itemIcons.ForEach(o => Destroy(o));
            itemIcons.Clear();

            Header.text = CurrentOffer.DisplayName;

            // A discount of 30 reads -30%, and a zero discount hides the sale badge.
            if (CurrentOffer.Discount != 0)
            {
                SalePercent.text = string.Format("-{0}%", CurrentOffer.Discount);
            }
            else
                SaleContainer.SetActive(false);

            Description1.text = CurrentOffer.DisplayDesc;
            Model.Set(ButtonControl.GetTextKey(ButtonPurchase), CurrentOffer.DisplayPrice);
        }

        public void Open()
        {
            isOpened = true;
            needShow = false;

            // The current UTC ticks are stored under the offer key only while IsOpened is false,
            // then a save is requested.
            if (!CurrentOffer.IsOpened())
            {
                CharacterData.Instance.IapsShowTime[CurrentOffer.Key] = DateTime.UtcNow.Ticks;
                CharacterDataLayer.Manager.NeedSave();
            }
                   
            Main.Instance.PanelSelect(PanelEnum.SpecialOffer);

            Model.Set("preview_items_list", GetCurrentArmoryItems());
        }

        #endregion
    }

}
