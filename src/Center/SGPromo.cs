/*
 * Runs a cross-promotion banner. On start it posts the user's id and app key as XML to the promo
 * server and keeps only the returned offers whose test flag matches the build. It then re-checks
 * once a minute to merge offer changes and pass rewards to OnRewardReceived. A background
 * coroutine downloads each offer's landscape and portrait sprites, and ShowPromo shows a random
 * ready offer on a full-screen overlay canvas built in Awake. Update maps each tap onto the banner
 * image, decides whether the close area was hit, and reports the outcome to the server and to the
 * caller's callback.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using DalriVex.Center;
using DalriVex.Center.Client.Response;
using UnityEngine;
using UnityEngine.UI;
using Button = UnityEngine.UI.Button;

namespace DalriVex.Center {
	/// <summary>
	/// RequireComponent keeps an SGCenter on the same object; every request sends
	/// SGCenter.instance.UserId as the uuid.
	/// </summary>
	[RequireComponent(typeof(SGCenter))]
	public class SGPromo : MonoBehaviour {
		/// <summary>
		/// Outcome passed to a ShowPromo callback: Skipped when no offer was ready, Clicked when
		/// the tap missed the close area and the app link was opened, Showed when the close area
		/// was hit.
		/// </summary>
		public enum PromoStatusEnum {
			Clicked,
			Showed,
			Skipped
		}

		public delegate void DPromoResult( PromoStatusEnum status );
		public delegate void DRewardReceived( IEnumerable<Reward> rewards );

		public const string DOMAIN_URL = "https://promo-server.example";

		/// <summary>
		/// Offers from the last start or check response; RequestCheck matches entries by id when it
		/// adds or prunes them, and HideBanner removes the one just shown.
		/// </summary>
		List<Offer> offers;
		float lastCheckTime;
		int myRewardAmount;
		bool startDone;
		bool rewardIconDone;
		Sprite myRewardIcon;
		/// <summary>
		/// Offer currently on screen; null means no banner, which IsShowingBanner, Update and Click
		/// all test first.
		/// </summary>
		Offer showingPromo;
		float startTime;
		DPromoResult callback;
		bool needUpdateOffers;
		bool needUpdateRewards;

		GameObject canvasGo;
		CanvasScaler scaler;
		CanvasGroup group;
		GameObject rewardContainer;
		Image bannerImage;
		Text rewardText;
		Image rewardImage;

		/// <summary>
		/// Tracks which sprite the banner holds, so Update swaps it only when the orientation
		/// actually changes.
		/// </summary>
		bool isLandscapeNow;

		public string appSgCenterKey;

		public static event DRewardReceived OnRewardReceived;

		/// <summary>
		/// Set in Awake; while it is null, IsPromoReady and IsShowingBanner return false, so
		/// ShowPromo reports Skipped.
		/// </summary>
		static SGPromo instance;
		public static bool IsPromoReady {
			get {
				if ( instance == null ) {
					return false;
				}
				return instance.offers.Count( o => o.IsReady ) > 0;
			}
		}

		public static bool IsShowingBanner {
			get {
				if ( instance == null ) {
					return false;
				}
				return instance.showingPromo != null;
			}
		}

		/// <summary>
		/// Debug builds keep only offers whose test flag is true, and release builds only those
		/// with false.
		/// </summary>
		bool IsTest {
			get {
				return Debug.isDebugBuild;
			}
		}

		int Platform {
			get {
				return 0;
			}
		}


		// GAME_PROMO_URL points the game at another promotion server; the coded host stays the default.
		static string Domain {
			get {
				return Environment.GetEnvironmentVariable( "GAME_PROMO_URL" ) ?? DOMAIN_URL;
			}
		}

		/// <summary>
		/// Example: BuildUrl("/start") gives Domain + "/api/start".
		/// </summary>
		string BuildUrl( string url ) {
			return Domain + "/api" + url;
		}

		/// <summary>
		/// Polls every fixed step until the request finishes or waitTime seconds pass. A timeout
		/// ends it silently, so callers must check isDone afterwards.
		/// </summary>
		static IEnumerator WaitFor( WWW www, float waitTime ) {
			var startTime = Time.time;
			while ( !www.isDone && Time.time - startTime < waitTime ) {
				yield return new WaitForFixedUpdate();
			}
		}

		/// <summary>
		/// A reported error ends at once with callback(false, null). A request still unfinished
		/// after 10 seconds is dropped and started again after 5 seconds, with no limit on
		/// attempts. A finished request also waits those 5 seconds before callback(true, www) runs.
		/// </summary>
		IEnumerator Request( string url, byte[] data, Action<bool, WWW> callback ) {
			WWW www = null;
			while ( www == null || !www.isDone ) {
				if ( data != null ) {
					www = new WWW( url, data );
				}
				else {
					www = new WWW( url );
				}
				yield return WaitFor( www, 10 );

				if ( !string.IsNullOrEmpty( www.error ) ) {
					callback( false, null );
					yield break; 
				}

				if ( !www.isDone ) {
					www = null;
				}
				yield return new WaitForSeconds( 5 );
			}

			callback( true, www );
		}

		/// <summary>
		/// Sends uuid, application key and platform. The response seeds offers, the reward amount
		/// and the icon, then sets startDone, which FixedUpdate waits for before any check.
		/// </summary>
		void RequestStart() {
			var doc = new XDocument( new XElement( "root", new object[] {
					new XElement( "uuid", SGCenter.instance.UserId ),
					new XElement( "application", appSgCenterKey ),
					new XElement( "platform", Platform )
				} ) );

			StartCoroutine( Request( BuildUrl( "/start" ), Encoding.UTF8.GetBytes( doc.ToString() ), ( success, www ) => {
				if ( !success ) {
					Debug.LogWarning( "Initialization of SGPromo failed due to internet error" );
					// Retries the whole start after 60 seconds, by method name, so renaming
					// RequestStart breaks the retry.
					Invoke( "RequestStart", 60 );
					return;
				}

				var parsed = XDocument.Parse( www.text );
				var response = new StartResponse( parsed );

				// Replaces the list rather than merging, since this is the first response.
				offers = new List<Offer>( response.Offers.Where( o => o.test == IsTest ) );
				Debug.LogFormat( "{2}SGPromo successfully initialized with {0} offers and uuid: {1}", offers.Count, SGCenter.instance.UserId, ( IsTest ? "[TEST] " : string.Empty ) );

				if ( response.Rewards.Count() > 0 ) {
					Debug.Log( string.Format( "User got {0} rewards", response.Rewards.Count() ) );
					if ( OnRewardReceived != null ) {
						OnRewardReceived( response.Rewards );
					}
				}

				myRewardAmount = response.MyRewardAmount;
				// The icon path is appended to Domain without the "/api" prefix. rewardIconDone
				// must become true on every path, or FixedUpdate never starts checks while the
				// reward amount is positive.
				if ( !string.IsNullOrEmpty( response.MyRewardIconUrl ) ) {
					RequestIcon( Domain + response.MyRewardIconUrl );
				}
				else {
					rewardIconDone = true;
				}

				startDone = true;
			} ) );
		}

		/// <summary>
		/// On failure it still marks the icon done and leaves myRewardIcon null, so ShowPromo hides
		/// the reward row.
		/// </summary>
		void RequestIcon( string url ) {
			StartCoroutine( Request( url, null, ( success, www ) => {
				if ( !success ) {
					Debug.LogWarning( "Could not load reward icon" );
					rewardIconDone = true;
					return;
				}
				
				// LoadImageIntoTexture resizes this 1x1 texture to the downloaded image's size.
				var texture = new Texture2D( 1, 1 );
				www.LoadImageIntoTexture( texture );
				myRewardIcon = Sprite.Create( texture, new Rect( 0, 0, texture.width, texture.height ), new Vector2( 0.5f, 0.5f ) );
				rewardIconDone = true;
			} ) );
		}

		/// <summary>
		/// Sends the same body as RequestStart; a failure is ignored because FixedUpdate calls
		/// again a minute later.
		/// </summary>
		void RequestCheck() {
			var doc = new XDocument( new XElement( "root", new object[] {
					new XElement( "uuid", SGCenter.instance.UserId ),
					new XElement( "application", appSgCenterKey ),
					new XElement( "platform", Platform )
				} ) );

			StartCoroutine( Request( BuildUrl( "/check" ), Encoding.UTF8.GetBytes( doc.ToString() ), ( success, www ) => {
				if ( !success ) {
					return;
				}

				var parsed = XDocument.Parse( www.text );
				var response = new CheckResponse( parsed );

				if ( response.Rewards.Count() > 0 ) {
					Debug.Log( string.Format( "User got {0} rewards", response.Rewards.Count() ) );
					if ( OnRewardReceived != null ) {
						OnRewardReceived( response.Rewards );
					}
				}

				// Adds only offers whose ids are not yet listed, so existing entries keep their
				// downloaded sprites.
				foreach ( var offer in response.Offers.Where( o => o.test == IsTest ) ) {
					if ( offers.Any( o => o.id == offer.id ) ) {
						continue;
					}
					offers.Add( offer );
				}

				// Iterates over a copy because offers is changed inside the loop; an offer whose
				// id the server no longer returns is dropped.
				foreach ( var offer in new List<Offer>(offers) ) {
					if ( response.Offers.Any( o => o.id == offer.id ) ) {
						continue;
					}
					offers.Remove( offer );
				}

				Debug.LogFormat( "Check done, offers: {0}", offers.Count );
			} ) );
		}

		/// <summary>
		/// Reports result 1 for a click and 0 for a close, with the campaign id; the response body
		/// is not read.
		/// </summary>
		void RequestOffer( long id, bool accepted, string webhookId) {
			var doc = new XDocument( new XElement( "root", new object[] {
					new XElement( "uuid", SGCenter.instance.UserId ),
					new XElement( "webhook_id", webhookId ),
					new XElement( "application", appSgCenterKey ),
					new XElement( "platform", Platform ),
					new XElement( "campaign", id ),
					new XElement( "result", ( accepted ? 1 : 0 ) )
				} ) );

			StartCoroutine( Request( BuildUrl( "/offer" ), Encoding.UTF8.GetBytes( doc.ToString() ), ( success, www ) => {
				if ( !success ) {
					return;
				}
			} ) );
		}

		/// <summary>
		/// Reports Skipped at once when nothing is ready. Otherwise it stores the callback, starts
		/// the fade-in and fills the banner and reward row, and HideBanner(bool) fires the callback
		/// later. Ordering ready offers by Random.value picks any of them with equal chance.
		/// </summary>
		public static void ShowPromo( DPromoResult callback = null ) {
			if ( !IsPromoReady ) {
				if ( callback != null ) {
					callback( PromoStatusEnum.Skipped );
				}
				return;
			}

			instance.callback = callback;
			instance.showingPromo = instance.offers.Where( o => o.IsReady ).OrderBy( o => UnityEngine.Random.value ).FirstOrDefault();


			instance.canvasGo.SetActive( true );
			instance.StartCoroutine( instance.ShowBanner() );

			// Scale starts at zero so the banner grows from nothing while ShowBanner animates it.
			instance.bannerImage.transform.localScale = Vector3.zero;
			// A square screen gets the portrait sprite here, but Update treats width equal to
			// height as landscape and swaps it on the next frame.
			if ( Screen.width > Screen.height ) {
				instance.bannerImage.sprite = instance.showingPromo.landscapeImage;
				instance.isLandscapeNow = true;
			}
			else {
				instance.bannerImage.sprite = instance.showingPromo.portraitImage;
				instance.isLandscapeNow = false;
			}

			// The row needs both a positive amount and a loaded icon. The format string is chosen
			// by system language, defaults to English, and takes the amount at {0}.
			if ( instance.myRewardAmount > 0 && instance.myRewardIcon != null ) {
				instance.rewardContainer.SetActive( true );
				var message = "INSTALL AND GET {0}";
				if ( Application.systemLanguage == SystemLanguage.Russian ) {
					message = "УСТАНОВИ И ПОЛУЧИ {0}";
				}
				if ( Application.systemLanguage == SystemLanguage.French ) {
					message = "INSTALLEZ ET RECEVEZ {0}";
				}
				if ( Application.systemLanguage == SystemLanguage.German ) {
					message = "INSTALLIEREN UND ERHALTEN {0}";
				}
				if ( Application.systemLanguage == SystemLanguage.Spanish ) {
					message = "INSTALAR Y OBTENGA {0}";
				}
				if ( Application.systemLanguage == SystemLanguage.Italian ) {
					message = "INSTALLIERE LA E OTTENERE {0}";
				}
				if ( Application.systemLanguage == SystemLanguage.Korean ) {
					message = "설치 및 얻 {0}";
				}
				if ( Application.systemLanguage == SystemLanguage.Chinese ) {
					message = "安装并获得 {0}";
				}
				instance.rewardText.text = string.Format( message, instance.myRewardAmount );
				instance.rewardImage.sprite = instance.myRewardIcon;
			}
			else {
				instance.rewardContainer.SetActive( false );
			}


		}



		/// <summary>
		/// Builds the overlay in code: a black full-screen background whose vertical layout holds
		/// the banner and a reward row. The banner takes the flexible height, and the reward row is
		/// 60 units tall with text plus icon. The canvas uses sorting order 999, survives scene
		/// loads and starts inactive until ShowPromo.
		/// </summary>
		void InitCanvas() {
			canvasGo = new GameObject("SGPromoCanvas");
			var canvas = canvasGo.AddComponent<Canvas>();
			canvas.renderMode = RenderMode.ScreenSpaceOverlay;
			canvas.sortingOrder = 999;
			group = canvasGo.AddComponent<CanvasGroup>();
			scaler = canvasGo.AddComponent<CanvasScaler>();
			canvasGo.AddComponent<GraphicRaycaster>();

			var bg = new GameObject( "bg" );
			var context = bg.AddComponent<VerticalLayoutGroup>();
			context.childForceExpandWidth = true;
			context.childForceExpandHeight = false;
			var bgt = bg.GetComponent<RectTransform>();
			var bgi = bg.AddComponent<Image>();
			bgi.color = Color.black;
			bg.transform.SetParent( canvasGo.transform );
			bgt.anchorMin = new Vector2( 0, 0 );
			bgt.anchorMax = new Vector2( 1, 1 );
			bgt.sizeDelta = new Vector2( 1, 1 );
			bgt.anchoredPosition = new Vector2( 0, 0 );


			var banner = new GameObject( "banner" );
			banner.transform.SetParent( bg.transform );
			bannerImage = banner.AddComponent<Image>();
			bannerImage.preserveAspect = true;

			var st = banner.GetComponent<RectTransform>();
			st.anchorMin = new Vector2( 0, 0.1f );
			st.anchorMax = new Vector2( 1, 1 );
			st.sizeDelta = new Vector2( 1, 1 );
			st.anchoredPosition = new Vector2( 0, 0 );
			var le = banner.AddComponent<LayoutElement>();
			le.flexibleHeight = 1;

			rewardContainer = new GameObject( "reward_container" );
			rewardContainer.transform.SetParent( bg.transform );
			var rct = rewardContainer.AddComponent<RectTransform>();
			rct.anchorMin = new Vector2( 0, 0 );
			rct.anchorMax = new Vector2( 1, 0.1f );
			rct.sizeDelta = new Vector2( 1, 1 );
			rct.anchoredPosition = new Vector2( 0, 0 );
			var rle = rewardContainer.AddComponent<LayoutElement>();
			rle.preferredHeight = 60;
			var rcontext = rewardContainer.AddComponent<HorizontalLayoutGroup>();
			rcontext.childAlignment = TextAnchor.MiddleCenter;
			rcontext.childForceExpandHeight = true;
			rcontext.childForceExpandWidth = false;

			var rtext = new GameObject( "reward_text" );
			rtext.transform.SetParent( rewardContainer.transform );
			rewardText = rtext.AddComponent<Text>();
			rewardText.color = Color.white;
			rewardText.fontSize = 30;
			rewardText.font = Resources.GetBuiltinResource<Font>("Arial.ttf");
			rewardText.alignment = TextAnchor.MiddleLeft;
			rewardText.text = "NO TEXT";
			var routline = rtext.AddComponent<Outline>();
			routline.effectColor = new Color( 0.5f, 0.5f, 0.5f, 0.5f );
			routline.effectDistance = new Vector2( -2, 2 );
			var ricon = new GameObject( "reward_icon" );
			ricon.transform.SetParent( rewardContainer.transform );
			ricon.transform.localScale = new Vector3( 0.75f, 0.75f, 1 );
			rewardImage = ricon.AddComponent<Image>();
			rewardImage.preserveAspect = true;
			var riconle = ricon.AddComponent<LayoutElement>();
			riconle.preferredWidth = 55;

			DontDestroyOnLoad( canvasGo );

			canvasGo.SetActive( false );
		}

		/// <summary>
		/// instance and offers are set here, not in Start, because static calls and the loader may
		/// use them before Start runs.
		/// </summary>
		void Awake() {
			instance = this;
			offers = new List<Offer>();

			InitCanvas();
		}

		/// <summary>
		/// Starts the image loader first; it sees an empty list until the start response arrives.
		/// </summary>
		void Start() {
			StartCoroutine( UpdateOffersCoroutine() );
			RequestStart();
		}

		/// <summary>
		/// After each pass it waits 5 seconds, then fetches missing sprites one offer at a time
		/// with a 30-second limit per image. A failed download skips the rest of that offer,
		/// including the other orientation, until the next pass. It iterates over a copy because
		/// RequestCheck may change offers while this waits.
		/// </summary>
		IEnumerator UpdateOffersCoroutine() {
			while ( true ) {
				foreach ( var offer in new List<Offer>( offers ) ) {
					if ( offer.landscapeImage != null && offer.portraitImage != null ) {
						continue;
					}
					
					if ( offer.landscapeImage == null ) {
						var www = new WWW( offer.landscapeImageUrl );
						yield return WaitFor ( www, 30 );
						if ( !www.isDone || !string.IsNullOrEmpty( www.error ) ) {
							Debug.LogWarning( string.Format( "Fail to load landscape image for campaign {0} on url: {1}", offer.id, offer.landscapeImageUrl ) );
							continue;
						}
						var texture = new Texture2D( 1, 1 );
						www.LoadImageIntoTexture( texture );
						offer.landscapeImage = Sprite.Create( texture, new Rect( 0, 0, texture.width, texture.height ), new Vector2( 0.5f, 0.5f ) );
					}
					if ( offer.portraitImage == null ) {
						var www = new WWW( offer.portraitImageUrl );
						yield return WaitFor ( www, 30 );
						if ( !www.isDone || !string.IsNullOrEmpty( www.error ) ) {
							Debug.LogWarning( string.Format( "Fail to load portrait image for campaign {0} on url: {1}", offer.id, offer.portraitImageUrl ) );
							continue;
						}
						var texture = new Texture2D( 1, 1 );
						www.LoadImageIntoTexture( texture );
						offer.portraitImage = Sprite.Create( texture, new Rect( 0, 0, texture.width, texture.height ), new Vector2( 0.5f, 0.5f ) );
					}
					Debug.LogFormat( "Offer {0} loaded", offer.id );
				}

				yield return new WaitForSeconds( 5 );
			}
		}

		/// <summary>
		/// Landscape unless width is less than height, so a square screen counts as landscape.
		/// </summary>
		private ScreenOrientation GetDeviceOrientation() {
			var orientation = ScreenOrientation.LandscapeLeft;
			if ( Screen.width < Screen.height ) {
				orientation = ScreenOrientation.Portrait;
			}
			return orientation;
		}

		/// <summary>
		/// Returns early once showingPromo is cleared, so taps during the fade-out do nothing.
		/// Otherwise it removes the offer, fades out, reports to the server and the callback, and
		/// opens the offer's applicationLink on a click.
		/// </summary>
		void HideBanner( bool result ) {
			if ( !IsShowingBanner ) {
				return;
			}

			// A later check adds this offer back if the server still lists it.
			offers.Remove( showingPromo );
			StartCoroutine( HideBanner() );
			RequestOffer( showingPromo.id, result, string.Empty );
			if ( callback != null ) {
				callback( ( result ? PromoStatusEnum.Clicked : PromoStatusEnum.Showed ) );
			}

			if ( result ) {
				Application.OpenURL( showingPromo.applicationLink );
			}

			showingPromo = null;
		}


		/// <summary>
		/// Process click
		/// </summary>
		/// <param name="position">Screen touch position</param>
		void Click( Vector2 position ) {
			if ( !IsShowingBanner ) {
				return ;
			}

			// Taps are ignored until the fade-in ends and alpha reaches 1.
			if ( group.alpha < 1 ) {
				return;
			}

			// The close rect is in sprite pixels, so below it is scaled to the image's on-screen
			// size.
			var bannerRect = showingPromo.landscapeCloseButtonCoordsRect;
			var bannerSize = new Vector2( showingPromo.landscapeImage.rect.width, showingPromo.landscapeImage.rect.height );
			if ( !isLandscapeNow ) {
				bannerRect = showingPromo.portraitCloseButtonCoordsRect;
				bannerSize = new Vector2( showingPromo.portraitImage.rect.width, showingPromo.portraitImage.rect.height );
			}

			var size = bannerImage.GetComponent<RectTransform>().rect;
			var viewSize = new Vector2( size.width * scaler.scaleFactor, size.height * scaler.scaleFactor);

			// Example: a 1000x500 sprite (pr 2) in an 800x800 view (vr 1) gives sr 2, so the
			// fitted image is 800x400. A close rect at 900,0 sized 100x100 becomes 720,0 sized
			// 80x80.
			var pr = bannerSize.x / bannerSize.y;
			var vr = viewSize.x / viewSize.y;

			var sr = pr / vr;

			// Flips the touch y, which Unity measures from the bottom, so it counts from the top
			// of the screen.
			var tapPosition = new Vector2( position.x, Screen.height - position.y );
			var selectSize = new Vector2( ( sr > 1 ? viewSize.x : viewSize.x * sr ), ( sr > 1 ? viewSize.y / sr : viewSize.y ) );

			var buttonArea = new Rect(
				bannerRect.x / bannerSize.x * selectSize.x,
				bannerRect.y / bannerSize.y * selectSize.y,
				bannerRect.width / bannerSize.x * selectSize.x,
				bannerRect.height / bannerSize.y * selectSize.y
			);

			// Half of this offset is the margin on each side of the fitted image. With size
			// 800x800 and scale factor 1 the offset is 0,400, so 200 is taken off the tap's y.
			var offsetDiv = new Vector2( ( size.width - selectSize.x ) , ( size.height - selectSize.y ));

			// A hit in the close area counts as a close (Showed); any other tap counts as a click.
			if ( buttonArea.Contains( tapPosition - offsetDiv * 0.5f ) ) {
				HideBanner( false );
			}
			else {
				HideBanner( true );
			}
		}

		/// <summary>
		/// Back ease-out from b to b+c over duration d. Example: t=0 gives b and t=d gives b+c,
		/// while in between the curve overshoots past b+c by an amount set by s.
		/// </summary>
		public static double BackEaseOut( double t,double b , double c, double d ) {
			double s = 1.70158;
			return c * ((t = t / d - 1) * t * ((s + 1) * t + s) + 1) + b;
		}

		/// <summary>
		/// Scale follows the ease over 0.3 seconds, clamped so it never exceeds 1, and alpha
		/// reaches 1 after 0.2 seconds; the loop ends once both are 1.
		/// </summary>
		IEnumerator ShowBanner() {
			startTime = Time.time;
			float sizeK = 0;

			while ( sizeK < 1 || group.alpha < 1 ) {
				sizeK = Mathf.Clamp01( (float)BackEaseOut( Mathf.Clamp( Time.time - startTime, 0, 0.3f ), 0, 1, 0.3f ) );
				bannerImage.transform.localScale = new Vector3( sizeK, sizeK, sizeK );
				group.alpha = Mathf.Clamp01( Mathf.Lerp( 0, 1, Mathf.Clamp01( Time.time - startTime ) * 5 ) );
				yield return new WaitForEndOfFrame();
			}
		}

		/// <summary>
		/// Fades alpha from 1 to 0 over a third of a second, then deactivates the canvas; it reuses
		/// startTime with ShowBanner.
		/// </summary>
		IEnumerator HideBanner() {
			startTime = Time.time;

			while ( group.alpha > 0 ) {
				group.alpha = Mathf.Lerp( 1, 0, Mathf.Clamp01( Time.time - startTime ) * 3 );
				yield return new WaitForEndOfFrame();
			}

			canvasGo.SetActive( false );
		}

		/// <summary>
		/// Checks run at most once a minute, only after start succeeded and, when there is a
		/// reward, after the icon attempt ended. lastCheckTime starts at 0, so the first check
		/// waits until Time.time reaches 60.
		/// </summary>
		void FixedUpdate() {
			if ( !startDone ) {
				return;
			}

			if ( myRewardAmount > 0 && !rewardIconDone ) {
				return;
			}

			if ( Time.time - lastCheckTime < 60 ) {
				return;
			}

			lastCheckTime = Time.time;
			RequestCheck();
		}

		/// <summary>
		/// While a banner shows, the sprite is swapped whenever the orientation changes. Every
		/// touch that ends this frame goes to Click, which does nothing once the banner is hidden.
		/// </summary>
		void Update() {
			if ( !IsShowingBanner ) {
				return;
			}

			if ( Screen.width >= Screen.height && !isLandscapeNow ) {
				bannerImage.sprite = showingPromo.landscapeImage;
				isLandscapeNow = true;
			}
			if ( Screen.width < Screen.height && isLandscapeNow) {
				bannerImage.sprite = showingPromo.portraitImage;
				isLandscapeNow = false;
			}

			foreach ( var touch in Input.touches ) {
				if ( touch.phase == TouchPhase.Ended ) {
					Click(touch.position);
				}
			}
		}
	}
}
