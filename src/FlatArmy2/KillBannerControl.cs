/*
 * Shows a kill banner (an icon plus the victim's nickname) for kill-streak and special combat
 * events, queuing each banner as steps on a ContinuesPath that Update advances every frame. Start
 * creates the path and binds two events and two data fields. Each event resolves an EventInfo, and
 * CreateKillEvent either appends a show, hold, close and gate sequence or, with no sprite, only
 * the sound and a wait. CanShow reads the endgame counter and the killer info flag to suppress the
 * visuals, and showing end-game stats drops the path.
 */
using System;
using System.Collections.Generic;
using DalriVex.FSM;
using UnityEngine;
using UnityEngine.UI;
using DAction = System.Action;


namespace DalriVex.FlatArmy2
{
	public class KillBannerControl : BaseBindableBehaviour
	{
		public enum CombatEventEnum
		{
			None=0,
			Assist=1,
			Combobreaker = 2,
			FirstBlood=3,
			Headshot=4,
			Shutdown=5
		}

		/// <summary>
		/// Сопоставляем теге с UnityEngine.Sprite,AudioClip в infspector'е 
		/// </summary>
		[Serializable]
		public struct EventInfo
		{
			public CombatEventEnum type;
			public Sprite image;
			public AudioClip sound;
			public float size;
		}
		

		/// <summary>
		/// Иконка убийства.
		/// </summary>
		public Image icon;
		/// <summary>
		/// Ник жертвы.
		/// </summary>
		public Text nickname;
		/// <summary>
		/// Иконки для серий убийств.
		/// </summary>
		public List<EventInfo> killStreakEvents;
		/// <summary>
		/// Все остальные типы убийств.
		/// </summary>
		public List<EventInfo> specialEvents;
		
		public LayoutElement comboContainer;

		public CanvasGroup nickNameContainer;

		ContinuesPath path;
		
		void Update()
		{
			if (path!=null)
			    path.Update();
		}
		
		void Start()
		{
			path = new ContinuesPath();
			
			BindEvent("combat_kill_strike", OnChangeSeries);
			BindEvent("combat_kill_event", OnShowCombatKillEvent);
			BindChangeField("endgame_counter_state", OnCounterStateChanged);
			BindChangeField("show_end_game_stats", OnChangedShowEndGameStats);
			
			// The icon stays enabled but starts fully transparent, with the nickname hidden, so
			// ShowImage can fade both in from alpha 0.
			icon.enabled =true;
			var color = icon.color;
			color.a = 0;
			icon.color = color;
			nickNameContainer.alpha = 0f;
		}

		void OnChangedShowEndGameStats()
		{
			if(Main.Instance.Data.GetBool("show_end_game_stats"))
			{
				// Dropping the path stops Update from advancing queued steps and makes
				// CreateKillEvent return early, so no banner appears once end-game stats show.
				path = null;
				icon.enabled = false;	
			}
		}

		void OnCounterStateChanged()
		{
			if (Main.Instance.Data.GetBool("endgame_counter_state"))
			{
				icon.enabled = false;
			}
		}

		void SetVictimNickname(string name)
		{
			if(string.IsNullOrEmpty(name))
			{
				nickname.text = String.Empty;
			}
			else
			{
				nickname.text = name;
			}

		}
		
		
		void OnChangeSeries(ZEventArgs args)
		{
			// The first argument is a 1-based streak count, so a value of 3 selects
			// killStreakEvents[2].
			int index = (int)args.Args[0]-1;
			EventInfo info = killStreakEvents[index];
			
			CreateKillEvent(info,(string)args.Args[1]);
		}
		

		void OnShowCombatKillEvent(ZEventArgs args)
		{
			CombatEventEnum eventEnum = (CombatEventEnum)args.Args[0];
			// If no entry matches, List.Find returns a default EventInfo with null image and
			// sound, so CreateKillEvent queues nothing for that event.
			EventInfo info = specialEvents.Find((einfo=>einfo.type==eventEnum));
			
			CreateKillEvent(info,(string)args.Args[1]);
		}
		
