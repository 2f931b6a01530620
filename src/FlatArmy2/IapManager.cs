using System;
using System.Collections.Generic;
using System.Linq;
using DalriVex.Center;
using DalriVex.FlatArmy2.Character;
using DalriVex.FlatArmy2.Stuff;
using UnityEngine;
using UnityEngine.Purchasing;

namespace DalriVex.FlatArmy2
{
    /// <summary>
    /// The real-money shop offers: starts the store (SGIAP) with their products, shows the store's
    /// prices on them, and buys one. A purchase the store completes is then checked by the backend
    /// (/api/iap2) before its content is granted and the buyer's callback hears of it.
    /// </summary>
    public class IapManager : MonoBehaviour
    {
        /// <summary>
        /// The offers by product id (ShopItem.IapPurchaseId).
        /// </summary>
        static Dictionary<string, ShopItem> items = new Dictionary<string, ShopItem>();

        static Action<bool> purchaseCallback;

        void Awake()
        {
            // The store listener; SGIAP brings SGCenter with it.
            gameObject.AddComponent<SGIAP>();
        }

        void OnEnable()
        {
            SGIAP.OnInitResult += OnInitResult;
            SGIAP.OnPurchaseSuccess += OnPurchaseSuccess;
            SGIAP.OnPurchaseFailure += OnPurchaseFailure;
        }

        void OnDisable()
        {
            SGIAP.OnInitResult -= OnInitResult;
            SGIAP.OnPurchaseSuccess -= OnPurchaseSuccess;
            SGIAP.OnPurchaseFailure -= OnPurchaseFailure;
        }

        /// <summary>
        /// Offers the items' products to the store; once it is ready, each item shows the store's
        /// localized price (the "$" price from the sheet stays when the store has none).
        /// </summary>
        public static void Init(IEnumerable<ShopItem> realMoneyItems)
        {
            items = new Dictionary<string, ShopItem>();
            foreach (var item in realMoneyItems)
            {
                items[item.IapPurchaseId] = item;
            }
            SGIAP.Init(items.Keys.Select(id => new ProductDefinition(id, ProductType.Consumable)).ToList());
        }

        /// <summary>
        /// Buys the offer: callback(true) once the backend has accepted the receipt, false when the
        /// store is not ready, the store declines, the receipt is invalid or the backend refuses it.
        /// </summary>
        public static void Buy(ShopItem item, Action<bool> callback)
        {
            if (SGIAP.Products == null)
            {
                Debug.LogWarning("IAP is not initialized, can't buy " + item.IapPurchaseId);
                callback(false);
                return;
            }
            purchaseCallback = callback;
            SGIAP.Buy(item.IapPurchaseId, new SGAnalytics.PurchaseAnalyticsMeta { itemType = item.TypeItem.ToString(), cartType = item.Tab.ToString() });
        }

        static void OnInitResult(bool success, string error)
        {
            if (!success)
            {
                Debug.LogWarning("IAP is not available: " + error);
                return;
            }
            foreach (var pair in items)
            {
                pair.Value.SetIapPrice(SGIAP.GetPrice(pair.Key, pair.Value.DisplayPrice));
            }
        }

        /// <summary>
        /// The store completed a purchase (also one left pending from an earlier run): the backend
        /// checks the receipt, and only then is the offer's content granted.
        /// </summary>
        static void OnPurchaseSuccess(Product product)
        {
            ShopItem item;
            items.TryGetValue(product.definition.id, out item);
            SGBackend.IAP(product.receipt, CharacterData.Instance.AuthKey, accepted =>
            {
                if (accepted && item != null)
                {
                    Grant(item);
                }
                Finish(accepted);
            });
        }

        /// <summary>
        /// As a purchase for gold or tags: random items are rolled, a chest adds its reward.
        /// </summary>
        static void Grant(ShopItem item)
        {
            var rewards = item.Content
                .Select(o => o is IRandomItem ? (o as IRandomItem).RandomItem : o)
                .Concat(item.CreateChestReward())
                .ToList();
            rewards.ForEach(CharacterDataLayer.AddRewardItem);
            Main.Send("show_reward_window", null, rewards, true);
            CharacterDataLayer.Manager.NeedSave(true);
            CharacterDataLayer.UpdateInterface();
        }

        static void OnPurchaseFailure(Product product, PurchaseFailureReason reason)
        {
            Debug.LogWarningFormat("Purchase of {0} failed: {1}", product != null ? product.definition.id : string.Empty, reason);
            Finish(false);
        }

        static void Finish(bool success)
        {
            var callback = purchaseCallback;
            purchaseCallback = null;
            if (callback != null)
            {
                callback(success);
            }
        }
    }
}
