/*
 * A rewarded-video button. Once its cooldown has run out, a click plays a video if one is ready or
 * otherwise shows a not-available message. A finished video stamps the watch time, grants gold and
 * opens the reward window.
 */
namespace DalriVex.FlatArmy2
{
    using System;
    using System.Collections.Generic;

    using DalriVex.Center;
    using DalriVex.FlatArmy2.Character;
    using DalriVex.FlatArmy2.Stuff;

    public class VideoAdsButton : BaseTimedButton
    {
        private bool isPress;

        public override TimeSpan ElapsedTime
        {
            get
            {
                return CharacterData.Instance.WatchVideoElapsed;
            }
        }
        
        protected override void OnClick()
        {
            // isPress blocks further clicks from the moment a video starts until its result
            // callback runs.
            if (this.isPress)
            {
                return;
            }

            // Clicks during the cooldown do nothing.
            if (this.ElapsedTime.TotalSeconds <= 0)
            {
                if (SGAds.IsVideoReady(false))
                {
                    this.isPress = true;

                    // обработка события когда окануто видео
                    this.WatchVideo();
                }
                else
                {
                    Main.Send("messagebox_show", this, MessageContent.GetWindow("notify", L._("ads_is_not_available_now"), "ok"));
                }
            }
        }

        private void WatchVideo()
        {
            SGAds.ShowVideo(
                true,
                result =>
                    {
                        // isPress is cleared for every result, so after a skipped or failed video
                        // the player can try again.
                        this.isPress = false;
                        if (result == ShowResultEnum.Finished)
                        {
                            CharacterData.Instance.LastWatchVideoTime = ServerSettings.UtcNow;

                            var rewardItem = new CurrencyItem(
                                CurrencyEnum.Gold,
                                StuffHolder.Stats.GoldForVideo);
                            CharacterDataLayer.AddRewardItem(rewardItem);
                            // RewardWindow reads the float 3.0f as the pause before this reward
                            // card closes.
                            Main.Send("show_reward_window", null, new List<IDisplayItem> { rewardItem }, 3.0f);
                        }
                    },
                "hangar");
        }
    }
}