		void CreateKillEvent( EventInfo eInfo, string victimName)
		{
			if(path==null) return;

			Sprite toShow = null;
			
			bool isCounter = Main.Instance.Data.GetBool("endgame_counter_state");
			
			// During the endgame counter the sprite is withheld, so only the sound-only branch can
			// run.
			if(!isCounter)
			{
				toShow = eInfo.image;
			}
			
			
			AudioClip soundClip = eInfo.sound;

			if(toShow!=null)
			{
				BuildPath(toShow,soundClip,eInfo.size, victimName);
			}
			else if(soundClip != null)
			{

				// A 2-second clip keeps this wait step holding while DeltaF is below 2.3, which
				// keeps later queued events from starting over it.
				float waitTime = soundClip.length + 0.3f;
				path.Add(() =>
				{
					SoundManager.PlayUISoundClip(soundClip, 1);
					
				});
				
				path.Add((p) =>{return p.DeltaF < waitTime ? Statuses.Wait: Statuses.Next;});
			}
		}
		
		
		
		void BuildPath(Sprite toShow,AudioClip sound,float size,string victimName)
		{

			// Sprite, height and nickname are set inside the first step rather than when queuing,
			// so a banner added behind another does not overwrite the one on screen.
			path.Add((p) =>{
							   SoundManager.PlayUISoundClip(sound, 1);
							   icon.sprite = toShow;
							   comboContainer.preferredHeight = size;
							   SetVictimNickname(victimName);
							   return Statuses.Next;});
			path.Add(ShowImage);
			path.Add(WaitImage);
			path.Add(CloseImage);
			path.Add(TransiteImage);
		}
		
	
		
		Statuses ShowImage(ContinuesPath p)
		{
			if(!CanShow) return Statuses.Next;
			var color = icon.color;
			
			float showTime = 0.1f;
			// With showTime 0.1, a DeltaF of 0.05 gives alpha 0.5; the step keeps waiting until
			// alpha reaches 1.
			float showAlpha = Mathf.Clamp01(p.DeltaF / showTime);
			
			color.a = showAlpha;
			icon.color = color;
			
			nickNameContainer.alpha = showAlpha;
			
			if(showAlpha<1)
			{
				return Statuses.Wait;
			}
			
			return Statuses.Next;
		}
		



		Statuses WaitImage(ContinuesPath p)
		{
			if(!CanShow) return Statuses.Next;
			
			if(p.DeltaF < 0.7f)
			{
				return Statuses.Wait;
			}
			
			return Statuses.Next;		
		}

		Statuses CloseImage(ContinuesPath p)
		{
			if(!CanShow) return Statuses.Next;
			
			// If the icon has been disabled by the endgame counter or end-game stats handlers, the
			// fade-out is skipped.
			if(!icon.enabled)
			{
				return Statuses.Next;
			}
			
			float closeTime = 0.5f;
			float showAlpha = Mathf.Clamp01(p.DeltaF / closeTime);
			Color toSet = icon.color;
			
			nickNameContainer.alpha = 1f-showAlpha;
			toSet.a = 1f-showAlpha;
			icon.color = toSet;
			
			if(showAlpha<1)
			{
				return Statuses.Wait;
			}
			
			return Statuses.Next;		
		}

		
		Statuses TransiteImage(ContinuesPath p)
		{
			
			// While showing is blocked, this step keeps the banner hidden and holds the path with
			// Wait, so queued banners resume only after CanShow turns true.
			if(!CanShow)
			{
				Color toSet = icon.color;
				
				toSet.a = 0f;
				
				nickNameContainer.alpha = 0f;
				icon.color = toSet;
				
				return Statuses.Wait;
			}
			
			return Statuses.Next;		
		}
		
		
		/// <summary>
		/// Visuals are blocked while the endgame counter runs or while KillerInfoController has its
		/// banner flagged as showing.
		/// </summary>
		bool CanShow
		{
			get
			{
				return !Main.Instance.Data.GetBool("endgame_counter_state") &&
						 !Main.Instance.Data.GetBool(KillerInfoController.Fields.KillerInfoState);
			}
		}
	}
}
