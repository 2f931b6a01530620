/*
 * Parses server XML replies into objects. BaseResponse reads a status code and an optional message
 * from the root element. StartResponse passes the document to its base class and reads a reward
 * icon URL and amount only when IsSuccess is true. Offer and Reward are each built from an
 * XElement by reading child elements by name, and Offer turns comma-separated text into
 * close-button rectangles and colors.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using UnityEngine;

namespace DalriVex.Center.Client.Response
{
	class BaseResponse
	{
		public BaseResponse (XDocument doc)
		{
			// The root is the document's first node. A missing or non-numeric status attribute
			// makes the constructor throw, while a missing message attribute leaves Message null.
			XElement root = doc.FirstNode as XElement;
			ErrorCode = int.Parse(root.Attribute("status").Value);
			if (root.Attribute("message") != null) {
				Message = root.Attribute("message").Value;
			}
		}
		
		public int ErrorCode {get; private set;}
		public string Message {get; private set;}
		/// <summary>
		/// Zero is the only success code, so any other status counts as a failure.
		/// </summary>
		public bool IsSuccess {get {return ErrorCode == 0;}}
			
		public override string ToString ()
		{
			return string.Format("BaseResponse[Code={0}, Message=`{1}`]", ErrorCode, Message);
		}
	}
	
	public class Offer
	{
		public string landscapeImageUrl;
		public string portraitImageUrl;
		public long id;
		public bool test;
		public string applicationLink;
		public bool rewarded;
		public Sprite landscapeImage;
		public Sprite portraitImage;
		public Rect landscapeCloseButtonCoordsRect;
		public Rect portraitCloseButtonCoordsRect;
		public Color bgColor;
		public Color rewardLabelColor;
		
		
		/// <summary>
		/// Each child is read as the first descendant with the given name. When one is absent,
		/// FirstOrDefault yields null and reading Value throws.
		/// </summary>
		public Offer (XElement e)
		{
			applicationLink = e.Descendants("app_link").FirstOrDefault().Value; 
			
			string bgColorStr = e.Descendants("bg_color").FirstOrDefault().Value;
			string rewardLabelColorStr = e.Descendants("reward_label_color").FirstOrDefault().Value;
			
			// Only the exact text True sets these flags, so true or 1 give false.
			rewarded = e.Descendants("rewarded").FirstOrDefault().Value == "True";
			test = e.Descendants("test").FirstOrDefault().Value == "True";
			
			// Image paths are relative and get prefixed with the offer host, so the server must
			// send them starting with a slash. GAME_PROMO_URL serves them too.
			string host = Environment.GetEnvironmentVariable("GAME_PROMO_URL") ?? "https://offers.portal.example";
			// For example, l_img text /a.png gives a URL made of the host followed by /a.png.
			landscapeImageUrl = host + e.Descendants("l_img").FirstOrDefault().Value;
			portraitImageUrl = host + e.Descendants("p_img").FirstOrDefault().Value;
			
			string landscapeCloseButtonCoordsStr = e.Descendants("l_close").FirstOrDefault().Value;
			string portraitCloseButtonCoordsStr = e.Descendants("p_close").FirstOrDefault().Value;
			
			id = long.Parse(e.Descendants("offer_id").FirstOrDefault().Value);
			
			//	Splitting close button coordinates
			
			string[] lCloseCoords = landscapeCloseButtonCoordsStr.Split(',');
			string[] pCloseCoords = portraitCloseButtonCoordsStr.Split(',');
			
			// Text 10,20,30,40 gives a Rect at x 10, y 20 with width 30 and height 40. Fewer than
			// four parts, or a part that is not an integer, makes this throw.
			landscapeCloseButtonCoordsRect = new Rect (int.Parse(lCloseCoords[0]), int.Parse(lCloseCoords[1]), int.Parse(lCloseCoords[2]), int.Parse(lCloseCoords[3]));
			portraitCloseButtonCoordsRect = new Rect (int.Parse(pCloseCoords[0]), int.Parse(pCloseCoords[1]), int.Parse(pCloseCoords[2]), int.Parse(pCloseCoords[3]));
			
			// Color parsing
			string[] bgColorArray = bgColorStr.Split (',');
			string[] rewardLabelColorArray = rewardLabelColorStr.Split (',');
			
			// Each part must parse as a byte from 0 to 255, so 256 throws. A fourth part sets
			// alpha; without one, alpha is 255, so 255,0,0 gives opaque red.
			bgColor = new Color32 (byte.Parse (bgColorArray [0]),
			                       byte.Parse (bgColorArray [1]),
			                       byte.Parse (bgColorArray [2]),
			                       bgColorArray.Length > 3 ? byte.Parse (bgColorArray [3]) : (byte)255);
			
			rewardLabelColor = new Color32 (byte.Parse (rewardLabelColorArray [0]), 
			                                byte.Parse (rewardLabelColorArray [1]),
			                                byte.Parse (rewardLabelColorArray [2]),
			                                rewardLabelColorArray.Length > 3 ? byte.Parse (rewardLabelColorArray [3]) : (byte)255);
		}
		
		/// <summary>
		/// The constructor never sets the sprites, so a new Offer is not ready until both are
		/// assigned.
		/// </summary>
		public bool IsReady {
			get {
				return landscapeImage != null && portraitImage != null;
			}
		}
	}
	
	public class Reward {
		public long campaignId;
		public int rewardAmount;

		public Reward (XElement e) {
			campaignId = long.Parse (e.Descendants ("cid").FirstOrDefault ().Value);
			rewardAmount = int.Parse (e.Descendants ("amount").FirstOrDefault ().Value);
		}
	}
	
	class StartResponse : CheckResponse
	{
		public StartResponse ( XDocument doc) : base (doc)
		{
			// After a failed status the reward properties keep their defaults, null and 0.
			if (!IsSuccess) {
				return;
			}
			
			var root = doc.FirstNode as XElement;
			
			MyRewardIconUrl = root.Descendants("cp_reward_image").FirstOrDefault().Value; 
			MyRewardAmount = int.Parse (root.Descendants("cp_reward_amount").FirstOrDefault().Value); 
		}
		
		public string MyRewardIconUrl {get; private set;}
		public int MyRewardAmount {get; private set;} 
		
		
	}
}
