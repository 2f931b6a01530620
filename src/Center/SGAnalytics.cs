/*
 * Sets up GameAnalytics and AppsFlyer from inspector fields and exposes static logging helpers
 * that stay silent until setup has succeeded. Awake stores the single instance, and Init must run
 * after every Awake has finished; it sets initDone only when the component is enabled and creates
 * the GA object. While enabled, the component listens to Unity's log and forwards each distinct
 * error or exception to GameAnalytics.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;
using GameAnalyticsSDK;
using GameAnalyticsSDK.Events;



namespace DalriVex.Center
{
	[RequireComponent(typeof(SGCenter))]
	public class SGAnalytics: MonoBehaviour
	{
		private const string kDefault = "default";

		public bool showDebugInConsole;
		public bool submitFpsAverage = true;
		public int fpsCriticalThresold = 19;
		public bool submitErrors = true;
		public string androidGaKey;
		public string androidGaSecret;
		public string iosGaKey;
		public string iosGaSecret;
		public string appsFlyerKey;
		public string appleAppId;

		public class PurchaseAnalyticsMeta
		{
			public string cartType;
			public string itemType;

			public PurchaseAnalyticsMeta()
			{
				cartType = kDefault;
				itemType = kDefault;
			}
		}

		private static SGAnalytics instance;
		private bool initDone = false;
		/// <summary>
		/// Messages already submitted, oldest first; recreated by every Init call.
		/// </summary>
		private List<string> sentErrors;

		public void Awake()
		{
			instance = this;
		}

		public static void Init()
		{
			if (instance == null)
				throw new System.NullReferenceException("Instance is not ready. Please call Init() after all the Awake()");

			// Slot 0 takes the iOS key and secret and slot 1 the Android ones, and the build list
			// below gives both slots the same version.
			GameAnalytics.SettingsGA.UpdateGameKey(0, instance.iosGaKey);
			GameAnalytics.SettingsGA.UpdateGameKey(1, instance.androidGaKey);

			GameAnalytics.SettingsGA.UpdateSecretKey(0, instance.iosGaSecret);
			GameAnalytics.SettingsGA.UpdateSecretKey(1, instance.androidGaSecret);

			GameAnalytics.SettingsGA.Build = new List<string> {Bundle.version, Bundle.version};

			GameAnalytics.SettingsGA.InfoLogEditor = instance.showDebugInConsole;
			GameAnalytics.SettingsGA.InfoLogBuild = instance.showDebugInConsole;

			// The SDK's own error reporting is off; errors reach GameAnalytics only through
			// HandleLog, which drops duplicates.
			GameAnalytics.SettingsGA.SubmitErrors = false;
			GameAnalytics.SettingsGA.SubmitFpsAverage = instance.submitFpsAverage;
			GameAnalytics.SettingsGA.SubmitFpsCritical = instance.submitFpsAverage;
			GameAnalytics.SettingsGA.FpsCriticalThreshold = instance.fpsCriticalThresold;

			// A second Init finds the existing GA object, so no second component is added and
			// initDone keeps its earlier value.
			if(instance.enabled && GameObject.Find("GA") == null)
			{
				var ga = new GameObject("GA");
				ga.transform.SetParent(instance.transform);

				ga.AddComponent<GameAnalytics>();
				instance.initDone = true;
				Debug.Log("Analytics successfully initialized");
			}

			instance.sentErrors = new List<string>();

			if (instance.appsFlyerKey.Length > 0)
			{
				AppsFlyer.setIsDebug(Debug.isDebugBuild);
				AppsFlyer.setAppID(Bundle.identifier);
				AppsFlyer.init(instance.appsFlyerKey);
			}
		}

		void OnEnable()
		{
			Application.logMessageReceived += HandleLog;
		}

		void OnDisable()
		{
			Application.logMessageReceived -= HandleLog;
		}

		/// <summary>
		/// Only Error and Exception logs are forwarded, and only after Init succeeded and while
		/// submitErrors is set.
		/// </summary>
		void HandleLog(string logString, string stackTrace, LogType type)
		{
			if (instance == null || !instance.initDone || !submitErrors)
				return;
			
			if(type == LogType.Error ||
			   type == LogType.Exception){

				if (string.IsNullOrEmpty(stackTrace))
				{
					stackTrace = StackTraceUtility.ExtractStackTrace();
				}

				// Quotes become apostrophes and line breaks become spaces, so message and trace
				// form one line; the result is cut to 8192 characters before the duplicate check.
				string message = logString.Replace('"', '\'').Replace('\n', ' ').Replace('\r', ' ') + " " + 
					stackTrace.Replace('"', '\'').Replace('\n', ' ').Replace('\r', ' ');

				if (message.Length > 8192)
				{
					message = message.Substring(0, 8192);
				}

				if (!sentErrors.Contains(message))
				{
					sentErrors.Add(message);

					// Keeps at most 1000 remembered messages: adding the 1001st drops the oldest,
					// so that message can be submitted once more if it recurs.
					if (sentErrors.Count > 1000)
					{
						sentErrors.RemoveAt(0);
					}

					SubmitError(message, type);
				}
			}
		}

		/// <summary>
		/// Exception becomes Critical, Error stays Error, and any type not listed falls back to
		/// Info.
		/// </summary>
		private static void SubmitError(string message, LogType type)
		{
			var severity = GAErrorSeverity.Info;
			
			switch(type){
			case LogType.Assert:
				severity = GAErrorSeverity.Info;
				break;
			case LogType.Error:
				severity = GAErrorSeverity.Error;
				break;
			case LogType.Exception:
				severity = GAErrorSeverity.Critical;
				break;
			case LogType.Log:
				severity = GAErrorSeverity.Debug;
				break;
			case LogType.Warning:
				severity = GAErrorSeverity.Warning;
				break;
			}

			GA_Error.NewEvent(severity, message);
		}
        #region Static methods

        #region Analytics
        /// <summary>
        /// Like every logging helper here, this does nothing until Init has set initDone.
        /// </summary>
        public static void LogEvent(string eventName)
		{
			if (instance == null || !instance.initDone)
				return;

			GameAnalytics.NewDesignEvent(eventName);
		}

		public static void LogEvent(string eventName, float eventValue)
		{
			if (instance == null || !instance.initDone)
				return;

			GameAnalytics.NewDesignEvent(eventName, eventValue);
		}

		public static void LogError(GAErrorSeverity severity, string message)
		{
			if (instance == null || !instance.initDone)
				return;
			
			GameAnalytics.NewErrorEvent(severity, message);
		}

		/// <summary>
		/// The receipt's Payload field is itself a JSON string holding the purchase json and its
		/// signature, which are sent as a Google Play business event. The price goes in minor
		/// units: a localized price of 0.99 becomes 99.
		/// </summary>
		public static void LogIAP(Product product, PurchaseAnalyticsMeta meta)
		{
			if (instance == null || !instance.initDone)
				return;
			
			var receipt = SimpleJSON.JSONNode.Parse(product.receipt);
			var payload = SimpleJSON.JSONNode.Parse((string)receipt["Payload"]);

			var signature = (string)payload["signature"];
			var json = (string)payload["json"];

			GameAnalytics.NewBusinessEventGooglePlay(product.metadata.isoCurrencyCode, 
				(int)(product.metadata.localizedPrice * 100),
				meta.itemType,
				product.definition.id,
				meta.cartType,
				json,
				signature);
		}

		#endregion

		public struct CustomDimension
		{
			public int index;
			public string value;

			public CustomDimension(int index, string value)
			{
				this.index = index;
				this.value = value;
			}
		}

		public struct CustomMetric
		{
			public int index;
			public string value;

			public CustomMetric(int index, string value)
			{
				this.index = index;
				this.value = value;
			}
		}

		#endregion

	}
}
