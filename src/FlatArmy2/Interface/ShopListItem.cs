/*
 * Fills one shop entry's UI. ConfigItem takes a ShopItem: it resets the restriction state and sets
 * the image, title, glow, sale badge and price. It then runs ConfigSimpleItem and a per-type step
 * that can swap the title for a top value block. SwitchBottomState picks between the price row and
 * the restriction message text. ConfigFreeGold is a separate setup that shows the gold paid for
 * watching an ad rather than a ShopItem. CanPurchase is derived from PurchaseRestriction, which
 * both setup methods reset to Unrestricted.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using DalriVex.FlatArmy2.Character;
using DalriVex.FlatArmy2.Stuff;

namespace DalriVex.FlatArmy2.Interface
{
    [RequireComponent(typeof(SelectionTarget))]
    public class ShopListItem : BaseListButton
    {
		public delegate bool DGetValue(StuffWeapon item);

        #region Properties

        [Space(10.0f)]
        [SerializeField]
        private Image outerContainer;

        [SerializeField]
        private Text outerText;

        [Space(10.0f)]
        [SerializeField]
        private GameObject titleContainer;

        [SerializeField]
        private Text titleText;

        [Space(10.0f)]
        [SerializeField]
        private GameObject topValueContainer;

        [SerializeField]
        private Text topValueText;

        [SerializeField]
        private Text topValueBonus;

        [SerializeField]
        private Image topValueCurrency;

        [Space(10.0f)]
        [SerializeField]
        private Image glowe;

        [SerializeField]
        private Image mainImage;

        [SerializeField]
        private GameObject saleContainer;

        [SerializeField]
        private Text saleText;

        [Space(10.0f)]
        [SerializeField]
        private Text botText;

        [SerializeField]
        private Text botPrice;

        [SerializeField]
        private GameObject botCurrencyContainer;

        [SerializeField]
        private Image botCurrencyIcon;

        [Space(10.0f)]
        [SerializeField]
        private ButtonControl favoriteButton;

        private SelectionTarget selection;

        #endregion

        #region Accessors

        public GameObject OuterContainer
        { 
            get { return outerContainer.gameObject; } 
        }

        public Text OuterText
        {
            get
            {
                return outerText;
            }
        }

        public Image MainImage
        {
            get { return mainImage; }
        }

        public Text BotText
        {
            get
            {
                return botText;
            }
        }

        /// <summary>
        /// Fetched from this object on first access and cached. RequireComponent makes the
        /// component present.
        /// </summary>
        public SelectionTarget Selection
		{ 
			get
			{
				if (selection == null)
				{
                    selection = GetComponent<SelectionTarget>();
				}
				return selection;
			}
		}

        public ShopItem Content { get; protected set; }

        public PurchaseRestrictionEnum PurchaseRestriction { get; protected set; }

        /// <summary>
        /// True only when PurchaseRestriction is Unrestricted. It decides between price and message
        /// in the bottom row and whether the currency icon shows.
        /// </summary>
        public bool CanPurchase { get { return PurchaseRestriction == PurchaseRestrictionEnum.Unrestricted; } }

        public string PurchaseRestrictMessage { get; protected set; }
        #endregion

        #region Public methods

        /// <summary>
        /// Also called on existing items by ShopTab.UpdateItems, so each visual part is set
        /// explicitly here. The restriction is reset first, so the later steps see CanPurchase as
        /// true.
        /// </summary>
        public void ConfigItem(ShopItem shopItem)
        {
            name = shopItem.Key;
            Content = shopItem;
            PurchaseRestriction = PurchaseRestrictionEnum.Unrestricted;
            PurchaseRestrictMessage = string.Empty;
            mainImage.sprite = shopItem.Icon;
            titleText.text = shopItem.DisplayName;
            // Registers the open_shop_item_window action through the base list button, passing
            // this item as its argument.
            AddAction("open_shop_item_window", this);

            Sprite glow;
            // The two box keys get the Special glow whatever their rarity; other items look up the
            // glow by rarity text. A null sprite hides the glow image.
            if (shopItem.Key == "parts_box" || shopItem.Key == "tokens_box")
            {
                glow = Helper.GetGlowe("Special");
            }
            else
            {
                glow = Helper.GetGlowe(shopItem.RarityText);
            }

            glowe.gameObject.SetActive(glow != null);
            if (glow != null)
            {
                glowe.sprite = glow;
            }

            // Default layout: title shown, top value block and outer container hidden. ConfigTags
            // and ConfigGold below switch the title for the top value block.
            titleContainer.SetActive(true);
            topValueContainer.SetActive(false);
            outerContainer.gameObject.SetActive(false);

            // Starts in price mode; ConfigWeapon may switch the bottom row to message mode.
            SwitchBottomState(false);
            favoriteButton.gameObject.SetActive(false);

            botPrice.text = shopItem.DisplayPrice;
            // A non-zero discount shows the badge; for example, Discount 25 gives "-25%". Zero
            // hides any badge left from an earlier config.
            if (shopItem.Discount != 0)
            {
                saleContainer.SetActive(true);
                saleText.text = "-" + shopItem.Discount + "%";
            }
            else
            {
                saleContainer.SetActive(false);
            }

            // Runs for every type before the switch, setting the bottom currency icon and, on web,
            // the favorite label.
            ConfigSimpleItem(shopItem);
            // Set, Premium and Armor need nothing beyond the common setup. Any type not listed
            // throws NotImplementedException.
            switch (shopItem.Type)
            {
                case PurchaseType.Tags:
                    ConfigTags(shopItem);
                    break;
                case PurchaseType.Gold:
                    ConfigGold(shopItem);
                    break;
                case PurchaseType.Weapon:
                    ConfigWeapon(shopItem, shopItem.SingleItem as StuffWeapon);
                    break;
                case PurchaseType.Set:
                    break;
                case PurchaseType.Premium:
                    break;
				case PurchaseType.Armor:
					break;
                default:
                    throw new NotImplementedException("Not implemented shop item type " + shopItem.Type);
            }

            // Runs last, so it overrides the currency container state that SwitchBottomState set.
            // The icon shows only for non-real-money prices that are purchasable or timed. For
            // example, a restricted, untimed Gold item hides it.
            botCurrencyContainer.SetActive(shopItem.Currency != CurrencyEnum.Real && (CanPurchase || Content.IsTimed));
        }

        /// <summary>
        /// Sets up the free-gold entry without a ShopItem. The amount comes from
        /// StuffHolder.Stats.GoldForVideo, and the bottom shows a localized label instead of a
        /// price.
        /// </summary>
        public void ConfigFreeGold(Sprite freeGoldIcon)
        {
            name = "free_gold";
            PurchaseRestriction = PurchaseRestrictionEnum.Unrestricted;
            favoriteButton.gameObject.SetActive(false);

            titleContainer.SetActive(false);
            topValueContainer.SetActive(true);
            topValueText.text = StuffHolder.Stats.GoldForVideo.ToString();
            topValueCurrency.sprite = Helper.GetCurrencyIcon(CurrencyEnum.Gold);
            topValueBonus.text = L._("get_gold_for_ads");

            mainImage.sprite = freeGoldIcon;

            // SwitchBottomState(true) writes PurchaseRestrictMessage into botText, so the label
            // has to be assigned afterwards to remain.
            SwitchBottomState(true);
            botText.text = L._("free_gold");
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Replaces the title with the tag amount and the tags icon. The empty bonus text clears
        /// text left by ConfigFreeGold on a reused item.
        /// </summary>
        private void ConfigTags(ShopItem shopItem)
        {
            titleContainer.SetActive(false);
            topValueContainer.SetActive(true);
            topValueText.text = shopItem.Tags.ToString();
            topValueCurrency.sprite = Helper.GetCurrencyIcon(CurrencyEnum.Tags);
            topValueBonus.text = string.Empty;
        }

        /// <summary>
        /// Same layout as ConfigTags, but it shows the gold amount with the gold icon.
        /// </summary>
        private void ConfigGold(ShopItem shopItem)
        {
            titleContainer.SetActive(false);
            topValueContainer.SetActive(true);
            topValueText.text = shopItem.Gold.ToString();
            topValueCurrency.sprite = Helper.GetCurrencyIcon(CurrencyEnum.Gold);
            topValueBonus.text = string.Empty;
        }

        /// <summary>
        /// Shows the restriction message instead of the price when the item can't be bought and
        /// isn't timed.
        /// </summary>
        private void ConfigWeapon(ShopItem shopItem, StuffWeapon weapon)
        {
            botCurrencyIcon.sprite = Helper.GetCurrencyIcon(shopItem.Currency);

            SwitchBottomState(!CanPurchase && !Content.IsTimed);

            // On the web platform, searches the character's favorites for a matching Id to label
            // the favorite button as remove or add.
            if (Main.Platform == PlatformTypeEnum.Web)
            {
                FavoriteItem finded = CharacterData.Instance.FavoriteItems.FirstOrDefault(i => i.Id == shopItem.Id);

                favoriteButton.gameObject.SetActive(false);
                favoriteButton.TextContent.text = finded != null ? L._("remove_favorite") : L._("add_favorite");
            }
        }

        private void ConfigSimpleItem(ShopItem shopItem)
        {
            botCurrencyIcon.sprite = Helper.GetCurrencyIcon(shopItem.Currency);

            // Same favorite lookup as ConfigWeapon, done for every item type, so the label is
            // right even when the type step adds nothing.
            if (Main.Platform == PlatformTypeEnum.Web)
            {
                FavoriteItem finded = CharacterData.Instance.FavoriteItems.FirstOrDefault(i => i.Id == shopItem.Id);

                favoriteButton.gameObject.SetActive(false);
                favoriteButton.TextContent.text = finded != null ? L._("remove_favorite") : L._("add_favorite");
            }
        }

        /// <summary>
        /// true hides the currency and price and shows botText with PurchaseRestrictMessage; false
        /// does the reverse. ConfigItem's last line can still change the currency container
        /// afterwards.
        /// </summary>
        private void SwitchBottomState(bool textEnabled)
        {
            if (textEnabled)
            {
                botCurrencyContainer.SetActive(false);
                botPrice.gameObject.SetActive(false);
                botText.gameObject.SetActive(true);
                botText.text = PurchaseRestrictMessage;
            }
            else
            {
                botText.gameObject.SetActive(false);
                botCurrencyContainer.SetActive(true);
                botPrice.gameObject.SetActive(true);
            }
        }
        #endregion
    }
}
