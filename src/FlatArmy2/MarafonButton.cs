/*
 * A wheel button whose countdown comes from the character's wheel timer. A click stamps the
 * current server time, draws a reward from the chest count, adds it to the character and sends it
 * to the free chest panel.
 */
namespace DalriVex.FlatArmy2
{
    using System;
    using System.Collections.Generic;

    using DalriVex.FlatArmy2.Character;
    using DalriVex.FlatArmy2.Stuff;

    using UnityEngine;

    /// <summary>
    /// Кнопка открытия "Колеса фартуны" на домашней странице в режиме колеса фартуны
    /// </summary>
    public class MarafonButton : BaseTimedButton
    {
        public override TimeSpan ElapsedTime
        {
            get
            {
                return CharacterData.Instance.WheelElapsed;
            }
        }

        protected override void OnClick()
        {
            CharacterData.Instance.WheelLastDate = ServerSettings.UtcNow;

            var rewardItem = CharacterData.Instance.ChestCount.GetReward(true);
            CharacterDataLayer.AddRewardItem(rewardItem);

            // FreeChestPanel reads Args[0] as a List of IDisplayItem, so the single reward is
            // wrapped in a list.
            Main.Send("show_reward_chest", null, new List<IDisplayItem> { rewardItem });
        }
    }
}
