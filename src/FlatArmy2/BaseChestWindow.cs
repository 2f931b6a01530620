/*
 * Builds a set of chest buttons, one for each pending reward, and gives the rewards out in list
 * order as the chests are opened. SetChestNumber destroys the previous chests, stores the caller's
 * reward list, and connects each new chest's click to OnChestClick. OnChestClick ignores chests
 * that are already open. OpenChest takes the first remaining reward, so a reward is decided by the
 * order in which chests are opened, not by which chest is opened.
 */
using System;
using System.Collections.Generic;
using DalriVex.FlatArmy2.Character;
using DalriVex.FlatArmy2.Stuff;
using DalriVex.FSM;
using UnityEngine;

namespace DalriVex.FlatArmy2
{
    public class BaseChestWindow : BaseBindableBehaviour
    {
        [SerializeField]
        private ChestButton chestPrefab;
        /// <summary>
        /// This is the same list instance the caller passed in, not a copy, so the caller's list
        /// shrinks as OpenChest removes rewards from it.
        /// </summary>
        protected List<IDisplayItem> rewardList;

        protected List<ChestButton> chests = new List<ChestButton>();

        protected void Awake()
        {
            // The prefab is only a template, so it is hidden. Each chest shown is a clone of it.
            chestPrefab.gameObject.SetActive(false);
        }

        /// <summary>
        /// Creates as many chests as there are rewards, so each chest can take exactly one item. An
        /// empty list leaves no chests.
        /// </summary>
        protected void SetChestNumber(List<IDisplayItem> rewardList, bool interactable = true)
        {
            foreach (var chestButton in chests)
            {
                Destroy(chestButton.gameObject);
            }
            chests.Clear();
            
            this.rewardList = rewardList;
            
            for (int i = 0; i < rewardList.Count; i++)
            {
                // The variable is declared inside the loop, so each click lambda below captures
                // its own chest, not the last one created.
                var chest = chestPrefab.Clone();
                chest.Button.interactable = interactable;

                // Clears any listeners carried over from the template before adding the one for
                // this chest.
                chest.Button.onClick.RemoveAllListeners();
                chest.Button.onClick.AddListener(() =>
                {
                    OnChestClick(chest);
                });
                chests.Add(chest);
            }
        }

        protected void OnChestClick(ChestButton chest)
        {
            if (chest.IsOpened)
            {
                return;
            }
            
            OpenChest(chest);
        }
        
        protected void OpenChest(ChestButton chest, bool isPremium = false, Action callback = null)
        {
            // Raises the character's opened-chest counter once for every chest opened.
            CharacterData.Instance.OpenChestCount += 1;
            SoundManager.PlayUISoundByName("openchest");
            // Takes the reward from the front of the list. For example, with rewards [A, B, C],
            // the first chest clicked shows A and the list becomes [B, C].
            var rewardItem = rewardList[0];
            rewardList.RemoveAt(0);
            chest.Open(rewardItem, callback);
        }
    }
}
