/*
 * Drives the crafting window. It builds an armor card and a weapon card for each Rarity, shows
 * four part cards with owned and required counts for the selected card, and on craft spends tags
 * and parts to grant a new item. BuildPartsForCard sets currentCard-dependent state (tagsPrice,
 * items and the craft button's enabled flag) that DoCraftNoQ later reads, so it must run for the
 * current card before a craft. CheckBlinkCrafts sets the craft blink flag when any rarity and type
 * can be crafted.
 */
using System.Collections.Generic;
using System.Linq;
using DalriVex.FlatArmy2.Character;
using DalriVex.FlatArmy2.Character.Inventory;
using DalriVex.FlatArmy2.Stuff;
using DalriVex.FSM;
using UnityEngine;
using UnityEngine.UI;

namespace DalriVex.FlatArmy2
{
	public class CraftControl : BaseBindableBehaviour
	{
        public const string SelectItemTab = "craft_window_select_item";
        public const string CraftButton = "do_craft";
		public const string LeftPanelInteractable = "craft_window_left_panel_interactable";
		
        public GameObject cardPrefab;
        public GameObject partCardPrefab;
        public Sprite[] weaponIcons;
        public Sprite[] armorIcons;
        public Image blueprintImage;
        public Text craftButtonText;
        [SerializeField]
        private GameObject Fader;

        private List<CraftListCard> cards;
		private List<CraftPartCard> partCards;
		private CraftListCard currentCard;
		private List<InventoryItem> items;
		private int tagsPrice;
		
		private void Start() {
            // The prefabs stay hidden and serve only as templates for cloning.
            cardPrefab.SetActive(false);
            partCardPrefab.SetActive(false);
			cards = new List<CraftListCard>();
            partCards = new List<CraftPartCard>();
            BindEvent(CraftButton, DoCraftNoQ);
            BindEvent(SelectItemTab, SelectTab);
            BindEvent("rebuild_craft", () => UpdateCardsStatus());
            BindChangeField(LeftPanelInteractable, OnLeftPanelInteractable);
            BindEvent("notifications_update", () => UpdateCardsStatus());
            ReBuildCards();
            OnLeftPanelInteractable();
            CheckBlinkCrafts();
        }

        private void SelectTab(ZEventArgs args) {
	        // Args hold the rarity and an isWeapon flag. Turning the card's toggle on leads to
	        // CardPressed.
	        var rarity = (Rarity)args.Args[0];
	        var isWeapon = (bool)args.Args[1];
	        
	        cards.First(o => o.Rarity == rarity && o.IsWeapon == isWeapon).toggle.isOn = true;
        }

        private void OnLeftPanelInteractable() {
            var state = Model.GetBool(LeftPanelInteractable, true);
            cards.ForEach(o => o.SetInteractable(state));
            // Colors are recomputed only on enable, because SetInteractable has overwritten them.
            if(state) UpdateCardColors();
        }
        
        private void DoCraftNoQ() {
	        // Parts are checked first and the tags price second; nothing is spent unless both
	        // pass.
	        if(!CanCraft(currentCard.Rarity, currentCard.IsWeapon)) return;
	        
	        if (CharacterData.Instance.GetCurrency(CurrencyEnum.Tags) < tagsPrice)
	        {
		        Main.Send("messagebox_show", this, MessageContent.GetWindowYesNo("isnt_enough_tags", L._("isnt_enough_tags")));
			    return;
	        }
	        
	        IDisplayItem createItem = currentCard.IsWeapon
		        ? (IDisplayItem)WeaponItem.CreateMissing(currentCard.Rarity)
		        : ArmorItem.Create(currentCard.Rarity);
			
	        CharacterData.Instance.ChangeCurrency(CurrencyEnum.Tags, -tagsPrice);
	        // Each item carries a negative Amount set in BuildPartsForCard. For example, with 3
	        // parts required, each owned subtype is changed by -3.
	        foreach (var item in items) {
		        CharacterData.Instance.ChangeInventoryItemsAmount(item);
	        }

	        CharacterDataLayer.AddRewardItem(createItem);
	        Main.Send("show_reward_window", null, createItem, true);

	        {
		        var e = new Analytics.CraftSchema {
			        CraftResult = createItem.Key,
			        CraftType = currentCard.IsWeapon ? "Weapon" : "Armor",
			        Rarity = createItem.Rarity.ToString()
		        };
		        Analytics.LogCustomEvent(e);
	        }
	        
	        CharacterDataLayer.Manager.NeedSave(true);
	        CharacterDataLayer.UpdateInterface();
	        UpdateCardsStatus();
        }
        
        private void ReBuildCards() {
	        cards.ForEach( card=> Destroy (card.gameObject ));
			cards.Clear();

			IEnumerable<Rarity> rarities = Helper.GetEnumValues<Rarity>();
			foreach (var rarity in rarities) {
				// Each rarity gets an armor card then a weapon card. The icon arrays are indexed
				// by the rarity's integer value, so they need an entry for every value.
				var newElementGO = GameObject.Instantiate (cardPrefab);
				newElementGO.SetActive (true);
				newElementGO.transform.SetParentClear (cardPrefab.transform.parent);
				var newElement = newElementGO.GetComponent<CraftListCard>();
				newElement.Set(armorIcons[(int)rarity], L._(string.Format("armor_rarity_{0}", (int)rarity)), rarity, false, CardPressed );
				
				cards.Add(newElement);
				
				var newElement2GO = GameObject.Instantiate (cardPrefab);
				newElement2GO.SetActive (true);
				newElement2GO.transform.SetParentClear (cardPrefab.transform.parent);
				var newElement2 = newElement2GO.GetComponent<CraftListCard>();
				newElement2.Set(weaponIcons[(int)rarity], L._(string.Format("weapon_rarity_{0}", (int)rarity)), rarity, true, CardPressed );
				cards.Add(newElement2);
			}

			// Turning on the first card's toggle goes through its listener to CardPressed, which
			// sets currentCard before UpdateCardsStatus reads it.
			cards.FirstOrDefault().SetValue(true);
				
			UpdateCardsStatus();
		}

