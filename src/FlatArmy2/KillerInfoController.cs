/*
 * Shows who caused a death and with which weapon by fading a CanvasGroup in, holding it, and
 * fading it out through a ContinuesPath that Update advances. Each show_killer_banner_info event
 * builds a fresh path. While the banner is up it sets the shared killer_info_showing_state flag,
 * which KillBannerControl reads to hold back kill banners. The flag is cleared when the banner
 * closes or when the endgame counter suppresses it.
 */
using System;
using System.Linq;
using DalriVex.FlatArmy2.Stuff;
using DalriVex.FSM;
using UnityEngine;
using UnityEngine.UI;
using DAction = System.Action;


namespace DalriVex.FlatArmy2
{
	public class KillerInfoController : BaseBindableBehaviour
	{
		public static class Fields
		{
			public const string KillerInfoState = "killer_info_showing_state";
		}
		
		public Image icon;
		public Text killedBy;
		public Text killerName;
		public GameObject headshot;
		public Sprite noWeaponIcon;

		ContinuesPath path;

		CanvasGroup canvas;
		
		void Awake()
		{
			// A CanvasGroup is expected on the same object; it is hidden here before any event can
			// arrive.
			canvas = gameObject.GetComponent<CanvasGroup>();
			canvas.alpha=0;
		}
		
		void Start()
		{
			BindEvent("show_killer_banner_info",OnSetKillerInfoBanner);
		}

		void Update()
		{
			if(path!=null)
				path.Update();
		}

		void SetKillerText(BasePlayer killer)
		{
			// The name is cleared first, so only the killed_by case shows a killer name.
			killerName.text = string.Empty;
			// A killer whose ID matches the local player counts as suicide; a null killer or an ID
			// of 0 falls through to accident.
			if(killer != null && killer.ID == Main.Instance.PhotonClient.LocalPlayer.ID)
			{
				killedBy.text = L._("suicide");
			}
			else if (killer != null && killer.ID != 0)
			{
				
				killedBy.text = L._("killed_by");
				killerName.text = killer.NickName;
			}
			else
			{
				killedBy.text = L._("accident");
			}
		}


		void OnSetKillerInfoBanner(ZEventArgs args)
		{
			bool inEndGameCounter = Main.Instance.Data.GetBool("endgame_counter_state");
			
			// No killer banner during the endgame counter; any running one is cut off and its
			// flag cleared.
			if(inEndGameCounter)
			{
				path = null;
				canvas.alpha = 0;
				Main.Instance.Data.Set(KillerInfoController.Fields.KillerInfoState, false);
				return;
			}
			
			Main.Instance.Data.Set(KillerInfoController.Fields.KillerInfoState,true);
			DeathInfo dInfo = (DeathInfo)args.Args[0];
			
			int stuffId = dInfo.StuffWeaponId;
			
			var stuffWeapon = StuffHolder.StuffWeapons.FirstOrDefault(a => a.StuffId == stuffId);
			
			// An unknown weapon id falls back to noWeaponIcon.
			icon.sprite = stuffWeapon == null? noWeaponIcon : stuffWeapon.Icon;
			
			headshot.SetActive(dInfo.BodyPart == BodyPartEnum.Head);
			
			SetKillerText(dInfo.Killer);
			
			// A new path replaces any running one, so a second death restarts the banner from its
			// fade-in.
			path = new ContinuesPath();

			
			path.Add((p) =>
				{
					float showTime = 0.5f;
					float showAlpha = Mathf.Clamp01(p.DeltaF / showTime);

					if (showAlpha<1)
					{
						canvas.alpha = showAlpha;
						return Statuses.Wait;
					}
					else
					{
						canvas.alpha = 1;
						return Statuses.Next;
					}
				});
			
			// Holds the fully shown banner while DeltaF is below 3.
			path.Add((p) => p.DeltaF < 3? Statuses.Wait: Statuses.Next);

			path.Add((p) =>
				{
					
					// Without the weapon select panel open, the banner is hidden at once instead
					// of fading over 0.5; both branches clear the flag.
					var isSelectPanel = Model.GetBool("weapon_select_panel_state");

					if (!isSelectPanel)
					{
						canvas.alpha = 0;
						Main.Instance.Data.Set(KillerInfoController.Fields.KillerInfoState, false);
						return Statuses.Next;
					}

					float closeTime = 0.5f;
					float showAlpha = Mathf.Clamp01(p.DeltaF / closeTime);
					
					if(showAlpha<1)
					{
						canvas.alpha = 1-showAlpha;
						return Statuses.Wait;
					}
					else
					{
						canvas.alpha = 0;
						Main.Instance.Data.Set(KillerInfoController.Fields.KillerInfoState, false);
						return Statuses.Next;
					}
				});
		}
	}
}
