/*
 * Opens share pages on Twitter, Facebook and VK in the system browser, passing the message, link
 * and image URL as escaped query parameters.
 */
using UnityEngine;

namespace DalriVex.Center {
	[RequireComponent(typeof(SGCenter))]
	public class SGSocial : MonoBehaviour {
		public static void SimpleShareTwitter( string messageText, string link ) {
			string url = "https://twitter.com/intent/tweet?text=";
			url += WWW.EscapeURL( messageText );
			url += "&url=" + WWW.EscapeURL( link );
			Application.OpenURL( url );
		}

		public static void SimpleShareFacebook( string appId, string messageText, string img, string link) {
			// The {0} slot fills both link and redirect_uri with the same escaped link, and appId
			// is joined in before formatting.
			string url = string.Format( "https://m.facebook.com/dialog/feed?app_id=" + appId + "&link={0}&redirect_uri={0}&description={1}&picture={2}", WWW.EscapeURL( link ), WWW.EscapeURL( messageText ), WWW.EscapeURL( img ) );
			Application.OpenURL( url );
		}

		public static void SimpleShareVkontakte( string messageText, string img, string link) {
			string url = "http://vk.com/share.php?url=";
			url += WWW.EscapeURL( link );
			url += "&image=" + WWW.EscapeURL( img );
			url += "&description=" + WWW.EscapeURL( messageText );
			Application.OpenURL( url );
		}
	}
}