		private void UpdateCardsStatus() {
			Fader.SetActive(false);
			UpdateCardColors();
			BuildPartsForCard(currentCard);
			CheckBlinkCrafts();
		}
		
		private void UpdateCardColors() {
			foreach(var c in this.cards) {
				// Craftable cards are opaque; the rest are drawn at half alpha.
				c.text.color = CanCraft(c.Rarity, c.IsWeapon) ? new Color(1,1,1,  1f) : new Color(1,1,1, 0.5f);
			}
		}

		private void CardPressed(CraftListCard card) {
			if(card != null) {
				// The blueprint index is one-based. For example, a weapon of rarity value 0 loads
				// Textures/Blueprints/weapon_1.
				blueprintImage.sprite = Resources.Load<Sprite>(string.Format("Textures/Blueprints/{0}_{1}", card.IsWeapon? "weapon" : "armor", ((int)card.Rarity) + 1));
			} else {
				blueprintImage.sprite = null;
			}
			currentCard = card;
			BuildPartsForCard(card);
			SoundManager.PlayUISoundByName("button_press");
        }
		
		/// <summary>
		/// Checks part subtypes 0 to 3 against the parts count for the player's level and rarity;
		/// all four must meet it. The tags price is not checked here.
		/// </summary>
		public bool CanCraft(Rarity rarity, bool isWeapon) {
			var partSubtypeCount = 4;
			var craftItem = StuffHolder.CraftItemInfo((int) CharacterData.Instance.Info.Level);
			var requirePartsCount = craftItem.PartsCountFromRarity(rarity);
			var canCraft = true;
			for(var i = 0; i < partSubtypeCount; i++) {
				var item = new InventoryItem { Rarity = rarity, ItemSubtype = i };
				var current = CharacterData.Instance.GetInventoryItemsAmount(item);
				canCraft &= current >= requirePartsCount;
			}
			return canCraft;
		}

		private int PartsArmorCost(Rarity rarity) {
			switch (rarity) {
				case Rarity.Common:
					return StuffHolder.Stats.GetInt("Craft", "armor_common_parts");
				case Rarity.Uncommon:
					return  StuffHolder.Stats.GetInt("Craft", "armor_uncommon_parts");
				default:
					return  StuffHolder.Stats.GetInt("Craft", "armor_rare_parts");
			}
		}

		/// <summary>
		/// Common and Uncommon have their own keys; any other rarity uses the rare cost.
		/// </summary>
		private int TagsArmorCost(Rarity rarity) {
			switch (rarity) {
				case Rarity.Common:
					return StuffHolder.Stats.GetInt("Craft", "armor_common_cost");
				case Rarity.Uncommon:
					return  StuffHolder.Stats.GetInt("Craft", "armor_uncommon_cost");
				default:
					return  StuffHolder.Stats.GetInt("Craft", "armor_rare_cost");
			}
		}

		private void BuildPartsForCard(CraftListCard card) {
			partCards.ForEach( tag=> Destroy (tag.gameObject ));
			partCards.Clear();
			var partSubtypeCount = 4;

			var craftItem = StuffHolder.CraftItemInfo((int) CharacterData.Instance.Info.Level);
			// Weapons take their tags price from the level's craft info; armor takes it from the
			// Stats table.
			tagsPrice = card.IsWeapon ? craftItem.CostFromRarity(card.Rarity) : TagsArmorCost(card.Rarity);
			var requirePartsCount = craftItem.PartsCountFromRarity(card.Rarity);
			
			Main.Instance.Data.Set(ButtonControl.GetEnabledKey(CraftButton), CanCraft(card.Rarity, card.IsWeapon));
			craftButtonText.text = tagsPrice.ToString();
			items = new List<InventoryItem>();

			for(var i = 0; i < partSubtypeCount; i++) {
				// The negative Amount makes this item usable directly as a deduction in
				// DoCraftNoQ.
				var item = new InventoryItem { Rarity = card.Rarity, ItemSubtype = i, Amount = -requirePartsCount };
				var current = CharacterData.Instance.GetInventoryItemsAmount(item);
				var enough = current >= -(int)item.Amount;
				var go = GameObject.Instantiate(partCardPrefab);
				go.SetActive(true);
				go.transform.SetParentClear(partCardPrefab.transform.parent);
				var crCard = go.GetComponent<CraftPartCard>();
				crCard.Set(item.Icon, card.Rarity, current, requirePartsCount, enough);
				partCards.Add(crCard);
				// Only subtypes with enough parts are added. Since crafting also requires
				// CanCraft, a craft consumes all four subtypes.
				if(enough) items.Add(item);
			}
		}

		private void CheckBlinkCrafts()
		{
			// The search stops at the first craftable combination.
			bool[] isWeaponValues = {false, true};
			bool canCraftAny = false;
			foreach (var rarity in Helper.GetEnumValues<Rarity>())
			{
				if (canCraftAny)
					break;
				
				foreach (var isWeapon in isWeaponValues)
				{
					if (CanCraft(rarity, isWeapon))
					{
						canCraftAny = true;
						break;
					}
				}
			}
			
			Main.Instance.Data.Set(ButtonControl.GetBlinkKey("craft"), canCraftAny);
		}
	}
}
