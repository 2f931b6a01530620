/*
 * Initializes Unity Ads with a per-platform id and shows video ads, logging each show result as an
 * analytics event before passing it to an optional callback.
 */
using UnityEngine;
using UnityEngine.Advertisements;


namespace DalriVex.Center
{
	[RequireComponent(typeof(SGCenter))]
	public class SGAds : MonoBehaviour
	{
		private const string ZONE_REWARDED_VIDEO = "rewardedVideo";

		public delegate void DVideoResult(ShowResultEnum result);

		public string androidUnityAdsId;
		public string iosUnityAdsId;

		private void Awake()
		{
			// The second argument turns on test mode in debug builds; every platform other than
			// iPhone uses the Android id.
			Advertisement.Initialize(Application.platform == RuntimePlatform.IPhonePlayer ? iosUnityAdsId : androidUnityAdsId, Debug.isDebugBuild);
		}

		public static bool IsVideoReady(bool rewarded = false)
		{
			return Advertisement.IsReady(rewarded ? ZONE_REWARDED_VIDEO : null);
		}

		/// <summary>
		/// Returns without calling the callback if an ad is already showing; zone only names the
		/// analytics event and never selects the placement.
		/// </summary>
		public static void ShowVideo(bool rewarded = false, DVideoResult callback = null, string zone = "default")
        {
			if (Advertisement.isShowing)
				return;

			Advertisement.Show(rewarded ? ZONE_REWARDED_VIDEO : null, new ShowOptions()
			{
				resultCallback = result => {
					if (rewarded)
						SGAnalytics.LogEvent("SGAds:RewardedVideo:" + zone, (int)result);
					else
						SGAnalytics.LogEvent("SGAds:Video:" + zone, (int)result);

					if (callback != null)
						callback((ShowResultEnum)result);
				}
			});
		}

        public static bool IsVideoShowing { get { return Advertisement.isShowing; } }
    }
}
