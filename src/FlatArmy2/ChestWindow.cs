/*
 * Runs the chest-opening screen after a match: five chests, one key spent per chest opened, and an
 * optional rewarded video for one extra key. Show rebuilds the chests and the key queue from the
 * stats. OnClick spends keys and opens chests through OpenChest, which picks a reward, applies it
 * to the character data and adds it to the tally in rewardList. When the keys run out, the exit
 * and next buttons are enabled through the Model. Close logs the tallied rewards to analytics,
 * resets the tally and hides the window.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DalriVex.Center;
using DalriVex.FlatArmy2.Character;
using DalriVex.FlatArmy2.Stuff;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace DalriVex.FlatArmy2
{
    public class ChestWindow : BaseBindableBehaviour
    {
        [SerializeField]
        private ChestButton chestPrefab;
        [SerializeField]
        private Image keyNormal;
        [SerializeField]
        private Image keyPrem;
        [SerializeField]
        private GameObject videoPanel;

        /// <summary>
        /// True once a premium key or a video bonus key has been put in the queue this round.
        /// </summary>
        private bool isPremKeyRecived;
        EndGameStat currentStats;

        private List<ChestButton> chests;
        /// <summary>
        /// Key icons in spending order: normal keys first, then the premium key, then any bonus key
        /// from a video. Each opened chest destroys the front one.
        /// </summary>
        private Queue<GameObject> keys;

        /// <summary>
        /// Reward totals for this screen, keyed like "parts_Rare", "token_Common" or a currency
        /// type name. Close reads this and then clears it.
        /// </summary>
        private Dictionary<string, int> rewardList;

        private bool isWathVideo;

        private void Awake()
        {
            // The chest and key images are templates for cloning, so they stay hidden themselves.
            videoPanel.gameObject.SetActive(false);
            this.chestPrefab.gameObject.SetActive(false);
            keyPrem.gameObject.SetActive(false);
            keyNormal.gameObject.SetActive(false);
            isWathVideo = false;
            rewardList = new Dictionary<string, int>();
        }

        private void Start()
        {
            BindEvent("show_video_button", OnWatchVideo);
        }

        public void Show(EndGameStat stat)
        {
            videoPanel.gameObject.SetActive(false);
            isPremKeyRecived = false;
            // Exit and next stay disabled until the last key is spent in OnClick, or below when
            // there is no key.
            Model.Set(ButtonControl.GetEnabledKey("exit_button_state"), false);
            Model.Set(ButtonControl.GetEnabledKey("next_button_state"), false);
            currentStats = stat;
            // Each Show clones five new chests in place of the last match's, and its keys anew.
            chests?.ForEach(o => Destroy(o.gameObject));
            chests = new List<ChestButton>();
            gameObject.SetActive(true);
            for (int i = 0; i < 5; i++)
            {
                var chest = this.chestPrefab.Clone(true);
                chest.Button.onClick.RemoveAllListeners();
                chest.Button.onClick.AddListener(() => OnClick(chest));
                chests.Add(chest);
            }
            keys?.ToList().ForEach(o => Destroy(o));
            keys = new Queue<GameObject>();
            // One normal key per earned key.
            for (int i = 0; i < stat.localPlayer.chestKeyCount; i++)
            {
                var keyObject = keyNormal.Clone(true);
                keys.Enqueue(keyObject.gameObject);
            }

            if (stat.localPlayer.isPremiumPlayer)
            {
                var keyObject = this.keyPrem.Clone(true);
                // Placed last among its siblings so the premium key shows after the normal ones,
                // which matches its place at the end of the queue.
                keyObject.transform.SetAsLastSibling();
                keys.Enqueue(keyObject.gameObject);
                isPremKeyRecived = true;
            }

            // No key to spend (so no premium key either): the video offer and the way out show
            // at once, as in OnClick once the last key is spent.
            if (keys.Count == 0)
            {
                videoPanel.gameObject.SetActive(true);
                Model.Set(ButtonControl.GetEnabledKey("exit_button_state"), true);
                Model.Set(ButtonControl.GetEnabledKey("next_button_state"), CharacterData.Instance.TutorialStage != (int)TutorStatesEnum.Skills);
            }
        }

        private int GetStatFromDictionary(string key)
        {
            // Reward types that are absent count as zero in the analytics log.
            return rewardList.ContainsKey(key) ? rewardList[key] : 0;
        }
        internal void Close()
        {
            var log = new Analytics.CombatRewardsSchema()
            {
                TotalCommonParts = GetStatFromDictionary("parts_Common"),
                TotalUncommonParts = GetStatFromDictionary("parts_Uncommon"),
                TotalRareParts = GetStatFromDictionary("parts_Rare"),
                TotalCommonTokens = GetStatFromDictionary("token_Common"),
                TotalUncommonTokens = GetStatFromDictionary("token_Uncommon"),
                TotalRareTokens = GetStatFromDictionary("token_Rare"),
                TotalTags = GetStatFromDictionary("Tags"),
                TotalGold = GetStatFromDictionary("Gold"),
                WatchAd = this.isWathVideo
            };

            Analytics.LogCustomEvent(log);
            // Clearing here means the next round starts with an empty tally and no video flag.
            isWathVideo = false;
            rewardList = new Dictionary<string, int>();

            CharacterDataLayer.Manager.NeedSave();
            gameObject.SetActive(false);
        }

        void OnClick(ChestButton chest)
        {
            // Chests that are already open ignore clicks, so one chest never takes two keys;
            // clicks without a key do nothing.
            if (chest.IsOpened) return;

            if (keys.Count > 0)
            {
                OpenChest(chest);
                GameObject.Destroy(keys.Dequeue());

                if (keys.Count == 0)
                {
                    // The video offer appears only if no premium or bonus key was granted this
                    // round.
                    if (!isPremKeyRecived && !currentStats.localPlayer.isPremiumPlayer)
                    {
                        videoPanel.gameObject.SetActive(true);
                    }

                    Model.Set(ButtonControl.GetEnabledKey("exit_button_state"), true);
                    // Next stays disabled while the tutorial stage is Skills.
                    Model.Set(ButtonControl.GetEnabledKey("next_button_state"), CharacterData.Instance.TutorialStage != (int)TutorStatesEnum.Skills);
                }
            }
        }
        private void AddRewardToDictionary(string key, int value)
        {
            if (!rewardList.ContainsKey(key))
                rewardList.Add(key, 0);

            rewardList[key] += value;
        }
        void OpenChest(ChestButton chest)
        {
            // The count goes up before the reward is chosen, so the first chest ever opened is
            // count 1 in GetChestItem.
            CharacterData.Instance.OpenChestCount++;

            // The premium flag is true when the number of chests already open equals 5 minus the
            // player's place. This chest is not yet marked open, so place 5 makes the first chest
            // premium, place 3 the third, and place 1 the fifth.
            IDisplayItem item = GetChestItem(chests.Where(o => o.IsOpened).Count() == 5 - currentStats.localPlayer.place);

            chest.Open(item);
            SoundManager.PlayUISoundByName("openchest");
                
            // Each reward is applied to the character data and added to the tally. Parts and
            // tokens count one each, and currency counts by its amount.
            if(item is InventoryItem)
            {
                CharacterData.Instance.ChangeInventoryItemsAmount(item as InventoryItem);
                AddRewardToDictionary("parts_"+(item as InventoryItem).Rarity, 1);
                
            }
            else if(item is TokenInventoryItem)
            {
                CharacterData.Instance.ChangeInventoryTokenAmount(item as TokenInventoryItem);
                AddRewardToDictionary("token_"+ (item as TokenInventoryItem).Rarity,1);
            }
            else if(item is CurrencyItem)
            {
                var currency = item as CurrencyItem;
                CharacterData.Instance.ChangeCurrency(currency.CurrencyType, currency.Amount);
                AddRewardToDictionary(currency.CurrencyType.ToString(), currency.Amount);
            }

        }

        void OnWatchVideo()
        {
            if(SGAds.IsVideoReady())
            {
                SGAds.ShowVideo(true, (result) =>
                {
                    if(result == ShowResultEnum.Finished)
                    {
                        // Only a finished video grants the extra key and marks the ad as watched
                        // for the analytics log.
                        GetBonusKey();
                        this.isWathVideo = true;
                    }
                }, "end_combat");
            }
            else
            {
                Main.SendNotifyMessage(L._("video_not_ready"));
            }
        }

        void GetBonusKey()
        {
            var keyObject = this.keyNormal.Clone(true);
            keys.Enqueue(keyObject.gameObject);
            videoPanel.gameObject.SetActive(false);
            isPremKeyRecived = true;
        }

        IDisplayItem GetChestItem(bool isPremium)
        {
            // While the lifetime open count is within the length of the tutorial reward list,
            // rewards come from the fixed table and the premium flag goes unused.
            if (CharacterData.Instance.OpenChestCount <= StuffHolder.TutorRewardFromBatle.Count())
            {
                return CharacterData.Instance.ChestCount.GetRewardFromTable();
            }
            return  CharacterData.Instance.ChestCount.GetReward(isPremium);
        }
    }
}
