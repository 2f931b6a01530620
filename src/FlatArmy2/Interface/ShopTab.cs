/*
 * Manages one shop tab, using a cloned ShopTabInfo for its visuals and coroutines, since this
 * class isn't a MonoBehaviour. The constructor names and labels the clone, hooks its
 * SelectionTarget under the parent, and builds two child selection nodes; the second holds the
 * list items. AddItems, UpdateItems and RemoveItems keep Items, the transforms' sibling order and
 * that second node's Childs in the same sorted order. AddItems and RemoveItems also rebuild the
 * horizontal navigation, whose callback scrolls to the current item. SnapTo works out a scroll
 * position that centres a target horizontally.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DalriVex.FlatArmy2.Character;
using DalriVex.FlatArmy2.Stuff;
using UnityEngine;
using UnityEngine.UI;

namespace DalriVex.FlatArmy2.Interface
{
    [RequireComponent(typeof(SelectionTarget))]
    public class ShopTab
    {
        /// <summary>
        /// After each add or update, kept in the same order as the items' sibling order and
        /// Selection.Childs[1].Childs.
        /// </summary>
        protected List<ShopListItem> items = new List<ShopListItem>();

        protected ShopTabInfo tabInfo;

        #region Accessors
        
        public TabEnum Type { get; protected set; }

        public List<ShopListItem> Items { get { return items; } }

        /// <summary>
        /// Content anchored position last computed by SnapTo. It is stored even when it isn't
        /// applied at once.
        /// </summary>
        public Vector2 PreferScrollPosition { get; protected set; }

        public SelectionTarget Selection
        {
            get { return tabInfo.Selection; }
        }
        #endregion

        #region Constructors

        /// <summary>
        /// InitContent has to run after the clone is hooked up, because it adds the two child nodes
        /// that later methods reach through Childs[1].
        /// </summary>
        public ShopTab(ShopTabInfo tabPrefab, TabEnum type, SelectionTarget parent)
        {
            Type = type;
            tabInfo = tabPrefab.Clone(true);
            tabInfo.name = "tab_" + type.ToString().ToLower();
            tabInfo.label.text = L.__(tabInfo.name, tabInfo);
            parent.Childs.Add(tabInfo.Selection);
            InitContent();
        }
        #endregion

        #region Public methods

        /// <summary>
        /// Click runs at once, while the scroll is deferred by one fixed-update step through
        /// DelayedSnapTo on the tab's clone.
        /// </summary>
        public void SelectItem(ShopListItem listItem, bool instantSnap = false)
        {
            tabInfo.StartCoroutine(DelayedSnapTo(listItem.transform as RectTransform, instantSnap));
            listItem.Click();
        }

        /// <summary>
        /// Moves vertical focus to the first child node and horizontal focus to the first list
        /// item.
        /// </summary>
        public virtual void ResetSelection()
        {
            tabInfo.Selection.ChildIndex = 0;
            tabInfo.Selection.Childs[1].ChildIndex = 0;
        }

        public void AddItems(ShopItem shopItem)
        {
            AddItems(new[] { shopItem });
        }

        /// <summary>
        /// Each ShopItem gets a cloned, configured list item appended to both lists. After sorting,
        /// the loop rewrites Childs[1].Childs by index so navigation follows the sorted order.
        /// Calling SetAsLastSibling in sequence makes the on-screen order match.
        /// </summary>
        public virtual void AddItems(IEnumerable<ShopItem> shopItems)
        {
            foreach (ShopItem newItem in shopItems)
            {
                ShopListItem listItem = tabInfo.itemPrefab.Clone(true);
                listItem.ConfigItem(newItem);
                tabInfo.Selection.Childs[1].Childs.Add(listItem.Selection);
                Items.Add(listItem);
            }
            SortItems();
            for (int i = 0; i < Items.Count; i++)
            {
                Items[i].transform.SetAsLastSibling();
                tabInfo.Selection.Childs[1].Childs[i] = Items[i].Selection;
            }

            // Ignores the index and reads CurrentChild, so scrolling follows whichever item
            // navigation landed on.
            Action<int> action = (int index) =>
            {
                OnItemSelected(tabInfo.Selection.Childs[1].CurrentChild);
            };
            tabInfo.Selection.Childs[1].SetChildSelection(OrientationEnum.Horizontal, action, null);
        }

        /// <summary>
        /// Virtual so a subclass can change the order. List.Sort isn't stable, which matters only
        /// for items the comparer calls equal.
        /// </summary>
        protected virtual void SortItems()
        {
            Items.Sort(SortComparer);
        }

        public void UpdateItems(ShopItem shopItem)
        {
            UpdateItems(new[] { shopItem });
        }

        /// <summary>
        /// Matches each list item's Content to the given ShopItems with ==, reconfigures the
        /// matches, then re-sorts and reorders as AddItems does. ShopItems with no list item are
        /// ignored, and navigation isn't rebuilt.
        /// </summary>
        public virtual void UpdateItems(IEnumerable<ShopItem> shopItems)
        {
            foreach (ShopListItem listItem in Items)
            {
                ShopItem finded = shopItems.FirstOrDefault(i => i == listItem.Content);

                if (finded != null)
                {
                    listItem.ConfigItem(finded);
                }
            }
            SortItems();
            for (int i = 0; i < Items.Count; i++)
            {
                Items[i].transform.SetAsLastSibling();
                tabInfo.Selection.Childs[1].Childs[i] = Items[i].Selection;
            }
        }

        public void RemoveItems(ShopItem shopItem)
        {
            RemoveItems(new[] { shopItem });
        }

        /// <summary>
        /// Loops over a ToList copy because Items shrinks during the loop. Each match leaves
        /// navigation and Items, and its GameObject is destroyed.
        /// </summary>
        public virtual void RemoveItems(IEnumerable<ShopItem> shopItems)
        {
            foreach (ShopListItem listItem in Items.ToList())
            {
                if (shopItems.Contains(listItem.Content))
                {
                    tabInfo.Selection.Childs[1].Childs.Remove(listItem.Selection);
                    Items.Remove(listItem);
                    MonoBehaviour.Destroy(listItem.gameObject);
                }
            }

            Action<int> action = (int index) =>
            {
                OnItemSelected(tabInfo.Selection.Childs[1].CurrentChild);
            };
            tabInfo.Selection.Childs[1].SetChildSelection(OrientationEnum.Horizontal, action, null);
        }

        /// <summary>
        /// Highlights the current item only under XBox or PlayStation gamepad control; any other
        /// control type turns its state off. Does nothing when there is no current item.
        /// </summary>
        public virtual void ApplySelectionStates()
        {
            SelectionTarget selection = tabInfo.Selection.Childs[1].CurrentChild;
            if (selection == null) return;

            var useSelection = Main.Instance.InputManager.ControlType == ControlTypeEnum.XBox ||
                Main.Instance.InputManager.ControlType == ControlTypeEnum.PlayStationGamepad;

            selection.ChangeState(useSelection);
        }

        /// <summary>
        /// Shows or hides every list item along with the tab. When shown with items, it snaps
        /// instantly to the current item after a fixed update; with none, it shows the noItems
        /// placeholder instead.
        /// </summary>
        public virtual void OnTabSelected(bool state)
        {
            if (state)
            {
                SoundManager.PlayUISoundByName("button_press", 1.0f);
            }
            tabInfo.secondaryCheckmark.SetActive(state);
            tabInfo.Selection.ChangeState(state);
            Items.ForEach(s => s.gameObject.SetActive(state));

            if (state)
            {
                if (items.Count > 0)
                {
                    tabInfo.noItems.SetActive(false);
                    tabInfo.StartCoroutine(DelayedSnapTo(tabInfo.Selection.Childs[1].CurrentChild.transform as RectTransform, true));
                }
                else
                {
                    tabInfo.noItems.SetActive(true);
                }
            }
        }

        public void OnItemSelected(SelectionTarget target, bool instantSnap = false)
        {
            if (target == null) return;
            SnapTo(target.transform as RectTransform, instantSnap);
        }
        #endregion

        #region Private methods

        /// <summary>
        /// childSelection is added second, so it becomes Childs[1], the item row used by the other
        /// methods. The first node is created inline.
        /// </summary>
        protected virtual void InitContent()
        {
            SelectionTarget childSelection = CreateChildSelection();
            tabInfo.Selection.Childs.Add(CreateChildSelection());
            tabInfo.Selection.Childs.Add(childSelection);
            tabInfo.Selection.SetChildSelection(OrientationEnum.Vertical, null, null);
        }

        protected IEnumerator DelayedSnapTo(RectTransform target, bool instant = false)
        {
            yield return new WaitForFixedUpdate();
            SnapTo(target, instant);
        }

        /// <summary>
        /// If the content fits in the viewport, the position is zero. Otherwise x is the target's
        /// anchored x minus half the viewport width; for example, 700 − 400/2 = 500. That value is
        /// clamped against scrollRange (content minus viewport size) and negated, since the content
        /// moves left to reveal items further right. y stays zero.
        /// </summary>
        protected virtual void SnapTo(RectTransform target, bool instant = false)
        {
            Vector2 position = Vector2.zero;
            Vector2 contentSize = tabInfo.scrollRect.content.sizeDelta;
            if (contentSize.x <= tabInfo.scrollRect.viewport.sizeDelta.x)
            {
                PreferScrollPosition = position;
            }
            else
            {
                Vector2 scrollRange = tabInfo.scrollRect.content.sizeDelta - tabInfo.scrollRect.viewport.sizeDelta;
                position.x = target.anchoredPosition.x - tabInfo.scrollRect.viewport.rect.width / 2;
                PreferScrollPosition = -position.ClampPositive(scrollRange);
            }
            // Applied to the content only when instant; otherwise the value is just stored in
            // PreferScrollPosition.
            if (instant)
            {
                tabInfo.scrollRect.content.anchoredPosition = PreferScrollPosition;
            }
        }

        /// <summary>
        /// Creates an empty GameObject under the tab, named after it, that carries only a
        /// SelectionTarget.
        /// </summary>
        protected SelectionTarget CreateChildSelection()
        {
            GameObject go = new GameObject(tabInfo.name + "_child");
            go.transform.parent = tabInfo.transform;
            return go.AddComponent<SelectionTarget>();
        }

        /// <summary>
        /// Puts purchasable items before restricted ones. Purchasable items go Gold before Tags,
        /// then by MinLevel, Price and Id. Restricted items with equal MinLevel go by currency,
        /// then price. Any other restricted pair goes by currency, then Id. For example, two
        /// restricted Gold items with MinLevel 5 and 3 are ordered by Id, not by level.
        /// </summary>
        protected static int SortComparer(ShopListItem left, ShopListItem right)
        {
            if (left.CanPurchase && right.CanPurchase)
            {
                if (left.Content.Currency == CurrencyEnum.Gold && right.Content.Currency == CurrencyEnum.Tags)
                    return -1;

                if (left.Content.Currency == CurrencyEnum.Tags && right.Content.Currency == CurrencyEnum.Gold)
                    return 1;

                if (left.Content.MinLevel == right.Content.MinLevel)
                {
                    if (left.Content.Price == right.Content.Price)
                    {
                        return left.Content.Id.CompareTo(right.Content.Id);
                    }
                    return left.Content.Price.CompareTo(right.Content.Price);
                }
                return left.Content.MinLevel.CompareTo(right.Content.MinLevel);
            }
            if (left.CanPurchase && !right.CanPurchase)
            {
                return -1;
            }
            if (!left.CanPurchase && right.CanPurchase)
            {
                return 1;
            }
            if (left.Content.MinLevel == right.Content.MinLevel)
            {
                if (left.Content.Currency == CurrencyEnum.Gold && right.Content.Currency == CurrencyEnum.Tags)
                    return -1;

                if (left.Content.Currency == CurrencyEnum.Tags && right.Content.Currency == CurrencyEnum.Gold)
                    return 1;

                if (left.Content.Price != right.Content.Price)
                {
                    return left.Content.Price.CompareTo(right.Content.Price);
                }
            }

            if (left.Content.Currency == CurrencyEnum.Gold && right.Content.Currency == CurrencyEnum.Tags)
                return -1;

            if (left.Content.Currency == CurrencyEnum.Tags && right.Content.Currency == CurrencyEnum.Gold)
                return 1;

            return left.Content.Id.CompareTo(right.Content.Id);
        }
        #endregion
    }
}
